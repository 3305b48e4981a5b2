// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.DepthStencilBuffer (see README.md): keeps its format only.
namespace Microsoft.Xna.Framework.Graphics
{
    public class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
            : base(graphicsDevice)
        {
            this.Format = format;
        }

        public DepthFormat Format { get; }
    }
}
