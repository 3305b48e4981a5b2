// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Vector3 (see README.md): only what the project calls.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public Vector3(float value) : this(value, value, value)
        {
        }

        public static Vector3 Zero => new Vector3();
        public static Vector3 One => new Vector3(1f);
        public static Vector3 UnitX => new Vector3(1f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 Up => new Vector3(0f, 1f, 0f);
        public static Vector3 Down => new Vector3(0f, -1f, 0f);
        public static Vector3 Right => new Vector3(1f, 0f, 0f);
        /// <summary>Right-handed: forward is -Z.</summary>
        public static Vector3 Forward => new Vector3(0f, 0f, -1f);
        public static Vector3 Backward => new Vector3(0f, 0f, 1f);

        public float LengthSquared() => this.X * this.X + this.Y * this.Y + this.Z * this.Z;

        public float Length() => (float)Math.Sqrt(this.LengthSquared());

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Vector3 Normalize(Vector3 v) => v / v.Length();

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary>(x, y, z, 1) * m, without a divide by w.</summary>
        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            Vector4 r = Vector4.Transform(v, m);
            return new Vector3(r.X, r.Y, r.Z);
        }

        /// <summary>(x, y, z, 0) * m: translation is ignored.</summary>
        public static Vector3 TransformNormal(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.X, -v.Y, -v.Z);
        public static Vector3 operator *(Vector3 a, Vector3 b) => new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator *(float s, Vector3 v) => v * s;
        public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public bool Equals(Vector3 other) => this.X == other.X && this.Y == other.Y && this.Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 && this.Equals((Vector3)obj);
        public override int GetHashCode() => this.X.GetHashCode() ^ this.Y.GetHashCode() * 397 ^ this.Z.GetHashCode() * 7919;
    }
}
