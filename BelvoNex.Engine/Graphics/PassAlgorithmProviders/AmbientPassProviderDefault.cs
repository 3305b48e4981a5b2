namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using BelvoNex.Engine.World;
    
    /// <summary>
    /// Provider of default <see cref="AmbientRenderPass"/> implementation.
    /// </summary>
    public class AmbientPassProviderDefault : AmbientPassProviderBase
    {
        /// <summary>
        /// Null until first assigned; the getter can return null before that.
        /// </summary>
        private Environment environment;

        /// <summary>
        /// Gets <see cref="BatchCollection.DefaultOpaqueBatchComparer"/> as a batch
        /// comparing algorithm.
        /// </summary>
        protected override BatchComparer BatchComparer
        {
            get { return BatchCollection.DefaultOpaqueBatchComparer; }
        }

        /// <summary>
        /// Sets default shader state for this shader type.
        /// </summary>
        /// <param name="context">The render pass configuration context.</param>
        protected override void SetDefaultPassState(RenderPassContext context)
        {
            RenderState renderState = this.Renderer.Device.RenderState;
            // Depth writes are off and the test is Equal, so only pixels whose depth exactly
            // matches the value already in the depth buffer are drawn.
            renderState.DepthBufferWriteEnable = false;
            renderState.DepthBufferFunction = CompareFunction.Equal;
        }

        /// <summary>
        /// Gets or sets <see cref="Environment"/> instance used in
        /// rendering ambient pass.
        /// Throws <see cref="System.ArgumentNullException"/> when set tries to clear its
        /// value with null.
        /// </summary>
        public override Environment Environment
        {
            get
            {
                return this.environment;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }

                this.environment = value;

                // Values are copied at assignment; later changes to the same Environment reach the
                // shader only when it is assigned again.
                this.FloatParameters["AMBIENTINTENSITY"].Value =
                    this.environment.AmbientIntensity;

                // ToVector4 maps byte channels to 0-1; for example (255, 128, 0, 255) becomes (1,
                // about 0.502, 0, 1).
                this.Vector4Parameters["AMBIENTCOLOR"].Value =
                    this.environment.AmbientColor.ToVector4();
            }
        }

        /// <summary>
        /// Initializes a new default <see cref="AmbientPassProviderDefault"/> instance.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        public AmbientPassProviderDefault(IRendererService renderer)
            : base(renderer)
        {
            // Both descriptors must exist before the Environment setter looks them up by these
            // exact names.
            this.Vector4Parameters.Add(new ParameterDescriptor<Vector4>(
                "AMBIENTCOLOR"));

            this.FloatParameters.Add(new ParameterDescriptor<float>(
                "AMBIENTINTENSITY"));
        }
    }
}
