// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.PresentationParameters (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework.Graphics
{
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }

        public int BackBufferHeight { get; set; }

        public SurfaceFormat BackBufferFormat { get; set; }

        public DepthFormat AutoDepthStencilFormat { get; set; }

        public bool EnableAutoDepthStencil { get; set; }
    }
}
