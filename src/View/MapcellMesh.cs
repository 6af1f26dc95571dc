/*
 * Wraps a Direct3D mesh and material for one map cell at a grid position that must be
 * non-negative. The mesh and position are fixed at construction, while the material can be
 * replaced later.
 */
using Microsoft.DirectX.Direct3D;

namespace Informatik3.View
{
    internal class MapcellMesh
    {
        private readonly Mesh theMesh;
        private Material theMaterial;
        /// <summary>
        /// Index 0 is x and index 1 is y; with no setters, the position stays as the constructor
        /// checked it.
        /// </summary>
        private readonly int[] cellPos;

        public MapcellMesh(Mesh m, Material mat, int xPos, int yPos)
        {
            if (m == null)
            {
                throw new System.Exception("The mesh for this entity is null!");
            }
            if (xPos < 0 || yPos < 0)
            {
                throw new System.Exception("The position on the map for this entity is not valid!");
            }
            theMesh = m;
            theMaterial = mat;
            cellPos = new int[] { xPos, yPos };
        }

        public Mesh Mesh
        {
            get
            {
                return theMesh;
            }
        }

        public Material Material
        {
            get
            {
                return this.theMaterial;
            }
            // The new material is stored without any check, unlike the mesh and position in the
            // constructor.
            set
            {
                this.theMaterial = value;
            }
        }

        public int XPosition
        {
            get
            {
                return cellPos[0];
            }
        }

        public int YPosition
        {
            get
            {
                return cellPos[1];
            }
        }
    }
}
