namespace BelvoNex.Engine.World
{
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using BelvoNex.Engine.Graphics;
    using BelvoNex.Engine.Utils;

    /// <summary>
    /// Base class for all scene elements and objects.
    /// </summary>
    public abstract class Entity : IVisualDebugInfoContainer
    {
        /// <summary>
        /// Delegate for all entity-related events.
        /// </summary>
        /// <param name="updated">Updated entity.</param>
        public delegate void EntityTransformationChangeHandler(Entity updated);

        /// <summary>
        /// Spatial manager on which the entity is currenlty registered.
        /// </summary>
        private SpatialManager manager;

        /// <summary>
        /// Event of entity transformation change or any other event of entity-related.
        /// </summary>
        private EntityTransformationChangeHandler transformationChangeHandler;

        /// <summary>
        /// Entity local position vector.
        /// </summary>
        private Vector3 position;

        /// <summary>
        /// Entiry local scale vector.
        /// </summary>
        private Vector3 scale;

        /// <summary>
        /// Entity local orientation quaternion.
        /// </summary>
        private Quaternion orientation;

        /// <summary>
        /// Entity transformation matrix of global coordinates.
        /// </summary>
        private Matrix worldMatrix;

        /// <summary>
        /// Entity axis-aligned bounding box in local coordinates.
        /// </summary>
        private BoundingBox localBoundary;

        /// <summary>
        /// Entity axis-aligned bounding box in global coordinates.
        /// </summary>
        private BoundingBox worldBoundary;

        /// <summary>
        /// Indicates whether entity casts ray shadows.
        /// </summary>
        private bool castsShadows;

        /// <summary>
        /// When implemented, returns collection of object geometry descriptions.
        /// </summary>
        /// <param name="context">Context of render pass.</param>
        /// <returns>Collection of object geometry descriptions.</returns>
        public abstract GeometryBatchReadOnlyCollection GetBatches(RenderPassContext context);

        /// <summary>
        /// Initializes a new instance of <see cref="Entity"/>.
        /// </summary>
        /// <param name="position">Initial entity local position.</param>
        /// <param name="orientation">Initial entity local orientation.</param>
        /// <param name="scale">Initial entity local scale.</param>
        /// <param name="localBoundary">Entity axis-aligned bounding box in local coordinates.</param>
        /// <param name="castsShadows">Indicates whether entity casts ray shadows.</param>
        protected Entity(Vector3 position, Quaternion orientation, Vector3 scale, BoundingBox localBoundary, bool castsShadows)
        {
            // Initialize entity transformation and boundings
            this.position = position;
            // Orientation, scale and local boundary must all be set before the two recalculations
            // below, since both read every transformation field.
            this.orientation = orientation;
            this.localBoundary = localBoundary;
            this.scale = scale;
            this.castsShadows = castsShadows;

            // Calculate correct initial values
            this.RecalculateWorldMatrix();
            // The world boundary is derived from WorldMatrix, so it must be recalculated after the
            // world matrix; the reverse order would transform the box with a stale or zero matrix.
            this.RecalculateWorldBoundary();
        }

        /// <summary>
        /// Gets gpatial manager on which the entity is currenlty registered.
        /// </summary>
        public SpatialManager Manager
        {
            get
            {
                return this.manager;
            }
        }

        /// <summary>
        /// Called when entity is unregistering from a spatial manager.
        /// </summary>
        /// <param name="spatialManager">Spatial manager from which entity is unregistering.</param>
        internal void OnUnregister(SpatialManager spatialManager)
        {
            // The spatial manager argument is ignored; unregistering always clears the reference
            // whichever manager calls.
            this.manager = null;
        }

        /// <summary>
        /// Called when entity is registering on a spatial manager.
        /// </summary>
        /// <param name="spatialManager">Spatial manager on which entity is registering.</param>
        internal void OnRegister(SpatialManager spatialManager)
        {
            // Registering on a second manager silently replaces the first reference without
            // unregistering from it.
            this.manager = spatialManager;
        }

