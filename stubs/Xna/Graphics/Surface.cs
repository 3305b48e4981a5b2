// Part of the XNA 1.0 stand-in (see README.md): the pixels of a back buffer, render target or texture, as a System.Drawing bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A clear only records its colour; the bitmap is made and filled when something draws into
    /// it or reads it, so targets that are cleared every frame but never looked at cost nothing.
    /// </summary>
    internal sealed class Surface : IDisposable
    {
        private Bitmap bitmap;
        private Color? fill = new Color();

        public Surface(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException("width", "A surface needs a positive size.");
            }
            this.Width = width;
            this.Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public Bitmap Bitmap
        {
            get
            {
                if (this.bitmap == null)
                {
                    this.bitmap = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb);
                }
                if (this.fill.HasValue)
                {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.bitmap))
                    {
                        graphics.Clear(ToDrawing(this.fill.Value));
                    }
                    this.fill = null;
                }
                return this.bitmap;
            }
        }

        public void Clear(Color color)
        {
            this.fill = color;
        }

        /// <summary>Draws the surface, scaled to the destination and tinted by the colour, with the
        /// compositing mode the graphics has.</summary>
        public void DrawOn(System.Drawing.Graphics graphics, System.Drawing.Rectangle destination, Color tint)
        {
            if (this.fill.HasValue)
            {
                Vector4 f = this.fill.Value.ToVector4();
                Vector4 t = tint.ToVector4();
                using (SolidBrush brush = new SolidBrush(ToDrawing(new Color(new Vector4(f.X * t.X, f.Y * t.Y, f.Z * t.Z, f.W * t.W)))))
                {
                    graphics.FillRectangle(brush, destination);
                }
            }
            else if (tint == Color.White)
            {
                graphics.DrawImage(this.bitmap, destination);
            }
            else
            {
                Vector4 t = tint.ToVector4();
                ColorMatrix matrix = new ColorMatrix { Matrix00 = t.X, Matrix11 = t.Y, Matrix22 = t.Z, Matrix33 = t.W };
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    graphics.DrawImage(this.bitmap, destination, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, attributes);
                }
            }
        }

        /// <summary>Row by row from the top, as many pixels as both hold.</summary>
        public void SetPixels(Color[] pixels)
        {
            // A new bitmap: libgdiplus draws a bitmap that a Graphics has drawn into without the
            // pixels written into it later.
            this.Dispose();
            this.bitmap = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb);
            this.fill = null;
            int[] argb = new int[this.Width * this.Height];
            for (int i = 0; i < Math.Min(argb.Length, pixels.Length); i++)
            {
                argb[i] = (int)pixels[i].PackedValue;
            }
            this.Copy(argb, ImageLockMode.WriteOnly);
        }

        public Color[] GetPixels()
        {
            int[] argb = new int[this.Width * this.Height];
            this.Copy(argb, ImageLockMode.ReadOnly);
            Color[] pixels = new Color[argb.Length];
            for (int i = 0; i < argb.Length; i++)
            {
                pixels[i].PackedValue = (uint)argb[i];
            }
            return pixels;
        }

        public static System.Drawing.Color ToDrawing(Color color) => System.Drawing.Color.FromArgb((int)color.PackedValue);

        public void Dispose()
        {
            if (this.bitmap != null)
            {
                this.bitmap.Dispose();
                this.bitmap = null;
                this.fill = new Color();
            }
        }

        private void Copy(int[] argb, ImageLockMode mode)
        {
            Bitmap target = this.Bitmap;
            BitmapData data = target.LockBits(new System.Drawing.Rectangle(0, 0, this.Width, this.Height), mode, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < this.Height; y++)
                {
                    IntPtr row = data.Scan0 + y * data.Stride;
                    if (mode == ImageLockMode.ReadOnly)
                    {
                        Marshal.Copy(row, argb, y * this.Width, this.Width);
                    }
                    else
                    {
                        Marshal.Copy(argb, y * this.Width, row, this.Width);
                    }
                }
            }
            finally
            {
                target.UnlockBits(data);
            }
        }
    }
}
