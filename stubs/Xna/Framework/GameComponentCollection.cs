// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GameComponentCollection (see README.md).
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework
{
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        private readonly Game game;
        private GameComponent[] updatable;
        private DrawableGameComponent[] drawable;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        /// <summary>The updatable components in the order they were added; kept until the collection changes.</summary>
        internal GameComponent[] Updatable => this.updatable ?? (this.updatable = this.OfType<GameComponent>().ToArray());

        /// <summary>The drawable components by DrawOrder, ties in the order they were added; kept until the collection changes.</summary>
        internal DrawableGameComponent[] Drawable
            => this.drawable ?? (this.drawable = this.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder).ToArray());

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
            this.updatable = null;
            this.drawable = null;
            this.game.OnComponentAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.updatable = null;
            this.drawable = null;
        }
    }
}
