/*
 * Keeps one optional instance of each engine module and lets the game choose which to start with a
 * combination of Services flags. StartServices creates the internal communicator first, then each
 * requested module, adding WorldManager, FPSCounter and InputManager to the game's component list
 * so the game drives their updates. Each public accessor throws ModuleNotAvaliableException when
 * its module was not requested. StopServices disposes WorldManager, FPSCounter and DebugVisualizer
 * when present, then the communicator. StartServices must run before StopServices, because
 * StopServices dereferences the communicator without a null check.
 */
#region Using directives
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BelvoNex.Graphics;
using BelvoNex.Utils;
#endregion

namespace BelvoNex
{
    public static class Engine
    {
        /// <summary>
        /// Each member is a distinct bit, so several services can be requested in one value with
        /// the | operator.
        /// </summary>
        [Flags]
        public enum Services : uint
        {
            WorldManager    = 1 << 0,
            DebugVisualizer = 1 << 1,
            FPSCounter      = 1 << 2,
            InputManager    = 1 << 3,
            /// <summary>
            /// Combination value 2 | 4 = 6, so passing RenderUtilities starts both the debug
            /// visualizer and the FPS counter.
            /// </summary>
            RenderUtilities = DebugVisualizer | FPSCounter,
        }

        /// <summary>
        /// Throws unless StartServices was called with the WorldManager bit set. The other module
        /// accessors below follow the same rule.
        /// </summary>
        public static World.WorldManager WorldManager
        {
            get
            {
                if(m_WorldManager == null) {
                    throw new Common.ModuleNotAvaliableException("WorldManager");
                }
                return (m_WorldManager);
            }
        }

        public static DebugVisualizer DebugVisualizer
        {
            get
            {
                if(m_DebugVisualizer == null) {
                    throw new Common.ModuleNotAvaliableException("DebugVisualizer");
                }
                return (m_DebugVisualizer);
            }
        }

        public static FPSCounter FPSCounter
        {
            get
            {
                if(m_FPSCounter == null) {
                    throw new Common.ModuleNotAvaliableException("FPSCounter");
                }
                return (m_FPSCounter);
            }
        }

        public static InputManager InputManager
        {
            get
            {
                if(m_InputManager == null) {
                    throw new Common.ModuleNotAvaliableException("InputManager");
                }
                return (m_InputManager);
            }
        }

        /// <summary>
        /// Lets modules reach the game, the shared content manager and the graphics device. Throws
        /// a plain Exception if StartServices has never run.
        /// </summary>
        internal static InternalCommunicator InternalCommunicator
        {
            get
            {
                if(m_InternalCommunicator == null) {
                    throw new Exception("BelvoNex was initialized incorrectly.");
                }
                return (m_InternalCommunicator);
            }
        }

        /// <summary>
        /// The game must already have an IGraphicsDeviceService registered in its services, because
        /// the communicator's constructor subscribes to it and throws if it is missing.
        /// </summary>
        public static void StartServices(Game in_Game, Services in_eServicesToStart)
        {
            // Created unconditionally and before any module, so every module can reach the device
            // and content through it whatever flags were passed.
            m_InternalCommunicator = new InternalCommunicator(in_Game);
            // Bit test, for example RenderUtilities (6) & WorldManager (1) = 0, so no WorldManager
            // is created for that value.
            if((in_eServicesToStart & Services.WorldManager) != 0) {
                m_WorldManager = new World.WorldManager(in_Game);
                in_Game.Components.Add(m_WorldManager);
            }

            if((in_eServicesToStart & Services.FPSCounter) != 0) {
                m_FPSCounter  = new FPSCounter(in_Game);
                in_Game.Components.Add(m_FPSCounter);
            }

            if((in_eServicesToStart & Services.InputManager) != 0) {
                m_InputManager = new InputManager(in_Game);
                in_Game.Components.Add(m_InputManager);
            }

            // Created without the game and not added to Components, so the game never calls
            // Initialize or Update on it.
            if((in_eServicesToStart & Services.DebugVisualizer) != 0) {
                m_DebugVisualizer = new DebugVisualizer();
            }
        }

        public static void StopServices()
        {
            if(m_WorldManager != null) {
                m_WorldManager.Dispose();
            }

            if(m_FPSCounter != null) {
                m_FPSCounter.Dispose();
            }

            if(m_DebugVisualizer != null) {
                m_DebugVisualizer.Dispose();
            }

            // Disposed last, after the modules, so the content manager and device hook outlive
            // every module that may use them.
            m_InternalCommunicator.Dispose();
        }

        private static World.WorldManager m_WorldManager;
        private static DebugVisualizer m_DebugVisualizer;
        private static FPSCounter m_FPSCounter;
        private static InputManager m_InputManager;

        private static InternalCommunicator m_InternalCommunicator;
    }

    /// <summary>
    /// Provide side for any module (Engine stuff) to communicate with engine (Engine class).
    /// Available only for internal purpose.
    /// </summary>
    internal class InternalCommunicator : IDisposable
    {
        /// <summary>
        /// Rooted at the relative folder "./Shared/Content" and shared by all modules that load
        /// through the communicator.
        /// </summary>
        public ContentManager ContentManager
        {
            get { return(m_ContentManager); }
        }

        public Game Game
        {
            get { return(m_Game); }
        }

        public GraphicsDevice GraphicsDevice
        {
            // Goes through the service lookup below on each access, so it throws the same way when
            // no device service is registered.
            get { return(GraphicsDeviceService.GraphicsDevice); }
        }

        /// <summary>
        /// Looked up from the game's service container on every access rather than cached. Throws
        /// ModuleNotAvaliableException when nothing of that type is registered.
        /// </summary>
        public IGraphicsDeviceService GraphicsDeviceService
        {
            get
            {
                IGraphicsDeviceService gdService = Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                if(gdService != null) { return(gdService); } else {
                    throw new Common.ModuleNotAvaliableException("IGraphicsDeviceService");
                }
            }
        }


        public InternalCommunicator(Game in_Game)
        {
            m_Game           = in_Game;
            m_ContentManager = new ContentManager(m_Game.Services, "./Shared/Content");

            // Hooking DeviceDisposing makes every asset loaded through this content manager unload
            // when the device goes away, so it can be reloaded for a new device.
            GraphicsDeviceService.DeviceDisposing += DeviceDisposeHandler;
        }

        private void DeviceDisposeHandler(object sender, EventArgs e)
        {
            // After Dispose the content manager is already disposed, so unloading it is skipped.
            if(!m_bDisposed) {
                m_ContentManager.Unload();
            }
        }

        public void Dispose()
        {
            // Unhooked before the manager is disposed. This lookup still needs the device service
            // registered at this point.
            GraphicsDeviceService.DeviceDisposing -= DeviceDisposeHandler;
            m_ContentManager.Dispose();
            m_bDisposed = true;
        }

        private ContentManager m_ContentManager;
        private Game m_Game;
        private bool m_bDisposed;
    }
}
