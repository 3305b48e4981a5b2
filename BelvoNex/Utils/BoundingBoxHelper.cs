using Microsoft.Xna.Framework;

namespace BelvoNex.Utils
{
    /// <summary>
    /// Helper extension
    /// </summary>
    public static class BoundingBoxHelper
    {
        /// <summary>
        /// Transform bounding box to the world space
        /// </summary>
        /// <param name="in_Source"></param>
        /// <param name="in_mWorld"></param>
        /// <returns></returns>
        public static BoundingBox ToWorldSpace(this BoundingBox in_Source, Matrix in_mWorld)
        {
            // Old corners
            Vector3[] aOldCorners = in_Source.GetCorners();

            // New corners
            Vector3[] aNewCorners = new Vector3[8];
            int iCounter = 0;
            foreach (Vector3 Point in aOldCorners)
            {
                // Transforming all 8 corners keeps the result enclosing the box under rotation.
                // Axis-aligned, it can be larger than the rotated box itself.
                aNewCorners[iCounter++] = Vector3.Transform(Point, in_mWorld);
            }

            // Create new box
            return BoundingBox.CreateFromPoints(aNewCorners);
        }

        /// <summary>
        /// Create bounding box from origin & size
        /// </summary>
        /// <param name="in_vOrigin"></param>
        /// <param name="in_vSize"></param>
        /// <returns></returns>
        public static BoundingBox FromOriginSize(Vector3 in_vOrigin, Vector3 in_vSize)
        {
            // The origin is the minimum corner, so min = origin and max = origin + size.
            return new BoundingBox(in_vOrigin, in_vOrigin + in_vSize);
        }
    }
}
