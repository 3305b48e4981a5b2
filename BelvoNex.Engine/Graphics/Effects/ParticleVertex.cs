using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics.Effects
{
    /// <summary>
    /// Vertex of one particle (32 bytes): where and when it was born, its start velocity and four
    /// random values that the shader turns into its colour, size and rotation.
    /// </summary>
    public struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float CreationTime;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 28, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }
}
