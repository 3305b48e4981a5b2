/*
 * Wraps a render target and its optional depth-stencil buffer on a graphics device, leaving target
 * binding, resolving and reloading to subclasses. Activation binds the depth buffer, lets the
 * subclass bind its target and may clear to the stored initial color and depth. Resolve lets the
 * subclass finish, then marks the holder saved and no longer active. The 2D-contents subclass
 * reloads by drawing a copy of its current texture into the freshly bound target.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics {
    public abstract class RenderTargetHolder {
        public static readonly Color DefaultInitialColor = Color.Black;
        public const float DefaultInitialDepth = 1.0f;

        /// <summary>
        /// saved is set by Resolve and reset by activation; active is set by activation and cleared
        /// by Resolve or SetAsInactive.
        /// </summary>
        private bool saved;
        private bool active;
        private DepthStencilBuffer depthStencilBuffer;
        private Color initialColor;
        private float initialDepth;
        private GraphicsDevice graphicsDevice;

        public abstract int Width { get; }
        public abstract int Height { get; }

        protected abstract void SetAsActiveImpl();
        protected abstract void ResolveImpl();
        protected abstract void ReloadContentsAndSetAsActiveImpl(IRendererService renderer);

        public DepthStencilBuffer DepthStencilBuffer {
            get {
                return depthStencilBuffer;
            }
        }

        public Color InitialColor {
            get {
                return initialColor;
            }
            set {
                initialColor = value;
            }
        }

        public float InitialDepth {
            get {
                return initialDepth;
            }
            set {
                initialDepth = value;
            }
        }

        public GraphicsDevice GraphicsDevice {
            get {
                return graphicsDevice;
            }
        }

        protected RenderTargetHolder(GraphicsDevice graphicsDevice, DepthStencilBuffer depthStencilBuffer, Color initialColor, float initialDepth) {
            if (graphicsDevice == null)
                throw new ArgumentNullException("device");

            this.graphicsDevice = graphicsDevice;
            this.depthStencilBuffer = depthStencilBuffer;

            this.initialColor = initialColor;
            this.initialDepth = initialDepth;

        }

        /// <summary>
        /// The depth buffer is assigned to the device before the subclass binds the target, so both
        /// are in place when the clear runs. Passing false keeps the pixels already in the target,
        /// which the reload path depends on.
        /// </summary>
        protected void SetAsActive(bool fillWithInitialValues) {
            graphicsDevice.DepthStencilBuffer = depthStencilBuffer;
            SetAsActiveImpl();

            if (fillWithInitialValues) {
                if (depthStencilBuffer != null)
                    switch (depthStencilBuffer.Format) {
                        case DepthFormat.Depth15Stencil1:
                        case DepthFormat.Depth24Stencil4:
                        case DepthFormat.Depth24Stencil8:
                        case DepthFormat.Depth24Stencil8Single:
                            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, initialColor, initialDepth, 0);
                            break;
                        default:
                            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, initialColor, initialDepth, 0);
                            break;
                    }
                else
                    graphicsDevice.Clear(ClearOptions.Target, initialColor, 1.0f, 0);
            }

            active = true;
            saved = false;
        }

        internal void SetAsActive() {
            SetAsActive(true);
        }

        internal void SetAsInactive() {
            active = false;
        }

        internal void Resolve() {
            ResolveImpl();

            // Resolving also clears the active flag through SetAsInactive.
            saved = true;

            SetAsInactive();
        }

        internal void ReloadContentsAndSetAsActive(IRendererService renderer) {
            ReloadContentsAndSetAsActiveImpl(renderer);
        }
    }

    public abstract class RenderTargetWith2DContentsHolder : RenderTargetHolder {
        public abstract Texture2D Contents { get; }

        protected RenderTargetWith2DContentsHolder(GraphicsDevice graphicsDevice, DepthStencilBuffer depthStencilBuffer, Color initialColor, float initialDepth) : base(graphicsDevice, depthStencilBuffer, initialColor, initialDepth) { }

        /// <summary>
        /// The copy is taken before the target is bound again and drawn after, so the target starts
        /// with its previous image instead of the initial color. SpriteBlendMode.None writes the
        /// copied pixels as they are, without blending.
        /// </summary>
        protected override void ReloadContentsAndSetAsActiveImpl(IRendererService renderer) {
            //создаём новую переменную, чтобы избежать рекурсивного зацикливания
            Texture2D contents = renderer.GetTemporaryTextureCopy(Contents);

            SetAsActive(false);

            renderer.RenderTexture(contents, Vector2.Zero, SpriteBlendMode.None);
        }
    }
}
