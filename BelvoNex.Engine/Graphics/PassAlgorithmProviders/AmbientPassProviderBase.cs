namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    using BelvoNex.Engine.World;

    /// <summary>
    /// Base provider for <see cref="AmbientRenderPass"/>.
    /// To provide new algorithm, override this class
    /// and implement methods as you need.
    /// </summary>
    public abstract class AmbientPassProviderBase : RenderPassAlgorithmProvider
    {
        /// <summary>
        /// Gets or sets <see cref="BelvoNex.Engine.World.Environment"/> instance used in
        /// rendering ambient pass.
        /// </summary>
        public abstract Environment Environment { get; set; }

        /// <summary>
        /// Initializes a new base <see cref="RenderPassAlgorithmProvider"/> instance.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        protected AmbientPassProviderBase(IRendererService renderer)
            : base(renderer, "Ambient") { }
    }
}
