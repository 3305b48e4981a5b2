using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.World
{
    /// <summary>
    /// Class which represents a sector of space.
    /// </summary>
    public abstract class Sector : IVisualDebugInfoContainer
    {
        /// <summary>
        /// Assigned only in the constructor; nothing here changes it afterwards.
        /// </summary>
        private BoundingBox boundary;
        /// <summary>
        /// Read-only views over the mutable lists, created once in the constructor, so callers can
        /// read but not add or remove.
        /// </summary>
        private readonly EntityReadOnlyCollection entitiesReadOnly;
        private readonly SpatialManagerReadOnlyCollection spatialManagersReadOnly;
        /// <summary>
        /// Null until a derived class calls SetDefaultSpatialManager; while null,
        /// RegisterEntity(Entity) throws.
        /// </summary>
        private SpatialManager defaultSpatialManager;

        /// <summary>
        /// Gets the bounding box which represents boundary of this sector.
        /// </summary>
        public BoundingBox Boundary
        {
            get { return this.boundary; }
        }

        /// <summary>
        /// One Environment per sector; the reference is never replaced, so callers holding it see
        /// later changes.
        /// </summary>
        private readonly Environment environment = new Environment();
        /// <summary>
        /// Gets <see cref="Environment"/> object with general lighting parameters
        /// which describes how <see cref="Sector"/> is lit or what background
        /// color is used in it.
        /// </summary>
        public Environment Environment
        {
            get { return this.environment; }
        }

        /// <summary>
        /// Only OnRegisterEntity and OnUnregisterEntity change this list; Update and
        /// RenderDebugInfo walk it in this order.
        /// </summary>
        private readonly EntityCollection entities = new EntityCollection();
        /// <summary>
        /// Gets a list of entities registered in this sector.
        /// </summary>
        public EntityReadOnlyCollection Entities
        {
            get { return this.entitiesReadOnly; }
        }

        /// <summary>
        /// The manager argument is not used; every entity goes into the one flat list whichever
        /// manager holds it.
        /// </summary>
        internal void OnRegisterEntity(Entity entity, SpatialManager manager)
        {
            this.entities.Add(entity);
        }

        internal void OnUnregisterEntity(Entity entity, SpatialManager manager)
        {
            this.entities.Remove(entity);
        }

        /// <summary>
        /// Managers are only ever added, and queries and debug rendering visit them in the order
        /// added.
        /// </summary>
        private readonly SpatialManagerCollection spatialManagers = new SpatialManagerCollection();
        /// <summary>
        /// Gets a collection of spatial managers used in this sector.
        /// </summary>
        public SpatialManagerReadOnlyCollection SpatialManagers
        {
            get { return this.spatialManagersReadOnly; }
        }

        /// <summary>
        /// Gets a default spatial manager which is used by this sector and used by default for
        /// <see cref="RegisterEntity(Entity)"/> method.
        /// </summary>
        public SpatialManager DefaultSpatialManager
        {
            get { return this.defaultSpatialManager; }
        }

        /// <summary>
        /// Sets default spatial manager which will be used in <see cref="RegisterEntity(Entity)"/> method.
        /// </summary>
        /// <param name="manager">Manager to set as default.</param>
        protected void SetDefaultSpatialManager(SpatialManager manager)
        {
            // Null and managers of other sectors are accepted here; RegisterEntity(Entity,
            // SpatialManager) is where sector ownership is checked.
            this.defaultSpatialManager = manager;
        }

        /// <summary>
        /// No duplicate check here; the unique collection refuses a manager added twice.
        /// </summary>
        internal void OnSpatialManagerRegister(SpatialManager spatialManager)
        {
            this.spatialManagers.Add(spatialManager);
        }

        protected Sector(BoundingBox boundary)
        {
            // Field initializers have already run, so the wrapped collections exist; the views
            // must wrap these same instances to reflect later changes.
            this.spatialManagersReadOnly = new SpatialManagerReadOnlyCollection(this.spatialManagers);
            this.entitiesReadOnly = new EntityReadOnlyCollection(this.entities);
            this.boundary = boundary;
        }

        /// <summary>
        /// Registers entity in this sector using <see cref="DefaultSpatialManager"/>, which
        /// must be valid, otherwise <see cref="InvalidOperationException"/> will be thrown.
        /// </summary>
        /// <param name="entity">Entity to register.</param>
        /// <exception cref="System.InvalidOperationException">If <see cref="DefaultSpatialManager"/> is not valid.</exception>
        /// <exception cref="System.ArgumentNullException">If <paramref name="entity"/> is null.</exception>
        public void RegisterEntity(Entity entity)
        {
            // Checked first so a missing default gives InvalidOperationException rather than
            // ArgumentNullException for the manager.
            if (this.DefaultSpatialManager == null)
            {
                throw new InvalidOperationException("Default spatial manager is not specified for this sector.");
            }

            this.RegisterEntity(entity, this.DefaultSpatialManager);
        }


        /// <summary>
        /// Registers entity in <see cref="Sector"/> using provided <see cref="SpatialManager"/>,
        /// which also must be associated with this <see cref="Sector"/>.
        /// </summary>
        /// <param name="entity">Entity to register.</param>
        /// <param name="manager">Manager to use.</param>
        /// <exception cref="System.ArgumentNullException">If either <paramref name="entity"/> or <paramref name="manager"/> is null.</exception>
        /// <exception cref="System.InvalidOperationException">If <paramref name="manager"/> is not registered in <see cref="Sector"/>.</exception>
        public void RegisterEntity(Entity entity, SpatialManager manager)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }

            // Reference comparison: a manager belonging to another sector is rejected before it
            // sees the entity.
            if (manager.Sector != this)
            {
                throw new InvalidOperationException("Given spatial manager is not associated with this sector.");
            }

            // This sector's own entity list is not touched here; it changes only through
            // OnRegisterEntity.
            manager.RegisterEntity(entity);
        }


        /// <summary>
        /// Removes entity from Sector. To do this operation, <see cref="Entity.Manager"/> must
        /// not be null and it must be registered in <see cref="Sector"/>. After this operation
        /// <see cref="Entity.Manager"/> will be null.
        /// </summary>
        /// <param name="entity">Entity to unregister.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="entity"/> is null.</exception>
        /// <exception cref="System.InvalidOperationException">If <paramref name="entity"/> is not registered.</exception>
        /// <exception cref="System.InvalidOperationException">If manager to which <paramref name="entity"/> is registered, is not registered in this <see cref="Sector"/>.</exception>
        public void UnregisterEntity(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (entity.Manager == null)
            {
                throw new InvalidOperationException("Given entity is not registered.");
            }

            // Checked before unregistering so a manager of another sector is never asked to remove
            // the entity.
            if (entity.Manager.Sector != this)
            {
                throw new InvalidOperationException("Spatial manager where given entity is registered is not associated with this sector.");
            }

            entity.Manager.UnregisterEntity(entity);
        }

        /// <summary>
        /// Returns entities which may fall into <see cref="BoundingFrustum"/>.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output entities list. Previous contents will be removed.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="outputEntities"/> is null.</exception>
        public void GetEntitiesInVolume(BoundingFrustum volume, ICollection<Entity> outputEntities)
        {
            if(outputEntities == null)
            {
                throw new ArgumentNullException("outputEntities");
            }

            // Cleared once, then every manager appends into the same collection; results are
            // merged without removing duplicates. With no managers the output ends empty.
            outputEntities.Clear();

            for (int i = 0; i < this.spatialManagers.Count; i++)
			{
                this.spatialManagers[i].GetEntitiesInVolume(volume, outputEntities);
			}
        }

        /// <summary>
        /// Returns entities which may fall into <see cref="BoundingBox"/>.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output entities list. Previous contents will be removed.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="outputEntities"/> is null.</exception>
        public void GetEntitiesInVolume(BoundingBox volume, ICollection<Entity> outputEntities)
        {
            if (outputEntities == null)
            {
                throw new ArgumentNullException("outputEntities");
            }

            outputEntities.Clear();

            for (int i = 0; i < this.spatialManagers.Count; i++)
            {
                this.spatialManagers[i].GetEntitiesInVolume(volume, outputEntities);
            }
        }

        /// <summary>
        /// Returns entities which may fall into <see cref="BoundingSphere"/>.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output entities list. Previous contents will be removed.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="outputEntities"/> is null.</exception>
        public void GetEntitiesInVolume(BoundingSphere volume, ICollection<Entity> outputEntities)
        {
            if (outputEntities == null)
            {
                throw new ArgumentNullException("outputEntities");
            }

            outputEntities.Clear();

            for (int i = 0; i < this.spatialManagers.Count; i++)
            {
                this.spatialManagers[i].GetEntitiesInVolume(volume, outputEntities);
            }
        }

        /// <summary>
        /// Returns entities which may fall into <see cref="BoundingFrustum"/> and cast shadows.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output entities list. Previous contents will be removed.</param>
        public void GetShadowCastersInVolume(BoundingFrustum volume, ICollection<Entity> outputEntities)
        {
            // Goes through a shared scratch list, so two calls on one sector running at the same
            // time or nested overwrite each other's intermediate results.
            this.GetEntitiesInVolume(volume, this.entitiesInLightVolume);
            this.SelectShadowCasters(outputEntities);
        }

        /// <summary>
        /// Returns entities which may fall into <see cref="BoundingBox"/> and cast shadows.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output entities list. Previous contents will be removed.</param>
        public void GetShadowCastersInVolume(BoundingBox volume, ICollection<Entity> outputEntities)
        {
            this.GetEntitiesInVolume(volume, this.entitiesInLightVolume);
            this.SelectShadowCasters(outputEntities);
        }

        /// <summary>
        /// Returns entities which may fall into <see cref="BoundingSphere"/> and cast shadows.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputEntities">Output entities list. Previous contents will be removed.</param>
        public void GetShadowCastersInVolume(BoundingSphere volume, ICollection<Entity> outputEntities)
        {
            this.GetEntitiesInVolume(volume, this.entitiesInLightVolume);
            this.SelectShadowCasters(outputEntities);
        }

        /// <summary>
        /// Scratch list reused by every GetShadowCastersInVolume overload to avoid a new list per
        /// call.
        /// </summary>
        private List<Entity> entitiesInLightVolume = new List<Entity>();

        /// <summary>
        /// Clears the output, then copies only entities with CastsShadow set from the scratch list
        /// filled just before.
        /// </summary>
        private void SelectShadowCasters(ICollection<Entity> outputEntities)
        {
            outputEntities.Clear();
            foreach (Entity item in this.entitiesInLightVolume)
            {
                if (item.CastsShadow)
                {
                    outputEntities.Add(item);
                }
            }
        }

        private LightCollection lights = new LightCollection();
        /// <summary>
        /// Gets all lights registered in <see cref="Sector"/>.
        /// </summary>
        public LightCollection Lights
        {
            get { return this.lights; }
        }

        /// <summary>
        /// Gets all <see cref="Light"/> objects affecting given volume.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputLights">Output list with lights.</param>
        public void GetLightsLightingVolume(BoundingFrustum volume, ICollection<Light> outputLights)
        {
            // Every light is tested linearly; no spatial manager is involved, so cost grows with
            // the light count.
            outputLights.Clear();
            for (int i = 0; i < this.lights.Count; i++)
            {
                if (this.lights[i].IsVolumeLighted(volume))
                {
                    outputLights.Add(this.lights[i]);
                }
            }
        }

        private VisualEffectCollection visualEffects = new VisualEffectCollection();
        /// <summary>
        /// Gets <see cref="VisualEffect"/> objects registered in this sector.
        /// </summary>
        public VisualEffectCollection VisualEffects
        {
            get { return this.visualEffects; }
        }

        /// <summary>
        /// Returns <see cref="VisualEffect"/> objects which may affect 
        /// <see cref="BoundingFrustum"/> provided.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputVisualEffects">Output list to fill with <see cref="VisualEffect"/> objects.</param>
        public void GetVisualEffectsAffectingVolume(BoundingFrustum volume, ICollection<VisualEffect> outputVisualEffects)
        {
            // Like lights, every visual effect is tested; an empty collection leaves the output
            // empty.
            outputVisualEffects.Clear();
            for (int i = 0; i < this.visualEffects.Count; i++)
            {
                if (this.visualEffects[i].AffectsVolume(volume))
                {
                    outputVisualEffects.Add(this.visualEffects[i]);
                }
            }
        }

        /// <summary>
        /// Returns <see cref="VisualEffect"/> objects which may affect 
        /// <see cref="BoundingBox"/> provided.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputVisualEffects">Output list to fill with <see cref="VisualEffect"/> objects.</param>
        public void GetVisualEffectsAffectingVolume(BoundingBox volume, ICollection<VisualEffect> outputVisualEffects)
        {
            outputVisualEffects.Clear();
            for (int i = 0; i < this.visualEffects.Count; i++)
            {
                if (this.visualEffects[i].AffectsVolume(volume))
                {
                    outputVisualEffects.Add(this.visualEffects[i]);
                }
            }
        }

        /// <summary>
        /// Returns <see cref="VisualEffect"/> objects which may affect 
        /// <see cref="BoundingSphere"/> provided.
        /// </summary>
        /// <param name="volume">Volume to test.</param>
        /// <param name="outputVisualEffects">Output list to fill with <see cref="VisualEffect"/> objects.</param>
        public void GetVisualEffectsAffectingVolume(BoundingSphere volume, ICollection<VisualEffect> outputVisualEffects)
        {
            outputVisualEffects.Clear();
            for (int i = 0; i < this.visualEffects.Count; i++)
            {
                if (this.visualEffects[i].AffectsVolume(volume))
                {
                    outputVisualEffects.Add(this.visualEffects[i]);
                }
            }
        }

        /// <summary>
        /// Renders debug information with <see cref="Renderer"/> and <see cref="Viewer"/>
        /// provided.
        /// </summary>
        /// <param name="renderer">Renderer to use.</param>
        /// <param name="viewer">Viewer to use.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="renderer"/> or <paramref name="viewer"/> is null.</exception>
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

            // Arguments are checked once above, so every object below receives non-null renderer
            // and viewer. Order: managers, entities, lights, visual effects.
            for (int i = 0; i < this.spatialManagers.Count; i++)
            {
                this.spatialManagers[i].RenderDebugInfo(renderer, viewer);
            }

            for (int i = 0; i < this.entities.Count; i++)
            {
                this.entities[i].RenderDebugInfo(renderer, viewer);
            }

            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].RenderDebugInfo(renderer, viewer);
            }

            for (int i = 0; i < this.visualEffects.Count; i++)
            {
                this.visualEffects[i].RenderDebugInfo(renderer, viewer);
            }
        }

        /// <summary>
        /// Updates state of this sector.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        public void Update(GameTime gameTime)
        {
            // Entities are updated before visual effects, so effects see entity state from this
            // frame.
            for (int i = 0; i < this.entities.Count; i++)
            {
                this.entities[i].Update(gameTime);
            }

            for (int i = 0; i < this.visualEffects.Count; i++)
            {
                this.visualEffects[i].Update(gameTime);
            }
        }
    }
}
