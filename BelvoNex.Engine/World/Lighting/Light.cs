using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.World.Entities;

namespace BelvoNex.Engine.World.Lighting
{
    /// <summary>
    /// Base abstract entity, that implements common light logic.
    /// </summary>
    public abstract class Light : IVisualDebugInfoContainer
    {
        #region Private variables

        private bool producesShadows;
        private float shadowBias;

        private Color color;
        private float intensity;
        #endregion

        #region Public properties

        /// <summary>
        /// Base color of the light.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Intensity of the light.
        /// </summary>
        public float Intensity
        {
            get { return intensity; }
            set { intensity = value; }
        }

        /// <summary>
        /// Value, specifying whether this light should produce shadows.
        /// </summary>
        /// <remarks>
        /// <para>While instance of <see cref="Light"/> class sets it's value
        /// inside constructor, some descendant implementations can change value
        /// of this property right after corresponding object creation (i.e.
        /// adjusts themselves to environment conditions or some other features).</para>
        /// </remarks>
        public bool ProducesShadows
        {
            get { return producesShadows; }
            set { producesShadows = value; }
        }

        /// <summary>
        /// Bias of shadow in this light.
        /// </summary>
        public float ShadowBias
        {
            get { return shadowBias; }
            set { shadowBias = value; }
        }
        #endregion

        #region Protected interface
        
        /// <summary>
        /// Initializes new instance of <see cref="Light"/> object.
        /// </summary>
        /// <param name="color"><see cref="Color"/> property is initialized with this value.</param>
        /// <param name="intensity"><see cref="Intensity"/> property is initialized with this value.</param>
        /// <param name="shadowBias"><see cref="ShadowBias"/> property is initialized with this value.</param>
        /// <param name="producesShadows"><see cref="ProducesShadows"/> property is initialized
        /// with this value.</param>
        protected Light(Color color, float intensity, float shadowBias, bool producesShadows)
        {
            // No range checks: intensity and bias are stored as given, including negative values.
            this.color = color;
            this.intensity = intensity;
            this.producesShadows = producesShadows;
            this.shadowBias = shadowBias;
        }
        #endregion

        #region Public interface

        /// <summary>
        /// Method, indicating whether specified volume is influenced by this
        /// light entity.
        /// </summary>
        /// <returns>
        /// <c>true</c> if specified volume is influenced.
        /// </returns>
        public abstract bool IsVolumeLighted(BoundingBox box);

        /// <summary>
        /// Method, indicating whether specified volume is influenced by this
        /// light entity.
        /// </summary>
        /// <returns>
        /// <c>true</c> if specified volume is influenced.
        /// </returns>
        public abstract bool IsVolumeLighted(BoundingSphere sphere);

        /// <summary>
        /// Method, indicating whether specified volume is influenced by this
        /// light entity.
        /// </summary>
        /// <returns>
        /// <c>true</c> if specified volume is influenced.
        /// </returns>
        public abstract bool IsVolumeLighted(BoundingFrustum frustum);
        #endregion

        #region IVisualDebugInfoContainer members

        /// <summary>
        /// Method, that renders visual debug information.
        /// </summary>
        /// <param name="renderer">Renderer, that is currently used.</param>
        /// <param name="viewer">Optional viewr for debug information, preferred to renderers'
        /// active viewer.</param>
        public virtual void RenderDebugInfo(IRendererService renderer, Viewer viewer)
        {
        }
        #endregion
    }
}
