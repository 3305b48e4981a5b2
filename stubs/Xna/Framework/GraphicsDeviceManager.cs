// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GraphicsDeviceManager (see README.md): only what the project calls.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Registers itself as the game's <see cref="IGraphicsDeviceService"/> and creates the
    /// device, sized to the preferred back buffer, when the game starts running.
    /// </summary>
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        private readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
            if (game.GraphicsDeviceManager != null)
            {
                throw new ArgumentException("The game already has a graphics device manager.", "game");
            }
            this.game = game;
            game.GraphicsDeviceManager = this;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
            this.PreferredBackBufferWidth = 800;
            this.PreferredBackBufferHeight = 600;
            this.PreferredDepthStencilFormat = DepthFormat.Depth24;
            this.SynchronizeWithVerticalRetrace = true;
        }

        public event EventHandler DeviceCreated;

        public event EventHandler DeviceDisposing;

        public event EventHandler DeviceReset;

        public event EventHandler DeviceResetting;

        public GraphicsDevice GraphicsDevice { get; private set; }

        public bool IsFullScreen { get; private set; }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public DepthFormat PreferredDepthStencilFormat { get; set; }

        public ShaderProfile MinimumVertexShaderProfile { get; set; }

        public ShaderProfile MinimumPixelShaderProfile { get; set; }

        /// <summary>Kept only; presenting does not wait for a retrace.</summary>
        public bool SynchronizeWithVerticalRetrace { get; set; }

        /// <summary>
        /// Switches the window between the preferred size and borderless full screen and resets
        /// the device to the new back-buffer size (DeviceResetting, then DeviceReset).
        /// </summary>
        public void ToggleFullScreen()
        {
            this.IsFullScreen = !this.IsFullScreen;
            if (this.GraphicsDevice != null)
            {
                PresentationParameters parameters = this.ApplyWindowSize();
                // Mono's window loses the keyboard focus when its border changes.
                this.game.Window.Form.Activate();
                this.game.Window.Form.Focus();
                this.DeviceResetting?.Invoke(this, EventArgs.Empty);
                this.GraphicsDevice.Reset(parameters);
                this.DeviceReset?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void CreateDevice()
        {
            if (this.GraphicsDevice == null)
            {
                this.GraphicsDevice = new GraphicsDevice(this.ApplyWindowSize(), this.game.Window.Form);
                this.DeviceCreated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Raises DeviceDisposing and disposes the device.</summary>
        public void Dispose()
        {
            if (this.GraphicsDevice != null)
            {
                this.DeviceDisposing?.Invoke(this, EventArgs.Empty);
                this.GraphicsDevice.Dispose();
                this.GraphicsDevice = null;
            }
        }

        /// <summary>Sizes the window (borderless over the screen in full screen) and gives the device parameters of that size.</summary>
        private PresentationParameters ApplyWindowSize()
        {
            Form form = this.game.Window.Form;
            Size size = new Size(this.PreferredBackBufferWidth, this.PreferredBackBufferHeight);
            if (this.IsFullScreen)
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.Bounds = Screen.PrimaryScreen.Bounds;
                size = Screen.PrimaryScreen.Bounds.Size;
            }
            else
            {
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
                form.ClientSize = size;
            }
            return new PresentationParameters
            {
                BackBufferWidth = size.Width,
                BackBufferHeight = size.Height,
                BackBufferFormat = SurfaceFormat.Color,
                AutoDepthStencilFormat = this.PreferredDepthStencilFormat,
                EnableAutoDepthStencil = true
            };
        }
    }
}
