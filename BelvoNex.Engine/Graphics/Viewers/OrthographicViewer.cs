/*
 * Describes an orthographic camera whose view matrix stays identity, so geometry is given directly
 * in view space. The projection is rebuilt from a rectangle and the near and far planes whenever
 * any of them is set.
 */
using System;
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics.Viewers {
    public class OrthographicViewer : Viewer {
        private Rectangle viewRect;
        private float nearPlane;
        private float farPlane;

        public Rectangle ViewRectangle {
            get {
                return viewRect;
            }
            set {
                viewRect = value;
                RecalculateMatrices();
            }
        }

        public float NearPlane {
            get {
                return nearPlane;
            }
            set {
                nearPlane = value;
                RecalculateMatrices();
            }
        }

        public float FarPlane {
            get {
                return farPlane;
            }
            set {
                farPlane = value;
                RecalculateMatrices();
            }
        }

        private void RecalculateMatrices() {
            ViewMatrix = Matrix.Identity;
            // Rectangle.Bottom is Y plus Height and goes to the bottom edge, so Y grows downward
            // as in screen pixels. For a rectangle at 0,0 of 800 by 600, x 0 maps to the left
            // edge, x 800 to the right, y 600 to the bottom and y 0 to the top.
            ProjectionMatrix = Matrix.CreateOrthographicOffCenter(viewRect.Left, viewRect.Right, viewRect.Bottom, viewRect.Top, nearPlane, farPlane);
        }

        public OrthographicViewer(Rectangle viewRect, float nearPlane, float farPlane) {
            if (nearPlane >= farPlane)
                throw new ArgumentException("nearPlane should be less than farPlane", "nearPlane");
            if (nearPlane < 0)
                throw new ArgumentOutOfRangeException("nearPlane", "nearPlane should not be negative");

            this.viewRect = viewRect;
            this.nearPlane = nearPlane;
            this.farPlane = farPlane;

            RecalculateMatrices();
        }
    }
}
