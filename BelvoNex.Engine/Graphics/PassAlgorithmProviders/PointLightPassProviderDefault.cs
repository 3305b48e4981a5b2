/*
 * Renders point lights in the light pass and, optionally, shadowed point lights. The base provider
 * registers three named light parameters in its constructor, and OnLightReset fills them whenever
 * the light changes. When pre-pass optimizations are on, PrepareAdditionalInformation first runs
 * the point-light pre-pass provider. SetDefaultPassState then restricts lighting to pixels whose
 * stencil value is 1. The shadow subclass also renders the scene into up to six cube-map faces
 * around the light before the light itself is drawn, and binds the resulting cube texture and
 * projection.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// Default common class for point-light pass providers.
    /// </summary>
    public class PointLightPassProviderDefault : LightPassProviderDefault
    {
        /// <summary>
        /// Defaults to on, so a renderer without a stencil buffer or a point-light pre-pass
        /// provider throws unless this is switched off.
        /// </summary>
        private bool usePrePassOptimizations = true;
        
        /// <summary>
        /// Method, stating whether specified light is compatible with current provider.
        /// </summary>
        protected override bool LightTypeIsValid(Light lightToCheck)
        {
            // An exact type match, so classes derived from PointLight are rejected.
            return lightToCheck.GetType() == typeof(PointLight);
        }

        /// <summary>
        /// Initializes common parameters that are to be set when <see cref="LightPassProviderDefault.Light"/>
        /// property is reset.
        /// </summary>
        protected override void OnLightReset()
        {
            base.OnLightReset();

            PointLight light = (PointLight)Light;

            // The keys here must match those registered in the constructor; the string indexer
            // throws ArgumentException for an unregistered name.
            FloatParameters["LIGHTDISTANCECOEFFICIENT"].Value = StandartSemantics.GetValueForLightDistanceCoefficient(light.MinDistance, light.MaxDistance);
            Vector3Parameters["LIGHTPOSITION"].Value = light.Position;
            Vector4Parameters["LIGHTDISTANCES"].Value = StandartSemantics.GetValueForLightDistances(light.MinDistance, light.MaxDistance);
        }

        /// <summary>
        /// Value, stating whether "<i>pre pass</i>" stencil optimizations should be used by
        /// current provider while rendering this light.
        /// </summary>
        public bool UsePrePassOptimizations
        {
            get { return usePrePassOptimizations; }
            set { usePrePassOptimizations = value; }
        }

        /// <summary>
        /// Initializes new instance of <see cref="PointLightPassProviderDefault"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service, that provider should be linked to.</param>
        /// <param name="namePostfix">This name is added to the effect name while loading.</param>
        protected PointLightPassProviderDefault(IRendererService renderer, string namePostfix)
            : base(renderer, "PointLight" + namePostfix)
        {
            FloatParameters.Add(new ParameterDescriptor<float>("LIGHTDISTANCECOEFFICIENT"));
            Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTPOSITION"));
            Vector4Parameters.Add(new ParameterDescriptor<Vector4>("LIGHTDISTANCES"));
        }

        /// <summary>
        /// Initializes new instance of <see cref="PointLightPassProviderDefault"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service, that provider should be linked to.</param>
        public PointLightPassProviderDefault(IRendererService renderer)
            : this(renderer, "")
        {
        }
        
        /// <summary>
        /// Performs pre-pass, if necessary.
        /// </summary>
        protected override void PrepareAdditionalInformation(RenderPassContext context)
        {
            base.PrepareAdditionalInformation(context);

            if (!usePrePassOptimizations)
                return;

            if (!Renderer.IsStencilBufferAvailable)
                throw new System.InvalidOperationException("Stencil-based optimizations are enabled but stencil buffer is not available.");

            // Looks up the pre-pass in the provider set registered for PointLight, not for the
            // concrete type of Light.
            LightPrePassProviderBase prePassProvider = Renderer.LightPassProviders[typeof(PointLight)].PrePass;

            if (prePassProvider == null)
                throw new System.InvalidOperationException("Stencil-based optimizations are enabled but pre-pass provider is not available.");

            // The pre-pass must receive the same light before Perform so that it works on the same
            // light volume.
            prePassProvider.Light = Light;
            prePassProvider.Perform(context);
        }

        protected override void SetDefaultPassState(RenderPassContext context)
        {
            base.SetDefaultPassState(context);

            RenderState renderState = Renderer.Device.RenderState;
            if (usePrePassOptimizations)
            {
                // Only pixels whose stencil equals 1 pass. Zeroing the stencil where the test
                // passes means any later draw at that pixel fails the test in the same pass.
                renderState.StencilEnable = true;
                renderState.StencilFunction = CompareFunction.Equal;
                renderState.StencilPass = StencilOperation.Zero;
                renderState.ReferenceStencil = 1;
            }
        }
    }

    /// <summary>
    /// Default <see cref="PointLightPassProviderDefault"/> class with cube map shadows.
    /// </summary>
    public class PointLightWithShadowsPassProviderDefault : PointLightPassProviderDefault
    {
        /// <summary>
        /// These lists are reused for every cube face and every frame rather than allocated per
        /// pass.
        /// </summary>
        private readonly List<Entity> shadowCasters = new List<Entity>();
        private readonly List<VisualEffect> shadowCasterEffects = new List<VisualEffect>();
        private readonly SimpleViewer lightViewer = new SimpleViewer(Matrix.Identity, Matrix.Identity);

        protected override void PrepareAdditionalInformation(RenderPassContext context)
        {
            // The base call runs the stencil pre-pass, if enabled, before any shadow faces are
            // rendered.
            base.PrepareAdditionalInformation(context);

            PointLight light = (PointLight)Light;
            // A 90-degree field of view with aspect 1 gives six frusta that together cover every
            // direction around the light, limited to MinDistance..MaxDistance.
            Matrix projMtx = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1, light.MinDistance, light.MaxDistance);
            // The shadow scene provider is shared, so its bias is overwritten for each light.
            Renderer.ShadowSceneInfoPassProvider.Bias = light.ShadowBias;

            // Tracks whether a cube face target has been pushed yet. PerformRenderPass clears it
            // on the first face that is actually rendered.
            bool firstTry = true;
            Matrix lookMtx;

            lookMtx = Matrix.CreateLookAt(light.Position, light.Position + Vector3.UnitX, Vector3.Up);
            PerformRenderPass(lookMtx, projMtx, context, CubeMapFace.NegativeX, ref firstTry);

            // Looking along the Y axis needs a different up vector, because Vector3.Up would be
            // parallel to the view direction and make CreateLookAt degenerate.
            lookMtx = Matrix.CreateLookAt(light.Position, light.Position - Vector3.UnitY, Vector3.Backward);
			PerformRenderPass(lookMtx, projMtx, context, CubeMapFace.NegativeY, ref firstTry);

			lookMtx = Matrix.CreateLookAt(light.Position, light.Position - Vector3.UnitZ, Vector3.Up);
			PerformRenderPass(lookMtx, projMtx, context, CubeMapFace.NegativeZ, ref firstTry);

			lookMtx = Matrix.CreateLookAt(light.Position, light.Position - Vector3.UnitX, Vector3.Up);
            PerformRenderPass(lookMtx, projMtx, context, CubeMapFace.PositiveX, ref firstTry);

			lookMtx = Matrix.CreateLookAt(light.Position, light.Position + Vector3.UnitY, Vector3.Forward);
            PerformRenderPass(lookMtx, projMtx, context, CubeMapFace.PositiveY, ref firstTry);

			lookMtx = Matrix.CreateLookAt(light.Position, light.Position + Vector3.UnitZ, Vector3.Up);
            PerformRenderPass(lookMtx, projMtx, context, CubeMapFace.PositiveZ, ref firstTry);

			// The target is popped only if some face pushed it. If every face was culled, the
			// render-target stack is left untouched.
			if (!firstTry)
				Renderer.PopRenderTarget();

            // The depth information rendered into the faces is exposed to the light effect as a
            // cube texture.
            TextureParameters["SHADOWTEXTURE"].Value = Renderer.CommonShadowCubeRenderTarget.Target.GetTexture();
            MatrixParameters["LIGHTPROJECTIONMATRIX"].Value = projMtx;

        }

		private void PerformRenderPass(Matrix viewMatrix, Matrix projectionMatrix, RenderPassContext context, CubeMapFace faceToRender, ref bool first)
		{
			lightViewer.Setup(viewMatrix, projectionMatrix);
			// A face whose frustum does not meet the camera frustum is skipped, so its target is
			// not switched and its casters are not drawn.
			if (!lightViewer.Frustum.Intersects(context.Viewer.Frustum))
				return;

			if (first)
			{
				// The first rendered face pushes onto the render-target stack and later faces only
				// replace the top entry, so exactly one pop is needed afterwards.
				Renderer.PushRenderTarget(Renderer.CommonShadowCubeRenderTarget.FaceHolders[faceToRender]);
				first = false;
			}
			else
			{
				Renderer.ChangeRenderTarget(Renderer.CommonShadowCubeRenderTarget.FaceHolders[faceToRender]);
			}

			// Casters and effects are gathered per face, using that face's frustum as the volume.
			context.ProcessedSector.GetShadowCastersInVolume(lightViewer.Frustum, shadowCasters);
			context.ProcessedSector.GetVisualEffectsAffectingVolume(lightViewer.Frustum, shadowCasterEffects);
			// The light viewer stands in as the viewer, so the shadow pass renders from the
			// light's position instead of the camera's.
			Renderer.ShadowSceneInfoPassProvider.Perform(new RenderPassContext(lightViewer, shadowCasters, shadowCasterEffects, context.ProcessedSector));
		}

		/// <summary>
		/// Initializes new instance of <see cref="PointLightWithShadowsPassProviderDefault"/> class.
		/// </summary>
		/// <param name="renderer">Renderer service, that provider should be linked to.</param>
		public PointLightWithShadowsPassProviderDefault(IRendererService renderer)
            : base(renderer, "_Shadows")
        {
			// Registered in addition to the three base parameters; PrepareAdditionalInformation
			// fills both.
			TextureParameters.Add(new ParameterDescriptor<Texture>("SHADOWTEXTURE"));
            MatrixParameters.Add(new ParameterDescriptor<Matrix>("LIGHTPROJECTIONMATRIX"));
        }
    }
}
