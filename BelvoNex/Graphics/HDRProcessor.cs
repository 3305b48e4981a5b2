using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Utils;

namespace BelvoNex.Graphics
{
    /// <summary>
    /// HDR post-processing utility
    /// </summary>
    public sealed class HDRProcessor : ModuleWithContent
    {
        #region Static fields

        /// <summary>
        /// We will work with textures of that size
        /// </summary>
        private const int c_iPostProcessingTextureSize = 256;

        #endregion

        #region Private fields

        /// <summary>
        /// Result surface format
        /// </summary>
        private SurfaceFormat m_ProcessingFormat;

        /// <summary>
        /// Luminance textures (243 to 1 sizes)
        /// </summary>
        private RenderTarget2D[] m_aLuminanceTextures = new RenderTarget2D[6]; // From 243 (RT 5) to 1 (RT 0)

        /// <summary>
        /// Temp texture #1
        /// </summary>
        private RenderTarget2D m_TempRT1;

        /// <summary>
        /// Temp texture #2
        /// </summary>
        private RenderTarget2D m_TempRT2;

        /// <summary>
        /// HDR effect
        /// </summary>
        private Effect m_HDREffect;

        /// <summary>
        /// Batch for debug purposes
        /// </summary>
        private SpriteBatch m_DebugRenderBatch;

        /// <summary>
        /// Are we using blue shift when adapting luminance
        /// </summary>
        private bool m_bUseBlueShift;        

        /// <summary>
        /// Exposure value
        /// </summary>
        private float m_fExposure = 0.5f;

        /// <summary>
        /// Bright pass intensity value
        /// </summary>
        private float m_fBrightPassThreshold = 1.0f;

        /// <summary>
        /// Gaussian blur scalar value
        /// </summary>
        private float m_fGaussianScalar = 0.1f;

        /// <summary>
        /// Bloom pass intensity value
        /// </summary>
        private float m_fBloomIntensity = 0.5f;

        /// <summary>
        /// For value retrieve (avoid heap allocations)
        /// </summary>
        private float[] m_aForValueRetrieve = new float[1];

        #endregion

        #region Public properties

        /// <summary>
        /// Surface format
        /// </summary>
        public SurfaceFormat SurfaceFormat { get { return m_ProcessingFormat; } }
        
        /// <summary>
        /// UseBlueShift
        /// </summary>
        public bool UseBlueShift
        {
            get { return m_bUseBlueShift; }
            set
            {
                // Set local
                m_bUseBlueShift = value;

                // Set in effect if it exists
                if (m_HDREffect != null && !m_HDREffect.IsDisposed)
                    m_HDREffect.Parameters["bUseBlueShift"].SetValue(m_bUseBlueShift);
            }
        }

        /// <summary>
        /// Exposure value (linear scale is used)
        /// </summary>
        public float Exposure
        {
            get { return m_fExposure; }
            set
            {
                // Set local
                m_fExposure = value;

                // Set in effect if it exists
                if (m_HDREffect != null && !m_HDREffect.IsDisposed)
                    m_HDREffect.Parameters["fExposure"].SetValue(m_fExposure);
            }
        }

        /// <summary>
        /// Bright-pass theshold value (linear scale is used)
        /// </summary>
        public float BrightPassThreshold
        {
            get { return m_fBrightPassThreshold; }
            set
            {
                // Set local
                m_fBrightPassThreshold = value;

                // Set in effect if it exists
                if (m_HDREffect != null && !m_HDREffect.IsDisposed)
                    m_HDREffect.Parameters["fBrightPassThreshold"].SetValue(m_fBrightPassThreshold);
            }
        }

        /// <summary>
        /// Gaussian blur scalar
        /// </summary>
        public float GaussianScalar
        {
            get { return m_fGaussianScalar; }
            set
            {
                // Set local
                m_fGaussianScalar = value;

                // Set in effect if it exists
                if (m_HDREffect != null && !m_HDREffect.IsDisposed)
                    m_HDREffect.Parameters["fGaussianScalar"].SetValue(m_fGaussianScalar);
            }
        }

