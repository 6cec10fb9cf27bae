/*
 * Read-only name and author strings describing a plugin.
 */
namespace SquadManagerPluginInterfaces
{
    public interface ISquadManagerPluginMetadata
    {
        string Name { get; }
        string Author { get; }
    }
}
