using System;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Base class for holders of render-targets.
	/// Used by <see cref="Renderer"/> for auto render-target recreation.
	/// </summary>
	public abstract class RenderTargetInfoHolder : IDisposable
	{
		/// <summary>
		/// Default target format.
		/// </summary>
		public readonly SurfaceFormat DefaultTargetFormat;


		/// <summary>
		/// Changing this or the depth format only takes effect on an existing target when it is
		/// rebuilt.
		/// </summary>
		private SurfaceFormat targetFormat;

		/// <summary>
		/// Gets or sets the target format.
		/// Setting of this property leads to render-target recreation (if target is active).
		/// </summary>
		/// <value>The target format.</value>
		public SurfaceFormat TargetFormat
		{
			get { return targetFormat; }
			set
			{
				// The new value is stored before recreation, so the rebuilt target picks up the
				// new format. There is no check for an unchanged value, so setting the same format
				// still rebuilds the target.
				targetFormat = value;

				RecreateRenderTargetIfNecessary();
			}
		}


		/// <summary>
		/// Default depth stencil buffer format.
		/// </summary>
		public readonly DepthFormat DefaultDepthStencilFormat;


		private DepthFormat depthStencilFormat;

		/// <summary>
		/// Gets or sets the depth stencil buffer format.
		/// Setting of this property leads to render-target recreation (if target is active).
		/// </summary>
		/// <value>The depth stencil buffer format.</value>
		public DepthFormat DepthStencilFormat
		{
			get { return depthStencilFormat; }
			set
			{
				depthStencilFormat = value;

				RecreateRenderTargetIfNecessary();
			}
		}


		private IRendererService renderer;

		/// <summary>
		/// Gets the renderer.
		/// </summary>
		/// <value>The renderer.</value>
		public IRendererService Renderer
		{
			get { return renderer; }
		}


		/// <summary>
		/// This flag tracks whether the device resources currently exist. Recreation and Dispose
		/// only act when it is true.
		/// </summary>
		private bool created;


		protected abstract void CreateRenderTargetImpl();
		protected abstract void DisposeRenderTargetImpl();

		internal void CreateRenderTarget()
		{
			// The flag is set only after creation returns, so a creation that throws leaves the
			// holder marked as not created.
			CreateRenderTargetImpl();
			created = true;
		}

		internal void DisposeRenderTarget()
		{
			DisposeRenderTargetImpl();
			created = false;
		}

		/// <summary>
		/// Recreation happens only while a target exists. Before the first creation, changes are
		/// just stored for later use.
		/// </summary>
		internal void RecreateRenderTargetIfNecessary()
		{
			if (created)
			{
				DisposeRenderTarget();
				CreateRenderTarget();
			}
		}


		protected RenderTargetInfoHolder(IRendererService renderer, SurfaceFormat defaultTargetFormat,
			DepthFormat defaultDepthStencilFormat)
		{
			if (renderer == null)
			{
				throw new ArgumentNullException("renderer");
			}

			this.renderer = renderer;

			DefaultTargetFormat = defaultTargetFormat;
			DefaultDepthStencilFormat = defaultDepthStencilFormat;

			targetFormat = DefaultTargetFormat;
			depthStencilFormat = DefaultDepthStencilFormat;
		}


		/// <summary>
		/// Disposal is guarded by the flag, so calling Dispose twice, or before the target is
		/// created, does nothing.
		/// </summary>
		public void Dispose()
		{
			if (created)
			{
				DisposeRenderTarget();
			}
		}
	}
}
