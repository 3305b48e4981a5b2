using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World;

namespace BelvoNex.Engine.Graphics
{
    /// <summary>
    /// Base for one rendering pass: gathers the batches of the context's entities and effects,
    /// sorts them, draws each effect's geometry with the technique the renderer's selector picks
    /// for the pass (effects without one are skipped), feeds it the parameters of the pass by
    /// semantic, and restores device state afterwards.
    /// </summary>
    public abstract class RenderPassAlgorithmProvider : GraphicsContentHolder
    {
        private readonly string techniqueName;
        private readonly ParameterDescriptorCollection<float> floatParameters = new ParameterDescriptorCollection<float>();
        private readonly ParameterDescriptorCollection<Vector2> vector2Parameters = new ParameterDescriptorCollection<Vector2>();
        private readonly ParameterDescriptorCollection<Vector3> vector3Parameters = new ParameterDescriptorCollection<Vector3>();
        private readonly ParameterDescriptorCollection<Vector4> vector4Parameters = new ParameterDescriptorCollection<Vector4>();
        private readonly ParameterDescriptorCollection<Matrix> matrixParameters = new ParameterDescriptorCollection<Matrix>();
        private readonly ParameterDescriptorCollection<Texture> textureParameters = new ParameterDescriptorCollection<Texture>();

        /// <summary>
        /// Batches of the pass being performed, in drawing order.
        /// </summary>
        private readonly BatchCollection batches = new BatchCollection();

        /// <summary>
        /// Geometry of consecutive batches that share one effect, drawn in one call.
        /// </summary>
        private readonly GeometryPackCollection geometry = new GeometryPackCollection();

        /// <summary>
        /// Created in LoadGraphicsContent and disposed in UnloadGraphicsContent.
        /// </summary>
        private StateBlock savedState;

        /// <summary>
        /// Initializes a new instance of <see cref="RenderPassAlgorithmProvider"/>.
        /// </summary>
        /// <param name="renderer">The renderer used.</param>
        /// <param name="techniqueName">Base name of the technique effects draw this pass with.</param>
        protected RenderPassAlgorithmProvider(IRendererService renderer, string techniqueName)
            : base(renderer)
        {
            if (techniqueName == null)
            {
                throw new ArgumentNullException("techniqueName");
            }

            this.techniqueName = techniqueName;
        }

        protected ParameterDescriptorCollection<float> FloatParameters
        {
            get { return this.floatParameters; }
        }

        protected ParameterDescriptorCollection<Vector2> Vector2Parameters
        {
            get { return this.vector2Parameters; }
        }

        protected ParameterDescriptorCollection<Vector3> Vector3Parameters
        {
            get { return this.vector3Parameters; }
        }

        protected ParameterDescriptorCollection<Vector4> Vector4Parameters
        {
            get { return this.vector4Parameters; }
        }

        protected ParameterDescriptorCollection<Matrix> MatrixParameters
        {
            get { return this.matrixParameters; }
        }

        protected ParameterDescriptorCollection<Texture> TextureParameters
        {
            get { return this.textureParameters; }
        }

        /// <summary>
        /// Gets the comparer batches are sorted with; opaque order by default.
        /// </summary>
        protected virtual BatchComparer BatchComparer
        {
            get { return BatchCollection.DefaultOpaqueBatchComparer; }
        }

        /// <summary>
        /// Sets the device state of the pass; called after the state is saved.
        /// </summary>
        /// <param name="context">The render pass configuration context.</param>
        protected virtual void SetDefaultPassState(RenderPassContext context)
        {
        }

        /// <summary>
        /// Gathers what the pass needs beyond its batches (shadow maps, stencil masks); runs before
        /// the state of the pass is set.
        /// </summary>
        /// <param name="context">The render pass configuration context.</param>
        protected virtual void PrepareAdditionalInformation(RenderPassContext context)
        {
        }

