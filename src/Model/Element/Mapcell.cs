using System;
using System.Collections.Generic;

/// <summary>
/// Declared outside the namespace, so it is usable without importing Informatik3.Model.Element.
/// </summary>
public enum EMapcell { WALKABLE, WALL, FOREST, WATER, HUNTABLE }

namespace Informatik3.Model.Element
{
    /// <summary>
    ///     Represents a map-element at a certain position in the map coordinates
    /// </summary>
    public class Mapcell : IMapcell, IPositionable
    {
        // the position of the mapcell
        private readonly int x;
        private readonly int y;

        // the types that are connected to the mapcell
        private readonly List<EMapcell> types;

        /// <summary>
        ///     Initializes a new mapcell
        /// </summary>
        public Mapcell(int x, int y, List<EMapcell> types)
        {
            // Zero is accepted and any negative coordinate throws; x is checked before y.
            if ((x >= 0) && (y >= 0))
            {
                this.x = x;
                this.y = y;
            }
            else
            {
                if (x < 0)
                {
                    throw new Exception("The x-coordinate has to be greater than 0.");
                }
                if (y < 0)
                {
                    throw new Exception("The y-coordinate has to be greater than 0.");
                }
            }

            // A null list becomes an empty one, so the type checks never see null. A non-null list
            // is kept by reference and shared with the caller.
            if (types == null)
            {
                this.types = new List<EMapcell>();
            }
            else
            {
                this.types = types;
            }
        }

        /// <summary>
        ///     Gives the x-position of the mapcell
        /// </summary>
        public int X
        {
            get { return x; }
        }

        /// <summary>
        ///     Gives the y-position of the mapcell
        /// </summary>
        public int Y
        {
            get { return y; }
        }

        /// <summary>
        ///     Adds a new map type of an IMapcell
        /// </summary>
        public void AddType(EMapcell t)
        {
            // The check keeps AddType from adding duplicates. A list passed to the constructor may
            // still contain them.
            if (!types.Contains(t))
            {
                types.Add(t);
            }
        }

        /// <summary>
        ///     Removes one of the map types of an IMapcell
        /// </summary>
        public void RemoveType(EMapcell t)
        {
            // List.Remove drops only the first occurrence, so a duplicated type stays present
            // after one call.
            if (types.Contains(t))
            {
                types.Remove(t);
            }
        }

        /// <summary>
        ///     Gets the list of types of the mapcell.
        /// </summary>
        public List<EMapcell> Types
        {
            // This is the live list. Edits through it skip the duplicate check in AddType.
            get { return types; }
        }

        /// <summary>
        ///     Checks if the cell contains the forest-type.
        /// </summary>
        public bool isForest()
        {
            return types.Contains(EMapcell.FOREST);
        }

        /// <summary>
        ///     Checks if the cell contains the huntable-type.
        /// </summary>
        public bool isHuntable()
        {
            return types.Contains(EMapcell.HUNTABLE);
        }

        /// <summary>
        ///     Checks if the cell contains the walkable-type.
        /// </summary>
        public bool isWalkable()
        {
            return types.Contains(EMapcell.WALKABLE);
        }

        /// <summary>
        ///     Checks if the cell contains the water-type.
        /// </summary>
        public bool isWater()
        {
            return types.Contains(EMapcell.WATER);
        }

        /// <summary>
        ///     Checks if the cell contains the wall-type.
        /// </summary>
        public bool isWall()
        {
            return types.Contains(EMapcell.WALL);
        }

        /// <summary>
        ///     Gives the x position off the Mapcell
        /// </summary>
        public int getXPosition()
        {
            return x;
        }

        /// <summary>
        ///     Gives the y position off the Mapcell
        /// </summary>
        public int getYPosition()
        {
            return y;
        }

        /// <summary>
        /// The hash depends on position only, matching Equals. For example, (2, 5) gives 67, and
        /// (0, 31) and (1, 0) share 31.
        /// </summary>
        public override int GetHashCode()
        {
            return x * 31 + y;
        }

        /// <summary>
        ///     Compares the Mapcell with another object
        /// </summary>
        public override bool Equals(object o)
        {
            // Types are ignored, so two cells at the same coordinates are equal whatever their
            // contents.
            return (o is Mapcell) && ((o as Mapcell).X == X && (o as Mapcell).Y == Y);
        }
    }
}
