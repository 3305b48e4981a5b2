using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Graphics
{
    /// <summary>
    /// Interface of debug visualizer.
    /// </summary>
    public interface IDebugVisualizerService
    {
        /// <summary>
        /// Gets or sets current view.
        /// </summary>
        ViewRepresentation View { get; set; }

        /// <summary>
        /// Draw line from given start position to end position.
        /// </summary>
        /// <param name="in_vStart">Start position of line.</param>
        /// <param name="in_vEnd">End position of line.</param>
        void DrawLine(Vector3 in_vStart, Vector3 in_vEnd, Color in_Color);

        /// <summary>
        /// Draw BoundingBox.
        /// </summary>
        /// <param name="in_BBox">Bounding box to draw.</param>
        /// <param name="in_mWorldTransform">Transformation of bounding box.</param>
        /// <param name="in_Color">Color of box.</param>
        void DrawBoundingBox(BoundingBox in_BBox, Matrix in_mWorldTransform, Color in_Color);

        /// <summary>
        /// Draw BoundingSphere.
        /// </summary>
        /// <param name="in_Sphere">Sphere object.</param>
        /// <param name="in_mWorldTransform">Transformation of sphere.</param>
        /// <param name="in_Color">Color of sphere.</param>
        /// <param name="in_bWireframe">Draw sphere in wireframe mode.</param>
        void DrawBoundingSphere(BoundingSphere in_Sphere, Matrix in_mWorldTransform, Color in_Color, bool in_bWireframe);

        /// <summary>
        /// Draw BoundingFrustum.
        /// </summary>
        /// <param name="in_Frustum">Frustum object.</param>
        /// <param name="in_mWorldTransform">Transformation of frustum.</param>
        /// <param name="in_Color">Color of frustum.</param>
        void DrawBoundingFrustum(BoundingFrustum in_Frustum, Matrix in_mWorldTransform, Color in_Color);
    }
}
