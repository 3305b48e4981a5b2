/*
 * A post-process filter that loads the ColorToGrayScale shader and feeds it a temporary copy of
 * the input image together with a scale factor. SetupResultEffectParameters reads the copy and the
 * factor that ProcessImage stores, so ProcessImage has to run first for a given image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics.Postprocessing
{
	public class ColorToGrayScaleFilter : PostprocessFilter
	{
		private const string originalImageParamName = "OriginalImage";
		private const string imageScaleFactorParamName = "ImageScaleFactor";

		private EffectParameter originalImageEffectParameter;
		private EffectParameter imageScaleFactorEffectParameter;

		private Texture2D originalImageCopy;
		private Vector2 imageScaleFactor;

		public ColorToGrayScaleFilter(IRendererService renderer) :
			base("Shaders/Postprocessing/ColorToGrayScale", renderer)
		{
		}

		/// <summary>
		/// EffectParameter handles belong to one Effect instance, so they are fetched again by name
		/// every time the effect is reloaded.
		/// </summary>
		protected override void OnEffectReloaded()
		{
			originalImageEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, originalImageParamName, true);
			imageScaleFactorEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, imageScaleFactorParamName, true);
		}
		
		protected override void SetupResultEffectParameters()
		{
			originalImageEffectParameter.SetValue(originalImageCopy);
			imageScaleFactorEffectParameter.SetValue(imageScaleFactor);
		}

		protected override void ProcessImage(Texture2D originalImage)
		{
			if (originalImage == null)
			{
				throw new ArgumentNullException("originalImage");
			}

			originalImageCopy = Renderer.GetTemporaryTextureCopy(originalImage);

			// The ratio of source size to copy size, cast to float to avoid integer division to
			// zero; for example, a 600x400 image in a 1024x512 copy gives about (0.586, 0.78125).
			imageScaleFactor = new Vector2((float)originalImage.Width / originalImageCopy.Width, (float)originalImage.Height / originalImageCopy.Height);
		}
	}
}
