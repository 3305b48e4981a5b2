#region Using directives
using System;
#endregion

namespace BelvoNex.Graphics
{
    /// <summary>
    /// Base class for modules which contains GPU resources.
    /// Provide mechanism of resource tracking and automated device lost handling.
    /// </summary>
    public abstract class ModuleWithContent : IDisposable
    {
        /// <summary>
        /// Creates all resources once, and hooks device events so they are rebuilt after a reset or
        /// a new device. Calls after the first do nothing.
        /// </summary>
        protected void InvalidateResources()
        {
            if(m_bDataCreated) {
                return;
            }
            Engine.InternalCommunicator.GraphicsDeviceService.DeviceReset += DeviceResetHandler;
            Engine.InternalCommunicator.GraphicsDeviceService.DeviceCreated += DeviceCreatedHandler;
            CreateManagedResources();
            CreateUnmanagedResources();

            m_bDataCreated = true;
        }

        /// <summary>
        /// A reset only loses unmanaged resources, so the managed ones are kept.
        /// </summary>
        private void DeviceResetHandler(object sender, EventArgs e)
        {
            CreateUnmanagedResources();
        }

        private void DeviceCreatedHandler(object sender, EventArgs e)
        {
            CreateManagedResources();
            CreateUnmanagedResources();
        }

        protected abstract void CreateManagedResources();
        protected abstract void CreateUnmanagedResources();

        /// <summary>
        /// Releases the resources and detaches the device handlers, so no later device event
        /// recreates them.
        /// </summary>
        public void Dispose()
        {
            if(m_bDataCreated) {
                Engine.InternalCommunicator.GraphicsDeviceService.DeviceReset -= DeviceResetHandler;
                Engine.InternalCommunicator.GraphicsDeviceService.DeviceCreated -= DeviceCreatedHandler;
                ReleaseResources();
            }
        }

        protected abstract void ReleaseResources();

        private bool m_bDataCreated;
    }
}
