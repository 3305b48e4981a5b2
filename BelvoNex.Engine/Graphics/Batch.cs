namespace BelvoNex.Engine.Graphics
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Container of geometry for rendering sorted by layers.
    /// </summary>
    public abstract class Batch
    {
        /// <summary>
        /// Effective point for draw sorting.
        /// </summary>
        private Vector3 sortOrigin;

        /// <summary>
        /// Gets or sets effective point for draw sorting.
        /// </summary>
        public Vector3 SortOrigin
        {
            get
            {
                return this.sortOrigin;
            }

            set
            {
                this.sortOrigin = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Batch"/>.
        /// </summary>
        /// <param name="sortOrigin">Effective point for z-sorting.</param>
        protected Batch(Vector3 sortOrigin)
        {
            // The sort origin is typically the point that distance sorting measures from, such as
            // the batch centre for back-to-front drawing of transparent geometry.
            this.sortOrigin = sortOrigin;
        }
    }
}
