/*
 * Declares a batch that draws itself through an abstract Render taking the render pass context.
 */
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics
{
    public abstract class VirtualBatch : Batch
    {
        public abstract void Render(RenderPassContext context);
        protected VirtualBatch(Vector3 sortOrigin)
            : base(sortOrigin)
        {
        }
    }
}
