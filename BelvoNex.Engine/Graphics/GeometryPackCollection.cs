namespace BelvoNex.Engine.Graphics
{
    using BelvoNex.Engine.Utils;

    /// <summary>
    /// Collection of geometry packs without repetitions.
    /// </summary>
    public class GeometryPackCollection : BaseUniqueElementsCollection<GeometryPack>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GeometryPackCollection"/>.
        /// </summary>
        public GeometryPackCollection()
            : base()
        {
        }
    }
}
