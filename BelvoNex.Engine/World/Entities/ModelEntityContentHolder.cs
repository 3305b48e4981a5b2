namespace BelvoNex.Engine.World.Entities
{
    using System;

    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    using BelvoNex.Engine.Graphics;

    /// <summary>
    /// Holds an entity model which is loaded on initialization and reloaded
    /// automatically each time DeviceCreated event is fired.
    /// </summary>
    internal class ModelEntityContentHolder : GraphicsContentHolder
    {
        /// <summary>
        /// Delegate type for handling model reload event.
        /// </summary>
        public delegate void ModelReloadedCallback();

        // Name of model asset.
        private string modelAssetName;
        private ContentManager contentManager;

        private Model model;
        /// <summary>
        /// Gets the model loaded and holded by this instance.
        /// </summary>
        public Model Model
        {
            get { return this.model; }
        }

        /// <summary>
        /// Fires when model is reloaded using held <see cref="ContentManager"/> instance.
        /// </summary>
        public event ModelReloadedCallback ModelReloaded;

        /// <summary>
        /// Loads or reloads content.
        /// </summary>
        /// <param name="loadAllContent">Should all content or resettable content only be (re)loaded.</param>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // Only full loads, on initialization and DeviceCreated, reload the model; a device
            // reset leaves it as is.
            if (loadAllContent)
            {
                this.model = this.contentManager.Load<Model>(this.modelAssetName);

                // Raised after the field is replaced so handlers read the new Model.
                if (this.ModelReloaded != null)
                {
                    this.ModelReloaded();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of ModelEntityContentHolder class.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="contentManager">The content manager used to load the model.</param>
        /// <param name="modelAssetName">Model asset name.</param>
        public ModelEntityContentHolder(IRendererService renderer, ContentManager contentManager, string modelAssetName)
            : base(renderer)
        {
            // Neither argument is checked here; a bad name or manager only fails when Initialize
            // loads the model.
            this.modelAssetName = modelAssetName;
            this.contentManager = contentManager;
        }

        /// <summary>
        /// Initializes this instance of ModelEntityContentHolder class.
        /// </summary>
        public void Initialize()
        {
            // Loads the model immediately and hooks device events; calling it twice throws
            // InvalidOperationException.
            this.InitializeContentHolder();
        }
    }
}
