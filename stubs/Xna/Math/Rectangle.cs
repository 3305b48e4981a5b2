// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Rectangle (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework
{
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public int Left => this.X;
        public int Right => this.X + this.Width;
        public int Top => this.Y;
        public int Bottom => this.Y + this.Height;
    }
}
