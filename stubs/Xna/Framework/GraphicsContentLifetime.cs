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
        private bool loaded;

        public GraphicsContentLifetime(Action<bool> load, Action<bool> unload)
        {
            this.load = load;
            this.unload = unload;
        }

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

        /// <summary>Loads all content if the hooked service has a device and nothing is loaded.</summary>
        public void Start()
        {
            if (this.service?.GraphicsDevice != null && !this.loaded)
            {
                this.Load(true);
            }
        }

        /// <summary>Unloads all content and unhooks the service.</summary>
        public void Stop()
        {
            this.Unload(true);
            if (this.service != null)
            {
                this.service.DeviceCreated -= this.OnCreated;
                this.service.DeviceResetting -= this.OnResetting;
                this.service.DeviceReset -= this.OnReset;
                this.service.DeviceDisposing -= this.OnDisposing;
                this.service = null;
            }
        }

        private void Load(bool all)
        {
            this.load(all);
            this.loaded = true;
        }

        private void Unload(bool all)
        {
            if (this.loaded)
            {
                this.loaded = !all;
                this.unload(all);
            }
        }

        private void OnCreated(object sender, EventArgs e) => this.Load(true);

        private void OnResetting(object sender, EventArgs e) => this.Unload(false);

        private void OnReset(object sender, EventArgs e)
        {
            if (this.loaded)
            {
                this.load(false);
            }
        }

        private void OnDisposing(object sender, EventArgs e) => this.Unload(true);
    }
}
