using BelvoNex.Engine.Graphics.PassAlgorithmProviders;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// Base class for all passes that provide information about shadow
    /// casters and occluders in depth-buffer.
    /// </summary>
    public abstract class ShadowSceneInfoPassProviderBase : RenderPassAlgorithmProvider
    {
        /// <summary>
        /// Bias, that should be used to reduce flickering
        /// and artifacts around dynamic objects (entities).
        /// </summary>
        public abstract float Bias
        {
            get;
            set;
        }
        
        /// <summary>
        /// Initializes new instance of <see cref="ShadowSceneInfoPassProviderBase"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service to which created pass provider should be linked.</param>
        /// <remarks>
        /// Effect name for descendants should be set to "ShadowSceneInfo".
        /// </remarks>
        protected ShadowSceneInfoPassProviderBase(IRendererService renderer)
            : base(renderer, "ShadowSceneInfo")
        {

        }
    }
}
