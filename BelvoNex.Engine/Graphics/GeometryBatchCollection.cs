namespace BelvoNex.Engine.Graphics
{
    using System.Collections.ObjectModel;
    using BelvoNex.Engine.Utils;

    /// <summary>
    /// Collection of geometry batches without repetitions.
    /// </summary>
    public class GeometryBatchCollection : BaseUniqueElementsCollection<GeometryBatch>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GeometryBatchCollection"/>.
        /// </summary>
        public GeometryBatchCollection()
            : base()
        {
        }
    }
}
