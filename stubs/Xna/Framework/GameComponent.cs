// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GameComponent and IGameComponent (see README.md): only what the project calls.
using System;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game)
        {
            this.Game = game;
            this.Enabled = true;
        }

        public Game Game { get; }

        /// <summary>Only enabled components get Update calls.</summary>
        public bool Enabled { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Removes the component from its game's components.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.Game != null)
            {
                this.Game.Components.Remove(this);
            }
        }
    }
}
