namespace BelvoNex.Engine.Graphics.Viewers
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Viewer of scene that uses cusom transformation matrices.
    /// </summary>
    public class SimpleViewer : Viewer
    { 
        /// <summary>
        /// Initializes a new instance of <see cref="SimpleViewer"/>.
        /// </summary>
        /// <param name="viewMatrix">The view matrix to use.</param>
        /// <param name="projectionMatrix">The projection matrix to use.</param>
        public SimpleViewer(Matrix viewMatrix, Matrix projectionMatrix)
        {
            // The base viewer has no valid matrices until Setup runs, so the constructor sets them
            // straight away.
            this.Setup(viewMatrix, projectionMatrix);
        }

        /// <summary>
        /// Sets up viewer.
        /// </summary>
        /// <param name="viewMatrix">The view matrix to use.</param>
        /// <param name="projectionMatrix">The projection matrix to use.</param>
        public void Setup(Matrix viewMatrix, Matrix projectionMatrix)
        {
            // The view is assigned first; the frustum is only correct once the projection below
            // has been set as well.
            this.ViewMatrix = viewMatrix;
            this.ProjectionMatrix = projectionMatrix;
        }
    }
}
