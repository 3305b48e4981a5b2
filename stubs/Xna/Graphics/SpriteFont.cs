// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.SpriteFont (see README.md): a System.Drawing font.
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class SpriteFont
    {
        internal SpriteFont(System.Drawing.Font font)
        {
            this.Font = font;
        }

        internal System.Drawing.Font Font { get; }
    }
}
