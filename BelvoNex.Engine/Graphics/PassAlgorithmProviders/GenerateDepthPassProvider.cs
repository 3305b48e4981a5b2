/*
 * Supplies the depth-only pass, registered by the base class under the pass name "GenerateDepth".
 * The default provider sorts batches with the default opaque comparer and turns off writes to
 * every colour channel. Drawing therefore fills only the depth buffer, which the later passes use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World.Entities;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
	#region Abstract provider class
	public abstract class GenerateDepthPassProviderBase : RenderPassAlgorithmProvider
	{
		protected GenerateDepthPassProviderBase(IRendererService renderer) : base(renderer, "GenerateDepth")
		{
		}
	}
	#endregion

	public class GenerateDepthPassProviderDefault : GenerateDepthPassProviderBase
	{
		protected override BatchComparer BatchComparer
		{
			get { return BatchCollection.DefaultOpaqueBatchComparer; }
		}

		protected override void SetDefaultPassState(RenderPassContext context)
		{
			RenderState renderState = Renderer.Device.RenderState;
			renderState.ColorWriteChannels = ColorWriteChannels.None;
		}


		public GenerateDepthPassProviderDefault(IRendererService renderer) : base(renderer)
		{
		}
	}
}
