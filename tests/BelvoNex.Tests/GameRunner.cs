using System;
using System.Collections.Generic;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Sectors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BelvoNex.Tests
{
    /// <summary>
    /// Runs a game in the stand-in runtime for a number of frames and records what its device draws:
    /// a component drawn after all others counts the frames and calls Exit.
    /// </summary>
    sealed class GameRunner : DrawableGameComponent
    {
        readonly int frames;
        readonly List<DrawCall> draws = new List<DrawCall>();
        int framesDrawn;

        GameRunner(Game game, int frames)
            : base(game)
        {
            this.frames = frames;
            DrawOrder = int.MaxValue;
        }

        /// <summary>
        /// Runs the game until it has drawn <paramref name="frames"/> frames, disposes it and returns
        /// the draw calls its device made from Initialize on; exceptions of the game pass through.
        /// </summary>
        public static List<DrawCall> Run(Game game, int frames)
        {
            var runner = new GameRunner(game, frames);
            game.Components.Add(runner);
            using (game)
            {
                game.Run();
            }
            return runner.draws;
        }

        public override void Initialize()
        {
            base.Initialize();
            GraphicsDevice.DrawCallMade += draws.Add;
        }

        public override void Draw(GameTime gameTime)
        {
            if (++framesDrawn == frames)
            {
                Game.Exit();
            }
        }
    }

    /// <summary>
    /// A game as the demos build one: a renderer and a world manager, a simple sector and one view of
    /// the back buffer from <see cref="Viewer"/> (at (0, 0, 10), looking at the origin). The test
    /// fills the sector in the build action, which runs after Initialize.
    /// </summary>
    class SceneGame : Game
    {
        readonly Action<SceneGame> buildScene;

        public SceneGame(Action<SceneGame> buildScene)
        {
            this.buildScene = buildScene;
            Graphics = new GraphicsDeviceManager(this) { PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8Single };
            World = new WorldManager(this);
            Components.Add(World);
            Renderer = new Renderer(this);
            Components.Add(Renderer);
        }

        public GraphicsDeviceManager Graphics { get; }

        public WorldManager World { get; }

        public Renderer Renderer { get; }

        public GraphicsDevice Device => Graphics.GraphicsDevice;

        public Sector Sector { get; private set; }

        public SimpleViewer Viewer { get; private set; }

        public View View { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();
            Sector = new SimpleSector(new BoundingBox(new Vector3(-100), new Vector3(100)));
            World.Sectors.Add(Sector);
            Viewer = new SimpleViewer(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up),
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 4f / 3f, 1, 100));
            View = new View(Viewer, new BackBufferHolder(Device, Device.DepthStencilBuffer));
            World.Views.Add(View);
            buildScene(this);
        }
    }

    /// <summary>
    /// Plays a demo: holds a key down during the second update, keeps the mouse in the window's centre
    /// (the camera still) and collects the draw calls of each frame (index 0: before the first update).
    /// </summary>
    sealed class KeyPlayer : DrawableGameComponent
    {
        readonly Keys key;

        public readonly List<List<DrawCall>> Frames = new List<List<DrawCall>> { new List<DrawCall>() };

        public KeyPlayer(Game game, Keys key)
            : base(game)
        {
            this.key = key;
            game.Components.Add(this);
        }

        public override void Initialize()
        {
            base.Initialize();
            GraphicsDevice.DrawCallMade += d => Frames[Frames.Count - 1].Add(d);
        }

        public override void Update(GameTime gameTime)
        {
            Frames.Add(new List<DrawCall>());
            Keyboard.SetKeyDown(key, Frames.Count == 3);
            Mouse.SetPosition(Game.Window.ClientBounds.Width / 2, Game.Window.ClientBounds.Height / 2);
        }
    }
}
