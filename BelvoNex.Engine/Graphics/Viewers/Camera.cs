namespace BelvoNex.Engine.Graphics.Viewers
{
    using System;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Viewer that provides simple camera motion and orientation type.
    /// </summary>
    public class Camera : Viewer
    {
        /// <summary>
        /// Camera's position.
        /// </summary>
        private Vector3 position;

        /// <summary>
        /// Camera's horizontal & vervtical orientation angles..
        /// </summary>
        private Vector2 angles;

        /// <summary>
        /// Camera's field of view.
        /// </summary>
        private float fieldOfView;

        /// <summary>
        /// Camera's aspect ratio.
        /// </summary>
        private float aspectRatio;

        /// <summary>
        /// Distance from camera to near view clipping plane.
        /// </summary>
        private float nearPlane;

        /// <summary>
        /// Distance from camera to far view clipping plane.
        /// </summary>
        private float farPlane;

        /// <summary>
        /// Camera's orientation basis vectors.
        /// </summary>
        private Vector3 transformedForward, transformedRight, transformedUp;
        
        /// <summary>
        /// Initializes a new instance of <see cref="Camera"/>.
        /// </summary>
        /// <param name="position">Starting camera position.</param>
        /// <param name="angles">Starting camera's horizontal & vervtical orientation angles.</param>
        /// <param name="fov">Starting camera's vertical field of view.</param>
        /// <param name="aspectRatio">Starting camera's aspect ratio.</param>
        /// <param name="nearPlane">Starting distance from camera to near view clipping plane.</param>
        /// <param name="farPlane">Starting distance from camera to far view clipping plane.</param>
        public Camera(Vector3 position, Vector2 angles, float fov, float aspectRatio, float nearPlane, float farPlane)
        {
            // Equal or inverted planes would make the perspective projection invalid, so they are
            // rejected here; the setters below do not repeat this check.
            if (nearPlane >= farPlane)
            {
                throw new ArgumentException("nearPlane should be less than farPlane", nameof(nearPlane));
            }

            // The perspective projection requires a strictly positive near distance.
            if (nearPlane <= 0.0F)
            {
                throw new ArgumentOutOfRangeException(nameof(nearPlane), "nearPlane should be positive");
            }

            // Initialize fields
            this.position = position;
            this.angles = angles;
            this.fieldOfView = fov;
            this.aspectRatio = aspectRatio;
            this.nearPlane = nearPlane;
            // Every field has to be set before CalculateTransform, which reads them all to build
            // the view and projection.
            this.farPlane = farPlane;

            // Get orientation basis and transformation matrices

            this.CalculateTransform();
        }
        
        /// <summary>
        /// Gets or sets the position of camera.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return this.position;
            }
            
            set
            {
                this.position = value;
                // Each setter rebuilds the basis, the view, the projection and the frustum, even
                // when only one of them depends on the changed value.
                this.CalculateTransform();
            }
        }

        /// <summary>
        /// Gets or sets the horizontal & vervtical orientation angles of camera.
        /// </summary>
        public Vector2 Angles
        {
            get
            {
                return this.angles;
            }
            
            set
            {
                this.angles = value;
                this.CalculateTransform();
            }
        }
        
        /// <summary>
        /// Gets or sets the field of view of camera.
        /// </summary>
        public float FieldOfView
        {
            get
            {
                return this.fieldOfView;
            }

            set
            {
                this.fieldOfView = value;
                this.CalculateTransform();
            }
        }
        
        /// <summary>
        /// Gets or sets the aspect ratio of camera.
        /// </summary>
        public float AspectRatio
        {
            get
            {
                return this.aspectRatio;
            }

            set
            {
                this.aspectRatio = value;
                this.CalculateTransform();
            }
        }
        
        /// <summary>
        /// Gets or sets the distance from camera to near view clipping plane.
        /// </summary>
        public float NearPlane
        {
            get
            {
                return this.nearPlane;
            }

            set
            {
                this.nearPlane = value;
                this.CalculateTransform();
            }
        }
        
        /// <summary>
        /// Gets or sets the distance from camera to far view clipping plane.
        /// </summary>
        public float FarPlane
        {
            get
            {
                return this.farPlane;
            }

            set
            {
                this.farPlane = value;
                this.CalculateTransform();
            }
        }

        /// <summary>
        /// Gets forward basis vector for camera rotation.
        /// </summary>
        public Vector3 Forward
        {
            get
            {
                // The basis vectors are always recalculated together with the view matrix, so they
                // match the current orientation.
                return this.transformedForward;
            }
        }

        /// <summary>
        /// Gets right basis vector for camera rotation.
        /// </summary>
        public Vector3 Right
        {
            get
            {
                return this.transformedRight;
            }
        }

        /// <summary>
        /// Gets up basis vector for camera rotation.
        /// </summary>
        public Vector3 Up
        {
            get
            {
                return this.transformedUp;
            }
        }

        /// <summary>
        /// Recalculates camera transformation.
        /// </summary>
        private void CalculateTransform()
        {
            // FPS-Stype Axes ZYX for non-infinite amount of rotations
            this.transformedForward = Vector3.TransformNormal(
                Vector3.Forward,
                Matrix.CreateRotationX(this.angles.X) *
                Matrix.CreateRotationY(this.angles.Y));

            // The same pitch and yaw are applied as for the forward vector, so right stays
            // perpendicular to forward.
            this.transformedRight = Vector3.TransformNormal(
                Vector3.Right,
                Matrix.CreateRotationX(this.angles.X) *
                Matrix.CreateRotationY(this.angles.Y));

            // Remove if no FPS and wish to roll the camera
            this.transformedUp = Vector3.Cross(
                transformedRight,
                transformedForward);

            // Up is derived from right and forward, so it always stays perpendicular to forward
            // and the look-at never degenerates, even when looking straight up or down.
            this.ViewMatrix = Matrix.CreateLookAt(
                this.position,
                this.position + this.transformedForward,
                this.transformedUp);
            // The projection is rebuilt on every transform change, including pure movement,
            // although it depends only on the field of view, aspect ratio and plane distances.
            this.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(this.fieldOfView, this.aspectRatio, this.nearPlane, this.farPlane);
        }

        /// <summary>
        /// Moves camera forward/backward.
        /// </summary>
        /// <param name="distance">Distance to move camera forward/backward.</param>
        public void Move(float distance)
        {
            // Moving follows the full forward vector including pitch, so moving while looking up
            // or down also changes height.
            this.position += this.transformedForward * distance;
            this.CalculateTransform();
        }

        /// <summary>
        /// Strafes camera left/right.
        /// </summary>
        /// <param name="distance">Distance to strafe camera left/right</param>
        public void Strafe(float distance)
        {
            this.position += this.transformedRight * distance;
            // Strafing follows the right vector, which pitch does not change, so strafing never
            // changes height.
            this.CalculateTransform();
        }

        /// <summary>
        /// Rotates camera around OX axis.
        /// </summary>
        /// <param name="angle">Rotation angle on radians.</param>
        public void RotateX(float angle)
        {
            this.angles.X += angle;

            // Normalize angle values
            if (this.angles.X < 0.0F)
            {
                // A single wrap keeps the angle within 0 to 2π for steps smaller than a full turn;
                // for example -0.1 becomes about 6.18.
                this.angles.X += MathHelper.TwoPi;
            }

            if (this.angles.X > MathHelper.TwoPi)
            {
                // Pitch is wrapped like yaw rather than clamped, so the camera can keep rotating
                // past vertical and turn upside down.
                this.angles.X -= MathHelper.TwoPi;
            }

            this.CalculateTransform();
        }

        /// <summary>
        /// Rotates camera around OY axis.
        /// </summary>
        /// <param name="angle">Rotation angle on radians.</param>
        public void RotateY(float angle)
        {
            this.angles.Y += angle;

            // Normalize angle values
            if (this.angles.Y < 0.0F)
            {
                this.angles.Y += MathHelper.TwoPi;
            }

            if (this.angles.Y > MathHelper.TwoPi)
            {
                this.angles.Y -= MathHelper.TwoPi;
            }

            this.CalculateTransform();
        }
    }
}
