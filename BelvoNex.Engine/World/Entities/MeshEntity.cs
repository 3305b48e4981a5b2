/*
 * Entity drawn from a content-pipeline Model. Each load runs through OnModelLoaded, whether it
 * comes from the public constructors, from ReloadModel or from a newly created graphics device.
 * OnModelLoaded caches absolute bone transforms, recomputes the local boundary, rebuilds one
 * geometry batch per mesh part and raises ModelReloaded. Whenever the entity's transformation
 * changes, each batch's transform and sort origin are recomputed from its mesh's bone transform
 * and the world matrix. Batches are stored in mesh-then-part order, and the update walks the model
 * in that same order to match them by index.
 */
using System;
using BelvoNex.Engine.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.Exceptions;
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.World.Entities
{
    public class MeshEntity : Entity
    {
        public delegate void ModelReloadedHandler(MeshEntity entity);

        private Model model;
        private ModelReloadedHandler modelReloaded;
        
        /// <summary>
        /// Indexed by bone index and refilled on every model load.
        /// </summary>
        private Matrix[] absoluteBoneTransforms;
        private readonly IServiceProvider serviceProvider;
        private readonly ContentManager contentManager;
        private readonly string resourceName;
        /// <summary>
        /// Both fields are replaced together on each rebuild; GetBatches returns the wrapper built
        /// at the latest rebuild.
        /// </summary>
        private GeometryBatchCollection batches;
        private GeometryBatchReadOnlyCollection batchesReadOnly;

        public Model Model
        {
            get 
            {
                return model;
            }
        }

        /// <summary>
        /// Add and remove are synchronized on the instance; OnModelLoaded copies the delegate to a
        /// local before invoking it.
        /// </summary>
        public event ModelReloadedHandler ModelReloaded
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                modelReloaded += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                modelReloaded -= value;
            }
        }

        public MeshEntity(string resourceName, ContentManager contentManager, IServiceProvider serviceProvider, 
            Vector3 position, Quaternion orientation)
            : this(resourceName, contentManager, serviceProvider, position, orientation, true)
        {
        }

        public MeshEntity(string resourceName, ContentManager contentManager, IServiceProvider serviceProvider,
            Vector3 position, Quaternion orientation, bool castsShadow)
            : this(resourceName, contentManager, serviceProvider, position, orientation, Vector3.One, castsShadow)
        {
        }

        /// <summary>
        /// Stores the arguments so ReloadModel can load again later, then loads immediately. A
        /// missing IGraphicsDeviceService throws ServiceNotAvailableException before any load.
        /// </summary>
        public MeshEntity(string resourceName, ContentManager contentManager, IServiceProvider serviceProvider,
            Vector3 position, Quaternion orientation, Vector3 scale, bool castsShadow)
            : this(position, orientation, scale, castsShadow)
        {
            if (resourceName == null)
            {
                throw new ArgumentNullException("resourceName");
            }

            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }

            this.serviceProvider = serviceProvider;
            this.contentManager = contentManager;
            this.resourceName = resourceName;

            IGraphicsDeviceService graphicsDeviceService
                = serviceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            if (graphicsDeviceService == null)
            {
                throw new ServiceNotAvailableException(typeof(IGraphicsDeviceService));
            }

            ReloadModel();

            // Recreating the device reloads the model, which rebuilds bones, boundary and batches
            // from the freshly loaded resource.
            graphicsDeviceService.DeviceCreated += new EventHandler(
                delegate(object sender, EventArgs e)
                {
                    ReloadModel();
                });
        }

        /// <summary>
        /// For entities that load their model elsewhere and hand it to OnModelLoaded.
        /// </summary>
        protected MeshEntity(Vector3 position, Quaternion orientation, Vector3 scale, bool castsShadow)
            : base(position, orientation, scale, new BoundingBox(), castsShadow)
        {
            // The handler reads model and batches, so a subclass using this constructor has to
            // call OnModelLoaded before the transformation changes.
            EntityTransformationChange += MeshEntity_EntityTransformationChange;
        }

        private void MeshEntity_EntityTransformationChange(Entity updated)
        {
            UpdateBatchCollectionTransformation();
        }

        /// <summary>
        /// Meshes and parts are visited in the order RebuildBatchCollection added them, so batchId
        /// lines up with each part. Every part of a mesh gets the same transform and, as its sort
        /// origin, the mesh's bounding-sphere center moved by that transform. Example: meshes with
        /// 2 and 1 parts fill batches 0 and 1 from mesh 0 and batch 2 from mesh 1.
        /// </summary>
        private void UpdateBatchCollectionTransformation()
        {
            int batchId = 0;
            for (int meshId = 0; meshId < model.Meshes.Count; meshId++)
            {
                ModelMesh modelMesh = model.Meshes[meshId];
                // Bone transform first, then WorldMatrix: with XNA's row-vector convention a
                // vertex is placed in model space before the entity's world transform applies.
                Matrix meshTransform = GetMeshLocalTransformation(modelMesh) * WorldMatrix;
                Vector3 sortOrigin = Vector3.Transform(modelMesh.BoundingSphere.Center, meshTransform);

                for (int meshPartId = 0; meshPartId < modelMesh.MeshParts.Count; meshPartId++)
                {
                    batches[batchId].SortOrigin = sortOrigin;
                    batches[batchId++].Geometry.Transformation = meshTransform;
                }
            }
        }

        private Matrix GetMeshLocalTransformation(ModelMesh mesh)
        {
            // The parent bone's absolute transform maps the mesh into model space.
            return absoluteBoneTransforms[mesh.ParentBone.Index];            
        }

        public void ReloadModel()
        {
            // ContentManager.Load returns its cached Model when this name was loaded before by the
            // same manager.
            OnModelLoaded(contentManager.Load<Model>(resourceName));
        }

        /// <summary>
        /// Bone transforms are filled first because RecalculateBoundary and RebuildBatchCollection
        /// both read them. Subscribers are notified last, once the boundary and batches describe
        /// the new model.
        /// </summary>
        protected void OnModelLoaded(Model model)
        {
            this.model = model;

            absoluteBoneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(absoluteBoneTransforms);
            RecalculateBoundary();
            RebuildBatchCollection();

            ModelReloadedHandler handler = modelReloaded;
            if (handler != null)
            {
                handler(this);
            }
        }

        private void RecalculateBoundary()
        {
            // A ModelTag on the model supplies a precomputed boundary; otherwise the boundary is
            // built from the meshes.
            if (model.Tag is ModelTag)
            {
                LocalBoundary = ((ModelTag)model.Tag).Boundary;
            }
            else
            {
                BoundingBox boundary = new BoundingBox();
                BoundingBox meshBoundary;
                // The first mesh seeds the result, so the default empty box is not merged in. A
                // model with no meshes leaves the default BoundingBox.
                bool first = true;
                for (int meshId = 0; meshId < model.Meshes.Count; meshId++)
                {
                    ModelMesh mesh = model.Meshes[meshId];
                    meshBoundary = CalculateSphereBoundary(mesh, GetMeshLocalTransformation(mesh));
                    if (first)
                    {
                        first = false;
                        boundary = meshBoundary;
                    }
                    else
                    {
                        boundary = BoundingBox.CreateMerged(boundary, meshBoundary);
                    }
                }
                LocalBoundary = boundary;
            }
        }

        private BoundingBox CalculateSphereBoundary(ModelMesh mesh, Matrix meshTransformation)
        {
            // Boxes the mesh's bounding sphere, then moves that box into model space with the bone
            // transform.
            BoundingBox boundary = BoundingBox.CreateFromSphere(mesh.BoundingSphere);
            return MathUtils.TransformBoundingBox(boundary, meshTransformation);
        }

        /// <summary>
        /// Creates one batch per mesh part. Each batch uses the mesh's vertex and index buffers,
        /// the part's offsets and counts, and the part's effect, and is drawn as a triangle list.
        /// </summary>
        private void RebuildBatchCollection()
        {
            batches = new GeometryBatchCollection();
            batchesReadOnly = new GeometryBatchReadOnlyCollection(batches);

            for (int meshId = 0; meshId < model.Meshes.Count; meshId++)
            {
                ModelMesh modelMesh = model.Meshes[meshId];
                for (int meshPartId = 0; meshPartId < modelMesh.MeshParts.Count; meshPartId++)
                {
                    ModelMeshPart modelMeshPart = modelMesh.MeshParts[meshPartId];

                    IndexedGeometryPack geometryPack = new IndexedGeometryPack(
                        modelMesh.VertexBuffer,
                        modelMesh.IndexBuffer,
                        modelMeshPart.VertexDeclaration,
                        Matrix.Identity,
                        modelMeshPart.StreamOffset,
                        modelMeshPart.VertexStride,
                        modelMeshPart.BaseVertex,
                        modelMeshPart.NumVertices,
                        modelMeshPart.StartIndex,
                        modelMeshPart.PrimitiveCount, 
                        PrimitiveType.TriangleList);

                    batches.Add(new GeometryBatch(modelMeshPart.Effect, geometryPack, Vector3.Zero));
                }
            }

            // Geometry packs start with Identity and get their real transforms and sort origins here.
            UpdateBatchCollectionTransformation();
        }

        /// <summary>
        /// The context is ignored; every pass and viewer gets the same batches.
        /// </summary>
        public override GeometryBatchReadOnlyCollection GetBatches(RenderPassContext context)
        {
            return batchesReadOnly;
        }

        /// <summary>
        /// World-space box taken from the entity's WorldBoundary, so it follows position,
        /// orientation and scale.
        /// </summary>
        public BoundingBox Boundary
        {
            get
            {
                return WorldBoundary;
            }
        }
    }
}
