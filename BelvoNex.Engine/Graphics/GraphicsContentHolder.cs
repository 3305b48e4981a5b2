namespace BelvoNex.Engine.Graphics
{
    using System;

    /// <summary>
    /// A base class which helps manage a group of resources, like Texture2D and VertexBuffer.
    /// It also can reload all contained graphic resources on DeviceCreated and DeviceReset
    /// events, if properly initialized.
    /// </summary>
    public abstract class GraphicsContentHolder : IDisposable
    {
        private IRendererService renderer;

        /// <summary>
        /// Gets the renderer on which this entire instance of GraphicsContentHolder operates.
        /// </summary>
        public IRendererService Renderer
        {
            get { return this.renderer; }
        }

        /// <summary>
        /// Set only after content is loaded and both handlers are attached; a second
        /// InitializeContentHolder call throws.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Initializes a new instance of a derived type of GraphicsContentHolder.
        /// This base constructor should be called in all derived classes' constructors.
        /// To initialize content holder's automatic resource reloading and rendering handlers,
        /// use provided <see cref="GraphicsContentHolder.InitializeContentHolder"/> method after
        /// you have created all the necessary resources.
        /// </summary>
        /// <param name="renderer">The renderer this instance will operate on.</param>
        protected GraphicsContentHolder(IRendererService renderer)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException("renderer");
            }

            this.renderer = renderer;
        }

        /// <summary>
        /// Initializes handlers for DeviceCreated and DeviceReset events, which will result in
        /// reloading contained resources.
        /// </summary>
        protected void InitializeContentHolder()
        {
            if (this.initialized == true)
            {
                throw new InvalidOperationException("This instance of GraphicsContentHolder has been already initialized.");
            }

            // Loaded once up front so content exists immediately instead of waiting for a device
            // event.
            this.LoadGraphicsContent(true);

            // On DeviceCreated everything is unloaded and reloaded with true.
            this.renderer.GetService<Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService>().
                DeviceCreated += this.DeviceCreatedHandler;

            // On DeviceReset only with false, which derived classes read as resettable content
            // only.
            this.renderer.GetService<Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService>().
                DeviceReset += this.DeviceResetHandler;

            // If LoadGraphicsContent throws, the flag stays false and no handlers are attached.
            this.initialized = true;
        }

        private void DeviceCreatedHandler(object sender, EventArgs e)
        {
            this.UnloadGraphicsContent(true);
            this.LoadGraphicsContent(true);
        }

        private void DeviceResetHandler(object sender, EventArgs e)
        {
            this.UnloadGraphicsContent(false);
            this.LoadGraphicsContent(false);
        }

        /// <summary>
        /// Gets value indicating whether this instance of GraphicsContentHolder hasbeen
        /// initialized properly by <see cref="GraphicsContentHolder.InitializeContentHolder"/>.
        /// </summary>
        public bool ContentHolderInitialized
        {
            get { return this.initialized; }
        }

        /// <summary>
        /// Specifies how graphics content should be loaded.
        /// </summary>
        /// <param name="loadAllContent">Specifies whether all resources should be reloaded.</param>
        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        /// <summary>
        /// Specifies how graphics content should be unloaded.
        /// </summary>
        /// <param name="unloadAllContent">Specifies whether all resources should be unloaded.</param>
        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        /// <summary>
        /// Unloads all graphics content contained and stops reloading it on device events.
        /// </summary>
        public void Dispose()
        {
            // Unloads with true; the initialized flag only guards the handlers, so the unload runs
            // on a never-initialized holder too.
            if (this.initialized)
            {
                this.renderer.GetService<Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService>().DeviceCreated -= this.DeviceCreatedHandler;
                this.renderer.GetService<Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService>().DeviceReset -= this.DeviceResetHandler;
            }

            this.UnloadGraphicsContent(true);
        }
    }
}
