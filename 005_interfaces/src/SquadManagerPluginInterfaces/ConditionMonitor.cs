/*
 * Plain mutable data holder pairing three current counts with three maximums, plus a modifier and
 * a flag.
 */
namespace SquadManagerPluginInterfaces
{
    public class ConditionMonitor
    {
        public int Stun { get; set; }
        public int Physical { get; set; }
        public int Overflow { get; set; }
        
        /// <summary>
        /// Nothing here keeps a count within its maximum.
        /// </summary>
        public int StunMax { get; set; }
        public int PhysicalMax { get; set; }
        public int OverflowMax { get; set; }

        public int Modifier { get; set; }
        public bool Stable { get; set; }
    }
}
