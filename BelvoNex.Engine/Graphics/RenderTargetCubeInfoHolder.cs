using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Provides holder for render-target (cube) and its properties.
	/// Used by <see cref="Renderer"/> for auto render-target recreation.
	/// </summary>
	public class RenderTargetCubeInfoHolder : RenderTargetInfoHolder
	{
		private RenderTargetCube target;

		/// <summary>
		/// Gets the target.
		/// </summary>
		/// <value>The target.</value>
		public RenderTargetCube Target
		{
			get { return target; }
		}


		private Dictionary<CubeMapFace, RenderTargetCubeHolder> faceHolders =
			new Dictionary<CubeMapFace, RenderTargetCubeHolder>();

		/// <summary>
		/// Gets the face holders.
		/// </summary>
		/// <value>The face holders.</value>
		public Dictionary<CubeMapFace, RenderTargetCubeHolder> FaceHolders
		{
			get { return faceHolders; }
		}


		/// <summary>
		/// Default face size of the target.
		/// </summary>
		public readonly int DefaultFaceSize;


		private int faceSize;

		/// <summary>
		/// Gets or sets the face size of the target.
		/// Setting of this property leads to render-target recreation (if target is active).
		/// </summary>
		/// <value>The face size.</value>
		public int FaceSize
		{
			get { return faceSize; }
			set
			{
				faceSize = value;

				RecreateRenderTargetIfNecessary();
			}
		}


		protected override void CreateRenderTargetImpl()
		{
			// One cube texture is shared by all six faces. Each face has its own depth buffer of
			// faceSize by faceSize.
			target = new RenderTargetCube(Renderer.Device, faceSize, 1, TargetFormat);

			RenderTargetCubeHolder holder;
			// All six faces get a new holder, replacing the null entries from the constructor or
			// the holders from the previous creation.
			foreach (CubeMapFace face in Enum.GetValues(typeof(CubeMapFace)))
			{
				if (DepthStencilFormat != DepthFormat.Unknown)
				{
					holder = new RenderTargetCubeHolder(
						target,
						new DepthStencilBuffer(Renderer.Device, faceSize, faceSize, DepthStencilFormat),
						face
					);
				}
				else
				{
					holder = new RenderTargetCubeHolder(
						target,
						null,
						face
					);
				}

				faceHolders[face] = holder;
			}
		}

		protected override void DisposeRenderTargetImpl()
		{
			// Disposing the cube covers every face's color surface. Only the per-face depth
			// buffers need separate disposal.
			target.Dispose();

			foreach (RenderTargetCubeHolder holder in faceHolders.Values)
			{
				if (holder.DepthStencilBuffer != null)
				{
					holder.DepthStencilBuffer.Dispose();
				}
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="RenderTargetCubeInfoHolder"/> class.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		/// <param name="defaultTargetFormat">Default target format.</param>
		/// <param name="defaultFaceSize">Default face size.</param>
		public RenderTargetCubeInfoHolder(IRendererService renderer, SurfaceFormat defaultTargetFormat,
			int defaultFaceSize) :
			this(renderer, defaultTargetFormat, DepthFormat.Unknown, defaultFaceSize)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderTargetCubeInfoHolder"/> class.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		/// <param name="defaultTargetFormat">Default target format.</param>
		/// <param name="defaultDepthStencilFormat">Default depth stencil buffer format.</param>
		/// <param name="defaultFaceSize">Default face size.</param>
		public RenderTargetCubeInfoHolder(IRendererService renderer, SurfaceFormat defaultTargetFormat,
			DepthFormat defaultDepthStencilFormat, int defaultFaceSize) :
			base(renderer, defaultTargetFormat, defaultDepthStencilFormat)
		{
			DefaultFaceSize = defaultFaceSize;

			faceSize = DefaultFaceSize;

			// Add null values
			foreach (CubeMapFace face in Enum.GetValues(typeof(CubeMapFace)))
			{
				faceHolders.Add(face, null);
			}
		}
	}
}
