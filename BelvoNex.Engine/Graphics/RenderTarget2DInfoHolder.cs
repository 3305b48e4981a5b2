using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Provides holder for render-target (2D) and its properties.
	/// Used by <see cref="Renderer"/> for auto render-target recreation.
	/// </summary>
	public class RenderTarget2DInfoHolder : RenderTargetInfoHolder
	{
		/// <summary>
		/// This stays null until the first creation, and it keeps referring to the disposed objects
		/// after DisposeRenderTarget is called.
		/// </summary>
		private RenderTarget2DHolder holder;

		/// <summary>
		/// Gets the holder.
		/// </summary>
		/// <value>The holder.</value>
		public RenderTarget2DHolder Holder
		{
			get { return holder; }
		}


		/// <summary>
		/// Default width of the target.
		/// </summary>
		public readonly int DefaultWidth;


		private int width;

		/// <summary>
		/// Gets or sets the width of the target.
		/// Setting of this property leads to render-target recreation (if target is active).
		/// </summary>
		/// <value>The width.</value>
		public int Width
		{
			get { return width; }
			set
			{
				// Width and height are set one at a time, so a resize through both properties
				// rebuilds the target twice.
				width = value;

				RecreateRenderTargetIfNecessary();
			}
		}


		/// <summary>
		/// Default height of the target.
		/// </summary>
		public readonly int DefaultHeight;


		private int height;

		/// <summary>
		/// Gets or sets the height of the target.
		/// Setting of this property leads to render-target recreation (if target is active).
		/// </summary>
		/// <value>The height.</value>
		public int Height
		{
			get { return height; }
			set
			{
				height = value;

				RecreateRenderTargetIfNecessary();
			}
		}


		protected override void CreateRenderTargetImpl()
		{
			// DepthFormat.Unknown means no depth buffer, so the holder then gets null and the
			// device's current depth buffer is what gets used.
			if (DepthStencilFormat != DepthFormat.Unknown)
			{
				// Both surfaces are built from the same width and height, so the depth buffer
				// always matches the target size.
				holder = new RenderTarget2DHolder(
					new RenderTarget2D(Renderer.Device, width, height, 1, TargetFormat),
					new DepthStencilBuffer(Renderer.Device, width, height, DepthStencilFormat)
				);
			}
			else
			{
				holder = new RenderTarget2DHolder(
					new RenderTarget2D(Renderer.Device, width, height, 1, TargetFormat),
					null
				);
			}
		}

		protected override void DisposeRenderTargetImpl()
		{
			// Only the depth buffer created here is disposed. The null case owns none.
			if (holder.DepthStencilBuffer != null)
			{
				holder.DepthStencilBuffer.Dispose();
			}

			holder.Target.Dispose();
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="RenderTarget2DInfoHolder"/> class.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		/// <param name="defaultTargetFormat">Default target format.</param>
		/// <param name="defaultWidth">Default width.</param>
		/// <param name="defaultHeight">Default height.</param>
		public RenderTarget2DInfoHolder(IRendererService renderer, SurfaceFormat defaultTargetFormat,
			int defaultWidth, int defaultHeight) :
			this(renderer, defaultTargetFormat, DepthFormat.Unknown, defaultWidth, defaultHeight)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderTarget2DInfoHolder"/> class.
		/// </summary>
		/// <param name="renderer">Renderer.</param>
		/// <param name="defaultTargetFormat">Default target format.</param>
		/// <param name="defaultDepthStencilFormat">Default depth stencil buffer format.</param>
		/// <param name="defaultWidth">Default width.</param>
		/// <param name="defaultHeight">Default height.</param>
		public RenderTarget2DInfoHolder(IRendererService renderer, SurfaceFormat defaultTargetFormat,
			DepthFormat defaultDepthStencilFormat, int defaultWidth, int defaultHeight) :
			base(renderer, defaultTargetFormat, defaultDepthStencilFormat)
		{
			DefaultWidth = defaultWidth;
			DefaultHeight = defaultHeight;

			width = DefaultWidth;
			height = DefaultHeight;
		}
	}
}
