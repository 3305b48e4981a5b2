/*
 * Applies a radial blur shader as a postprocess filter. ProcessImage takes a temporary copy of the
 * incoming image and records the ratio between the source size and the copy's size.
 * SetupResultEffectParameters then passes that copy, the ratio and the negated blur amount to the
 * effect. Parameter handles are fetched again in OnEffectReloaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.ContentPipeline;

namespace BelvoNex.Engine.Graphics.Postprocessing
{
	public class RadialBlurFilter : PostprocessFilter
	{
		#region Const declaration

		/// <summary>
		/// Both the constructor and the setter keep BlurAmount within 0..MaxBlurAmount. An
		/// out-of-range value throws and leaves the old value in place.
		/// </summary>
		public const float	MaxBlurAmount		=  1f;
		public const float	DefaultBlurAmount	=  0.1f;
		private const string blurStepParamName			=	"BlurStep";
		private const string originalImageParamName		= "OriginalImage";
		private const string imageScaleFactorParamName  = "ImageScaleFactor";

		#endregion

		#region Fields & properties declaration

		private EffectParameter originalImageEffectParameter;
		private EffectParameter imageScaleFactorEffectParameter;
		private EffectParameter blurStepEffectParameter;
		/// <summary>
		/// A fresh temporary copy is requested from the renderer on each ProcessImage call.
		/// </summary>
		private Texture2D		originalImageCopy;
		private Vector2			imageScaleFactor;
		private float			blurAmount		=  DefaultBlurAmount;


		#endregion

		#region Public methods

		public RadialBlurFilter(IRendererService renderer) : base("Shaders/Postprocessing/RadialBlur", renderer)
		{
		}

		public RadialBlurFilter(IRendererService renderer, float blurAmount) : this(renderer)
		{
			if (blurAmount < 0 || blurAmount > MaxBlurAmount) throw new ArgumentOutOfRangeException("blurAmount", "blurAmount should lie between 0 and " + MaxBlurAmount);
			this.blurAmount = blurAmount;
		}

		public float BlurAmount
		{
			get			{  return blurAmount;  }
			set			{  if (value < 0 || value > MaxBlurAmount) throw new ArgumentOutOfRangeException("value", "value should lie between 0 and " + MaxBlurAmount); blurAmount = value;  }
		}


		#endregion

		#region Private methods

		protected override void OnEffectReloaded()
		{
			originalImageEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, originalImageParamName, true);
			imageScaleFactorEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, imageScaleFactorParamName, true);
			blurStepEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, blurStepParamName, true);
		}

		protected override void SetupResultEffectParameters()
		{
			originalImageEffectParameter.SetValue(originalImageCopy);
			imageScaleFactorEffectParameter.SetValue(imageScaleFactor);
			// The shader receives the blur amount negated, so 0.1 is sent as -0.1.
			blurStepEffectParameter.SetValue(-blurAmount);
		}

		/// <summary>
		/// The scale factor is source size divided by copy size on each axis; for example, an
		/// 800x600 image held in a 1024x1024 copy gives (0.78125, 0.5859375).
		/// </summary>
		protected override void ProcessImage(Texture2D originalImage)
		{
			// Copy original image
			originalImageCopy	=	Renderer.GetTemporaryTextureCopy(originalImage);

			// Calculate image scale factor
			imageScaleFactor	=	new Vector2((float)originalImage.Width / originalImageCopy.Width, (float)originalImage.Height / originalImageCopy.Height);
		}

		#endregion
	}
}
