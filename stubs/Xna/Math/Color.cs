// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.Color (see README.md): only what the project calls.
// PackedValue holds A, R, G, B from the high byte down.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private uint packedValue;

        private Color(uint argb)
        {
            this.packedValue = argb;
        }

        /// <summary>
        /// Internal in this stub, while XNA's constructor that takes r, g, b and a bytes is public.
        /// </summary>
        internal Color(byte r, byte g, byte b, byte a) : this((uint)a << 24 | (uint)r << 16 | (uint)g << 8 | b)
        {
        }

        public Color(Vector3 rgb) : this(new Vector4(rgb, 1f))
        {
        }

        public Color(Vector4 rgba)
        {
            this.packedValue = (uint)Pack(rgba.W) << 24 | (uint)Pack(rgba.X) << 16 | (uint)Pack(rgba.Y) << 8 | Pack(rgba.Z);
        }

        public uint PackedValue
        {
            get { return this.packedValue; }
            set { this.packedValue = value; }
        }

        public byte A => (byte)(this.packedValue >> 24);
        public byte R => (byte)(this.packedValue >> 16);
        public byte G => (byte)(this.packedValue >> 8);
        public byte B => (byte)this.packedValue;

        public static Color Black => new Color(0xFF000000);
        public static Color CornflowerBlue => new Color(0xFF6495ED);
        public static Color Gray => new Color(0xFF808080);
        public static Color Green => new Color(0xFF008000);
        public static Color Orange => new Color(0xFFFFA500);
        public static Color Red => new Color(0xFFFF0000);
        public static Color White => new Color(0xFFFFFFFF);
        public static Color Yellow => new Color(0xFFFFFF00);

        public Vector4 ToVector4() => new Vector4(this.R / 255f, this.G / 255f, this.B / 255f, this.A / 255f);

        public static bool operator ==(Color a, Color b) => a.packedValue == b.packedValue;
        public static bool operator !=(Color a, Color b) => a.packedValue != b.packedValue;

        public bool Equals(Color other) => this.packedValue == other.packedValue;
        public override bool Equals(object obj) => obj is Color && this.Equals((Color)obj);
        public override int GetHashCode() => this.packedValue.GetHashCode();

        private static byte Pack(float value) => (byte)(Math.Max(0f, Math.Min(1f, value)) * 255f + 0.5f);
    }
}
