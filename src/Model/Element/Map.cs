using System.Collections.Generic;
using System;

namespace Informatik3.Model.Element
{
    /// <summary>
    ///     A representation of a two dimensional array of IMapcells
    /// </summary>
    public class Map
    {                
        // The map array
        private readonly IMapcell[][] map;

        /// <summary>
        ///     Places cells into a map with the given width and height
        /// </summary>
        public Map(int width, int height, List<IMapcell> cells)
        {
            if (width <= 0 || height <= 0)
            {
                throw new Exception("The map needs the width and height to be greater than 0.");
            }
            if (cells == null || cells.Count != (width * height))
            {
                throw new Exception("The given cells don't fit into a map with the given size.");
            }

            map = new IMapcell[height][];

            for (var i = 0; i < cells.Count; i++)
            {
                // Cells are laid out row by row. With width 3, index 7 lands in row 2, column 1.
                var y = (int)Math.Floor(i/(float)width);
                var x = i%width;

                // A row array is created when its first column comes up; the loop visits indices
                // in order, so every row exists before it is filled.
                if (x == 0)
                {
                    map[y] = new IMapcell[width];
                }

                map[y][x] = cells[i];
            }
        }

        public IMapcell[][] tiles
        {
            get { return map; }
        }

        /// <summary>
        ///     Gives the width of the array
        /// </summary>
        public int Width
        {
            // The constructor requires height greater than 0, so row 0 always exists here.
            get { return map[0].Length; }
        }

        /// <summary>
        ///     Gives the height of the array
        /// </summary>
        public int Height
        {
            get { return map.Length; }
        }
    }
}
