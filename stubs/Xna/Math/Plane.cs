// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Plane (see README.md): only what the project calls.
// Points p on the plane satisfy Dot(Normal, p) + D = 0.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d)
        {
            this.Normal = normal;
            this.D = d;
        }

        internal float DotCoordinate(Vector3 p) => Vector3.Dot(this.Normal, p) + this.D;
    }
}
