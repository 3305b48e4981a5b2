// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GameComponentCollection (see README.md).
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        private readonly Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        /// <summary>A component added after the game initialized is initialized at once.</summary>
        protected override void InsertItem(int index, IGameComponent item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (this.Contains(item))
            {
                throw new ArgumentException("The component is already in the collection.", "item");
            }
            base.InsertItem(index, item);
            this.game.OnComponentAdded(item);
        }
    }
}
