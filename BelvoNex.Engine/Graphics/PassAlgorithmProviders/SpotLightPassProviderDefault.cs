/*
 * Sets up the lighting pass for spot lights. When the light is reset, its distance coefficient,
 * cone coefficients, position, direction and distances are written into the named parameter slots
 * that the constructor registers. With pre-pass optimisations on, the spot light pre-pass provider
 * runs first with the same light and context. The light is then drawn with a stencil test, so only
 * pixels whose stencil value is 1 are lit. The shadow variant renders a shadow map from the spot's
 * own view and projection before all of this.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World.Lighting;
using BelvoNex.Engine.World.Entities;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
	public class SpotLightPassProviderDefault : LightPassProviderDefault
	{
		protected override Boolean LightTypeIsValid(Light light)
		{
			// Exact type comparison, so subclasses of SpotLight are rejected here.
			return light.GetType() == typeof(SpotLight);
		}

		protected override void OnLightReset()
		{
			base.OnLightReset();

			// The cast throws InvalidCastException if Light is not a SpotLight.
			SpotLight light = (SpotLight)Light;

			FloatParameters["LIGHTDISTANCECOEFFICIENT"].Value = StandartSemantics.GetValueForLightDistanceCoefficient(light.Spot.MinDistance, light.Spot.MaxDistance);
			Vector2Parameters["LIGHTSPOTCOEFFICIENTS"].Value = StandartSemantics.GetValueForLightSpotCoefficients(light.Spot.Angle);
			Vector3Parameters["LIGHTPOSITION"].Value = light.Spot.Position;
			Vector3Parameters["LIGHTDIRECTION"].Value = light.Spot.Direction;
			Vector4Parameters["LIGHTDISTANCES"].Value = StandartSemantics.GetValueForLightDistances(light.Spot.MinDistance, light.Spot.MaxDistance);
		}


		#region Pre-pass optimiazations field
		/// <summary>
		/// Defaults to true, so a stencil buffer and a spot light pre-pass provider are required
		/// unless this is switched off.
		/// </summary>
		private Boolean					usePrePassOptimizations = true;
		#endregion

		#region Constructors
		/// <summary>
		/// The pass name is "SpotLight" plus the postfix: the public constructor gives "SpotLight"
		/// and the shadow subclass gives "SpotLight_Shadows". The five names added here must match
		/// the keys written in OnLightReset.
		/// </summary>
		protected SpotLightPassProviderDefault(IRendererService renderer, String namePostfix) : base(renderer, "SpotLight" + namePostfix)
		{
			FloatParameters.Add(new ParameterDescriptor<Single>("LIGHTDISTANCECOEFFICIENT"));
			Vector2Parameters.Add(new ParameterDescriptor<Vector2>("LIGHTSPOTCOEFFICIENTS"));
			Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTPOSITION"));
			Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTDIRECTION"));
			Vector4Parameters.Add(new ParameterDescriptor<Vector4>("LIGHTDISTANCES"));
		}
		public SpotLightPassProviderDefault(IRendererService renderer) : this(renderer, "")
		{
		}
		#endregion


		#region Property UsePrePassOptimizations
		public Boolean UsePrePassOptimizations
		{
			get { return usePrePassOptimizations; }
			set { usePrePassOptimizations = value; }
		}
		#endregion

		protected override void PrepareAdditionalInformation(RenderPassContext context)
		{
			base.PrepareAdditionalInformation(context);

			// check pre-pass optimizations setting
			if (!usePrePassOptimizations)
				return;

			// execute pre-pass
			if (!Renderer.IsStencilBufferAvailable)
				throw new InvalidOperationException("Stencil-based optimizations are enabled but stencil buffer is not available.");

			// The pre-pass provider is always looked up under typeof(SpotLight), so the shadow
			// variant shares the same pre-pass.
			LightPrePassProviderBase	prePassProvider = Renderer.LightPassProviders[typeof(SpotLight)].PrePass;

			if (prePassProvider == null)
				throw new InvalidOperationException("Stencil-based optimizations are enabled but pre-pass provider is not available.");

			prePassProvider.Light = Light;
			prePassProvider.Perform(context);
		}
		

		#region Algorithm-specific state setup
		protected override void SetDefaultPassState(RenderPassContext context)
		{
			base.SetDefaultPassState(context);

			RenderState	renderState = Renderer.Device.RenderState;

			// setup stencil buffer optimizations
			if (usePrePassOptimizations)
			{
				// setup stencil function
				renderState.StencilEnable = true;
				// With reference 1 and Equal, only pixels whose stencil value is 1 pass.
				// StencilPass Zero clears each such pixel as it is lit, so overlapping faces of
				// the light volume light a pixel at most once.
				renderState.StencilFunction = CompareFunction.Equal;
				renderState.StencilPass = StencilOperation.Zero;
				renderState.ReferenceStencil = 1;
			}
		}
		#endregion
	}

	/// <summary>
	/// Spot light pass with a shadow map: the shadow casters seen from the spot are rendered into
	/// the common 2D shadow target before the light is drawn.
	/// </summary>
	public class SpotLightWithShadowsPassProviderDefault : SpotLightPassProviderDefault
	{
		/// <summary>
		/// The shadow map is rendered before the pre-pass, so the stencil marks are made on the
		/// target the light is drawn into.
		/// </summary>
		protected override void PrepareAdditionalInformation(RenderPassContext context)
		{
			SpotLight	light = (SpotLight)Light;

			RenderShadowMap(context, light.Spot.ViewMatrix, light.Spot.ProjectionMatrix);
			base.PrepareAdditionalInformation(context);
		}

		public SpotLightWithShadowsPassProviderDefault(IRendererService renderer) : base(renderer, "_Shadows")
		{
			// Adds the shadow-map parameters on top of the five spot parameters registered by the
			// base constructor.
			AddShadowParameters();
		}
	}
}
