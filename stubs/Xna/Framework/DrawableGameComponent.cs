// Stand-in for XNA 1.0's Microsoft.Xna.Framework.DrawableGameComponent (see README.md).
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class DrawableGameComponent : GameComponent
    {
        private readonly GraphicsContentLifetime content;

        public DrawableGameComponent(Game game)
            : base(game)
        {
            this.content = new GraphicsContentLifetime(this.LoadGraphicsContent, this.UnloadGraphicsContent);
            this.Visible = true;
        }

        /// <summary>Only visible components get Draw calls.</summary>
        public bool Visible { get; set; }

        /// <summary>Components are drawn in ascending order, ties in the order they were added; sorted again only after the components change.</summary>
        public int DrawOrder { get; set; }

        public GraphicsDevice GraphicsDevice => this.DeviceService?.GraphicsDevice;

        private IGraphicsDeviceService DeviceService => this.Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;

        /// <summary>Loads all graphics content when the device already exists, and from then on
        /// follows the device's creation, resets and disposal.</summary>
        public override void Initialize()
        {
            base.Initialize();
            this.content.Hook(this.DeviceService);
            this.content.Start();
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.content.Stop();
            }
            base.Dispose(disposing);
        }
    }
}
