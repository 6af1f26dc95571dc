// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D), a Windows-only renderer that is not rebuilt here.
// It holds only what Informatik3 uses: a Mesh to hand to the View's meshes, and a Material with its diffuse colour.
// Nothing is rendered by it; the client's window paints the meshes itself in 2D.
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// Stand-in for a Direct3D mesh: an empty shape that a View mesh carries.
    /// </summary>
    public class Mesh
    {
    }

    /// <summary>
    /// Stand-in for a Direct3D material: only its diffuse colour.
    /// </summary>
    public struct Material
    {
        /// <summary>
        /// The colour of the material.
        /// </summary>
        public Color Diffuse { get; set; }
    }
}
