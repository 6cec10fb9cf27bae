/*
 * Plain holder of a hit count and a glitch flag, both freely settable.
 */
namespace SquadManagerPluginInterfaces
{
    public class TestResultSuccess
    {
        public int Hits { get; set; }
        public bool Glitch { get; set; }
    }
}
