/*
 * Holds one horizontal run of an RLE image as a row with inclusive start and end cells, and sorts
 * runs row by row, then by starting cell.
 */
using System;

namespace UmbraImageLib
{
    /// <summary>
    /// one run in an RLE compressed image
    /// </summary>
    public class RLERun : IComparable
    {
        public int row;
        public int startingCell;
        public int endingCell;

        public RLERun()
        { 
        }

        public int Length
        {
            // Both ends are inclusive, so cells 3 to 5 give length 3.
            get { return (endingCell - startingCell + 1); }
        }

        #region IComparable Members

        public int CompareTo(object o)
        {
            if (o is RLERun)
            {
                RLERun c = (RLERun)o;
                // First: Sort by rows!!
                if (this.row != c.row)
                    return this.row - c.row;
                // Within one row only the starting cell decides, so a run starting at 2 sorts
                // before one starting at 7.
                return this.startingCell - c.startingCell;
            }
            else
                throw new ArgumentException("Runs can only be compared to other runs.");
        }

        #endregion
    }
}
