using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics
{
    /// <summary>
    /// Base class of the effects a sector holds beside its entities (particles, volumetric light).
    /// An effect draws itself through the virtual batches it gives to each pass; its graphics
    /// content is loaded when a pass first asks for them.
    /// </summary>
    public abstract class VisualEffect : GraphicsContentHolder, IVisualDebugInfoContainer
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VisualEffect"/>.
        /// </summary>
        /// <param name="renderer">Renderer the effect draws with.</param>
        protected VisualEffect(IRendererService renderer)
            : base(renderer)
        {
        }

        /// <summary>
        /// Updates the state of the effect; called by its sector once per frame.
        /// </summary>
        /// <param name="gameTime">Current amount of elapsed game time.</param>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Renders debug information of the effect; nothing by default.
        /// </summary>
        /// <param name="renderer">Renderer to use.</param>
        /// <param name="viewer">Viewer to use.</param>
        public virtual void RenderDebugInfo(IRendererService renderer, Viewer viewer)
        {
        }

        /// <summary>
        /// Returns whether the effect may affect the volume given.
        /// </summary>
        public abstract bool AffectsVolume(BoundingFrustum volume);

        /// <summary>
        /// Returns whether the effect may affect the volume given.
        /// </summary>
        public abstract bool AffectsVolume(BoundingBox volume);

        /// <summary>
        /// Returns whether the effect may affect the volume given.
        /// </summary>
        public abstract bool AffectsVolume(BoundingSphere volume);

        /// <summary>
        /// Returns the batches that draw the effect in the pass given; empty for passes the effect
        /// takes no part in.
        /// </summary>
        /// <param name="pass">Pass being performed.</param>
        public abstract VirtualBatchReadOnlyCollection GetVirtualBatchesForPass(RenderPassAlgorithmProvider pass);

        /// <summary>
        /// Loads the graphics content on first use, as passes and filters do with theirs.
        /// </summary>
        internal void InitializeOnFirstUse()
        {
            if (!this.ContentHolderInitialized)
            {
                this.InitializeContentHolder();
            }
        }
    }
}
