// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.RenderTarget, RenderTarget2D and RenderTargetCube (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class RenderTarget : GraphicsResource
    {
        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height, SurfaceFormat format)
            : base(graphicsDevice)
        {
            this.Width = width;
            this.Height = height;
            this.Format = format;
        }

        public int Width { get; }

        public int Height { get; }

        public SurfaceFormat Format { get; }
    }

    /// <summary>What is cleared or sprite-drawn into the target goes straight into its texture.</summary>
    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;

        /// <summary>
        /// numberLevels is ignored: the texture keeps a single level, whatever count is asked for.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, format)
        {
            this.texture = new Texture2D(graphicsDevice, new Surface(width, height), format);
        }

        public Texture2D GetTexture() => this.texture;

        protected override void Dispose(bool disposing)
        {
            this.texture.Dispose();
        }
    }

    public class RenderTargetCube : RenderTarget
    {
        private readonly TextureCube texture;

        public RenderTargetCube(GraphicsDevice graphicsDevice, int size, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, size, size, format)
        {
            // The cube texture keeps no pixels, so anything drawn into this target cannot be read
            // back, unlike an XNA cube target.
            this.texture = new TextureCube(graphicsDevice);
        }

        public TextureCube GetTexture() => this.texture;
    }
}
