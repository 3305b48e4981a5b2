/*
 * Renders a spot light's shaft as a volumetric effect, blended additively over the scene, using a
 * gobo texture with an optional scrolling noise texture and optional shadows. OnEffectReloaded
 * caches the effect parameter handles and pushes the values that can change at runtime. The
 * Density, GoboTexture, NoiseTexture and ProducesShadows setters push those values again through
 * ResetChangebleParameters. Update advances the noise scroll offset. When shadows are on,
 * PrepareAdditionalInfo renders the casters inside the spot frustum from the light's point of view
 * into the renderer's shared shadow target. PreRenderingSetup sets the blend state, builds
 * matrices that map the viewer's projection space into the spot's projection and texture space,
 * and binds that same shadow target.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.ContentPipeline;
using BelvoNex.Engine.World;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics.Effects
{
	public class LightShaft : VolumetricEffect
	{
		#region Const declaration

		public const float		DefaultScrollingSpeed				=  0.05f;
		public const float		DefaultDensity						=  1f;

		private const string	DistanceDataParamName				= "DistanceData";
		private const string	GoboTextureParamName				= "GoboTexture";
		private const string	NoiseTextureParamName				= "NoiseTexture";
		private const string	ShadowTextureParamName				= "ShadowTexture";
		private const string	UseNoiseParamName					= "UseNoise";
		private const string	ProducesShadowsParamName			= "ProducesShadows";
		private const string	FragmentWeightParamName				= "FragmentWeight";
		private const string	SpotPositionParamName				= "SpotPosition";
		private const string	ProjectionToWorldMatrixParamName	= "ProjectionToWorldMatrix";
		private const string	ProjectionToLightProjectionMatrixParamName				=	"ProjectionToLightProjectionMatrix";
		private const string	ProjectionToLightProjectionMatrixBiasedParamName		=	"ProjectionToLightProjectionMatrixBiased";
		private const string	ProjectionToLightProjectionMatrixScrolledBiased1ParamName	=	"ProjectionToLightProjectionMatrixScrolledBiased1";
		private const string	ProjectionToLightProjectionMatrixScrolledBiased2ParamName	=	"ProjectionToLightProjectionMatrixScrolledBiased2";

		#endregion

		#region Fields & properties declaration

		/// <summary>
		/// Noise offset in texture units; Update advances it and subtracts one once it passes 1. It
		/// shifts the noise lookups along U in one matrix and along V in the other.
		/// </summary>
		private float				scroll						=  0;
		private float				noiseScrollingSpeed			=  DefaultScrollingSpeed;
		private Spot				spot						=  null;
		private float				density						=  DefaultDensity;
		private Texture2D			goboTexture					=  null;
		private Texture2D			noiseTexture				=  null;
		private bool				producesShadows				=  false;
		private float				shadowBias					=  0;
		/// <summary>
		/// Reused buffer for the eight frustum corners, so Boundary allocates no array per call.
		/// </summary>
		private Vector3[]			boundaryCorners				=  new Vector3[8];
		/// <summary>
		/// Reconfigured with the spot's view and projection before each shadow pass, so the shadow
		/// map is rendered from the light.
		/// </summary>
		private SimpleViewer		spotViewer					=  new SimpleViewer(Matrix.Identity, Matrix.Identity);

		// Parameters
		private EffectParameter		shadowTextureEffectParam;
		/// <summary>
		/// These handles are assigned in OnEffectReloaded, and PreRenderingSetup writes through
		/// them without null checks.
		/// </summary>
		private EffectParameter		distanceDataEffectParam;
		private EffectParameter		spotPositionEffectParam;
		private EffectParameter		projToWorldEffectParam;
		private EffectParameter		projToLightProjEffectParam;
		private EffectParameter		projToLightProjBiasedEffectParam;
		private EffectParameter		projToLightProjScrolledBiased1EffectParam;
		private EffectParameter		projToLightProjScrolledBiased2EffectParam;

		// Additional prepare info
		private readonly List<Entity>			lightedEntities	=  new List<Entity>();
		/// <summary>
		/// Scratch lists that the sector queries in PrepareAdditionalInfo fill and then hand to the
		/// shadow pass.
		/// </summary>
		private readonly List<VisualEffect>		shadowCasterEffects		=  new List<VisualEffect>();
		private readonly List<Entity>			shadowCasters			=  new List<Entity>();


		#endregion

		#region Public methods


		/// <summary>
		/// The setter rejects null because Boundary, the matrix setup, the shadow pass and the
		/// debug drawing all dereference the spot without checking it.
		/// </summary>
		public BelvoNex.Engine.Utils.Spot Spot
		{
			get
			{
				return this.spot;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				this.spot = value;
			}
		}

		/// <summary>
		/// Gets or sets noise scrolling speed per second. Noise scrolling effectively animates occlumination using noise texture.
		/// </summary>
		public float NoiseScrollingSpeed
		{
			get { return noiseScrollingSpeed; }
			set { noiseScrollingSpeed = value; }
		}

		/// <summary>
		/// Gets or sets effect density.
		/// </summary>
		public float Density
		{
			get { return density; }
			set
			{
				// Parameters are pushed again only when the value really changes. The shader gets
				// density divided by SamplesCount; for example, density 2 with 40 samples sends
				// 0.05.
				if (value != density)
				{
					density = value;
					ResetChangebleParameters();
				}
			}
		}

		/// <summary>
		/// Gets or sets the texture for the source of spot light. This makes shaft volumetric shape
		/// look like real light shaft coming from gobo slide.
		/// </summary>
		public Texture2D GoboTexture
		{
			get { return goboTexture; }
			set
			{
				// Setting the same texture again does nothing. A new one is pushed to the effect
				// at once, if the effect is loaded.
				if (value != goboTexture)
				{
					goboTexture = value;
					ResetChangebleParameters();
				}
			}
		}

		/// <summary>
		/// Gets or sets noise texture which is used in light shaft rendering procedure to add
		/// small fluctuations to the shaft fragment shading coefficients. It also used for defining intensity fluctuation range.
		/// </summary>
		public Texture2D NoiseTexture
		{
			get { return noiseTexture; }
			set
			{
				if (value != noiseTexture)
				{
					noiseTexture = value;
					ResetChangebleParameters();
				}
			}
		}

		/// <summary>
		/// Gets or sets shadow rendering mode. If true, shadows enabled.
		/// </summary>
		public bool ProducesShadows
		{
			get { return producesShadows; }
			set
			{
				if (value != producesShadows)
				{
					producesShadows = value;
					ResetChangebleParameters();
				}
			}
		}

		/// <summary>
		/// Gets or sets shadow bias for shaft shadow map.
		/// </summary>
		public float ShadowBias
		{
			get { return shadowBias; }
			// This value is not sent to the effect. It is copied to the shadow pass provider each
			// time PrepareAdditionalInfo runs.
			set { shadowBias = value; }
		}


		/// <summary>
		/// Gets volume axis-aligned bounding box.
		/// </summary>
		public override BoundingBox Boundary
		{
			get
			{
				// The box encloses all eight corners of the spot frustum, so it is looser than the
				// frustum itself.
				spot.Frustum.GetCorners(boundaryCorners);
				return BoundingBox.CreateFromPoints(boundaryCorners);
			}
		}


		#endregion

		#region Private methods

		private void ResetChangebleParameters()
		{
			// Before an effect is loaded there is nothing to set. The values stay in the fields,
			// and OnEffectReloaded pushes them later.
			if (Effect == null) return;

			// Density
			EffectParameterUtils.SetParameterByName(Effect, FragmentWeightParamName, density / SamplesCount, true);

			// Gobo texture
			EffectParameterUtils.SetParameterByName(Effect, GoboTextureParamName, goboTexture, true);

			// Noise texture
			EffectParameterUtils.SetParameterByName(Effect, NoiseTextureParamName, noiseTexture, true);
			// UseNoise follows whether a noise texture exists. The scrolled noise matrices are
			// likewise sent only in that case.
			EffectParameterUtils.SetParameterByName(Effect, UseNoiseParamName, noiseTexture != null, true);

			// Produces shadows
			EffectParameterUtils.SetParameterByName(Effect, ProducesShadowsParamName, producesShadows, true);
		}

		#endregion

		protected override void OnEffectReloaded()
		{
			// Retreive parameters
			distanceDataEffectParam							=	EffectParameterUtils.RetreiveParameterByName(Effect, DistanceDataParamName, true);
			shadowTextureEffectParam						=	EffectParameterUtils.RetreiveParameterByName(Effect, ShadowTextureParamName, true);
			spotPositionEffectParam							=	EffectParameterUtils.RetreiveParameterByName(Effect, SpotPositionParamName, true);
			projToWorldEffectParam							=	EffectParameterUtils.RetreiveParameterByName(Effect, ProjectionToWorldMatrixParamName, true);
			projToLightProjEffectParam						=	EffectParameterUtils.RetreiveParameterByName(Effect, ProjectionToLightProjectionMatrixParamName, true);
			projToLightProjBiasedEffectParam				=	EffectParameterUtils.RetreiveParameterByName(Effect, ProjectionToLightProjectionMatrixBiasedParamName, true);
			projToLightProjScrolledBiased1EffectParam		=	EffectParameterUtils.RetreiveParameterByName(Effect, ProjectionToLightProjectionMatrixScrolledBiased1ParamName, true);
			projToLightProjScrolledBiased2EffectParam		=	EffectParameterUtils.RetreiveParameterByName(Effect, ProjectionToLightProjectionMatrixScrolledBiased2ParamName, true);

			// Fill changable in runtime parameters
			ResetChangebleParameters();
		}

		/// <summary>
		/// Each constructor chains to the one with fewer arguments, so the spot, gobo and noise are
		/// each null-checked. The fields are assigned directly, without ResetChangebleParameters,
		/// and reach the effect through OnEffectReloaded.
		/// </summary>
		public LightShaft(IRendererService renderer, Spot spot, Texture2D goboTexture, Texture2D noiseTexture)
			: this(renderer, spot, goboTexture)
		{
			if (noiseTexture == null) throw new ArgumentNullException("noiseTexture");
			this.noiseTexture = noiseTexture;
		}

		public LightShaft(IRendererService renderer, Spot spot, Texture2D goboTexture)
			: this(renderer, spot)
		{
			if (goboTexture == null) throw new ArgumentNullException("goboTexture");
			this.goboTexture = goboTexture;
		}


		/// <summary>
		/// A shaft built with only a spot constructs fine, but PreRenderingSetup throws until
		/// GoboTexture is set.
		/// </summary>
		public LightShaft(IRendererService renderer, Spot spot) : base(renderer, "Shaders/LightShaft")
		{
			if (spot == null) throw new ArgumentNullException("spot");
			this.spot = spot;
		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Example: at the default speed 0.05 and 1/60 s per frame, scroll grows by about
			// 0.00083 per frame and reaches 1 after 20 seconds; the first frame past 1 wraps it
			// back near 0.
			scroll += (float)gameTime.ElapsedGameTime.TotalSeconds * noiseScrollingSpeed;
			if (scroll > 1f) scroll -= 1f;
		}

		protected override void PreRenderingSetup(RenderPassContext context)
		{
			if (goboTexture == null) throw new InvalidOperationException("You should at least specify gobo texture for light shaft.");

			// Setup render state
			RenderState renderState						=	Renderer.Device.RenderState;
			// One/One blending adds the shaft's light onto what is already drawn. Depth writes are
			// off so the volume does not hide geometry drawn later.
			renderState.AlphaBlendEnable				=	true;
			renderState.SourceBlend						=	Blend.One;
			renderState.DestinationBlend				=	Blend.One;
			renderState.DepthBufferWriteEnable			=	false;

			// Setup transformation matrices
			Matrix viewInverse					=	Matrix.Invert(context.Viewer.ViewMatrix);
			Matrix projectionInverse			=	Matrix.Invert(context.Viewer.ProjectionMatrix);
			// In XNA's row-vector order this applies the inverse projection first and then the
			// inverse view, taking the viewer's clip space back to world space.
			Matrix projectionToWorldMatrix		=	projectionInverse * viewInverse;
			// The spot frustum matrix then carries those world positions into the light's clip
			// space.
			Matrix projectionToLightProjectionMatrix = projectionToWorldMatrix * spot.Frustum.Matrix;
			// Scaling by 0.5 and adding 0.5 maps light clip x and y from -1..1 to 0..1 texture
			// coordinates; x = -1 becomes 0 and x = 1 becomes 1.
			Matrix projectionToLightProjectionMatrixBiased = projectionToLightProjectionMatrix * Matrix.CreateScale(0.5f, 0.5f, 1f) * Matrix.CreateTranslation(0.5f, 0.5f, 0f);
			// Two copies, offset by scroll along U and along V, give noise lookups that drift in
			// different directions.
			Matrix projectionToLightProjectionMatrixScrolledBiased1 = projectionToLightProjectionMatrixBiased * Matrix.CreateTranslation(scroll, 0, 0);
			Matrix projectionToLightProjectionMatrixScrolledBiased2 = projectionToLightProjectionMatrixBiased * Matrix.CreateTranslation(0, scroll, 0);


			Renderer.SetupClipFrustum(spot.Frustum, context.Viewer);
			EffectParameterUtils.SetupWorldDependentCommonParameters(Effect, Matrix.Identity, context.Viewer);
			EffectParameterUtils.SetupWorldIndependentCommonParameters(Effect, context.Viewer);

			// The vector packs the near distance and the reciprocal of the distance range; for
			// example, Min 2 and Max 12 give (2, 0.1).
			distanceDataEffectParam.SetValue(new Vector2(spot.MinDistance, 1f / (spot.MaxDistance - spot.MinDistance)));
			spotPositionEffectParam.SetValue(spot.Position);
			projToWorldEffectParam.SetValue(projectionToWorldMatrix);
			projToLightProjEffectParam.SetValue(projectionToLightProjectionMatrix);
			projToLightProjBiasedEffectParam.SetValue(projectionToLightProjectionMatrixBiased);
			if (noiseTexture != null)
			{
				projToLightProjScrolledBiased1EffectParam.SetValue(projectionToLightProjectionMatrixScrolledBiased1);
				projToLightProjScrolledBiased2EffectParam.SetValue(projectionToLightProjectionMatrixScrolledBiased2);
			}

			if (producesShadows)
			{
				// This is the shared target that PrepareAdditionalInfo renders the shaft's shadow
				// map into.
				shadowTextureEffectParam.SetValue(Renderer.CommonShadow2DRenderTarget.Holder.Contents);
			}
		}

		/// <summary>
		/// Only when shadows are on, this gathers the shadow casters and the visual effects inside
		/// the spot frustum, then renders them as seen from the spot into the shared shadow target.
		/// </summary>
		protected override void PrepareAdditionalInfo(RenderPassContext context)
		{
			// If we don't produce shadows, we need no additional sector data
			if (!producesShadows) return;

			// Retreive entities in frustum
			context.ProcessedSector.GetShadowCastersInVolume(spot.Frustum, shadowCasters);

			// Retreive visual effects affecting volume
			context.ProcessedSector.GetVisualEffectsAffectingVolume(spot.Frustum, shadowCasterEffects);

			// Setup viewer for spot light
			spotViewer.Setup(spot.ViewMatrix, spot.ProjectionMatrix);

			// Prepare shadow info for light shaft
			Renderer.PushRenderTarget(Renderer.CommonShadow2DRenderTarget.Holder);
			// The bias is set just before Perform because the provider is reached through the
			// renderer rather than owned by this shaft.
			Renderer.ShadowSceneInfoPassProvider.Bias = shadowBias;
			Renderer.ShadowSceneInfoPassProvider.Perform(new RenderPassContext(spotViewer, shadowCasters, shadowCasterEffects, context.ProcessedSector));
			// This pop pairs with the push above and restores the caller's render target.
			Renderer.PopRenderTarget();
		}

		public override void RenderDebugInfo(IRendererService renderer, Viewer viewer)
		{
			if (renderer == null) throw new ArgumentNullException("renderer");
			if (viewer == null) throw new ArgumentNullException("viewer");

			renderer.RenderBoundingFrustumWireframe(spot.Frustum, Color.Yellow, viewer);
		}
	}
}
