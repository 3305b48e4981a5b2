/*
 * Produces a bloom in two stages. ProcessImage first runs the BrightPass technique on the input
 * into a fixed 320x240 intermediate target. It then blurs that target horizontally and then
 * vertically, and keeps a temporary copy of the input. Afterwards the base class draws
 * RenderResults back into the input target, with SetupResultEffectParameters supplying the copy,
 * the size ratio between input and copy, the blurred result and the intensity. Effect parameters
 * are fetched again on each effect reload, and the intermediate target is created and released
 * together with the filter's graphics content.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics.PassAlgorithmProviders;

namespace BelvoNex.Engine.Graphics.Postprocessing
{
	public class BloomFilter : PostprocessFilter
	{
		#region Effect parameters names constants
		/// <summary>
		/// These must match the technique and parameter names in the Bloom effect, which
		/// OnEffectReloaded checks and fetches.
		/// </summary>
		private const String			brightPassTechniqueName = "BrightPass";
		private const String			thresholdParamName = "Threshold";
		private const String			intensityParamName = "Intensity";
		private const String			originalImageParamName = "OriginalImage";
		private const String			imageScaleFactorParamName = "ImageScaleFactor";
		private const String			brightPassResultParamName = "BrightPassResult";
		private const String			texelSizeParamName = "TexelSize";
		#endregion

		#region Default values constants
		/// <summary>
		/// Threshold is read on every ProcessImage call and intensity on every result draw, so
		/// changing either property takes effect on the next frame.
		/// </summary>
		public const Single				DefaultThreshold = 0.2f;
		public const Single				DefaultIntensity = 1.0f;
		#endregion
		#region Sub-filters storage
		private GaussianBlurFilter		horizontalBlurFilter;
		private GaussianBlurFilter		verticalBlurFilter;
		#endregion
		#region Efaect parameters storage
		private EffectParameter			originalImageEffectParameter;
		private EffectParameter			imageScaleFactorEffectParameter;
		private EffectParameter			brightPassResultEffectParameter;
		private EffectParameter			intensityEffectParameter;
		private EffectParameter			texelSizeEffectParameter;
		private EffectParameter			thresholdEffectParameter;
		#endregion
		#region Intermediate render target
		private RenderTarget2DInfoHolder	brightPassRenderTarget;
		#endregion
		#region Fields controlling bloom
		private Single					threshold = DefaultThreshold;
		private Single					intensity = DefaultIntensity;
		#endregion
		#region Temporary fields
		private Texture2D				originalImageCopy;
		private Vector2					imageScaleFactor;
		#endregion


		/// <summary>
		/// Chains to the other constructor first, so the sub-filters and target exist before the
		/// two values are overwritten.
		/// </summary>
		public BloomFilter(IRendererService renderer, Single threshold, Single intensity) : this(renderer)
		{
			this.threshold = threshold;
			this.intensity = intensity;
		}
		public BloomFilter(IRendererService renderer) : base("Shaders/Postprocessing/Bloom", renderer)
		{
			// initialize sub-filters
			horizontalBlurFilter = new HorizontalGaussianBlurFilter(renderer);
			verticalBlurFilter = new VerticalGaussianBlurFilter(renderer);

			// initialize render target
			brightPassRenderTarget = new RenderTarget2DInfoHolder(renderer, SurfaceFormat.Color, 320, 240);
		}


		public Single Threshold
		{
			get { return threshold; }
			set { threshold = value; }
		}
		public Single Intensity
		{
			get { return intensity; }
			set { intensity = value; }
		}


		#region Content managment
		protected override void OnEffectReloaded()
		{
			// tech check
			EffectParameterUtils.CheckEffectTechnique(Effect, brightPassTechniqueName);

			// parameters retreiving
			originalImageEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, originalImageParamName, true);
			imageScaleFactorEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, imageScaleFactorParamName, true);
			brightPassResultEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, brightPassResultParamName, true);
			intensityEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, intensityParamName, true);
			texelSizeEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, texelSizeParamName, true);
			thresholdEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, thresholdParamName, true);
		}
		#endregion


		#region Drawing methods
		protected override void SetupResultEffectParameters()
		{
			// These values come from the latest ProcessImage call, which Process always runs
			// before the result draw.
			originalImageEffectParameter.SetValue(originalImageCopy);
			imageScaleFactorEffectParameter.SetValue(imageScaleFactor);
			brightPassResultEffectParameter.SetValue(brightPassRenderTarget.Holder.Contents);
			intensityEffectParameter.SetValue(intensity);
		}
		#endregion


		#region Property BrightPassRenderTarget
		public RenderTarget2DInfoHolder BrightPassRenderTarget
		{
			get { return brightPassRenderTarget; }
		}
		#endregion
		#region Content managment
		protected override void LoadGraphicsContent(Boolean loadAllContent)
		{
			base.LoadGraphicsContent(loadAllContent);

			brightPassRenderTarget.CreateRenderTarget();
		}
		protected override void UnloadGraphicsContent(Boolean unloadAllContent)
		{
			base.UnloadGraphicsContent(unloadAllContent);

			brightPassRenderTarget.DisposeRenderTarget();
		}
		#endregion

		protected override void ProcessImage(Texture2D originalImage)
		{
			if (originalImage == null)
				throw new ArgumentNullException("originalImage");

			// perform bright passage
			Effect.CurrentTechnique = Effect.Techniques[brightPassTechniqueName];

			thresholdEffectParameter.SetValue(threshold);

			originalImageEffectParameter.SetValue(originalImage);

			// TexelSize is taken from the input image, not the intermediate target: for a 640x480
			// input it is (1/640, 1/480).
			texelSizeEffectParameter.SetValue(new Vector2(1.0f / originalImage.Width, 1.0f / originalImage.Height));

			// Push and pop bracket the draw, so the bright pass lands in the intermediate target
			// and the caller's target is restored afterwards.
			Renderer.PushRenderTarget(brightPassRenderTarget.Holder);
			Renderer.RenderProceduralFullScreenTexture(Effect);
			Renderer.PopRenderTarget();

			// Each blur runs through PostprocessFilter.Process, which writes its result back into
			// the same target; horizontal followed by vertical gives a two-dimensional blur.
			horizontalBlurFilter.Process(brightPassRenderTarget.Holder);
			verticalBlurFilter.Process(brightPassRenderTarget.Holder);


			// save original image (don't like to render it back)
			originalImageCopy = Renderer.GetTemporaryTextureCopy(originalImage);
			// Maps input coordinates into the copy when their sizes differ: an 800x600 input held
			// in a 1024x1024 copy gives (0.78125, 0.5859375).
			imageScaleFactor = new Vector2((Single)originalImage.Width / originalImageCopy.Width, (Single)originalImage.Height / originalImageCopy.Height);
		}
	}
}
