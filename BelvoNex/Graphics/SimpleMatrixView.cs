#region Using directives
using Microsoft.Xna.Framework;
#endregion

namespace BelvoNex.Graphics
{
    /// <summary>
    /// A view given directly by its view and projection matrices.
    /// </summary>
    public sealed class SimpleMatrixView : ViewRepresentation
    {
        public SimpleMatrixView(Matrix in_mView, Matrix in_mProjection)
        {
            // The view is set before the projection, so the frustum gets built twice here and only
            // the second one is complete.
            SetViewMatrix(in_mView);
            SetProjectionMatrix(in_mProjection);
        }

        public void SetViewMatrix(Matrix in_mView)
        {
            ViewTransform  = in_mView;
            // The eye position is the translation of the inverted view matrix, which holds for
            // rotated views too.
            ViewerPosition = Matrix.Invert(in_mView).Translation;
        }

        public void SetProjectionMatrix(Matrix in_mProjection)
        {
            ProjectionTransform = in_mProjection;
        }
    }
}
