/*
 * Adds shadow mapping to the spot light pass. Before lighting, it collects the entities inside the
 * spot's frustum whose CastsShadow is true. It then draws them from the light's position with the
 * renderer's inverted-distance pass into the shared depth render target. The Load overrides pass
 * that target's contents, its texel size and the light's view-projection matrix to the effect.
 * These overrides read state that PrepareAdditionalInformation sets.
 */
namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using BelvoNex.Engine.Graphics.Viewers;
    using BelvoNex.Engine.World;
    using BelvoNex.Engine.World.Lighting;

    internal class DefaultShadowedSpotLightPassProvider : DefaultSpotLightPassProvider
    {
        /// <summary>
        /// Buffer that GetEntitiesInVolume fills with the entities inside the spot frustum.
        /// </summary>
        private readonly List<Entity> lightedEntities = new List<Entity>();
        /// <summary>
        /// Entities that implement IRenderableEntity with CastsShadow true; cleared and rebuilt on
        /// each prepare.
        /// </summary>
        private readonly List<Entity> shadowCasters = new List<Entity>();
        /// <summary>
        /// Camera placed at the light; its matrices are identity until Setup runs in
        /// PrepareAdditionalInformation.
        /// </summary>
        private readonly SimpleViewer spotViewer = new SimpleViewer(Matrix.Identity, Matrix.Identity);

        public DefaultShadowedSpotLightPassProvider(IRendererService renderer) : base(renderer, "_Shadows")
        {
            // Extra effect parameters, given values by the Load overrides below.
            this.texture2dParameters.Add(new ParameterDescriptor<Texture2D>("ShadowTexture"));
            this.vector2Parameters.Add(new ParameterDescriptor<Vector2>("InvertedShadowTextureSize"));
            this.matrixParameters.Add(new ParameterDescriptor<Matrix>("LightViewProjectionMatrix"));
        }

        protected override void PrepareAdditionalInformation(IList<Entity> visibleEntities, Sector sectorToProcess, Viewer viewer)
        {
            if (visibleEntities == null)
            {
                throw new ArgumentNullException("visibleEntities");
            }

            if (sectorToProcess == null)
            {
                throw new ArgumentNullException("sectorToProcess");
            }

            if (viewer == null)
            {
                throw new ArgumentNullException("viewer");
            }

            // Assumes the assigned light is a SpotLight; any other light type throws
            // InvalidCastException here.
            var spotLight = (SpotLight)this.Light;

            this.PrepareShadowCasters(sectorToProcess, spotLight);
            this.spotViewer.Setup(spotLight.Spot.ViewMatrix, spotLight.Spot.ProjectionMatrix);

            // The shared depth target is current only between this push and the pop below, and it
            // is pushed even when there are no casters.
            this.Renderer.PushRenderTarget(this.Renderer.CommonDepthRenderTarget.Holder);

            if (this.shadowCasters.Count != 0)
            {
                // Sets the shared pass's origin and range to this light before it draws the
                // casters through the light's viewer.
                this.Renderer.InvertedDistancePassProvider.MaxDistance = spotLight.Spot.MaxDistance;
                this.Renderer.InvertedDistancePassProvider.Origin = spotLight.Spot.Position;

                this.Renderer.InvertedDistancePassProvider.Perform(this.shadowCasters, sectorToProcess, this.spotViewer);
            }

            this.Renderer.PopRenderTarget();
        }

        private void PrepareShadowCasters(Sector sector, SpotLight light)
        {
            sector.GetEntitiesInVolume(light.Spot.Frustum, this.lightedEntities);

            this.shadowCasters.Clear();

            foreach (Entity entity in this.lightedEntities)
            {
                // Entities that are not IRenderableEntity are skipped.
                if (entity is IRenderableEntity && ((IRenderableEntity)entity).CastsShadow)
                {
                    this.shadowCasters.Add(entity);
                }
            }
        }

        protected override void LoadSpecificLightVector2Parameters()
        {
            base.LoadSpecificLightVector2Parameters();

            // Texel size of the depth target, for example 1024x512 gives (0.0009765625,
            // 0.001953125).
            this.vector2Parameters["InvertedShadowTextureSize"].Value = new Vector2(1.0f / this.Renderer.CommonDepthRenderTarget.Width, 1.0f / this.Renderer.CommonDepthRenderTarget.Height);
        }

        protected override void LoadSpecificLightTexture2DParameters()
        {
            base.LoadSpecificLightTexture2DParameters();

            this.texture2dParameters["ShadowTexture"].Value = this.Renderer.CommonDepthRenderTarget.Holder.Contents;
        }

        protected override void LoadSpecificLightMatrixParameters()
        {
            base.LoadSpecificLightMatrixParameters();

            // View times projection, in XNA's row-vector order, maps world positions into the
            // light's clip space.
            this.matrixParameters["LightViewProjectionMatrix"].Value = this.spotViewer.ViewMatrix * this.spotViewer.ProjectionMatrix;
        }
    }
}
