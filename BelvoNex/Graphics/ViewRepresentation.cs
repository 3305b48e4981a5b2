/*
 * Holds a view matrix and a projection matrix and keeps a BoundingFrustum built from their product
 * current. The view and projection setters rebuild the frustum on each assignment. The viewer
 * position is stored separately and is never derived here, so subclasses must set it alongside the
 * view.
 */
#region Using directives
using Microsoft.Xna.Framework;
#endregion

namespace BelvoNex.Graphics
{
    public abstract class ViewRepresentation
    {
        public Matrix ViewTransform
        {
            get { return(m_mView); }
            protected set
            {
                m_mView = value;
                CalculateFrustum();
            }
        }

        public Vector3 ViewerPosition
        {
            get { return(m_vViewerPosition); }
            protected set { m_vViewerPosition = value; }
        }

        public BoundingFrustum Frustum
        {
            get { return(m_Frustum); }
        }

        public Matrix ProjectionTransform
        {
            get { return(m_mProjection); }
            protected set
            {
                m_mProjection = value;
                CalculateFrustum();
            }
        }

        public ViewRepresentation()
        {
            // Until a subclass assigns matrices, the frustum is built from default-valued
            // matrices.
            CalculateFrustum();
        }

        private void CalculateFrustum()
        {
            // View is multiplied before projection, as XNA's row-vector convention requires.
            // Setting both matrices rebuilds the frustum twice.
            m_Frustum = new BoundingFrustum(m_mView * m_mProjection);
        }

        private Matrix m_mView;
        private Vector3 m_vViewerPosition;
        private BoundingFrustum m_Frustum;
        private Matrix m_mProjection;
    }
}
