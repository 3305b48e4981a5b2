/*
 * Contract for entities with bounds, per-viewer draw batches and a shadow-casting flag.
 */
namespace BelvoNex.Engine.Graphics
{
    using Microsoft.Xna.Framework;

    public interface IRenderableEntity
    {
        BoundingBox Boundary { get; }

        BatchReadOnlyCollection GetBatches(Viewer viewer);

        bool CastsShadow { get; }
    }
}
