using System;
using System.Collections.Generic;
using System.Linq;
using Informatik3.Model;

public enum EMapcell { WALKABLE, WALL, FOREST, WATER, HUNTABLE }

namespace Informatik3.Model.Element
{
    /// <summary>
    /// This class represents a tile on the map.
    /// </summary>
    public class Mapcell : IMapcell
    {

        // int variables representing the position of the mapcell in the grid.
        private int x;
        private int y;

        // a list of the secondary attributes of the mapcell.
        private List<EMapcell> secondary;


        /// <summary>
        /// Constructor for a mapcell instance.
        /// </summary>
        /// <param name="xPos">X position of the mapcell in the grid.</param>
        /// <param name="yPos">Y position of the mapcell in the grid.</param>
        /// <param name="sec">List of secondary attributes.</param>
        public Mapcell(int xPos, int yPos, List<EMapcell> sec)
        {
            this.x = xPos;
            this.y = yPos;
            this.secondary = sec;
        }

        public int getXPosition()
        {
            return this.x;
        }

        public int getYPosition()
        {
            return this.y;
        }

        public bool isWalkable()
        {
            return this.secondary.Contains(EMapcell.WALKABLE);
        }

        public bool isWall()
        {
            return this.secondary.Contains(EMapcell.WALL);
        }

        public bool isForest()
        {
            return this.secondary.Contains(EMapcell.FOREST);
        }

        public bool isWater()
        {
            return this.secondary.Contains(EMapcell.WATER);
        }

        public bool isHuntable()
        {
            return this.secondary.Contains(EMapcell.HUNTABLE);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object o) { return o is Mapcell && (o as Mapcell).getXPosition() == this.getXPosition() && (o as Mapcell).getYPosition() == this.getYPosition(); }
    }
}
