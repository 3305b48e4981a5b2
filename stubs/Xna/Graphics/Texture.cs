// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.Texture, Texture2D and TextureCube (see README.md): only what the project calls.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }
    }

    /// <summary>Keeps its pixels (level 0 only) as 8-bit R, G, B, A whatever the format.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, ResourceUsage usage, SurfaceFormat format)
            : this(graphicsDevice, new Surface(width, height), format)
        {
        }

        internal Texture2D(GraphicsDevice graphicsDevice, Surface surface, SurfaceFormat format)
            : base(graphicsDevice)
        {
            this.Surface = surface;
            this.Format = format;
        }

        internal Surface Surface { get; }

        public int Width => this.Surface.Width;

        public int Height => this.Surface.Height;

        public SurfaceFormat Format { get; }

        /// <summary>Takes Color[] pixels, row by row from the top.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            Color[] pixels = data as Color[];
            if (pixels == null)
            {
                throw new NotSupportedException("The stand-in Texture2D takes Color data only.");
            }
            this.Surface.SetPixels(pixels);
        }

        /// <summary>Gives Color[] pixels, or float[] red channels (0..1) for single-channel use.</summary>
        public void GetData<T>(T[] data) where T : struct
        {
            Color[] pixels = this.Surface.GetPixels();
            if (data is Color[])
            {
                Array.Copy(pixels, data, Math.Min(pixels.Length, data.Length));
            }
            else if (data is float[])
            {
                float[] values = data as float[];
                for (int i = 0; i < Math.Min(pixels.Length, values.Length); i++)
                {
                    values[i] = pixels[i].R / 255f;
                }
            }
            else
            {
                throw new NotSupportedException("The stand-in Texture2D gives Color or float data only.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.Surface.Dispose();
        }
    }

    /// <summary>Holds no pixels.</summary>
    public class TextureCube : Texture
    {
        internal TextureCube(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }
    }
}
