// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Game (see README.md): a real game loop in a WinForms window.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Runs a real frame loop in a Windows Forms window. Run shows the form, creates the device
    /// through GraphicsDeviceManager and calls Initialize once. It then pumps events, updates,
    /// draws and presents until Exit is called or the form closes. Components added before
    /// Initialize are queued and initialized there, and later ones are initialized as they are
    /// added.
    /// </summary>
    public class Game : IDisposable
    {
        /// <summary>The fixed time step, 1/60 s.</summary>
        private static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        /// <summary>Mono's WinForms breaks when two threads pump windows at once, so games make,
        /// run and dispose their windows one at a time.</summary>
        private static readonly object WindowLock = new object();

        private readonly List<IGameComponent> notInitialized = new List<IGameComponent>();
        private readonly GraphicsContentLifetime content;
        private readonly GameTime gameTime = new GameTime();
        private bool initialized;
        private bool running;
        private bool exitRequested;
        private bool disposed;
        private bool isMouseVisible;
        private bool cursorHidden;

        public Game()
        {
            lock (WindowLock)
            {
                this.Window = new GameWindow();
            }
            this.Window.Form.FormClosing += (sender, e) => this.exitRequested = true;
            this.Services = new GameServiceContainer();
            this.Components = new GameComponentCollection(this);
            this.content = new GraphicsContentLifetime(this.LoadGraphicsContent, this.UnloadGraphicsContent);
            this.IsFixedTimeStep = true;
            Mouse.GameWindow = this.Window.Form;
        }

        public GameComponentCollection Components { get; }

        public GameServiceContainer Services { get; }

        public GameWindow Window { get; }

        /// <summary>True while the game runs and its window has the focus.</summary>
        public bool IsActive => this.running && this.Window.Form.IsActive;

        /// <summary>True: Update runs in steps of 1/60 s, paced to real time; false: once per
        /// frame with the real elapsed time.</summary>
        public bool IsFixedTimeStep { get; set; }

        public bool IsMouseVisible
        {
            get
            {
                return this.isMouseVisible;
            }
            set
            {
                this.isMouseVisible = value;
                this.ShowCursor(value || !this.running);
            }
        }

        internal GraphicsDeviceManager GraphicsDeviceManager { get; set; }

        private GraphicsDevice GraphicsDevice => this.GraphicsDeviceManager?.GraphicsDevice;

        /// <summary>
        /// Shows the window, creates the device, initializes, then runs frames (pump window
        /// events, Update, Draw, present) until Exit is called or the window is closed.
        /// </summary>
        public void Run()
        {
            if (this.running)
            {
                throw new InvalidOperationException("The game is already running.");
            }
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
            lock (WindowLock)
            {
                this.RunLocked(this.Window.Form);
            }
        }

        private void RunLocked(GameForm form)
        {
            this.running = true;
            this.exitRequested = false;
            try
            {
                Mouse.GameWindow = form;
                form.Show();
                form.Activate();
                form.Focus();
                if (this.GraphicsDeviceManager != null)
                {
                    this.GraphicsDeviceManager.CreateDevice();
                }
                if (!this.initialized)
                {
                    this.Initialize();
                }
                this.ShowCursor(this.isMouseVisible);
                this.RunFrames(form);
            }
            finally
            {
                this.running = false;
                this.ShowCursor(true);
                Keyboard.ReleaseAll();
                if (!form.IsDisposed)
                {
                    form.Close();
                }
            }
        }

        /// <summary>Ends Run after the current frame; that frame is not drawn.</summary>
        public void Exit()
        {
            this.exitRequested = true;
        }

        private void RunFrames(GameForm form)
        {
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero;
            TimeSpan pending = TimeSpan.Zero;
            while (!this.exitRequested && !form.IsDisposed)
            {
                Application.DoEvents();
                if (this.exitRequested)
                {
                    break;
                }

                TimeSpan now = clock.Elapsed;
                TimeSpan elapsed = now - last;
                last = now;
                if (this.IsFixedTimeStep)
                {
                    pending += elapsed;
                    if (pending < Step)
                    {
                        Thread.Sleep(Math.Max(1, (int)(Step - pending).TotalMilliseconds));
                        continue;
                    }
                    // At most five steps catch up a slow frame; the rest of the backlog is dropped.
                    for (int i = 0; i < 5 && pending >= Step && !this.exitRequested; i++)
                    {
                        this.Tick(now, elapsed, Step);
                        pending -= Step;
                    }
                    // Unlike XNA, which sets GameTime.IsRunningSlowly when it falls behind, this
                    // stub drops the remaining backlog without flagging it.
                    if (pending >= Step)
                    {
                        pending = TimeSpan.Zero;
                    }
                }
                else
                {
                    this.Tick(now, elapsed, elapsed);
                }

                if (!this.exitRequested)
                {
                    this.Draw(this.gameTime);
                    // Present follows Draw directly. XNA's Game brackets Draw with overridable
                    // BeginDraw and EndDraw calls, and this stub offers no such hooks.
                    this.GraphicsDevice?.Present();
                }
            }
        }

        private void Tick(TimeSpan totalReal, TimeSpan elapsedReal, TimeSpan elapsedGame)
        {
            this.gameTime.TotalRealTime = totalReal;
            this.gameTime.ElapsedRealTime = elapsedReal;
            this.gameTime.TotalGameTime += elapsedGame;
            this.gameTime.ElapsedGameTime = elapsedGame;
            this.Update(this.gameTime);
        }

        /// <summary>Initializes the components added so far, then loads all graphics content
        /// when the device exists.</summary>
        protected virtual void Initialize()
        {
            this.content.Hook(this.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService);
            while (this.notInitialized.Count > 0)
            {
                IGameComponent component = this.notInitialized[0];
                this.notInitialized.RemoveAt(0);
                component.Initialize();
            }
            this.initialized = true;
            this.content.Start();
        }

        /// <summary>Updates the enabled components in the order they were added.</summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in this.Components.Updatable)
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        /// <summary>Draws the visible drawable components by DrawOrder.</summary>
        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in this.Components.Drawable)
            {
                if (component.Visible)
                {
                    component.Draw(gameTime);
                }
            }
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        internal void OnComponentAdded(IGameComponent component)
        {
            if (this.initialized)
            {
                component.Initialize();
            }
            else
            {
                this.notInitialized.Add(component);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Unloads the game's graphics content, disposes the components, then the device
        /// (raising DeviceDisposing) and the window.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || this.disposed)
            {
                return;
            }
            this.disposed = true;
            this.content.Stop();
            foreach (IDisposable component in this.Components.OfType<IDisposable>().ToArray())
            {
                component.Dispose();
            }
            if (this.GraphicsDeviceManager != null)
            {
                this.GraphicsDeviceManager.Dispose();
            }
            lock (WindowLock)
            {
                this.Window.Form.Dispose();
            }
        }

        private void ShowCursor(bool show)
        {
            if (show == this.cursorHidden)
            {
                if (show)
                {
                    Cursor.Show();
                }
                else
                {
                    Cursor.Hide();
                }
                this.cursorHidden = !show;
            }
        }
    }
}
