using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// Default manager for "shadow scene info" pass.
    /// </summary>
    public class ShadowSceneInfoPassProviderDefault : ShadowSceneInfoPassProviderBase
    {
        #region Private variables

        private float bias;
        #endregion

        /// <summary>
        /// Batch comparer to use while adding batches to virtual batch collections.
        /// </summary>
        protected override BatchComparer BatchComparer
        {
            get { return BatchCollection.DefaultOpaqueBatchComparer; }
        }
        
        /// <summary>
        /// Bias, that should be used to reduce flickering
        /// and artifacts around dynamic objects (entities).
        /// </summary>
        public override float Bias
        {
            get { return bias; }
            set
            {
                bias = value;
                // Bias is pushed into the SHADOWBIAS descriptor at once, so the next pass uses it;
                // the descriptor is registered in the constructor.
                FloatParameters["SHADOWBIAS"].Value = bias;
            }
        }

        /// <summary>
        /// Initializes new instance of <see cref="ShadowSceneInfoPassProviderDefault"/>
        /// class.
        /// </summary>
        /// <param name="renderer">Renderer service to which created pass provider should be linked.</param>
        public ShadowSceneInfoPassProviderDefault(IRendererService renderer)
            : base(renderer)
        {
            // Registered before any Bias assignment; the indexer in the Bias setter throws if this
            // name is absent.
            FloatParameters.Add(new ParameterDescriptor<float>("SHADOWBIAS"));
        }
    }
}
