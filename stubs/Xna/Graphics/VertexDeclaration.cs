// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.VertexDeclaration, VertexElement, VertexPositionColor and VertexPositionTexture (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(graphicsDevice)
        {
            if (elements == null)
            {
                throw new System.ArgumentNullException("elements");
            }
            this.elements = (VertexElement[])elements.Clone();
        }

        public VertexElement[] GetVertexElements() => (VertexElement[])this.elements.Clone();
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            this.Stream = stream;
            this.Offset = offset;
            this.VertexElementFormat = elementFormat;
            this.VertexElementMethod = elementMethod;
            this.VertexElementUsage = elementUsage;
            this.UsageIndex = usageIndex;
        }

        public short Stream { get; set; }

        public short Offset { get; set; }

        public VertexElementFormat VertexElementFormat { get; set; }

        public VertexElementMethod VertexElementMethod { get; set; }

        public VertexElementUsage VertexElementUsage { get; set; }

        public byte UsageIndex { get; set; }
    }

    public struct VertexPositionTexture
    {
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };

        public static int SizeInBytes => 20;

        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            this.Position = position;
            this.TextureCoordinate = textureCoordinate;
        }
    }

    public struct VertexPositionColor
    {
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };

        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color)
        {
            this.Position = position;
            this.Color = color;
        }
    }
}
