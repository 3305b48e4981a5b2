// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService (see README.md): events are plain EventHandler, as in XNA 1.0.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        event EventHandler DeviceCreated;

        event EventHandler DeviceDisposing;

        event EventHandler DeviceReset;

        event EventHandler DeviceResetting;

        GraphicsDevice GraphicsDevice { get; }
    }
}