        /// <summary>
        /// Event raised when entity global transformation is changed.
        /// </summary>
        public event EntityTransformationChangeHandler EntityTransformationChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Synchronized locks on this instance, so concurrent subscribers cannot lose each
                // other's handler during the delegate combine.
                this.transformationChangeHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.transformationChangeHandler -= value;
            }
        }

        /// <summary>
        /// Called on entity transformation changing.
        /// </summary>
        private void OnEntityTransformationChange()
        {
            // Update worldMatrix and worldBoundary
            this.RecalculateWorldMatrix();
            // Both derived values are refreshed before listeners run, so a handler reading
            // WorldMatrix or WorldBoundary sees the new transformation.
            this.RecalculateWorldBoundary();

            // Raise event
            EntityTransformationChangeHandler handler = this.transformationChangeHandler;
            // The handler is copied to a local first so a concurrent unsubscribe between the null
            // check and the call cannot cause a null invocation.
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Gets or sets global entity transformation position.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return this.position;
            }
            
            set
            {
                // Unnecessary to change, so avoiding
                if (value == this.position)
                {
                    // Equal values return early so listeners are not notified and nothing is
                    // recalculated when nothing changed.
                    return;
                }

                this.position = value;
                this.OnEntityTransformationChange();
            }
        }

        /// <summary>
        /// Gets or sets global entity transformation scale.
        /// </summary>
        public Vector3 Scale
        {
            get
            {
                return this.scale;
            }

            set
            {
                // Unnecessary to change, so avoiding
                if (value == this.scale)
                {
                    return;
                }

                this.scale = value;
                this.OnEntityTransformationChange();
            }
        }

        /// <summary>
        /// Gets or sets global entity transformation orientation.
        /// </summary>
        public Quaternion Orientation
        {
            get
            {
                return this.orientation;
            }

            set
            {
                // Unnecessary to change, so avoiding
                if (value == this.orientation)
                {
                    return;
                }

                this.orientation = value;
                this.OnEntityTransformationChange();
            }
        }

        /// <summary>
        /// Recalculates global entity transformation matrix.
        /// </summary>
        private void RecalculateWorldMatrix()
        {
            // XNA uses row vectors, so this applies scale first, then rotation, then translation;
            // changing the order would, for example, scale the translation offset.
            this.worldMatrix = Matrix.CreateScale(this.scale) *
                               Matrix.CreateFromQuaternion(this.orientation) *
                               Matrix.CreateTranslation(this.position);
        }

        /// <summary>
        /// Gets global entity transformation matrix.
        /// </summary>
        public Matrix WorldMatrix
        {
            get
            {
                return this.worldMatrix;
            }
        }

        /// <summary>
        /// Gets or sets entity local space bounding box.
        /// </summary>
        public BoundingBox LocalBoundary
        {
            get
            {
                return this.localBoundary;
            }

            protected set
            {
                // Unnecessary to change, so avoiding
                if (value == this.localBoundary)
                {
                    return;
                }

                // Only the world boundary depends on the local box, so the world matrix is left as
                // is and no change event is raised here.
                this.localBoundary = value;

                // Update worldBoundary
                this.RecalculateWorldBoundary();
            }
        }

        /// <summary>
        /// Recalculates entity bounding box in global space.
        /// </summary>
        private void RecalculateWorldBoundary()
        {
            // The result is the axis-aligned box around the transformed local box, so under
            // rotation it can be larger than the object itself.
            this.worldBoundary = MathUtils.TransformBoundingBox(this.localBoundary, this.WorldMatrix);
        }

        /// <summary>
        /// Gets entity bounding box in gloabl space.
        /// </summary>
        public BoundingBox WorldBoundary
        {
            get
            {
                return this.worldBoundary;
            }
        }
                                                                     
        /// <summary>
        /// Called on each deferren time interval.
        /// </summary>
        /// <param name="gameTime">Current amount of elapsed game time</param>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether object casts shadows.
        /// </summary>
        public bool CastsShadow
        {
            get
            {
                return this.castsShadows;
            }

            set
            {
                this.castsShadows = value;
            }
        }

        /// <summary>
        /// Renders debug information of entity.
        /// </summary>
        /// <param name="renderer">Renderer service of current graphics device.</param>
        /// <param name="viewer">Viewer of current scene.</param>
        public void RenderDebugInfo(IRendererService renderer, Viewer viewer)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException(nameof(renderer));
            }

            if (viewer == null)
            {
                throw new ArgumentNullException(nameof(viewer));
            }

            // Render local and global boundaries
            renderer.RenderBoundingBoxWireframe(this.LocalBoundary, this.WorldMatrix, Color.Yellow, viewer);
            // Yellow draws the local box through the world transform; red draws the already
            // transformed world box with identity, so any gap between them shows the slack from
            // re-aligning to the axes.
            renderer.RenderBoundingBoxWireframe(this.WorldBoundary, Matrix.Identity, Color.Red, viewer);
        }
    }
}
