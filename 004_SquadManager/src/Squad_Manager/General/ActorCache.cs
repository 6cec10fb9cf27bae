using System;
using System.IO;
using Squad_Manager.Actors;
using Squad_Manager.UI;

namespace Squad_Manager.General
{
    /// <summary>
    /// Looks up the ID of an actor that is already open in the program, by its file,
    /// so that a character file opened again keeps the ID it has in this session.
    /// </summary>
    public class ActorCache
    {
        private static readonly ActorCache s_cache = new ActorCache();

        public static ActorCache Cache { get { return s_cache; } }

        /// <summary>
        /// Returns Guid.Empty when there is no main form, the name is empty, or no open actor
        /// matches. Both paths go through GetFullPath and are compared case-insensitively, so
        /// relative and absolute spellings of one file match.
        /// </summary>
        public Guid searchIdForFilename(string filename)
        {
            Form1 main = Form1.getInstance();
            if (main == null || string.IsNullOrEmpty(filename))
                return Guid.Empty;
            string full = Path.GetFullPath(filename);
            foreach (ActorManager am in main.getAllActors())
            {
                if (am.A != null && !string.IsNullOrEmpty(am.FilenameFull)
                    && string.Equals(Path.GetFullPath(am.FilenameFull), full, StringComparison.OrdinalIgnoreCase))
                    return am.A.Guid;
            }
            return Guid.Empty;
        }
    }
}
