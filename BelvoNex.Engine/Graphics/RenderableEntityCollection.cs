/*
 * Collection of renderable entities that uses BaseUniqueElementsCollection unchanged.
 */
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics
{
    public class RenderableEntityCollection : BaseUniqueElementsCollection<IRenderableEntity>
    {
    }
}
