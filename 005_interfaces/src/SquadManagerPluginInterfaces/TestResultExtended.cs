/*
 * Plain holder of two settable counts and a flag, with nothing derived or checked.
 */
namespace SquadManagerPluginInterfaces
{
    public class TestResultExtended
    {
        public int Intervals { get; set; }
        public int NetHits { get; set; }
        public bool Glitched { get; set; }
    }
}
