/*
 * Helper math for XNA bounding boxes, vectors and screen projection. TransformBoundingBox sends a
 * box's eight corners through a matrix, using one static buffer guarded by a lock, and fits a new
 * axis-aligned box around the results; the by-value overload just wraps the ref version.
 * CalculateScissorRectangle projects world points with a view-projection matrix, boxes them in
 * normalized viewport space, scales that box to pixels and clips it to the viewport.
 * GetUpVectorForDirection supplies an up vector that is not parallel to a given direction, which
 * Spot uses when it builds its look-at matrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Utils {
    public static class MathUtils {
        /// <summary>
        /// Scratch buffer shared by every TransformBoundingBox call; the lock in that method stops
        /// concurrent callers from overwriting each other's corners.
        /// </summary>
        private static Vector3[] corners = new Vector3[BoundingBox.CornerCount];

        public static BoundingBox TransformBoundingBox( BoundingBox box,
                                                        Matrix transformation) {
            BoundingBox result;
            TransformBoundingBox(ref box, ref transformation, out result);
            return result;
        }

        /// <summary>
        /// The result encloses the transformed corners, so under rotation it is usually larger than
        /// the source box: a unit cube rotated 45° about Y grows to about 1.41 wide in X and Z.
        /// </summary>
        public static void TransformBoundingBox( ref BoundingBox box,
                                                 ref Matrix transformation,
                                                 out BoundingBox result) {
            lock (corners) {
                box.GetCorners(corners);
                for (int i = 0; i < BoundingBox.CornerCount; i++)
                    corners[i] = Vector3.Transform(corners[i], transformation);

                result = BoundingBox.CreateFromPoints(corners);
            }
        }

        /// <summary>
        /// Origin becomes Min and origin + size becomes Max, so a negative size component leaves
        /// that Max below Min.
        /// </summary>
        public static BoundingBox CreateBoundingBox( Vector3 origin,
                                                     Vector3 size) {
            return new BoundingBox(origin, origin + size);
        }

        public static Vector3 GetBoundingBoxCenter(BoundingBox box) {
            return 0.5f * (box.Max + box.Min);
        }

        public static Vector3 GetUpVectorForDirection(Vector3 direction) {
            if (direction.LengthSquared() < float.Epsilon) {
                throw new ArgumentException( "Direction should have positive length.",
                                             "direction");
            }

            // A near-zero cross product means the direction is parallel to Vector3.Up, as (0, -5,
            // 0) is, so Backward is returned instead to keep a look-at basis well defined.
            if (Vector3.Cross(direction, Vector3.Up).LengthSquared() <
                    float.Epsilon) {
                return Vector3.Backward;
            }
            return Vector3.Up;
        }

        public static Vector2 Min(Vector2 a, Vector2 b) {
            return new Vector2( Math.Min(a.X, b.X),
                                Math.Min(a.Y, b.Y));
        }

        public static Vector3 Min(Vector3 a, Vector3 b) {
            return new Vector3( Math.Min(a.X, b.X),
                                Math.Min(a.Y, b.Y),
                                Math.Min(a.Z, b.Z));
        }

        public static Vector2 Max(Vector2 a, Vector2 b) {
            return new Vector2( Math.Max(a.X, b.X),
                                Math.Max(a.Y, b.Y));
        }

        public static Vector3 Max(Vector3 a, Vector3 b) {
            return new Vector3( Math.Max(a.X, b.X),
                                Math.Max(a.Y, b.Y),
                                Math.Max(a.Z, b.Z));
        }

        public static Rectangle CalculateScissorRectangle(
                                                    Vector3[] worldSpacePoints,
                                                    Matrix viewProjectionMatrix,
                                                    Viewport viewport) {
            Vector3[] projectedPoints = new Vector3[worldSpacePoints.Length];
            for (int i = 0; i < projectedPoints.Length; i++) {
                Vector4 clipSpacePoint = Vector4.Transform(worldSpacePoints[i],
                                                 viewProjectionMatrix);
                // Maps clip space to 0..1 viewport coordinates with Y flipped: x = 0.5 + 0.5·X/W
                // and y = 0.5 − 0.5·Y/W, so X = W gives 1 (right edge) and Y = W gives 0 (top); Z
                // is dropped.
                projectedPoints[i]
                    = new Vector3(0.5f, 0.5f, 0.0f)
                        + new
                            Vector3(clipSpacePoint.X, clipSpacePoint.Y, 0.0f)
                        * new Vector3(0.5f, -0.5f, 0.0f) / clipSpacePoint.W;
            }

            BoundingBox screenSpaceBox =
                BoundingBox.CreateFromPoints(projectedPoints);
            // Scales the normalized box to pixels and offsets it by the viewport origin; the int
            // casts truncate, so Min.X = 0.2501 on an 800-wide viewport gives 200.
            Rectangle result = new Rectangle(
                viewport.X + (int) (screenSpaceBox.Min.X * viewport.Width),
                viewport.Y + (int) (screenSpaceBox.Min.Y * viewport.Height),
                (int) ((screenSpaceBox.Max.X - screenSpaceBox.Min.X)
                        * viewport.Width),
                (int) ((screenSpaceBox.Max.Y - screenSpaceBox.Min.Y)
                        * viewport.Height));

            // Clips the rectangle to the viewport: both edges are clamped, so the size shrinks by
            // what lies outside on either side (to nothing when all of it does).
            int right = Math.Min(result.Right, viewport.X + viewport.Width);
            int bottom = Math.Min(result.Bottom, viewport.Y + viewport.Height);
            result.X = Math.Max(result.X, viewport.X);
            result.Y = Math.Max(result.Y, viewport.Y);

            // Example: for a viewport spanning 0..800 and a box with X = -50 and Width = 100,
            // right is 50, X becomes 0 and Width becomes 50.
            result.Width = Math.Max(right - result.X, 0);
            result.Height = Math.Max(bottom - result.Y, 0);

            return result;
        }
    }
}
