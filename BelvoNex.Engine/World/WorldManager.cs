namespace BelvoNex.Engine.World
{
    using System;
    using Microsoft.Xna.Framework;
    using BelvoNex.Engine.Graphics;

    /// <summary>
    /// Component for scene management.
    /// </summary>
    public class WorldManager : GameComponent, IWorldManagerService
    {
        /// <summary>
        /// Collection of all views of current scene.
        /// </summary>
        private readonly ViewCollection views = new ViewCollection();

        /// <summary>
        /// Collection of all sectors of current scene.
        /// </summary>
        private readonly SectorCollection sectors = new SectorCollection();

        /// <summary>
        /// Initializes a new instance of <see cref="WorldManager"/>.
        /// </summary>
        /// <param name="game">Game that is associated with manager.</param>
        public WorldManager(Game game)
            : base(game)
        {
            // Registering in the constructor lets other components find the manager through game
            // services before Initialize runs; a second WorldManager for the same game would make
            // AddService throw.
            game.Services.AddService(typeof(IWorldManagerService), this);
        }

        /// <summary>
        /// Disposes manager.
        /// </summary>
        /// <param name="disposing">Value indicating whether dispose method is called by <see name="IDisposable"/> interface.</param>
        protected override void Dispose(bool disposing)
        {
            // Removing the service on dispose keeps a disposed manager from being resolved and
            // allows a new one to register.
            this.Game.Services.RemoveService(typeof(IWorldManagerService));
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets collection of all views of current scene.
        /// </summary>
        public ViewCollection Views
        {
            get
            {
                return this.views;
            }
        }

        /// <summary>
        /// Gets collection of all sectors of current scene.
        /// </summary>
        public SectorCollection Sectors
        {
            get
            {
                return this.sectors;
            }
        }
        
        /// <summary>
        /// Updates the world manager.
        /// </summary>
        /// <param name="gameTime">Current amount of elapsed game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Update all sectors
            for (int i = 0; i < this.Sectors.Count; i++)
            {
                // The count is read on every pass, so sectors added during an update are updated
                // in that same frame.
                this.Sectors[i].Update(gameTime);
            }
        }
    }
}
