/*
 * Finds a walking route between two map cells by calling a native library. The 2D map is flattened
 * row by row and each cell becomes 1 if walkable, else 0. The start and target become indices into
 * that flat array. The native result is copied into managed memory, turned back into cells and
 * then released with freeArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Informatik3.Model.Element;
using Informatik3.Model;

namespace Informatik3.Pathfinding
{
    class PathfindingDLL
    {

        /// <summary>
        /// The caller reads plength ints from the returned pointer and treats IntPtr.Zero as no
        /// path.
        /// </summary>
        [DllImport("Pathfinding_DLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr findPath(int from, int to, int[] map, int mapw, int maph, int plength);

        [DllImport("Pathfinding_DLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void freeArray(IntPtr pointer);

            public static IMapcell[] FindPath(Mapcell from, Mapcell to, Map map)
        {
            int mapw = map.Width;
            int maph = map.Height;
            Mapcell[] convertedPath = null;
            int[] path;


            IMapcell[] cells1D = convert2DMapcelsTo1DMapcells(map.tiles);
            int[] convertedCells1D = convert1DMapcellsToPointer(cells1D);

            int fromIndex = findIndexOfMapcellIn1DMapcells(cells1D, from);
            int toIndex = findIndexOfMapcellIn1DMapcells(cells1D, to);

            int walkableCells = 0;
            for (int i = 0; i < cells1D.Length; i++)
            {
                if (cells1D[i].isWalkable())
                {
                    walkableCells++;
                }
            }
            // The result buffer holds one slot fewer than the number of walkable cells; e.g. 12
            // walkable cells give 11 slots.
            path = new int[walkableCells - 1];

            IntPtr unmanagedPath = findPath(fromIndex, toIndex, convertedCells1D, mapw, maph, path.Length);

            if (unmanagedPath != IntPtr.Zero)
            {
                Marshal.Copy(unmanagedPath, path, 0, path.Length);

                // Only non-negative entries are taken as flat indices into cells1D; negative ones
                // are skipped.
                int length = 0;
                foreach (int x in path)
                {
                    if (x >= 0)
                    {
                        length++;
                    }
                }
                convertedPath = new Mapcell[length];

                int j = 0;
                foreach (int x in path)
                {
                    if (x >= 0)
                    {
                        // Entries are written from the end backward, reversing the native order;
                        // e.g. entries [5, 4, -1] give cell 4 then cell 5. New cells carry only
                        // coordinates and an empty type list.
                        convertedPath[length - (j + 1)] = new Mapcell(cells1D[x].getXPosition(), cells1D[x].getYPosition(), new List<EMapcell>());
                        j++;
                    }
                }

            }
            else
            {
                convertedPath = null;
            }
            freeArray(unmanagedPath);

            return convertedPath;
        }

        /// <summary>
        /// Takes the width from the first row; row i, column j lands at i*w + j, so in a 10-wide
        /// map row 2, column 3 is index 23.
        /// </summary>
        private static IMapcell[] convert2DMapcelsTo1DMapcells(IMapcell[][] mapcells)
        {
            int maph = mapcells.Length;
            int mapw = mapcells[0].Length;
            IMapcell[] cells1D = new IMapcell[maph * mapw];
            int counter = 0;
            for (int i = 0; i < maph; i++)
            {
                for (int j = 0; j < mapw; j++)
                {
                    cells1D[counter] = mapcells[i][j];
                    counter++;
                }
            }
            return cells1D;
        }

        private static int[] convert1DMapcellsToPointer(IMapcell[] mapcells)
        {
            int[] convertedMapcells = new int[mapcells.Length];
            for (int i = 0; i < mapcells.Length; i++)
            {
                if (mapcells[i].isWalkable())
                {
                    convertedMapcells[i] = 1;
                }
                else
                {
                    convertedMapcells[i] = 0;
                }
            }
            return convertedMapcells;

        }

        /// <summary>
        /// Scans the whole array and returns the index of the last equal cell, or -1 when none
        /// matches.
        /// </summary>
        private static int findIndexOfMapcellIn1DMapcells(IMapcell[] mapcells, IMapcell cell)
        {
            int index = -1;
            for (int i = 0; i < mapcells.Length; i++)
            {
                if (mapcells[i].Equals(cell))
                {
                    index = i;
                }
            }
            return index;
        }

    }
}
