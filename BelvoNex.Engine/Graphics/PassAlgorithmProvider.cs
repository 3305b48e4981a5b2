/*
 * Renders one pass over a set of visible entities. Perform gathers the geometry of every
 * renderable entity and groups it by effect. It then visits each effect that defines a technique
 * named TechniqueName. For each such effect it selects that technique, writes the parameter values
 * that subclasses supply through the Get...Parameters hooks, and hands the grouped geometry to the
 * renderer. Device state is captured into savedState before SetDefaultPassState changes it and
 * re-applied after the loop, so the pass leaves device state as it found it. Subclasses customize
 * the pass by overriding the hooks, which run in a fixed order on each non-empty call.
 */
using System;
using System.Collections.Generic;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Lighting;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics
{
    public abstract class PassAlgorithmProvider : GraphicsContentHolder
    {
        /// <summary>
        /// The default getters return these shared empty collections, so a pass with no values of
        /// some type loops over zero items instead of failing the null check in SetupParameters.
        /// </summary>
        private readonly ParameterDescriptorCollection<float> emptyFloatParametersCollection 
            = new ParameterDescriptorCollection<float>();
        private readonly ParameterDescriptorCollection<Vector4> emptyVector4ParametersCollection
            = new ParameterDescriptorCollection<Vector4>();
        private readonly ParameterDescriptorCollection<Vector3> emptyVector3ParametersCollection
            = new ParameterDescriptorCollection<Vector3>();
        private readonly ParameterDescriptorCollection<Vector2> emptyVector2ParametersCollection
            = new ParameterDescriptorCollection<Vector2>();
        private readonly ParameterDescriptorCollection<Texture2D> emptyTexture2DParametersCollection
            = new ParameterDescriptorCollection<Texture2D>();
        private readonly ParameterDescriptorCollection<Matrix> emptyMatrixParametersCollection
            = new ParameterDescriptorCollection<Matrix>();
        private readonly string techniqueName;
        /// <summary>
        /// Keys are only ever added; PrepareBatches clears the collections but keeps the effects.
        /// An effect seen in an earlier call therefore stays a key with an empty collection and is
        /// still visited in later calls.
        /// </summary>
        private readonly Dictionary<Effect, BatchGeometryPackCollection> effectsDictionary
            = new Dictionary<Effect, BatchGeometryPackCollection>();
        /// <summary>
        /// Snapshot of device state taken before the pass and re-applied after it; created in
        /// LoadGraphicsContent and disposed in UnloadGraphicsContent.
        /// </summary>
        private StateBlock savedState;

        /// <summary>
        /// techniqueName is the key looked up in each effect's Techniques collection; null is
        /// rejected here.
        /// </summary>
        protected PassAlgorithmProvider(IRendererService renderer, string techniqueName)
            : base(renderer)
        {
            if (techniqueName == null)
            {
                throw new ArgumentNullException("techniqueName");
            }

            this.techniqueName = techniqueName;
        }

        public string TechniqueName
        {
            get
            {
                return techniqueName;
            }
        }

        /// <summary>
        /// Override these to return a collection whose descriptors already carry the current
        /// values; returning null makes SetupParameters throw InvalidOperationException.
        /// </summary>
        protected virtual ParameterDescriptorCollection<float> GetFloatParameters()
        {
            return emptyFloatParametersCollection;
        }
        protected virtual ParameterDescriptorCollection<Vector4> GetVector4Parameters()
        {
            return emptyVector4ParametersCollection;
        }
        protected virtual ParameterDescriptorCollection<Vector3> GetVector3Parameters()
        {
            return emptyVector3ParametersCollection;
        }
        protected virtual ParameterDescriptorCollection<Vector2> GetVector2Parameters()
        {
            return emptyVector2ParametersCollection;
        }
        protected virtual ParameterDescriptorCollection<Texture2D> GetTexture2DParameters()
        {
            return emptyTexture2DParametersCollection;
        }
        protected virtual ParameterDescriptorCollection<Matrix> GetMatrixParameters()
        {
            return emptyMatrixParametersCollection;
        }

        internal void Perform(IList<Entity> visibleEntities, Sector sectorToProcess, Viewer viewer)
        {
            if (visibleEntities == null)
            {
                throw new ArgumentNullException("visibleEntities");
            }

            if (sectorToProcess == null)
            {
                throw new ArgumentNullException("sectorToProcess");
            }

            if (viewer == null)
            {
                throw new ArgumentNullException("viewer");
            }

            // savedState is only created in LoadGraphicsContent, so content must be initialized
            // before savedState.Capture below.
            if (!ContentHolderInitialized)
            {
                InitializeContentHolder();
            }

            // An empty list returns before batches are rebuilt or state is touched, so
            // effectsDictionary keeps the previous call's packs and nothing is drawn.
            if (visibleEntities.Count == 0)
            {
                return;
            }

            // Runs before PrepareBatches and SetupParameters, so data gathered here is available
            // to VisibleEntityShouldBeRendered and to the parameter getters in the same call.
            PrepareAdditionalInformation(visibleEntities, sectorToProcess, viewer);

            PrepareBatches(visibleEntities, viewer);

            // The snapshot is taken before SetDefaultPassState, so any states the subclass changes
            // there are reverted by Apply after the loop.
            savedState.Capture();
            SetDefaultPassState();

            foreach (Effect effect in effectsDictionary.Keys)
            {
                // Effects lacking a technique of this name are skipped with their geometry. For
                // example, a provider named "InvertedDistance" draws only packs whose effect
                // defines an "InvertedDistance" technique.
                if (effect.Techniques[TechniqueName] == null)
                {
                    continue;
                }
                else
                {
                    effect.CurrentTechnique = effect.Techniques[TechniqueName];
                    // The getters are called again for every effect, so each effect receives the
                    // same values. A getter that throws, such as the ambient one without an
                    // environment, aborts the pass at this point.
                    SetupParameters(effect);
                }

                Renderer.RenderBatchGeometryPackCollection(effect, effectsDictionary[effect], viewer);
            }
            savedState.Apply();
        }

        protected virtual void SetDefaultPassState()
        {
        }

        /// <summary>
        /// Writes every descriptor by its semantic through EffectParameterUtils, type by type in
        /// this order: float, Vector2, Vector3, Vector4, Texture2D, Matrix.
        /// </summary>
        private void SetupParameters(Effect effect)
        {
            ParameterDescriptorCollection<float> floatParameters = GetFloatParameters();
            if (floatParameters == null)
            {
                throw new InvalidOperationException("Null float parameters collection was given.");
            }
            for (int i = 0; i < floatParameters.Count; i++)
            {
                EffectParameterUtils.SetEffectParameter(effect, floatParameters[i].Semantic, floatParameters[i].Value);
            }

            ParameterDescriptorCollection<Vector2> vector2Parameters = GetVector2Parameters();
            if (vector2Parameters == null)
            {
                throw new InvalidOperationException("Null Vector2 parameters collection was given.");
            }
            for (int i = 0; i < vector2Parameters.Count; i++)
            {
                EffectParameterUtils.SetEffectParameter(
                    effect, 
                    vector2Parameters[i].Semantic, 
                    vector2Parameters[i].Value);
            }

            ParameterDescriptorCollection<Vector3> vector3Parameters = GetVector3Parameters();
            if (vector3Parameters == null)
            {
                throw new InvalidOperationException("Null Vector3 parameters collection was given.");
            }
            for (int i = 0; i < vector3Parameters.Count; i++)
            {
                EffectParameterUtils.SetEffectParameter(
                    effect,
                    vector3Parameters[i].Semantic,
                    vector3Parameters[i].Value);
            }

            ParameterDescriptorCollection<Vector4> vector4Parameters = GetVector4Parameters();
            if (vector4Parameters == null)
            {
                throw new InvalidOperationException("Null Vector4 parameters collection was given.");
            }
            for (int i = 0; i < vector4Parameters.Count; i++)
            {
                EffectParameterUtils.SetEffectParameter(effect, vector4Parameters[i].Semantic, vector4Parameters[i].Value);
            }

            ParameterDescriptorCollection<Texture2D> texture2DParameters = GetTexture2DParameters();
            if (texture2DParameters == null)
            {
                throw new InvalidOperationException("Null 2D texture parameters collection was given.");
            }
            for (int i = 0; i < texture2DParameters.Count; i++)
            {
                EffectParameterUtils.SetEffectParameter(
                    effect,
                    texture2DParameters[i].Semantic,
                    texture2DParameters[i].Value);
            }

            ParameterDescriptorCollection<Matrix> matrixParameters = GetMatrixParameters();
            if (matrixParameters == null)
            {
                throw new InvalidOperationException("Null matrix parameters collection was given.");
            }
            for (int i = 0; i < matrixParameters.Count; i++)
            {
                EffectParameterUtils.SetEffectParameter(
                    effect,
                    matrixParameters[i].Semantic,
                    matrixParameters[i].Value);
            }
        }

        /// <summary>
        /// Entities not implementing IRenderableEntity are ignored. Packs from different entities
        /// that share an effect end up in one collection, so they are drawn under a single
        /// technique and parameter setup.
        /// </summary>
        private void PrepareBatches(IList<Entity> visibleEntities, Viewer viewer)
        {
            foreach (BatchGeometryPackCollection batchGeometryPackCollection in effectsDictionary.Values)
            {
                batchGeometryPackCollection.Clear();
            }
            for (int entityIndex = 0; entityIndex < visibleEntities.Count; entityIndex++)
            {
                Entity entity = visibleEntities[entityIndex];
                if (entity is IRenderableEntity)
                {
                    IRenderableEntity renderableEntity = (IRenderableEntity)entity;
                    if (!VisibleEntityShouldBeRendered(renderableEntity))
                    {
                        continue;
                    }
                    // The viewer is forwarded so an entity can return batches chosen for it.
                    BatchReadOnlyCollection batchReadOnlyCollection = renderableEntity.GetBatches(viewer);
                    for (int batchIndex = 0; batchIndex < batchReadOnlyCollection.Count; batchIndex++)
                    {
                        Batch batch = batchReadOnlyCollection[batchIndex];
                        // An effect gets its collection the first time any batch uses it, and it
                        // keeps that collection in later calls.
                        if (!effectsDictionary.ContainsKey(batch.Effect))
                        {
                            effectsDictionary.Add(batch.Effect, new BatchGeometryPackCollection());
                        }

                        effectsDictionary[batch.Effect].Add(batch.GeometryPack);
                    }
                }
            }
        }

        /// <summary>
        /// Filter hook applied before an entity's batches are requested; the default keeps every
        /// renderable entity.
        /// </summary>
        protected virtual bool VisibleEntityShouldBeRendered(IRenderableEntity entity)
        {
            return true;
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            savedState = new StateBlock(Renderer.Device);    
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            savedState.Dispose();    
        }

        /// <summary>
        /// Receives the same arguments as Perform and runs first in each non-empty call; the
        /// default does nothing.
        /// </summary>
        protected virtual void PrepareAdditionalInformation(IList<Entity> visibleEntities, 
            Sector sectorToProcess, Viewer viewer)
        {
        }
    }
}
