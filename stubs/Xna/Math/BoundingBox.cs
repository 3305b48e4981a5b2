// Stand-in for XNA 1.0's Microsoft.Xna.Framework.BoundingBox (see README.md): only what the project calls.
// Touching counts as intersecting; corners run (Min.X, Max.Y, Max.Z) clockwise round the Max.Z
// face, then likewise round the Min.Z face.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        public const int CornerCount = 8;

        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max)
        {
            this.Min = min;
            this.Max = max;
        }

        public Vector3[] GetCorners()
        {
            Vector3[] corners = new Vector3[8];
            this.GetCorners(corners);
            return corners;
        }

        public void GetCorners(Vector3[] corners)
        {
            if (corners == null)
                throw new ArgumentNullException(nameof(corners));
            if (corners.Length < 8)
                throw new ArgumentOutOfRangeException(nameof(corners));
            corners[0] = new Vector3(this.Min.X, this.Max.Y, this.Max.Z);
            corners[1] = new Vector3(this.Max.X, this.Max.Y, this.Max.Z);
            corners[2] = new Vector3(this.Max.X, this.Min.Y, this.Max.Z);
            corners[3] = new Vector3(this.Min.X, this.Min.Y, this.Max.Z);
            corners[4] = new Vector3(this.Min.X, this.Max.Y, this.Min.Z);
            corners[5] = new Vector3(this.Max.X, this.Max.Y, this.Min.Z);
            corners[6] = new Vector3(this.Max.X, this.Min.Y, this.Min.Z);
            corners[7] = new Vector3(this.Min.X, this.Min.Y, this.Min.Z);
        }

        public static BoundingBox CreateFromPoints(IEnumerable<Vector3> points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));
            Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);
            bool any = false;
            foreach (Vector3 p in points)
            {
                min = new Vector3(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
                max = new Vector3(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
                any = true;
            }
            if (!any)
                throw new ArgumentException("At least one point is needed.", nameof(points));
            return new BoundingBox(min, max);
        }

        public static BoundingBox CreateFromSphere(BoundingSphere sphere)
        {
            Vector3 r = new Vector3(sphere.Radius);
            return new BoundingBox(sphere.Center - r, sphere.Center + r);
        }

        public static BoundingBox CreateMerged(BoundingBox a, BoundingBox b)
        {
            return new BoundingBox(
                new Vector3(Math.Min(a.Min.X, b.Min.X), Math.Min(a.Min.Y, b.Min.Y), Math.Min(a.Min.Z, b.Min.Z)),
                new Vector3(Math.Max(a.Max.X, b.Max.X), Math.Max(a.Max.Y, b.Max.Y), Math.Max(a.Max.Z, b.Max.Z)));
        }

        public static void CreateMerged(ref BoundingBox a, ref BoundingBox b, out BoundingBox result)
        {
            result = CreateMerged(a, b);
        }

        public ContainmentType Contains(Vector3 point)
        {
            return point.X >= this.Min.X && point.X <= this.Max.X
                && point.Y >= this.Min.Y && point.Y <= this.Max.Y
                && point.Z >= this.Min.Z && point.Z <= this.Max.Z
                ? ContainmentType.Contains : ContainmentType.Disjoint;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            if (!this.Intersects(box))
                return ContainmentType.Disjoint;
            return this.Contains(box.Min) == ContainmentType.Contains && this.Contains(box.Max) == ContainmentType.Contains
                ? ContainmentType.Contains : ContainmentType.Intersects;
        }

        public bool Intersects(BoundingBox box)
        {
            return this.Max.X >= box.Min.X && this.Min.X <= box.Max.X
                && this.Max.Y >= box.Min.Y && this.Min.Y <= box.Max.Y
                && this.Max.Z >= box.Min.Z && this.Min.Z <= box.Max.Z;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            Vector3 c = sphere.Center;
            Vector3 closest = new Vector3(
                Math.Max(this.Min.X, Math.Min(c.X, this.Max.X)),
                Math.Max(this.Min.Y, Math.Min(c.Y, this.Max.Y)),
                Math.Max(this.Min.Z, Math.Min(c.Z, this.Max.Z)));
            return (closest - c).LengthSquared() <= sphere.Radius * sphere.Radius;
        }

        public bool Intersects(BoundingFrustum frustum) => frustum.Intersects(this);

        public static bool operator ==(BoundingBox a, BoundingBox b) => a.Equals(b);
        public static bool operator !=(BoundingBox a, BoundingBox b) => !a.Equals(b);

        public bool Equals(BoundingBox other) => this.Min == other.Min && this.Max == other.Max;
        public override bool Equals(object obj) => obj is BoundingBox && this.Equals((BoundingBox)obj);
        public override int GetHashCode() => this.Min.GetHashCode() ^ this.Max.GetHashCode() * 397;
    }
}
