using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// A base class providing full customization of algorithms using by transparent render pass.
    /// </summary>
    public abstract class TransparentPassProviderBase : RenderPassAlgorithmProvider
    {
        /// <summary>
        /// Initializes a new base <see cref="RenderPassAlgorithmProvider"/> instance.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        protected TransparentPassProviderBase(IRendererService renderer)
            : base(renderer, "Transparent") { }
    }
}
