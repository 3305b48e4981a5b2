namespace BelvoNex.Engine.World
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using BelvoNex.Engine.Graphics;

    /// <summary>
    /// Base class of the structures that hold a sector's entities and find those lying in a volume.
    /// </summary>
    public abstract class SpatialManager : IVisualDebugInfoContainer
    {
        /// <summary>
        /// Sector this manager belongs to.
        /// </summary>
        private readonly Sector sector;

        /// <summary>
        /// Entities registered on this manager.
        /// </summary>
        private readonly EntityCollection entities = new EntityCollection();

        /// <summary>
        /// Read-only view over <see cref="entities"/>.
        /// </summary>
        private readonly EntityReadOnlyCollection entitiesReadOnly;

        /// <summary>
        /// Initializes a new instance of <see cref="SpatialManager"/> and registers it in its sector.
        /// </summary>
        /// <param name="sector">Sector the manager belongs to.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="sector"/> is null.</exception>
        protected SpatialManager(Sector sector)
        {
            if (sector == null)
            {
                throw new ArgumentNullException("sector");
            }

            this.sector = sector;
            this.entitiesReadOnly = new EntityReadOnlyCollection(this.entities);
            sector.OnSpatialManagerRegister(this);
        }

        /// <summary>
        /// Gets the sector this manager belongs to.
        /// </summary>
        public Sector Sector
        {
            get { return this.sector; }
        }

        /// <summary>
        /// Gets the boundary of the space managed, which is the boundary of the sector.
        /// </summary>
        public BoundingBox Boundary
        {
            get { return this.sector.Boundary; }
        }

        /// <summary>
        /// Gets the entities registered on this manager.
        /// </summary>
        public EntityReadOnlyCollection Entities
        {
            get { return this.entitiesReadOnly; }
        }

        /// <summary>
        /// Registers an entity on this manager and in its sector; the manager follows the entity's
        /// moves until it is unregistered.
        /// </summary>
        /// <param name="entity">Entity to register.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="entity"/> is null.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="entity"/> is already registered.</exception>
        public void RegisterEntity(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (entity.Manager != null)
            {
                throw new InvalidOperationException("Given entity is already registered.");
            }

            this.entities.Add(entity);
            this.RegisterEntityImpl(entity);
            this.sector.OnRegisterEntity(entity, this);
            entity.OnRegister(this);
            entity.EntityTransformationChange += this.OnEntityTransformationChange;
        }

        /// <summary>
        /// Removes an entity from this manager and from its sector.
        /// </summary>
        /// <param name="entity">Entity to unregister.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="entity"/> is null.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="entity"/> is not registered on this manager.</exception>
        public void UnregisterEntity(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (entity.Manager != this)
            {
                throw new InvalidOperationException("Given entity is not registered on this spatial manager.");
            }

            entity.EntityTransformationChange -= this.OnEntityTransformationChange;
            this.UnregisterEntityImpl(entity);
            this.entities.Remove(entity);
            this.sector.OnUnregisterEntity(entity, this);
            entity.OnUnregister(this);
        }

        /// <summary>
        /// Called when a registered entity moves.
        /// </summary>
        /// <param name="updated">Entity moved.</param>
        private void OnEntityTransformationChange(Entity updated)
        {
            this.UpdateEntityImpl(updated);
        }

        /// <summary>
        /// Adds to <paramref name="outputEntities"/> the entities which may fall into <see cref="BoundingFrustum"/>.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output collection; its previous contents stay.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="volume"/> or <paramref name="outputEntities"/> is null.</exception>
        public void GetEntitiesInVolume(BoundingFrustum volume, ICollection<Entity> outputEntities)
        {
            if (volume == null)
            {
                throw new ArgumentNullException("volume");
            }

            if (outputEntities == null)
            {
                throw new ArgumentNullException("outputEntities");
            }

            this.GetEntitiesInVolumeImpl(volume, outputEntities);
        }

        /// <summary>
        /// Adds to <paramref name="outputEntities"/> the entities which may fall into <see cref="BoundingBox"/>.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output collection; its previous contents stay.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="outputEntities"/> is null.</exception>
        public void GetEntitiesInVolume(BoundingBox volume, ICollection<Entity> outputEntities)
        {
            if (outputEntities == null)
            {
                throw new ArgumentNullException("outputEntities");
            }

            this.GetEntitiesInVolumeImpl(volume, outputEntities);
        }

        /// <summary>
        /// Adds to <paramref name="outputEntities"/> the entities which may fall into <see cref="BoundingSphere"/>.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output collection; its previous contents stay.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="outputEntities"/> is null.</exception>
        public void GetEntitiesInVolume(BoundingSphere volume, ICollection<Entity> outputEntities)
        {
            if (outputEntities == null)
            {
                throw new ArgumentNullException("outputEntities");
            }

            this.GetEntitiesInVolumeImpl(volume, outputEntities);
        }

        /// <summary>
        /// Renders debug information of this manager.
        /// </summary>
        /// <param name="renderer">Renderer to use.</param>
        /// <param name="viewer">Viewer to use.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="renderer"/> or <paramref name="viewer"/> is null.</exception>
        public void RenderDebugInfo(IRendererService renderer, Viewer viewer)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException("renderer");
            }

            if (viewer == null)
            {
                throw new ArgumentNullException("viewer");
            }

            this.RenderDebugInfoImpl(renderer, viewer);
        }

        protected abstract void GetEntitiesInVolumeImpl(BoundingFrustum volume, ICollection<Entity> outputEntities);

        protected abstract void GetEntitiesInVolumeImpl(BoundingBox volume, ICollection<Entity> outputEntities);

        protected abstract void GetEntitiesInVolumeImpl(BoundingSphere volume, ICollection<Entity> outputEntities);

        protected abstract void RenderDebugInfoImpl(IRendererService renderer, Viewer viewer);

        /// <summary>
        /// Adds an entity to the manager's structure; <see cref="Entities"/> already holds it.
        /// </summary>
        protected abstract void RegisterEntityImpl(Entity entity);

        /// <summary>
        /// Removes an entity from the manager's structure; <see cref="Entities"/> still holds it.
        /// </summary>
        protected abstract void UnregisterEntityImpl(Entity entity);

        /// <summary>
        /// Moves an entity within the manager's structure after its world boundary changed.
        /// </summary>
        protected abstract void UpdateEntityImpl(Entity entity);
    }
}
