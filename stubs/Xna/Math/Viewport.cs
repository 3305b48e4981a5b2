// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.Viewport (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework.Graphics
{
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
