namespace BelvoNex.Engine.World
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Read-only collection of entities.
    /// </summary>
    public class EntityReadOnlyCollection : ReadOnlyCollection<Entity>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="EntityReadOnlyCollection"/>.
        /// </summary>
        /// <param name="entities">Entities to put in collection.</param>
        public EntityReadOnlyCollection(IList<Entity> entities)
            : base(entities)
        {
        }
    }
}
