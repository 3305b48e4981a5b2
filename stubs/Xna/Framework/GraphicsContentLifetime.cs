// Part of the XNA 1.0 stand-in (see README.md): drives LoadGraphicsContent/UnloadGraphicsContent
// of a Game or DrawableGameComponent from the graphics device service's events, as XNA 1.0 does.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    internal sealed class GraphicsContentLifetime
    {
        private readonly Action<bool> load;
        private readonly Action<bool> unload;
        private IGraphicsDeviceService service;

        public GraphicsContentLifetime(Action<bool> load, Action<bool> unload)
        {
            this.load = load;
            this.unload = unload;
        }

        public bool Loaded { get; private set; }

        /// <summary>Created: load all; resetting: unload(false); reset: load(false); disposing: unload all.</summary>
        public void Hook(IGraphicsDeviceService deviceService)
        {
            if (this.service != null || deviceService == null)
            {
                return;
            }
            this.service = deviceService;
            deviceService.DeviceCreated += this.OnCreated;
            deviceService.DeviceResetting += this.OnResetting;
            deviceService.DeviceReset += this.OnReset;
            deviceService.DeviceDisposing += this.OnDisposing;
        }

        public void Unhook()
        {
            if (this.service != null)
            {
                this.service.DeviceCreated -= this.OnCreated;
                this.service.DeviceResetting -= this.OnResetting;
                this.service.DeviceReset -= this.OnReset;
                this.service.DeviceDisposing -= this.OnDisposing;
                this.service = null;
            }
        }

        public void Load(bool all)
        {
            this.load(all);
            this.Loaded = true;
        }

        public void Unload(bool all)
        {
            if (this.Loaded)
            {
                this.Loaded = !all;
                this.unload(all);
            }
        }

        private void OnCreated(object sender, EventArgs e) => this.Load(true);

        private void OnResetting(object sender, EventArgs e) => this.Unload(false);

        private void OnReset(object sender, EventArgs e)
        {
            if (this.Loaded)
            {
                this.load(false);
            }
        }

        private void OnDisposing(object sender, EventArgs e) => this.Unload(true);
    }
}
