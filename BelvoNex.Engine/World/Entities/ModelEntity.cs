namespace BelvoNex.Engine.World.Entities
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    using BelvoNex.Engine.Graphics;

    /// <summary>
    /// Mesh entity whose model a <see cref="ModelEntityContentHolder"/> loads, and loads again
    /// each time the graphics device is created.
    /// </summary>
    public class ModelEntity : MeshEntity
    {
        /// <summary>
        /// Initializes a new instance of ModelEntity class and loads its model.
        /// </summary>
        /// <param name="assetName">Model asset name.</param>
        /// <param name="contentManager">The content manager used to load the model.</param>
        /// <param name="renderer">The renderer.</param>
        /// <param name="position">Initial position.</param>
        /// <param name="orientation">Initial orientation.</param>
        /// <param name="castsShadows">Indicates whether the entity casts shadows.</param>
        public ModelEntity(string assetName, ContentManager contentManager, IRendererService renderer,
            Vector3 position, Quaternion orientation, bool castsShadows)
            : base(position, orientation, Vector3.One, castsShadows)
        {
            ModelEntityContentHolder contentHolder = new ModelEntityContentHolder(renderer, contentManager, assetName);
            contentHolder.ModelReloaded += delegate { this.OnModelLoaded(contentHolder.Model); };
            contentHolder.Initialize();
        }
    }
}
