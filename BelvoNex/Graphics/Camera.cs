using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Graphics
{
    /// <summary>
    /// Camera
    /// </summary>
    public sealed class Camera : ViewRepresentation
    {
        #region Private fields

        /// <summary>
        /// Angles (in radians)
        /// </summary>
        private Vector2 m_vAngles;

        /// <summary>
        /// Field of view angle (in radians)
        /// </summary>
        private float m_fFOV; 

        /// <summary>
        /// Aspect (i.e. 4 / 3)
        /// </summary>
        private float m_fAspect;

        /// <summary>
        /// Near clipping plane
        /// </summary>
        private float m_fNearPlane;

        /// <summary>
        /// Far clipping plane
        /// </summary>
        private float m_fFarPlane;

        #endregion

        #region Private methods

        /// <summary>
        /// View space is forward.
        /// </summary>
        private Vector3 m_vTransformedView;

        /// <summary>
        /// 'Right' for camera space
        /// </summary>
        private Vector3 m_vTransformedRight;

        /// <summary>
        /// Calculates view and projection transforms from internal parameters
        /// </summary>
        private void CalculateTransform()
        {
            // Transform 'forward' and 'right' directions using X- and Y-parts
            m_vTransformedView = Vector3.TransformNormal(
                Vector3.Forward,
                Matrix.CreateRotationX(m_vAngles.X) * Matrix.CreateRotationY(m_vAngles.Y));
            // Both directions use the same rotation, pitch about X and then yaw about Y, so yaw
            // always turns around the world Y axis and the two directions stay perpendicular.
            m_vTransformedRight = Vector3.TransformNormal(
                Vector3.Right,
                Matrix.CreateRotationX(m_vAngles.X) * Matrix.CreateRotationY(m_vAngles.Y));

            // Calculate 'up' direction
            Vector3 vTransformedUp = Vector3.Cross(m_vTransformedRight, m_vTransformedView);

            // Calculate view transform
            ViewTransform = Matrix.CreateLookAt(
                ViewerPosition,
                ViewerPosition + m_vTransformedView,
                vTransformedUp);

            // Calculate projection transform
            ProjectionTransform = Matrix.CreatePerspectiveFieldOfView(
                m_fFOV,
                m_fAspect,
                m_fNearPlane,
                m_fFarPlane);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Move in/out along current view
        /// </summary>
        /// <param name="in_fDistance"></param>
        public void Move(float in_fDistance)
        {            
            // Update position in "forward" direction
            ViewerPosition += m_vTransformedView * in_fDistance;

            // Recalculate transform
            CalculateTransform();
        }

        /// <summary>
        /// Rotation around X
        /// </summary>
        /// <param name="in_fDeltaAngle"></param>
        public void RotateX(float in_fDeltaAngle)
        {
            // Add X angle
            m_vAngles.X += in_fDeltaAngle;

            // prevent overflows: 0..2pi
            if (m_vAngles.X < 0) m_vAngles.X += MathHelper.TwoPi;
            // A single wrap keeps the angle in 0..2pi only while each delta stays within plus or
            // minus 2pi.
            if (m_vAngles.X > MathHelper.TwoPi) m_vAngles.X -= MathHelper.TwoPi;

            // Recalculate transform
            CalculateTransform();
        }

        /// <summary>
        /// Rotation around Y
        /// </summary>
        /// <param name="in_fDeltaAngle"></param>
        public void RotateY(float in_fDeltaAngle)
        {
            // Add Y angle
            m_vAngles.Y += in_fDeltaAngle;

            // prevent overflows: 0..2pi
            if (m_vAngles.Y < 0) m_vAngles.Y += MathHelper.TwoPi;
            // As with X, one wrap is enough only for deltas within plus or minus 2pi.
            if (m_vAngles.Y > MathHelper.TwoPi) m_vAngles.Y -= MathHelper.TwoPi;

            // Recalculate transform
            CalculateTransform();
        }

        /// <summary>
        /// Strafe +right -left
        /// </summary>
        /// <param name="in_fDistance"></param>
        public void Strafe(float in_fDistance)
        {
            // Update position in "right" direction
            ViewerPosition += m_vTransformedRight * in_fDistance;

            // Recalculate transform
            CalculateTransform();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Angles
        /// </summary>
        public Vector2 Angles
        {
            get { return m_vAngles; }
            set
            {
                // Assigned as given, with no wrap into 0..2pi. Move and Strafe use the directions
                // recomputed here.
                m_vAngles = value;

                // Recalculate transform
                CalculateTransform();
            }
        }

        /// <summary>
        /// Position
        /// </summary>
        public Vector3 Position
        {
            get { return ViewerPosition; }
            set
            {
                // Changing the position needs a full recompute, because the look-at target is
                // derived from it.
                ViewerPosition = value;
                
                // Recalculate transform
                CalculateTransform();
            }
        }

        /// <summary>
        /// FOV angle (in rads)
        /// </summary>
        public float FOV
        {
            get { return m_fFOV; }
            set
            {
                // The FOV is in radians. The default constructor uses Pi / 3, that is 60 degrees.
                m_fFOV = value;

                // Recalculate transform
                CalculateTransform();
            }
        }

        /// <summary>
        /// W/h aspect
        /// </summary>
        public float Aspect
        {
            get { return m_fAspect; }
            set
            {
                m_fAspect = value;

                // Recalculate transform
                CalculateTransform();
            }
        }

        /// <summary>
        /// Near plane distance
        /// </summary>
        public float NearPlane
        {
            get { return m_fNearPlane; }
            set
            {
                // The near plane is passed straight to CreatePerspectiveFieldOfView, which expects
                // 0 < near < far.
                m_fNearPlane = value;

                // Recalculate transform
                CalculateTransform();
            }
        }

        /// <summary>
        /// Far clipping plane distance
        /// </summary>
        public float FarPlane
        {
            get { return m_fFarPlane; }
            set
            {
                m_fFarPlane = value;

                // Recalculate transform
                CalculateTransform();
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor
        /// </summary>
        public Camera() :
            this(
                Vector3.Zero,
                Vector2.Zero,
                MathHelper.Pi / 3,
                4.0f / 3.0f,
                0.1f,
                10.0f)
        { }

        /// <summary>
        /// Complete constructor
        /// </summary>
        /// <param name="in_vPos">Position</param>
        /// <param name="in_vAngles">(rad) X, Y</param>
        /// <param name="in_fFOV">(rad)</param>
        /// <param name="in_fAspect">W/h</param>
        /// <param name="in_fNearPlane">Near view plane</param>
        /// <param name="in_fFarPlane">Far view plane</param>
        public Camera(Vector3 in_vPos,
            Vector2 in_vAngles,                
            float in_fFOV,
            float in_fAspect,
            float in_fNearPlane,
            float in_fFarPlane)
        {
            // Just copy parameters
            ViewerPosition = in_vPos;
            // All fields must be set before CalculateTransform, because it reads every one of
            // them.
            m_vAngles = in_vAngles;
            m_fFOV = in_fFOV;
            m_fAspect = in_fAspect;
            m_fNearPlane = in_fNearPlane;
            m_fFarPlane = in_fFarPlane;

            // Recalculate transform
            CalculateTransform();
        }

        #endregion
    }
}
