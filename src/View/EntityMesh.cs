/*
 * Wraps a Direct3D mesh and material for one movable entity, together with a non-negative grid
 * position and an object id. The constructor and both position setters reject negative coordinates
 * by throwing, so the stored position is always zero or greater. Only the position changes after
 * construction; mesh, material and id stay fixed.
 */
using Microsoft.DirectX.Direct3D;

namespace Informatik3.View
{
    class EntityMesh
    {
        private readonly Mesh theMesh;
        private readonly Material theMaterial;
        /// <summary>
        /// Holds x at index 0 and y at index 1.
        /// </summary>
        private int[] meshPos;
        private readonly int objId;

        public EntityMesh(Mesh m, Material mat, int xPos, int yPos, int id)
        {
            // Both checks run before any field is assigned, so a rejected call leaves no partly
            // built object; the id is stored without a check, so duplicate ids are not caught
            // here.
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
            meshPos = new int[] { xPos, yPos };
            this.objId = id;
        }

        public int ObjectId
        {
            get
            {
                return this.objId;
            }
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
                return theMaterial;
            }
        }

        public int XPosition
        {
            get
            {
                return meshPos[0];
            }
            set
            {
                // Zero is accepted; for example, setting -1 throws and leaves the previous x
                // unchanged.
                if (value >= 0)
                {
                    meshPos[0] = value;
                }
                else
                {
                    throw new System.Exception("The new position for the EntityMesh was invalid!");
                }
            }
        }

        public int YPosition
        {
            get
            {
                return meshPos[1];
            }
            set
            {
                // Same rule as XPosition, applied to index 1.
                if (value >= 0)
                {
                    meshPos[1] = value;
                }
                else
                {
                    throw new System.Exception("The new position for the EntityMesh was invalid!");
                }
            }
        }
    }
}
