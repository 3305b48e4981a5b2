// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.DepthStencilBuffer (see README.md): keeps its size and format only.
namespace Microsoft.Xna.Framework.Graphics
{
    public class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
            : base(graphicsDevice)
        {
            this.Width = width;
            this.Height = height;
            this.Format = format;
        }

        public int Width { get; }

        public int Height { get; }

        public DepthFormat Format { get; }
    }
}
