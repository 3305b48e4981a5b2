using System;

using BelvoNex.Engine.Graphics.PassAlgorithmProviders;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics.Effects
{
	/// <summary>
	/// Base class for all volumetric effects.
	/// </summary>
    /// <remarks>
    /// Volumetric effect is volumetric effect that affects visual as if it's homogenous
    /// surrounding area simulated by large amount of flat pixel-sized rectangles (<i>samples</i>
    /// are drawn, plate <i>sampling</i> is simulated.
    /// </remarks>
	public abstract class VolumetricEffect : VisualEffect
	{
        #region Constants

        /// <summary>
        /// Maximal amount of samples, provided to shaders for this effect.
        /// </summary>
        public const uint MaxSamplesCount = 200;

        /// <summary>
        /// Minimal amount of samples, provided to shaders for this effect.
        /// </summary>
        public const uint MinSamplesCount = 10;

        /// <summary>
        /// Default (initial) value of <see cref="SamplesCount"/> property.
        /// </summary>
        public const uint DefaultSamplesCount = 75;

        #endregion

        #region Private & internal variables

        /// <summary>
        /// Collection of virtual batches, returned by this effect.
        /// </summary>
        private VirtualBatchReadOnlyCollection batchReadOnlyCollection;

        /// <summary>
        /// Empty collection of virtual batches (for passes that are not supported by this effect),
        /// internally contains empty <see cref="VirtualBatchCollection"/>.
        /// </summary>
        private VirtualBatchReadOnlyCollection emptyBatchReadOnlyCollection;

        /// <summary>
        /// Collection of virtual batches (internal storage).
        /// </summary>
        private VirtualBatchCollection batchCollection = new VirtualBatchCollection();

        /// <summary>
        /// Empty collection of virtual batches.
        /// </summary>
        private VirtualBatchCollection emptyBatchCollection = new VirtualBatchCollection();

        /// <summary>
        /// Kept within MinSamplesCount..MaxSamplesCount by the setter; the buffers are rebuilt from
        /// it, so 4 * 200 = 800 vertices at most, well inside the 16-bit index range.
        /// </summary>
        private uint samplesCount = DefaultSamplesCount;
        private string effectName;
        private Effect effect;

        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        /// <summary>
        /// Created on every load and disposed on every unload, independently of the vertex and
        /// index buffers.
        /// </summary>
        private StateBlock savedState;

        private EffectParameter minBoundsEffectParameter;
        private EffectParameter maxBoundsEffectParameter;
        #endregion

        #region Properties

        /// <summary>
        /// Boundary of this effect.
        /// </summary>
        public abstract BoundingBox Boundary
        {
            get;
        }

        #endregion

        #region Visible effect interface implementation methods

        /// <summary>
        /// Returns collection of virtual batches, containing rendering methods for pass.
        /// </summary>
        /// <remarks>
        /// Empty collection is returned for each pass except <see cref="TransparentPassProviderBase"/>.
        /// </remarks>
        public override VirtualBatchReadOnlyCollection GetVirtualBatchesForPass(RenderPassAlgorithmProvider pass)
        {
            // Only transparent passes draw this effect; every other pass gets the shared empty
            // collection.
            if (pass is TransparentPassProviderBase)
            {
                // The single batch is re-centred on every request so transparent sorting follows
                // the current Boundary.
                batchCollection[0].SortOrigin = MathUtils.GetBoundingBoxCenter(Boundary);
                return batchReadOnlyCollection;
            }
            return emptyBatchReadOnlyCollection;
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Amount of samples effect should use for its processing.
        /// </summary>
        /// <remarks>
        /// Setting this value will regenerate <see cref="VertexBuffer"/> and 
        /// <see cref="IndexBuffer"/> used for rendering (method
        /// <see cref="FillBuffers()"/> will be called by implementation).
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Value assigned to this property should be between <see cref="MinSamplesCount"/>
        /// and <see cref="MaxSamplesCount"/>.
        /// </exception>
        public uint SamplesCount
        {
            get { return samplesCount; }
            set
            {
                // Checked before assignment so a rejected value leaves both the count and the
                // existing buffers untouched.
                if (value < MinSamplesCount || value > MaxSamplesCount)
                    throw new ArgumentOutOfRangeException("value", "Value should be between " + MinSamplesCount + " and " + MaxSamplesCount);
                this.samplesCount = value;
                // Needs a device: setting this before graphics content is loaded creates buffers
                // outside the load path.
                FillBuffers();
            }
        }
        #endregion

        #region Protected interface

        /// <summary>
        /// Initializes new instance of <see cref="VolumetricEffect"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service, to which created effect should be attached.</param>
        /// <param name="effectName">Name of this effect.</param>
        /// <remarks>
        /// For leaf descendants, it is strictly recommended to add another constructor 
        /// with only one parameter (<i>renderer</i>) and call corresponding constructor of
        /// this class with <see cref="GetType"/>().Name() as an <see paramref="effectName"/>.
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="renderer"/> is <c>null</c>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="effectName"/> is <c>null</c>.</para>
        /// </exception>
        protected VolumetricEffect(IRendererService renderer, string effectName)
            : base(renderer)
        {
            if (effectName == null)
                throw new ArgumentNullException("effectName");

            this.effectName = effectName;

            // Both read-only wrappers are built once and returned on every call, so callers share
            // these instances.
            batchReadOnlyCollection = new VirtualBatchReadOnlyCollection(batchCollection);
            emptyBatchReadOnlyCollection = new VirtualBatchReadOnlyCollection(emptyBatchCollection);
            // Exactly one batch is ever added; GetVirtualBatchesForPass relies on index 0
            // existing.
            batchCollection.Add(new Batch(this));
        }
        
        /// <summary>
        /// Effect instance, used by implementation.
        /// </summary>
        protected Effect Effect
        {
            get { return effect; }
        }

        /// <summary>
        /// Method, called when <see cref="Effect"/> is changed,
        /// performs initialization of additional resources.
        /// </summary>
        protected virtual void OnEffectReloaded()
        {
        }
        #endregion

        #region Internal utility methods

        /// <summary>
        /// Fills buffers using current value of <see cref="SamplesCount"/> property.
        /// </summary>
        private void FillBuffers()
        {
            // Four corners and six indices (two triangles) per sample plane. Buffers made for an
            // earlier count are released first.
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                indexBuffer.Dispose();
            }
            vertexBuffer = new VertexBuffer(Renderer.Device, typeof(VertexPosition), (int)samplesCount * 4, ResourceUsage.None);
            indexBuffer = new IndexBuffer(Renderer.Device, typeof(short), (int)samplesCount * 6, ResourceUsage.None);

            VertexPosition[] vertices = new VertexPosition[samplesCount * 4];
            short[] indices = new short[samplesCount * 6];
            // Planes are spread over z in [0, 1) in unit space; with 75 samples the step is 1/75
            // and the last plane sits at 74/75.
            float deltaZ = 1f / samplesCount;
            for (int sampleIndex = 0; sampleIndex < samplesCount; ++sampleIndex)
            {
                // Corners go (0,0), (0,1), (1,1), (1,0) so indices 0-1-2 and 0-2-3 split the
                // square into two triangles sharing the diagonal.
                vertices[sampleIndex * 4].Position = new Vector3(0.0f, 0.0f, deltaZ * sampleIndex);
                vertices[sampleIndex * 4 + 1].Position = new Vector3(0.0f, 1.0f, deltaZ * sampleIndex);
                vertices[sampleIndex * 4 + 2].Position = new Vector3(1.0f, 1.0f, deltaZ * sampleIndex);
                vertices[sampleIndex * 4 + 3].Position = new Vector3(1.0f, 0.0f, deltaZ * sampleIndex);
                // Indices are short, so the vertex count must stay below 32768; the sample maximum
                // keeps it at 800.
                indices[sampleIndex * 6] = (short)(sampleIndex * 4);
                indices[sampleIndex * 6 + 1] = (short)(sampleIndex * 4 + 1);
                indices[sampleIndex * 6 + 2] = (short)(sampleIndex * 4 + 2);
                indices[sampleIndex * 6 + 3] = (short)(sampleIndex * 4);
                indices[sampleIndex * 6 + 4] = (short)(sampleIndex * 4 + 2);
                indices[sampleIndex * 6 + 5] = (short)(sampleIndex * 4 + 3);
            }

            vertexBuffer.SetData(vertices);
            indexBuffer.SetData(indices);
        }
        #endregion

        #region Implementation of base methods

        /// <summary>
        /// Performs loading of effect.
        /// </summary>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // Cloned so parameters set on this instance do not leak into other users of the
                // same loaded effect.
                effect = Renderer.EngineContentManager.Load<Effect>(effectName).Clone(Renderer.Device);

                const string techniqueName = "SamplingPlane";
                // The technique and both bound parameters must exist before buffers are built,
                // since Render uses them unconditionally.
                EffectParameterUtils.CheckEffectTechnique(effect, techniqueName);

                const string minBoundsParamName = "MinBounds";
                const string maxBoundsParamName = "MaxBounds";

                minBoundsEffectParameter = EffectParameterUtils.RetreiveParameterByName(effect, minBoundsParamName, true);
                maxBoundsEffectParameter = EffectParameterUtils.RetreiveParameterByName(effect, maxBoundsParamName, true);

                // Called after the base parameters are resolved so descendants can look up their
                // own parameters on the new effect.
                OnEffectReloaded();

                FillBuffers();
            }
            // Recreated even when only device-dependent content is reloaded, matching the
            // unconditional Dispose in UnloadGraphicsContent.
            savedState = new StateBlock(Renderer.Device);
        }

        /// <summary>
        /// Performs unloading of effect.
        /// </summary>
        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                // Buffers and the effect clone are released only on a full unload, mirroring
                // their creation in LoadGraphicsContent.
                vertexBuffer.Dispose();
                indexBuffer.Dispose();
                effect.Dispose();
            }

            savedState.Dispose();
        }

        /// <summary>
        /// Performs rendering using current value of <see cref="Effect"/> property.
        /// </summary>
        private void Render(RenderPassContext context)
        {
            PrepareAdditionalInfo(context);

            Renderer.Device.VertexDeclaration = Renderer.VertexPositionDeclaration;
            // Stride 12 is three floats, the size of one position-only vertex.
            Renderer.Device.Vertices[0].SetSource(vertexBuffer, 0, 12);
            Renderer.Device.Indices = indexBuffer;

            string techniqueName = "SamplingPlane";
            effect.CurrentTechnique = effect.Techniques[techniqueName];

            // Bounds are passed in view space, so they change whenever the viewer moves and are
            // set every draw.
            SetupBoundary(context.Viewer);

            // Captured after the effect's technique and bounds are set but before descendants
            // change device state, so Apply restores what PreRenderingSetup and the passes alter.
            savedState.Capture();

            PreRenderingSetup(context);

            effect.Begin();

            for (int passIndex = 0; passIndex < effect.CurrentTechnique.Passes.Count; ++passIndex)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[passIndex];
                pass.Begin();

                const int verticesPerSample = 4;
                const int trianglesPerSample = 2;
                // One call per pass draws every sample plane: 75 samples give 300 vertices and 150
                // triangles.
                Renderer.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, (int)samplesCount * verticesPerSample,
                    0, (int)samplesCount * trianglesPerSample);

                pass.End();
            }

            effect.End();

            // Restores the captured device state so the next batch in the transparent pass is not
            // affected by this effect.
            savedState.Apply();
        }

        /// <summary>
        /// Runs before any device state is set for this draw.
        /// </summary>
        protected virtual void PrepareAdditionalInfo(RenderPassContext context)
        {
        }

        /// <summary>
        /// Runs after state capture, so state changed here is undone when rendering ends.
        /// </summary>
        protected virtual void PreRenderingSetup(RenderPassContext context)
        {
        }

        /// <summary>
        /// Method, stating whether specified <see cref="BoundingFrustum"/> is 
        /// affected by this effect.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="volume"/> is <c>null</c>.</para>
        /// </exception>
        public override bool AffectsVolume(BoundingFrustum volume)
        {
            if (volume == null)
                throw new ArgumentNullException("volume");
            return volume.Intersects(Boundary);
        }

        /// <summary>
        /// Method, stating whether specified <see cref="BoundingBox"/> is 
        /// affected by this effect.
        /// </summary>
        public override bool AffectsVolume(BoundingBox volume)
        {
            return volume.Intersects(Boundary);
        }

        /// <summary>
        /// Method, stating whether specified <see cref="BoundingSphere"/> is 
        /// affected by this effect.
        /// </summary>
        public override bool AffectsVolume(BoundingSphere volume)
        {
            return volume.Intersects(Boundary);
        }
        #endregion

        #region Class providing rendering method to renderer

        /// <summary>
        /// Virtual batch containing rendering method for pass provider.
        /// </summary>
        internal class Batch : VirtualBatch
        {
            private VolumetricEffect effect;
           
            /// <summary>
            /// Initializes new instance of <see cref="Batch"/> class.
            /// </summary>
            /// <param name="effect">Effect, containing rendering method for this batch.</param>
            public Batch(VolumetricEffect effect)
                : base(Vector3.Zero)
            {
                this.effect = effect;
            }

            /// <summary>
            /// Rendering method for this batch.
            /// </summary>
            /// <param name="context">Information that can me useful for rendering using current method.</param>
            public override void Render(RenderPassContext context)
            {
                effect.Render(context);
            }
        }
        #endregion

        #region Support

        private void SetupBoundary(Viewer viewer)
        {
            // Boundary is transformed into the viewer's space, so MinBounds and MaxBounds describe
            // the box relative to the camera.
            BoundingBox localBoundary = MathUtils.TransformBoundingBox(Boundary, viewer.ViewMatrix);

            minBoundsEffectParameter.SetValue(localBoundary.Min);
            maxBoundsEffectParameter.SetValue(localBoundary.Max);
        }
        #endregion
    }
}
