namespace BelvoNex.Engine.Graphics
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Container of geometry for rendering sorted by layers.
    /// </summary>
    public class GeometryBatch : Batch
    {
        /// <summary>
        /// Effect responsible for rendering object.
        /// </summary>
        private Effect effect;
        
        /// <summary>
        /// Gemety of renderable object.
        /// </summary>
        private GeometryPack geometry;

        /// <summary>
        /// Gets or sets effect responsible for rendering object.
        /// </summary>
        public Effect Effect
        {
            get
            {
                return this.effect;
            }
            
            set
            {
                // Null is rejected so a batch always has an effect to render with.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                this.effect = value;
            }
        }

        /// <summary>
        /// Gets or sets geometry of renderable object.
        /// </summary>
        public GeometryPack Geometry
        {
            get
            {
                return this.geometry;
            }
            
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                this.geometry = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="GeometryBatch"/>.
        /// </summary>
        /// <param name="effect">Effect responsible for rendering object.</param>
        /// <param name="geometry">Geometry of renderable object.</param>
        /// <param name="sortOrigin">Effective point for z-sorting.</param>
        public GeometryBatch(Effect effect, GeometryPack geometry, Vector3 sortOrigin)
            : base(sortOrigin)
        {
            // Both references are checked, so a constructed batch always holds an effect and
            // geometry.
            if (effect == null)
            {
                throw new ArgumentNullException(nameof(effect));
            }

            if (geometry == null)
            {
                throw new ArgumentNullException(nameof(geometry));
            }

            this.effect = effect;
            this.geometry = geometry;
        }
    }
}
