/*
 * Collection of VisualEffect objects built on BaseUniqueElementsCollection, adding no members.
 */
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics
{
    public class VisualEffectCollection : BaseUniqueElementsCollection<VisualEffect>
    {
        public VisualEffectCollection()
        {
        }
    }
}
