/*
 * Describes a perspective view cone from a position, a unit direction, a field-of-view angle and
 * near and far distances. The constructor and every setter call RecalculateMatrices, so the view
 * matrix, the square-aspect projection and the frustum stay in step with the fields. The Frustum
 * getter returns a single BoundingFrustum that is updated in place, so anyone holding it sees
 * later changes.
 */
using System;
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Utils {
    [Serializable]
    public class Spot {
        private Vector3 position;
        private Vector3 direction;

        private Matrix viewMatrix;
        private Matrix projectionMatrix;
        /// <summary>
        /// Created with Identity so that RecalculateMatrices can assign its Matrix from the first
        /// call onward; the object itself is never replaced.
        /// </summary>
        private BoundingFrustum frustum
            = new BoundingFrustum(Matrix.Identity);

        private float angle;
        private float minDistance;
        private float maxDistance;

        public Vector3 Position {
            get { return position; }
            set {
                position = value;
                RecalculateMatrices();
            }
        }

        public Vector3 Direction {
            get { return direction; }
            set {
                if (value.LengthSquared() < float.Epsilon) {
                    throw new ArgumentException(
                        "Given vector must have non-zero length.", "value");
                }
                // Stored normalized, so the look-at target at position + direction is always one
                // unit ahead.
                direction = Vector3.Normalize(value);
                RecalculateMatrices();
            }
        }

        public Matrix ViewMatrix {
            get { return viewMatrix; }
        }

        public Matrix ProjectionMatrix {
            get { return projectionMatrix; }
        }

        public BoundingFrustum Frustum {
            get { return frustum; }
        }

        private void RecalculateMatrices() {
            viewMatrix = Matrix.CreateLookAt(
                 position,
                 position + direction,
                 MathUtils.GetUpVectorForDirection(direction));
            // The aspect ratio is fixed at 1, which gives a square frustum whose vertical and
            // horizontal fields of view both equal angle.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                angle, 1, minDistance, maxDistance);
            frustum.Matrix = viewMatrix * projectionMatrix;
        }

        public float Angle {
            get { return angle; }
            set {
                angle = value;
                RecalculateMatrices();
            }
        }

        public float MinDistance {
            get { return minDistance; }
            set {
                // Each distance is checked only against the other's current value, so moving the
                // range wholly upward, for example from 1..10 to 20..30, requires setting
                // MaxDistance before MinDistance.
                if (value > maxDistance) {
                    throw new ArgumentException(
                        "value should be less or equals to maxDistance");
                }
                minDistance = value;
                RecalculateMatrices();
            }
        }

        public float MaxDistance {
            get { return maxDistance; }
            set {
                if (value < minDistance) {
                    throw new ArgumentException(
                        "value should be greater or equals to minDistance");
                }
                maxDistance = value;
                RecalculateMatrices();
            }
        }

        public Spot(Vector3 position,
            Vector3 direction,
            float angle,
            float minDistance,
            float maxDistance) {
            if (minDistance > maxDistance) {
                throw new ArgumentException(
                    "minDistance should be less or equals to maxDistance");
            }
            if (direction.LengthSquared() < float.Epsilon) {
                throw new ArgumentException(
                    "Given direction vector must have non-zero length.",
                    "value");
            }

            // Every field is assigned before RecalculateMatrices runs, because it reads all of
            // them.
            this.position    = position;
            this.direction   = Vector3.Normalize(direction);
            this.angle       = angle;
            this.minDistance = minDistance;
            this.maxDistance = maxDistance;

            RecalculateMatrices();
        }
    }
}
