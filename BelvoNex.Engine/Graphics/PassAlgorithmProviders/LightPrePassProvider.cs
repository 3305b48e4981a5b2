using System;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// Base for the passes that mark, before a light pass, the pixels the light can reach.
    /// </summary>
    public abstract class LightPrePassProviderBase : RenderPassAlgorithmProvider
    {
        /// <summary>
        /// Gets or sets the light whose reach the next <see cref="RenderPassAlgorithmProvider.Perform"/> marks.
        /// </summary>
        public abstract Light Light { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="LightPrePassProviderBase"/>.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        /// <param name="techniqueName">Base name of the technique effects draw this pass with.</param>
        protected LightPrePassProviderBase(IRendererService renderer, string techniqueName)
            : base(renderer, techniqueName)
        {
        }
    }

    /// <summary>
    /// Default pre-pass: writes 1 into the stencil buffer wherever the effect keeps a visible
    /// pixel, for the light pass to shade only there.
    /// </summary>
    public abstract class LightPrePassProviderDefault : LightPrePassProviderBase
    {
        private Light light;

        /// <summary>
        /// Gets or sets the light marked. Setting it, even to the same light, passes the light's
        /// current values to the effect parameters.
        /// </summary>
        /// <exception cref="ArgumentNullException">Value is null.</exception>
        /// <exception cref="ArgumentException">Value is of a light type this pass does not mark.</exception>
        public override Light Light
        {
            get { return this.light; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!this.LightTypeIsValid(value))
                {
                    throw new ArgumentException("This pass does not mark lights of type " + value.GetType().FullName + ".", "value");
                }

                this.light = value;
                this.OnLightReset();
            }
        }

        /// <summary>
        /// Returns whether this pass marks the light given.
        /// </summary>
        protected abstract bool LightTypeIsValid(Light lightToCheck);

        /// <summary>
        /// Called when <see cref="Light"/> is set, to pass the light's values to the effect.
        /// </summary>
        protected virtual void OnLightReset()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="LightPrePassProviderDefault"/>.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        /// <param name="techniqueName">Base name of the technique effects draw this pass with.</param>
        protected LightPrePassProviderDefault(IRendererService renderer, string techniqueName)
            : base(renderer, techniqueName)
        {
        }

        /// <summary>
        /// Colour and depth stay as they are; visible pixels the effect keeps set the stencil to 1.
        /// </summary>
        protected override void SetDefaultPassState(RenderPassContext context)
        {
            RenderState renderState = this.Renderer.Device.RenderState;
            renderState.ColorWriteChannels = ColorWriteChannels.None;
            renderState.DepthBufferWriteEnable = false;
            renderState.DepthBufferFunction = CompareFunction.Equal;
            renderState.StencilEnable = true;
            renderState.StencilFunction = CompareFunction.Always;
            renderState.StencilPass = StencilOperation.Replace;
            renderState.ReferenceStencil = 1;
        }
    }
}
