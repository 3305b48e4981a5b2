/*
 * Read-only view over a list of VisualEffect objects; changes made to the wrapped list still show
 * through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelvoNex.Engine.Graphics
{
    public class VisualEffectReadOnlyCollection : ReadOnlyCollection<VisualEffect>
    {
        public VisualEffectReadOnlyCollection(IList<VisualEffect> effects) :
            base(effects)
        {
        }
    }
}
