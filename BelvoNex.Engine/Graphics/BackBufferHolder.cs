using System;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Holds a render target of the back buffer's size and format, drawn with the given depth
	/// buffer, for a view to render into; the program copies its contents to the screen.
	/// </summary>
	public class BackBufferHolder : RenderTarget2DHolder, IDisposable
	{
		public BackBufferHolder(GraphicsDevice graphicsDevice, DepthStencilBuffer depthStencilBuffer) :
			base(new RenderTarget2D(graphicsDevice, graphicsDevice.PresentationParameters.BackBufferWidth,
				graphicsDevice.PresentationParameters.BackBufferHeight, 1, graphicsDevice.PresentationParameters.BackBufferFormat),
				depthStencilBuffer)
		{
		}

		/// <summary>
		/// Disposes the render target; the depth buffer belongs to the device.
		/// </summary>
		public void Dispose()
		{
			Target.Dispose();
		}
	}
}
