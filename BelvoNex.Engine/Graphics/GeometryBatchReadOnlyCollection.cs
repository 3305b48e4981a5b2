namespace BelvoNex.Engine.Graphics
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Read-only collection of geometry batches.
    /// </summary>
    public class GeometryBatchReadOnlyCollection : ReadOnlyCollection<GeometryBatch>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GeometryBatchReadOnlyCollection"/>.
        /// </summary>
        /// <param name="batches">Batches to put in collection.</param>
        public GeometryBatchReadOnlyCollection(IList<GeometryBatch> batches)
            : base(batches)
        {
        }
    }
}
