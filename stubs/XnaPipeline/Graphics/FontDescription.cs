// Stand-in for XNA 1.0's FontDescription (see README.md): the font a .spritefont file names.
using System.Drawing;

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public class FontDescription : ContentItem
    {
        public string FontName { get; set; }

        /// <summary>In points.</summary>
        public float Size { get; set; }

        /// <summary>Extra pixels between characters; read from the file, not used.</summary>
        public float Spacing { get; set; }

        public FontStyle Style { get; set; }
    }
}