        /// <summary>
        /// Bloom intensity
        /// </summary>
        public float BloomIntensity
        {
            get { return m_fBloomIntensity; }
            set
            {
                // Set local
                m_fBloomIntensity = value;

                // Set in effect if it exists
                if (m_HDREffect != null && !m_HDREffect.IsDisposed)
                    m_HDREffect.Parameters["fBloomIntensity"].SetValue(m_fBloomIntensity);
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="in_Format">Floating-point format</param>
        public HDRProcessor(SurfaceFormat in_Format)
        {
            // Check format validity
            if (!HDRProcessor.IsFloatingPointFormat(in_Format))
                throw new ArgumentException("You should pass floating-point format for in_Format.");

            // Just for info
            m_ProcessingFormat = in_Format;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Is surface format floating point
        /// </summary>
        /// <param name="in_Format"></param>
        /// <returns></returns>
        private static bool IsFloatingPointFormat(SurfaceFormat in_Format)
        {
            // Check for format type
            if (in_Format != SurfaceFormat.HalfSingle &&
                in_Format != SurfaceFormat.Single &&
                in_Format != SurfaceFormat.HalfVector2 &&
                in_Format != SurfaceFormat.Vector2 &&
                in_Format != SurfaceFormat.HalfVector4 &&
                in_Format != SurfaceFormat.Vector4)
                return false;

            return true;
        }

        /// <summary>
        /// Computes Gaussian distribution function value in point x
        /// </summary>
        /// <param name="x"></param>
        /// <param name="in_fMean"></param>
        /// <param name="in_fStdDeviation"></param>
        /// <returns></returns>
        private static float ComputeGaussianDistribution(float x, float in_fMean, float in_fStdDeviation)
        {
            return (1.0f / (float)Math.Sqrt(MathHelper.TwoPi * in_fStdDeviation * in_fStdDeviation)) *
                (float)Math.Exp(-(x - in_fMean) * (x - in_fMean) / (2 * in_fStdDeviation * in_fStdDeviation));
        }

        #endregion

        #region Process HDR chain

        /// <summary>
        /// Process HDR surface
        /// </summary>
        /// <param name="in_HDRSurface"></param>
        /// <param name="in_ResultSurface"></param>
        /// <param name="in_bAdaptLuminance"></param>
        /// <param name="in_fLastLuminance"></param>
        /// <param name="in_fElapsedTime"></param>
        /// <returns>Returns new luminance level if in_bAdaptLuminance is true</returns>
        private float RealProcess(RenderTarget2D in_HDRSurface,
            RenderTarget2D in_ResultSurface,
            bool in_bAdaptLuminance,
            float in_fLastLuminance,
            float in_fElapsedTime)
        {
            // Check input
            if (in_HDRSurface == null)
                throw new ArgumentNullException("in_HDRSurface");

            // The bright-pass and compose passes read this surface directly, so it must match the
            // processor's floating-point format.
            if (in_HDRSurface.Format != SurfaceFormat)
                throw new ArgumentException("Given surface must have the same format as HDRProcessor instance.");

            // Invalidate resources
            InvalidateResources();

            // Set parameters
            if (in_bAdaptLuminance)
            {
                // These are only set when adapting. Otherwise the effect keeps whatever values it
                // received last.
                m_HDREffect.Parameters["fLastAdaptedLuminance"].SetValue(in_fLastLuminance);
                m_HDREffect.Parameters["fElapsedTime"].SetValue(in_fElapsedTime);
            }

            // Compress, downsample and adapt luminance values
            {
                // Use compress technique
                m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["ColorToLuminance"];

                // Logarithmic luminance
                this.RenderToTexture(m_aLuminanceTextures[5], in_HDRSurface);

                // Use downsample technique
                m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["DownsampleLuminance"];

                // To lower resolutions
                for (int i = 4; i >= 1; i--)
                {
                    // Each level is a third of the previous one per side: 243, 81, 27, 9, 3. So
                    // each output texel covers a 3x3 block of its source.
                    this.RenderToTexture(m_aLuminanceTextures[i], m_aLuminanceTextures[i + 1]);
                }

                // Final pass to 1x1 texture
                if (in_bAdaptLuminance)
                    m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["DownsampleResultLuminance"];                

                // Get desired luminance value and write it to 1x1 texture
                this.RenderToTexture(m_aLuminanceTextures[0], m_aLuminanceTextures[1]);                
            }

            // Set luminance for next pass. Level 0 consists only of 1px-width texture.
            m_HDREffect.Parameters["tLuminance"].SetValue(m_aLuminanceTextures[0].GetTexture());

            // Extract bright parts to temp RT #1
            m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["BrightPass"];
            // The bright pass reads tLuminance, so it must run after the 1x1 level has been
            // written and bound.
            this.RenderToTexture(m_TempRT1, in_HDRSurface);

            // Use horizontal blur to temp RT #2
            m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["BloomHorizontal"];
            // The blur is separable. It runs horizontally into RT #2, then vertically back into RT
            // #1, so the two temps swap roles.
            this.RenderToTexture(m_TempRT2, m_TempRT1);

            // Use vertical blur to temp RT #1
            m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["BloomVertical"];
            this.RenderToTexture(m_TempRT1, m_TempRT2);

            // Combine temp RT #1 data with HDR components (bottleneck?)
            m_HDREffect.CurrentTechnique = m_HDREffect.Techniques["ComposeResults"];
            m_HDREffect.Parameters["tPostProcessResult"].SetValue(m_TempRT1.GetTexture());
            // A null result surface falls through to render target 0 in RenderToTexture, which
            // draws to the back buffer without a resolve.
            this.RenderToTexture(in_ResultSurface, in_HDRSurface);

            // Return new luminance level if needed
            if (in_bAdaptLuminance)
            {
                // This reads the 1x1 Single level back to the CPU. That read stalls until the GPU
                // has finished the chain.
                m_aLuminanceTextures[0].GetTexture().GetData<float>(m_aForValueRetrieve);
                return m_aForValueRetrieve[0];
            }
            else
                return 0;
        }

        /// <summary>
        /// Process HDR surface and store intermediate data
        /// </summary>
        /// <param name="in_HDRSurface"></param>
        public void Process(RenderTarget2D in_HDRSurface)
        {
            // No adaptation values are passed, so the effect's adaptation parameters stay as they
            // were and the result goes to the back buffer.
            this.RealProcess(in_HDRSurface, null, false, 0.0f, 0.0f);
        }

        /// <summary>
        /// Process HDR surface and store intermediate data, return new lumininance
        /// </summary>
        /// <param name="in_HDRSurface"></param>
        /// <param name="in_fLastAdaptedLuminance"></param>
        /// <param name="in_fElapsedTime"></param>
        /// <returns></returns>
        public float ProcessWithAdaptation(RenderTarget2D in_HDRSurface,
            float in_fLastAdaptedLuminance,
            float in_fElapsedTime)
        {
            // The caller must feed the returned value back in as in_fLastAdaptedLuminance on the
            // next frame for adaptation to progress.
            return this.RealProcess(
                in_HDRSurface,
                null,
                true,
                in_fLastAdaptedLuminance,
                in_fElapsedTime);
        }

        /// <summary>
        /// Process other HDR surface, store result in in_Where
        /// </summary>
        /// <param name="in_HDRSurface"></param>
        public void Process(RenderTarget2D in_HDRSurface, RenderTarget2D in_Where)
        {
            this.RealProcess(in_HDRSurface, in_Where, false, 0.0f, 0.0f);
        }

        #endregion

        #region Private render methods

        /// <summary>
        /// Fills target with texture in_What using current technique
        /// </summary>
        /// <param name="in_Target">If null, RenderTarget #0 is set</param>
        /// <param name="in_What"></param>
        private void RenderToTexture(RenderTarget2D in_Target, RenderTarget2D in_What)
        {
            // Set source and source inv size parameters
            m_HDREffect.Parameters["tSource"].SetValue(in_What.GetTexture());
            // The inverse size lets the shader step one source texel; at 243 that is 1/243.
            m_HDREffect.Parameters["vInvSourceSize"].SetValue(new Vector2(1.0f / in_What.Width, 1.0f / in_What.Height));
            
            // Set render target
            GraphicsDevice Device = in_What.GraphicsDevice;
            // The viewport follows the newly set target, so the quad below covers the whole
            // target.
            Device.SetRenderTarget(0, in_Target);

            // Setup rect
            Viewport VP = Device.Viewport;
            Rectangle Rect = new Rectangle(VP.X, VP.Y, VP.Width, VP.Height);

            // Draw
            RendererHelper.DrawImage(m_HDREffect, Rect, 0);
            // Only off-screen targets are resolved. Resolving makes the result readable through
            // GetTexture by the next pass.
            if (in_Target != null) Device.ResolveRenderTarget(0);
        }

        #endregion

        #region Offset calculation methods

        /// <summary>
        /// Computes offsets for Gaussian blur
        /// </summary>
        /// <param name="in_iLength"></param>
        /// <returns></returns>
        private static Vector2[] GetOffsets(int in_iLength)
        {
            // Allocate result
            Vector2[] af2Offsets = new Vector2[in_iLength * in_iLength];
            
            // Calculate offsets
            int iCounter = 0;
            // With an odd length n, the loops run from -n/2 to n/2 and fill exactly n*n entries.
            // For n = 3 that is 9 offsets, from (-1,-1) to (1,1).
            for (int i = -in_iLength / 2; i <= in_iLength / 2; i++)
            {
                for (int j = -in_iLength / 2; j <= in_iLength / 2; j++)
                {
                    af2Offsets[iCounter++] = new Vector2(i, j);
                }
            }

            return af2Offsets;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Draw debug info
        /// </summary>
        public void DrawDebug()
        {
            // Size for luminance textures
            int iLuminanceTextureSize, iLuminanceRowHeight;

            // Calculate sizes
            Viewport VP = m_DebugRenderBatch.GraphicsDevice.Viewport;

            // The screen is split into 5 columns, one per luminance level. Each row keeps the
            // viewport's aspect: 800x600 gives 160x120.
            iLuminanceTextureSize = VP.Width / 5;
            iLuminanceRowHeight = iLuminanceTextureSize *
                m_DebugRenderBatch.GraphicsDevice.Viewport.Height / m_DebugRenderBatch.GraphicsDevice.Viewport.Width;

            // Draw textures!
            m_DebugRenderBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            for (int i = 0; i < 5; i++)
            {
                // Draws levels 4 down to 0 (81 down to 1 pixels). The 243 level is not shown.
                m_DebugRenderBatch.Draw(m_aLuminanceTextures[5 - i - 1].GetTexture(),
                    new Rectangle(i * iLuminanceTextureSize, 0, iLuminanceTextureSize, iLuminanceRowHeight),
                    Color.White);
            }
            m_DebugRenderBatch.Draw(m_TempRT1.GetTexture(),
                new Rectangle(0, iLuminanceRowHeight, iLuminanceTextureSize, iLuminanceRowHeight),
                Color.White);
            m_DebugRenderBatch.Draw(m_TempRT2.GetTexture(),
                new Rectangle(0, iLuminanceRowHeight * 2, iLuminanceTextureSize, iLuminanceRowHeight),
                Color.White);
            m_DebugRenderBatch.End();
        }

        #endregion

        #region ModuleWithContent Members

        protected override void CreateManagedResources()
        {
            GraphicsDevice Device = Engine.InternalCommunicator.GraphicsDevice;
            ContentManager Content = Engine.InternalCommunicator.ContentManager;

            // Create sprite batch
            m_DebugRenderBatch = new SpriteBatch(Device);

            // Load HDR effect
            m_HDREffect = Content.Load<Effect>("Shaders/HDR");

            // Setup offsets for 2x2 kernel
            Vector2[] aOffsets2x2 = new Vector2[] {
                new Vector2(-1, 0),
                new Vector2(0, -1),
                new Vector2(1, 0),
                new Vector2(0, 1) };
            // These are the four edge neighbours of a texel, not a full 2x2 block.
            m_HDREffect.Parameters["a2x2Offsets"].SetValue(aOffsets2x2);

            // Setup offsets for 3x3 kernel
            Vector2[] aOffsets3x3 = new Vector2[9];
            int iCounter = 0;
            for (int i = -1; i <= 1; i++)
                for (int j = -1; j <= 1; j++)
                {
                    // Row-major from (-1,-1) to (1,1), which puts the centre texel at index 4.
                    aOffsets3x3[iCounter++] = new Vector2(i, j);
                }
            m_HDREffect.Parameters["a3x3Offsets"].SetValue(aOffsets3x3);

            // Calculate bloom offsets (horz and vert)
            float[] aOffsets = new float[15];
            // There are 15 taps from -7 to +7 texels around the centre.
            for (int i = 0; i < 15; i++) aOffsets[i] = i - 7;
            m_HDREffect.Parameters["aBloomOffsets"].SetValue(aOffsets);

            // Calculate bloom weights
            float[] aWeights = new float[15];
            for (int i = 0; i < 15; i++)
            {
                // Get nominal value (x: -1..1)
                float x = (i - 7) / 7.0f;
                // A unit Gaussian over x in -1..1 gives about 0.399 at the centre and 0.242 at the
                // ends. The weights are not normalised to sum to 1.
                aWeights[i] = ComputeGaussianDistribution(x, 0.0f, 1.0f);                
            }
            m_HDREffect.Parameters["aBloomWeights"].SetValue(aWeights);

            // Set post-process size
            m_HDREffect.Parameters["vPostProcessSize"].SetValue(
                new Vector2(c_iPostProcessingTextureSize, c_iPostProcessingTextureSize));

            // Set parameters for effect
            UseBlueShift = UseBlueShift;
            // Re-assigning each property pushes its stored value into the freshly loaded effect.
            // The setters only skip the effect while it is null or disposed.
            GaussianScalar = GaussianScalar;
            Exposure = Exposure;
            BrightPassThreshold = BrightPassThreshold;
            BloomIntensity = BloomIntensity;
        }

        protected override void CreateUnmanagedResources()
        {
            GraphicsDevice Device = Engine.InternalCommunicator.GraphicsDevice;

            // Create downsampled textures from 243 to 1 (3^5,3^4,...,3^0)
            int iSize = 243;
            // Sizes are 3^5 down to 3^0, so 243 / 3 divides exactly at every step and the last
            // level is 1x1.
            for (int i = 5; i >= 0; i--)
            {
                m_aLuminanceTextures[i] = new RenderTarget2D(
                    Device,
                    iSize,
                    iSize,
                    1,
                    SurfaceFormat.Single);
                iSize = iSize / 3;
            }

            // Temporary RT's
            m_TempRT1 = new RenderTarget2D(Device, c_iPostProcessingTextureSize,
                c_iPostProcessingTextureSize, 1, SurfaceFormat);
            // Both temps share the processor's format and the 256 size given to the effect as
            // vPostProcessSize.
            m_TempRT2 = new RenderTarget2D(Device, c_iPostProcessingTextureSize,
                c_iPostProcessingTextureSize, 1, SurfaceFormat);
        }

        protected override void ReleaseResources()
        {
            m_TempRT1.Dispose();
            m_TempRT2.Dispose();
            foreach (RenderTarget2D RT2D in m_aLuminanceTextures)
            {
                RT2D.Dispose();
            }
            m_DebugRenderBatch.Dispose();
        }

        #endregion
    }
}
