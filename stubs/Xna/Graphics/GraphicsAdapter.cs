// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.GraphicsAdapter (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class GraphicsAdapter
    {
        private GraphicsAdapter()
        {
        }

        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();

        public string Description => "BelvoNex XNA stand-in (draws no 3D)";
    }
}
