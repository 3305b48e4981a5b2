/*
 * Read-only view over a list of renderable entities; like any ReadOnlyCollection it wraps the
 * given list, so later changes to that list are visible through it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelvoNex.Engine.Graphics
{
    public class RenderableEntityReadOnlyCollection : ReadOnlyCollection<IRenderableEntity>
    {
        public RenderableEntityReadOnlyCollection(IList<IRenderableEntity> entities)
            : base(entities)
        {
        }
    }
}
