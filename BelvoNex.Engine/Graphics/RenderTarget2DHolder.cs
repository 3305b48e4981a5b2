/*
 * Wraps an XNA RenderTarget2D so the base holder can bind it to render target slot 0, resolve it,
 * and expose its size and its texture.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
	public class RenderTarget2DHolder : RenderTargetWith2DContentsHolder
	{
		private RenderTarget2D target;
		
		public RenderTarget2D Target
		{
			get
			{
				return target;
			}
		}

		public override int Width
		{
			get
			{
				return Target.Width;
			}
		}

		public override int Height
		{
			get
			{
				return Target.Height;
			}
		}

		public RenderTarget2DHolder(RenderTarget2D target, DepthStencilBuffer depthStencilBuffer, Color initialColor, float initialDepth) :
			base(target.GraphicsDevice, depthStencilBuffer, initialColor, initialDepth)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			this.target = target;
		}

		public RenderTarget2DHolder(RenderTarget2D target, DepthStencilBuffer depthStencilBuffer) :
			this(target, depthStencilBuffer, DefaultInitialColor, DefaultInitialDepth)
		{
		}

		protected override void SetAsActiveImpl()
		{
		    GraphicsDevice.SetRenderTarget(0, target);
		}

		protected override void ResolveImpl()
		{
            // Resolving slot 0 copies what was drawn there into the texture that Contents returns.
            GraphicsDevice.ResolveRenderTarget(0);
		}

		public override Texture2D Contents
		{
			get
			{
				// GetTexture gives the target's texture as of the last resolve, so Contents should
				// be read after ResolveImpl has run.
				return Target.GetTexture();
			}
		}
	}
}
