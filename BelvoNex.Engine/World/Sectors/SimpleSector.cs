namespace BelvoNex.Engine.World.Sectors
{
    using Microsoft.Xna.Framework;

    using BelvoNex.Engine.World.SpatialManagers;
    
    /// <summary>
    /// Basic <see cref="Sector"/> implementation which creates it's own <see cref="SimpleSpatialManager"/>
    /// instance and uses it.
    /// </summary>
    public class SimpleSector : Sector
    {
        /// <summary>
        /// Initializes a new SimpleSector, own <see cref="SimpleSpatialManager"/> and property
        /// assigns it to <see cref="Sector.DefaultSpatialManager"/>.
        /// </summary>
        /// <param name="boundary">Sector boundary.</param>
        public SimpleSector(BoundingBox boundary)
            : base(boundary)
        {
            // The manager receives this sector while still in construction; base(boundary) has
            // already built the collections it may use.
            this.SetDefaultSpatialManager(new SimpleSpatialManager(this));
        }
    }
}
