/*
 * Abstract base for lights that stores color and intensity and declares what a concrete light must
 * supply. These are overlap tests against three kinds of bounding volume, and hooks to prepare
 * shadows, render an entity lit by the light, and draw debug shapes.
 */
#region Using directives
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Graphics;
#endregion

namespace BelvoNex.World.Lighting
{
    /// <summary>
    /// Contains basics for all types of lights
    /// </summary>
    public abstract class Light
    {
        public Color Color
        {
            get { return(m_Color); }
            set { m_Color = value; }
        }

        public float Intensity
        {
            get { return(m_fIntensity); }
            set { m_fIntensity = value; }
        }

        /// <summary>
        /// The overloads let callers cull boxes, spheres or frustums that the light cannot reach
        /// before rendering them with it.
        /// </summary>
        public abstract bool IsVolumeLighted(BoundingBox in_Space);
        public abstract bool IsVolumeLighted(BoundingSphere in_Space);
        public abstract bool IsVolumeLighted(BoundingFrustum in_Space);

        protected internal abstract void RenderEntity(
            ViewRepresentation in_View,
            IRenderableEntity  in_EntityToRender
            );

        /// <summary>
        /// Receives the shadow-casting entities before RenderEntity is called for this light.
        /// </summary>
        protected internal abstract void PrepareShadowingInfo(IEnumerable<IRenderableEntity> in_aShadowCasters);
        protected internal abstract void RenderDebugInfo();

        private Color m_Color;
        private float m_fIntensity;

        /// <summary>
        /// Protected internal, so only subclasses or code in this assembly can create lights.
        /// </summary>
        protected internal Light(Color in_Color, float in_fIntensity)
        {
            Color     = in_Color;
            Intensity = in_fIntensity;
        }
    }
}
