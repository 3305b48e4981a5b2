using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// Base for the passes that add one light's contribution to the scene.
    /// </summary>
    public abstract class LightPassProviderBase : RenderPassAlgorithmProvider
    {
        /// <summary>
        /// Gets or sets the light drawn by the next <see cref="RenderPassAlgorithmProvider.Perform"/>.
        /// </summary>
        public abstract Light Light { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="LightPassProviderBase"/>.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        /// <param name="techniqueName">Base name of the technique effects draw this pass with.</param>
        protected LightPassProviderBase(IRendererService renderer, string techniqueName)
            : base(renderer, techniqueName)
        {
        }
    }

    /// <summary>
    /// Default light pass: adds the light over the depth laid by the depth pass, passing its colour
    /// and intensity to the effect; subclasses pass the rest of the light in OnLightReset.
    /// </summary>
    public abstract class LightPassProviderDefault : LightPassProviderBase
    {
        private Light light;
        private readonly List<Entity> shadowCasters = new List<Entity>();
        private readonly List<VisualEffect> shadowCasterEffects = new List<VisualEffect>();
        private readonly SimpleViewer lightViewer = new SimpleViewer(Matrix.Identity, Matrix.Identity);

        /// <summary>
        /// Gets or sets the light drawn. Setting it, even to the same light, passes the light's
        /// current values to the effect parameters.
        /// </summary>
        /// <exception cref="ArgumentNullException">Value is null.</exception>
        /// <exception cref="ArgumentException">Value is of a light type this pass does not draw.</exception>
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
                    throw new ArgumentException("This pass does not draw lights of type " + value.GetType().FullName + ".", "value");
                }

                this.light = value;
                this.Vector4Parameters[StandartSemantics.LightColor].Value = value.Color.ToVector4();
                this.FloatParameters[StandartSemantics.LightIntensity].Value = value.Intensity;
                this.OnLightReset();
            }
        }

        /// <summary>
        /// Returns whether this pass draws the light given.
        /// </summary>
        protected abstract bool LightTypeIsValid(Light lightToCheck);

        /// <summary>
        /// Called when <see cref="Light"/> is set, to pass the light's own values to the effect.
        /// </summary>
        protected virtual void OnLightReset()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="LightPassProviderDefault"/>.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        /// <param name="techniqueName">Base name of the technique effects draw this pass with.</param>
        protected LightPassProviderDefault(IRendererService renderer, string techniqueName)
            : base(renderer, techniqueName)
        {
            this.Vector4Parameters.Add(new ParameterDescriptor<Vector4>(StandartSemantics.LightColor));
            this.FloatParameters.Add(new ParameterDescriptor<float>(StandartSemantics.LightIntensity));
        }

        /// <summary>
        /// Lights add up: each is blended additively onto the pixels the depth pass left visible.
        /// </summary>
        protected override void SetDefaultPassState(RenderPassContext context)
        {
            RenderState renderState = this.Renderer.Device.RenderState;
            renderState.DepthBufferWriteEnable = false;
            renderState.DepthBufferFunction = CompareFunction.Equal;
            renderState.AlphaBlendEnable = true;
            renderState.SourceBlend = Blend.One;
            renderState.DestinationBlend = Blend.One;
        }

        /// <summary>
        /// Registers the SHADOWTEXTURE and LIGHTVIEWPROJECTIONMATRIX parameters that
        /// <see cref="RenderShadowMap"/> sets; shadowed subclasses call it in their constructor.
        /// </summary>
        protected void AddShadowParameters()
        {
            this.TextureParameters.Add(new ParameterDescriptor<Texture>(StandartSemantics.ShadowTexture));
            this.MatrixParameters.Add(new ParameterDescriptor<Matrix>(StandartSemantics.LightViewProjectionMatrix));
        }

        /// <summary>
        /// Renders the shadow casters seen from the light into the common 2D shadow target and
        /// passes it, with the light's view-projection, to the parameters of
        /// <see cref="AddShadowParameters"/>.
        /// </summary>
        /// <param name="context">Context of the light pass.</param>
        /// <param name="viewMatrix">View matrix of the light.</param>
        /// <param name="projectionMatrix">Projection matrix of the light.</param>
        protected void RenderShadowMap(RenderPassContext context, Matrix viewMatrix, Matrix projectionMatrix)
        {
            this.lightViewer.Setup(viewMatrix, projectionMatrix);
            context.ProcessedSector.GetShadowCastersInVolume(this.lightViewer.Frustum, this.shadowCasters);
            context.ProcessedSector.GetVisualEffectsAffectingVolume(this.lightViewer.Frustum, this.shadowCasterEffects);

            this.Renderer.PushRenderTarget(this.Renderer.CommonShadow2DRenderTarget.Holder);
            this.Renderer.ShadowSceneInfoPassProvider.Bias = this.light.ShadowBias;
            this.Renderer.ShadowSceneInfoPassProvider.Perform(new RenderPassContext(this.lightViewer, this.shadowCasters, this.shadowCasterEffects, context.ProcessedSector));
            this.Renderer.PopRenderTarget();

            this.TextureParameters[StandartSemantics.ShadowTexture].Value = this.Renderer.CommonShadow2DRenderTarget.Holder.Contents;
            this.MatrixParameters[StandartSemantics.LightViewProjectionMatrix].Value = viewMatrix * projectionMatrix;
        }
    }
}
