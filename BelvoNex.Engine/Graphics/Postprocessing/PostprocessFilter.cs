/*
 * Base for full-screen post-processing filters. Process skips disabled filters and initialises
 * graphics content on first use. It then lets the subclass read the target's contents in
 * ProcessImage, pushes that same target, and draws the effect's RenderResults technique
 * full-screen after the subclass has set its result parameters. On a full content load the effect
 * is loaded by name from the engine content manager and checked for that technique, and
 * OnEffectReloaded then lets subclasses fetch their own parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.Postprocessing
{
	public abstract class PostprocessFilter : GraphicsContentHolder
	{
		#region Effect technique and parameters names constants
		public const String				RenderResultsTechniqueName = "RenderResults";
		#endregion

		#region Property Enabled
		private Boolean					enabled = true;

		public Boolean Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		#endregion

		private String					effectName;
		#region Property Effect
		private Effect					effect;

		protected Effect Effect
		{
			get { return effect; }
		}
		#endregion

		protected PostprocessFilter(String effectName, IRendererService renderer) : base(renderer)
		{
			if (effectName == null)
				throw new ArgumentNullException("effectName");

			this.effectName = effectName;
		}


		#region Content managment
		protected override void LoadGraphicsContent(Boolean loadAllContent)
		{
			// Only a full load reloads the effect; partial loads keep the current one.
			if (loadAllContent)
			{
				effect = Renderer.EngineContentManager.Load<Effect>(effectName);
				EffectParameterUtils.CheckEffectTechnique(effect, RenderResultsTechniqueName);
				OnEffectReloaded();
			}
		}
		protected override void UnloadGraphicsContent(Boolean unloadAllContent)
		{

		}

		protected virtual void OnEffectReloaded()
		{

		}
		#endregion


		#region Image processing methods
		protected abstract void ProcessImage(Texture2D originalImage);

		public void Process(RenderTargetWith2DContentsHolder renderTarget)
		{
			if (renderTarget == null)
				throw new ArgumentNullException("renderTarget");

			if (!Enabled)
				return;

			if (!ContentHolderInitialized)
				InitializeContentHolder();

			ProcessImage(renderTarget.Contents);

			// render effect
			Renderer.PushRenderTarget(renderTarget);
			// The result is drawn into the same target that supplied the input, so a subclass that
			// still needs the input here must copy it in ProcessImage, as BloomFilter does.
			RenderResult();
			Renderer.PopRenderTarget();
		}
		#endregion

		#region Drawing methods
		private void RenderResult()
		{
			SetupResultEffectParameters();

			// select technique
			if (effect.CurrentTechnique != effect.Techniques[RenderResultsTechniqueName])
				effect.CurrentTechnique = effect.Techniques[RenderResultsTechniqueName];

			Renderer.RenderProceduralFullScreenTexture(effect);
		}

		protected virtual void SetupResultEffectParameters()
		{
			// do nothing by default
		}
		#endregion
	}
}
