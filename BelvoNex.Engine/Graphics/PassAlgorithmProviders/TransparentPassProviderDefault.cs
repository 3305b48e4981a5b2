namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A transparent render pass provider with default implementation.
    /// </summary>
    public class TransparentPassProviderDefault : TransparentPassProviderBase
    {
        /// <summary>
        /// Gets <see cref="BatchCollection.DefaultTransparentBatchComparer"/> as a batch
        /// comparing algorithm.
        /// </summary>
        protected override BatchComparer BatchComparer
        {
            // Transparent batches use their own comparer, distinct from the opaque one in the
            // ambient pass.
            get { return BatchCollection.DefaultTransparentBatchComparer; }
        }

        /// <summary>
        /// Sets default shader state for this shader type.
        /// </summary>
        /// <param name="context">The render pass configuration context.</param>
        protected override void SetDefaultPassState(RenderPassContext context)
        {
            RenderState renderState = this.Renderer.Device.RenderState;
            // Depth writes off so a transparent surface does not hide surfaces drawn after it.
            renderState.DepthBufferWriteEnable = false;
            renderState.AlphaBlendEnable = true;
            // Result = source * alpha + destination * (1 - alpha); alpha 0.25 keeps 75% of what
            // was already drawn.
            renderState.SourceBlend = Blend.SourceAlpha;
            renderState.DestinationBlend = Blend.InverseSourceAlpha;
        }

        /// <summary>
        /// Initializes a new <see cref="TransparentPassProviderDefault"/> instance.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        public TransparentPassProviderDefault(IRendererService renderer)
            : base(renderer) { }
    }
}
