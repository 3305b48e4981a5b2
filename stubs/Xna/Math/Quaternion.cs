// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Quaternion (see README.md): only what the project calls.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        public static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>The axis is used as given (not normalized).</summary>
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float s = (float)Math.Sin(angle * 0.5f);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle * 0.5f));
        }

        public static bool operator ==(Quaternion a, Quaternion b) => a.Equals(b);
        public static bool operator !=(Quaternion a, Quaternion b) => !a.Equals(b);

        public bool Equals(Quaternion o) => this.X == o.X && this.Y == o.Y && this.Z == o.Z && this.W == o.W;
        public override bool Equals(object obj) => obj is Quaternion && this.Equals((Quaternion)obj);
        public override int GetHashCode() => this.X.GetHashCode() ^ this.Y.GetHashCode() * 397 ^ this.Z.GetHashCode() * 7919 ^ this.W.GetHashCode() * 31;
    }
}
