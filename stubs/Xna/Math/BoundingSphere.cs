// Stand-in for XNA 1.0's Microsoft.Xna.Framework.BoundingSphere (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework
{
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            this.Center = center;
            this.Radius = radius;
        }

        public bool Intersects(BoundingBox box) => box.Intersects(this);

        public bool Intersects(BoundingSphere sphere)
        {
            float r = this.Radius + sphere.Radius;
            return (this.Center - sphere.Center).LengthSquared() <= r * r;
        }

        public bool Intersects(BoundingFrustum frustum) => frustum.Intersects(this);
    }
}