        /// <summary>
        /// Performs the pass over the context's visible entities and effects.
        /// </summary>
        /// <param name="context">The render pass configuration context.</param>
        public void Perform(RenderPassContext context)
        {
            if (!this.ContentHolderInitialized)
            {
                this.InitializeContentHolder();
            }

            // With nothing visible the pass neither prepares nor touches the device.
            if (context.VisibleEntities.Count == 0 && context.VisibleEffects.Count == 0)
            {
                return;
            }

            this.PrepareAdditionalInformation(context);

            this.batches.Clear();
            foreach (Entity entity in context.VisibleEntities)
            {
                foreach (GeometryBatch batch in entity.GetBatches(context))
                {
                    this.batches.Add(batch);
                }
            }

            foreach (VisualEffect effect in context.VisibleEffects)
            {
                effect.InitializeOnFirstUse();
                foreach (VirtualBatch batch in effect.GetVirtualBatchesForPass(this))
                {
                    this.batches.Add(batch);
                }
            }

            // The transparent comparer sorts by distance from the viewer set here.
            this.BatchComparer.Viewer = context.Viewer;
            this.batches.Sort(this.BatchComparer);

            this.savedState.Capture();
            this.SetDefaultPassState(context);

            // Consecutive geometry batches of one effect are drawn together; a virtual batch or
            // another effect ends the run.
            Effect runEffect = null;
            foreach (Batch batch in this.batches)
            {
                GeometryBatch geometryBatch = batch as GeometryBatch;
                if (geometryBatch == null || geometryBatch.Effect != runEffect)
                {
                    this.RenderGeometry(runEffect, context);
                    runEffect = null;
                }

                if (geometryBatch == null)
                {
                    ((VirtualBatch)batch).Render(context);
                }
                else
                {
                    runEffect = geometryBatch.Effect;
                    this.geometry.Add(geometryBatch.Geometry);
                }
            }

            this.RenderGeometry(runEffect, context);
            this.batches.Clear();
            this.savedState.Apply();
        }

        /// <summary>
        /// Draws the gathered geometry with the technique selected for this pass, unless the
        /// effect has none.
        /// </summary>
        private void RenderGeometry(Effect effect, RenderPassContext context)
        {
            if (effect == null)
            {
                return;
            }

            EffectTechnique technique = this.Renderer.TechniqueSelector.Select(effect, this.techniqueName);
            if (technique != null)
            {
                effect.CurrentTechnique = technique;
                this.SetupParameters(effect);
                this.Renderer.RenderBatchGeometryPackCollection(effect, this.geometry, context.Viewer);
            }

            this.geometry.Clear();
        }

        /// <summary>
        /// Sets the parameters of the pass by semantic; an effect may declare any subset of them.
        /// </summary>
        private void SetupParameters(Effect effect)
        {
            foreach (ParameterDescriptor<float> parameter in this.floatParameters)
            {
                EffectParameterUtils.SetParameterBySemantic(effect, parameter.Semantic, parameter.Value, false);
            }

            foreach (ParameterDescriptor<Vector2> parameter in this.vector2Parameters)
            {
                EffectParameterUtils.SetParameterBySemantic(effect, parameter.Semantic, parameter.Value, false);
            }

            foreach (ParameterDescriptor<Vector3> parameter in this.vector3Parameters)
            {
                EffectParameterUtils.SetParameterBySemantic(effect, parameter.Semantic, parameter.Value, false);
            }

            foreach (ParameterDescriptor<Vector4> parameter in this.vector4Parameters)
            {
                EffectParameterUtils.SetParameterBySemantic(effect, parameter.Semantic, parameter.Value, false);
            }

            foreach (ParameterDescriptor<Matrix> parameter in this.matrixParameters)
            {
                EffectParameterUtils.SetParameterBySemantic(effect, parameter.Semantic, parameter.Value, false);
            }

            foreach (ParameterDescriptor<Texture> parameter in this.textureParameters)
            {
                EffectParameterUtils.SetParameterBySemantic(effect, parameter.Semantic, parameter.Value, false);
            }
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            this.savedState = new StateBlock(this.Renderer.Device);
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            this.savedState.Dispose();
        }
    }
}
