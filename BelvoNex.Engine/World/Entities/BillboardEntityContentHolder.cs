/*
 * Holds the billboard shader for entities and reloads it along with the graphics content, raising
 * EffectReloaded so listeners can pick up the new effect instance.
 */
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics;

namespace BelvoNex.Engine.World.Entities {
    internal class BillboardEntityContentHolder : GraphicsContentHolder {
        private Effect effect;

        public Effect Effect {
            get {
                return effect;
            }
        }

        public BillboardEntityContentHolder(IRendererService renderer) : base(renderer) {
        }

        public void Initialize() {
            InitializeContentHolder();
        }

        public delegate void EffectReloadedCallback();
        public event EffectReloadedCallback EffectReloaded;

        protected override void LoadGraphicsContent(bool loadAllContent) {
            if (loadAllContent) {
                // The content manager caches loaded assets, so cloning gives this holder its own
                // instance whose parameter changes do not reach the cached one. When only partial
                // content is requested, nothing is reloaded and no event is raised.
                effect = Renderer.EngineContentManager.Load<Effect>("Shaders/Billboard").Clone(Renderer.Device);

                EffectReloadedCallback handlers = EffectReloaded;
                if (handlers != null)
                    handlers();
            }
        }
    }
}
