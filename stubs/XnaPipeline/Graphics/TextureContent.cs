// Stand-in for XNA 1.0's TextureContent (see README.md): an RGBA image and its mipmap chain.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public class TextureContent : ContentItem
    {
        internal TextureContent(int width, int height, byte[] pixels)
        {
            this.Width = width;
            this.Height = height;
            this.Mipmaps.Add(pixels);
        }

        internal int Width { get; }
        internal int Height { get; }

        /// <summary>R, G, B, A bytes per texel, top row first; level 0 is the full image, each next level half the size.</summary>
        internal List<byte[]> Mipmaps { get; } = new List<byte[]>();

        /// <summary>Builds the chain down to 1x1, each texel the mean of the 2x2 texels above it.</summary>
        public void GenerateMipmaps(bool overwriteExistingMipmaps)
        {
            if (this.Mipmaps.Count > 1 && !overwriteExistingMipmaps)
                return;

            this.Mipmaps.RemoveRange(1, this.Mipmaps.Count - 1);
            int width = this.Width, height = this.Height;
            while (width > 1 || height > 1)
            {
                byte[] source = this.Mipmaps[this.Mipmaps.Count - 1];
                int w = Math.Max(1, width / 2), h = Math.Max(1, height / 2);
                byte[] level = new byte[w * h * 4];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        for (int c = 0; c < 4; c++)
                        {
                            // A side of 1 pairs each texel with itself; the last row or column of an odd side is left out.
                            int x0 = 2 * x, x1 = Math.Min(2 * x + 1, width - 1), y0 = 2 * y, y1 = Math.Min(2 * y + 1, height - 1);
                            int sum = source[(y0 * width + x0) * 4 + c] + source[(y0 * width + x1) * 4 + c]
                                + source[(y1 * width + x0) * 4 + c] + source[(y1 * width + x1) * 4 + c];
                            level[(y * w + x) * 4 + c] = (byte)((sum + 2) / 4);
                        }
                this.Mipmaps.Add(level);
                width = w;
                height = h;
            }
        }
    }
}
