// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Vector4 (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework
{
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        public Vector4(Vector3 v, float w) : this(v.X, v.Y, v.Z, w)
        {
        }

        /// <summary>(x, y, z, 1) * m, the homogeneous result (no divide by w).</summary>
        public static Vector4 Transform(Vector3 v, Matrix m) => Transform(new Vector4(v, 1f), m);

        /// <summary>v * m.</summary>
        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }
    }
}
