/*
 * Describes a position-only vertex and the element layout the graphics device reads it by.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
    /// <summary>
    /// Vertex holding a position only (12 bytes).
    /// </summary>
    public struct VertexPosition
    {
        public Vector3 Position;

        /// <summary>
        /// Single element: stream 0, byte offset 0, a Vector3 position.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0)
        };
    }
}
