using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics.Postprocessing
{
    /// <summary>
    /// Postprocess filter, performing blur of scene or any image using
    /// gaussian mathematic function to compute a result sample.
    /// </summary>
    public abstract class GaussianBlurFilter : PostprocessFilter
    {
        #region Constants

        /// <summary>
        /// Minimal value of <see cref="BlurAmount"/> property.
        /// </summary>
        /// <remarks>
        /// Lesser values (l.e. negative values) are invalid, because
        /// algorithm of sample weight computation contains divisions by
        /// this value, what makes negative probabilities.
        /// </remarks>
        public const float MinBlurAmount = 0;

        /// <summary>
        /// Maximal value of <see cref="BlurAmount"/> property.
        /// </summary>
        /// <remarks>
        /// High values of <see cref="BlurAmount"/> could produce
        /// <i>instability</i> of resut (probably because it's
        /// impossilble to get so many different high-precision
        /// weights).
        /// </remarks>
        public const float MaxBlurAmount = 64;

        /// <summary>
        /// Default value of <see cref="BlurAmount"/> property.
        /// </summary>
        public const float DefaultBlurAmount = 8.0f;

        /// <summary>
        /// Odd count: one centre sample plus 7 symmetric pairs. Changing it requires a matching
        /// array size in the shader.
        /// </summary>
        private const int samplesCount = 15;

        private const string originalImageParamName = "OriginalImage";
        private const string imageScaleFactorParamName = "ImageScaleFactor";
        private const string weightsParamName = "Weights";
        private const string offsetsParamName = "Offsets";

        #endregion

        #region Protected properties

        /// <summary>
        /// Gaussian bluring direction of this filter.
        /// </summary>
        protected abstract GaussianBlurDirection Direction
        {
            get;
        }
        #endregion

        #region Private variables

        private EffectParameter originalImageEffectParameter;
        private EffectParameter imageScaleFactorEffectParameter;
        private EffectParameter weightsEffectParameter;
        private EffectParameter offsetsEffectParameter;

        private float blurAmount = DefaultBlurAmount;
        private Texture2D originalImageCopy;
        private Vector2 imageScaleFactor;
        private float[] sampleWeights = new float[samplesCount];
        private Vector2[] sampleOffsets = new Vector2[samplesCount];
        #endregion

        #region Public properties

        /// <summary>
        /// Amount of blur, that should be applied by this filter to
        /// a source image.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Value assigned to this property should lie between
        /// <see cref="MinBlurAmount"/> and <see cref="MaxBlurAmount"/>.
        /// </exception>
        public float BlurAmount
        {
            get { return blurAmount; }
            set
            {
                // Zero is accepted and means no blur (see ComputeGaussian).
                if (value < MinBlurAmount || value > MaxBlurAmount)
                    throw new ArgumentOutOfRangeException("value", "value should lie between " + MinBlurAmount + " and " + MaxBlurAmount);
                blurAmount = value;
            }
        }
        #endregion

        #region Internal & Protected stuff

        /// <summary>
        /// Initializes new instance of <see cref="GaussianBlurFilter"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service to which created filter should be attached.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="renderer"/> is <c>null</c>.
        /// </exception>
        protected GaussianBlurFilter(IRendererService renderer)
            : base("Shaders/Postprocessing/GaussianBlur", renderer)
        {
        }
        
        /// <summary>
        /// Method called when <see cref="PostprocessFilter.Effect"/>
        /// property is changed. Checks validity of effect, initializes
        /// internal variables.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Any problem with effect was found (i.e. one of required
        /// techniques is missing).
        /// </exception>
        protected override void OnEffectReloaded()
        {
            originalImageEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, originalImageParamName, true);
            imageScaleFactorEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, imageScaleFactorParamName, true);
            weightsEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, weightsParamName, true);
            offsetsEffectParameter = EffectParameterUtils.RetreiveParameterByName(Effect, offsetsParamName, true);
        }

        /// <summary>
        /// Initializes values of effect parameters that were previously saved.
        /// </summary>
        protected override void SetupResultEffectParameters()
        {
            originalImageEffectParameter.SetValue(originalImageCopy);
            imageScaleFactorEffectParameter.SetValue(imageScaleFactor);
            SetupGaussianBlurWeightsAndOffsets();
        }

        /// <summary>
        /// Sets up internal variables - gaussian sample weights and offsets.
        /// </summary>
        private void SetupGaussianBlurWeightsAndOffsets()
        {
            // Converts one texel of the copy into the coordinate scale the shader samples with.
            float horizontalTexelOffsetScaleFactor = imageScaleFactor.X / originalImageCopy.Width;
            float verticalTexelOffsetScaleFactor = imageScaleFactor.Y / originalImageCopy.Height;

            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Computing weights sum for normalization in loop below.
            float weightsSum = sampleWeights[0];

            // (15 - 1) / 2 = 7 iterations, filling slots 1..14 in +/- pairs at distance
            // sampleIndex + 1.
            for (int sampleIndex = 0; sampleIndex < (samplesCount - 1) / 2; ++sampleIndex)
            {
                float weight = ComputeGaussian(sampleIndex + 1);
                sampleWeights[sampleIndex * 2 + 1] = weight;
                sampleWeights[sampleIndex * 2 + 2] = weight;
                weightsSum += weight * 2;

                // Offsets fall between texels (1.5, 3.5, 5.5 ...), so bilinear filtering blends
                // two texels per tap.
                float coefficient = sampleIndex * 2 + 1.5f;
                Vector2 offset;
                if(Direction == GaussianBlurDirection.Horizontal)
                {
                    offset.X = horizontalTexelOffsetScaleFactor;
                    offset.Y = 0;
                }
                else
                {
                    offset.Y = verticalTexelOffsetScaleFactor;
                    offset.X = 0;
                }

                offset *= coefficient;

                sampleOffsets[sampleIndex * 2 + 1] = offset;
                sampleOffsets[sampleIndex * 2 + 2] = -offset;
            }

            // Normalised so the weights sum to 1 and brightness is preserved; the sum counts each
            // pair twice to match.
            for (int sampleIndex = 0; sampleIndex < sampleWeights.Length; ++sampleIndex)
            {
                sampleWeights[sampleIndex] /= weightsSum;
            }

            offsetsEffectParameter.SetValue(sampleOffsets);
            weightsEffectParameter.SetValue(sampleWeights);
        }

        /// <summary>
        /// Computation of gaussian function of one parameter.
        /// </summary>
        private float ComputeGaussian(float n)
        {
            // blurAmount is used both as variance under the square root and squared in the
            // exponent, so the curve widens as it grows. At zero the curve narrows to the centre
            // sample alone, which the formula would divide by zero to reach.
            float variance = blurAmount;
            if (variance == 0)
                return n == 0 ? 1 : 0;

            return (float)(1.0 / Math.Sqrt(2.0 * Math.PI * variance) * Math.Exp(-(n * n) / (2f * variance * variance)));
        }

        /// <summary>
        /// Does rendering of filter down to temporary target.
        /// </summary>
        protected override void ProcessImage(Texture2D originalImage)
        {
            // The copy may be smaller than the source, hence the per-axis scale factor; with a
            // 1024-wide source and 512-wide copy X is 2.
            originalImageCopy = Renderer.GetTemporaryTextureCopy(originalImage);
            imageScaleFactor = new Vector2((float)originalImage.Width / originalImageCopy.Width,
                (float)originalImage.Height / originalImageCopy.Height);
        }
        #endregion
    }

    /// <summary>
    /// Gaussian filter that operates with horizontal pixels.
    /// </summary>
    public class HorizontalGaussianBlurFilter : GaussianBlurFilter
    {
        /// <summary>
        /// Value of bluring direction of this filter. Overriden to be <c>GaussianBlurDirection.Horizontal</c> always.
        /// </summary>
        protected override GaussianBlurDirection Direction
        {
            get { return GaussianBlurDirection.Horizontal; }
        }

        /// <summary>
        /// Initializes new instance of <see cref="HorizontalGaussianBlurFilter"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service to which created postprocessor should be linked.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="renderer"/> is <c>null</c>.
        /// </exception>
        public HorizontalGaussianBlurFilter(IRendererService renderer)
            : base(renderer)
        {
        }
    }

    /// <summary>
    /// Gaussian filter that operates with vertical pixels.
    /// </summary>
    public class VerticalGaussianBlurFilter : GaussianBlurFilter
    {
        /// <summary>
        /// Value of bluring direction of this filter. Overriden to be <c>GaussianBlurDirection.Vertical</c> always.
        /// </summary>
        protected override GaussianBlurDirection Direction
        {
            get { return GaussianBlurDirection.Vertical; }
        }

        /// <summary>
        /// Initializes new instance of <see cref="VerticalGaussianBlurFilter"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service to which created postprocessor should be linked.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="renderer"/> is <c>null</c>.
        /// </exception>
        public VerticalGaussianBlurFilter(IRendererService renderer)
            : base(renderer)
        {
        }
    }
}
