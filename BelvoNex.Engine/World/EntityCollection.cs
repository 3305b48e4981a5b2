namespace BelvoNex.Engine.World
{
    using System.Collections.ObjectModel;
    using BelvoNex.Engine.Utils;

    /// <summary>
    /// Collection of entities without repetitions.
    /// </summary>
    public class EntityCollection : BaseUniqueElementsCollection<Entity>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="EntityCollection"/>.
        /// </summary>
        public EntityCollection()
            : base()
        {
        }
    }
}
