/*
 * Wraps a single face of an XNA cube render target, chosen when the holder is built, so the base
 * holder can bind that face to slot 0 and resolve it. Size and Contents come from the whole cube
 * target.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
	public class RenderTargetCubeHolder : RenderTargetHolder
	{
		private RenderTargetCube target;
		private CubeMapFace cubeMapFace;

		public RenderTargetCube Target
		{
			get
			{
				return target;
			}
		}

		/// <summary>
		/// This returns the whole cube texture, not just this holder's face.
		/// </summary>
		public TextureCube Contents
		{
			get
			{
				return target.GetTexture();
			}
		}

		public CubeMapFace CubeMapFace
		{
			get
			{
				return cubeMapFace;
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

		public RenderTargetCubeHolder(RenderTargetCube target, DepthStencilBuffer depthStencilBuffer, 
									CubeMapFace cubeMapFace, Color initialColor, float initialDepth) :
			base(target.GraphicsDevice, depthStencilBuffer, initialColor, initialDepth)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			this.target = target;
			this.cubeMapFace = cubeMapFace;
		}

		public RenderTargetCubeHolder(RenderTargetCube target, DepthStencilBuffer depthStencilBuffer, 
									CubeMapFace cubeMapFace) :
			this(target, depthStencilBuffer, cubeMapFace, DefaultInitialColor, DefaultInitialDepth)
		{
		}

		protected override void SetAsActiveImpl()
		{
		    // Only the stored face is bound here; drawing to another face of the same cube takes a
		    // second holder built with a different CubeMapFace.
		    GraphicsDevice.SetRenderTarget(0, target, cubeMapFace);
		}

		protected override void ResolveImpl()
		{
            // Resolve copies the rendering from slot 0 into the bound face of the cube texture.
            GraphicsDevice.ResolveRenderTarget(0);
		}

		protected override void ReloadContentsAndSetAsActiveImpl(IRendererService renderer)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
