using System.Collections.Generic;

namespace SquadManagerPluginInterfaces
{
    public interface ISquadManagerPluginCallback
    {
        ISquadManagerCharacterInterface GetSelectedCharacter(); // can be null if none is selected
        /// <summary>
        /// Check Count before indexing, since the list holds zero, one or two entries.
        /// </summary>
        List<ISquadManagerCharacterInterface> GetTwoCharacters(); // returns an empty list if none are selected or one if only one is selected
        List<ISquadManagerCharacterInterface> GetAllCharacters(); // returns a list of all loaded characters; can return an empty list if nothing is loaded
        /// <summary>
        /// Callers must handle a null result when nobody else is within range.
        /// </summary>
        ISquadManagerCharacterInterface GetClosestCharacter(ISquadManagerCharacterInterface reference); // finds the closest active character to reference based on range, or null if there is nobody else within range
        float GetDistanceBetweenCharacters(ISquadManagerCharacterInterface A, ISquadManagerCharacterInterface B); // distance between A and B
        int RollSingleDie(); // rolls a single six-sided die
    }
}
