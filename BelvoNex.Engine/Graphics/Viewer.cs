namespace BelvoNex.Engine.Graphics
{
    using Microsoft.Xna.Framework;
    using BelvoNex.Engine.Utils;

    /// <summary>
    /// Base class for all viewers.
    /// </summary>
    public abstract class Viewer
    {
        /// <summary>
        /// Viewer's view matrix.
        /// </summary>
        private Matrix viewMatrix;

        /// <summary>
        /// Viewer's projection matrix.
        /// </summary>
        private Matrix projectionMatrix;

        /// <summary>
        /// Viewer's frustum.
        /// </summary>
        private BoundingFrustum frustum = new BoundingFrustum(Matrix.Identity);

        /// <summary>
        /// Viewer's position.
        /// </summary>
        private Vector3 position;

        /// <summary>
        /// Initializes a new instance of <see cref="Viewer"/>.
        /// </summary>
        protected Viewer()
        {
        }

        /// <summary>
        /// Gets or sets view matrix.
        /// </summary>
        public Matrix ViewMatrix
        {
            get
            {
                return this.viewMatrix;
            }
            
            protected set
            {
                this.viewMatrix = value;
                // Every matrix change rebuilds the frustum and position, so the two stay
                // consistent with the latest view and projection.
                this.RecalculateData();
            }
        }

        /// <summary>
        /// Gets or sets projection matrix.
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get
            {
                return this.projectionMatrix;
            }
            
            set
            {
                this.projectionMatrix = value;
                // Setting view then projection runs the recalculation twice; the first pass
                // combines the new view with the old projection.
                this.RecalculateData();
            }
        }

        /// <summary>
        /// Gets viewer's position.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return this.position;
            }
        }

        /// <summary>
        /// Recalculates viewer's data that is dependent on view and projection matrix.
        /// </summary>
        private void RecalculateData()
        {
            // Set frustum matrix
            this.frustum.Matrix = this.viewMatrix * this.projectionMatrix;

            // Calculate position
            Matrix invertedMatrix = Matrix.Invert(Matrix.Transpose(this.ViewMatrix));
            // The inverted view matrix is the camera's world transform; transposing first moves
            // its translation into the fourth column, read here as M14, M24 and M34.
            this.position = new Vector3(invertedMatrix.M14, invertedMatrix.M24, invertedMatrix.M34);
        }

        /// <summary>
        /// Gets view frustum of viewer.
        /// </summary>
        public BoundingFrustum Frustum
        {
            get
            {
                return this.frustum;
            }
        }
    }
}
