// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.GraphicsDevice, its vertex streams and clip planes (see README.md): draws no 3D; keeps what is set.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Clears and sprites go into the current target's pixels (the back buffer or a render
    /// target's texture); the Draw*Primitives calls draw nothing and raise <see cref="DrawCallMade"/>.
    /// </summary>
    public class GraphicsDevice : IDisposable
    {
        private readonly RenderTarget[] renderTargets = new RenderTarget[4];
        private readonly Framework.GameForm window;
        private Surface backBuffer;

        /// <summary>A device whose back buffer is presented on the window (none: not shown).</summary>
        internal GraphicsDevice(PresentationParameters presentationParameters, Framework.GameForm window = null)
        {
            this.window = window;
            this.RenderState = new RenderState();
            this.Vertices = new VertexStreamCollection();
            this.ClipPlanes = new ClipPlaneCollection();
            this.Reset(presentationParameters);
        }

        /// <summary>Raised by every Draw*Primitives call.</summary>
        internal event Action<DrawCall> DrawCallMade;

        public PresentationParameters PresentationParameters { get; private set; }

        public DepthStencilBuffer DepthStencilBuffer { get; set; }

        public RenderState RenderState { get; }

        public VertexStreamCollection Vertices { get; }

        public VertexDeclaration VertexDeclaration { get; set; }

        public IndexBuffer Indices { get; set; }

        public Viewport Viewport { get; set; }

        public Rectangle ScissorRectangle { get; set; }

        public ClipPlaneCollection ClipPlanes { get; }

        public bool IsDisposed { get; private set; }

        /// <summary>The effect between Begin and End, and its pass between Begin and End.</summary>
        internal Effect ActiveEffect { get; set; }

        internal EffectPass ActivePass { get; set; }

        /// <summary>The surface that clears and sprites go to; null for a cube target.</summary>
        internal Surface Target => this.renderTargets[0] == null
            ? this.backBuffer
            : (this.renderTargets[0] as RenderTarget2D)?.GetTexture().Surface;

        /// <summary>A new back buffer of the parameters' size; targets and viewport go back to it.</summary>
        internal void Reset(PresentationParameters presentationParameters)
        {
            this.PresentationParameters = presentationParameters;
            this.backBuffer?.Dispose();
            this.backBuffer = new Surface(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            this.DepthStencilBuffer = presentationParameters.EnableAutoDepthStencil
                ? new DepthStencilBuffer(this, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight, presentationParameters.AutoDepthStencilFormat)
                : null;
            this.SetRenderTarget(0, null);
        }

        /// <summary>Null sets the back buffer; target 0 also resets the viewport to the target.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) => this.SetTarget(renderTargetIndex, renderTarget);

        public void SetRenderTarget(int renderTargetIndex, RenderTargetCube renderTarget, CubeMapFace faceType) => this.SetTarget(renderTargetIndex, renderTarget);

        private void SetTarget(int index, RenderTarget target)
        {
            this.renderTargets[index] = target;
            if (index == 0)
            {
                this.Viewport = new Viewport
                {
                    Width = target?.Width ?? this.PresentationParameters.BackBufferWidth,
                    Height = target?.Height ?? this.PresentationParameters.BackBufferHeight
                };
            }
        }

        /// <summary>Nothing to copy: the target's texture already holds what went into it.</summary>
        public void ResolveRenderTarget(int renderTargetIndex)
        {
        }

        public void Clear(Color color) => this.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, color, 1, 0);

        /// <summary>Fills the whole current target with the colour when Target is among the options.</summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            if ((options & ClearOptions.Target) != 0)
            {
                this.Target?.Clear(color);
            }
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
            => this.OnDraw(primitiveType, primitiveCount, this.Vertices[0].VertexBuffer);

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
            => this.OnDraw(primitiveType, primitiveCount, this.Vertices[0].VertexBuffer);

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
            => this.OnDraw(primitiveType, primitiveCount, null);

        private void OnDraw(PrimitiveType primitiveType, int primitiveCount, VertexBuffer vertexBuffer)
        {
            Action<DrawCall> handler = this.DrawCallMade;
            if (handler != null)
            {
                EffectPass pass = this.ActivePass;
                Effect effect = pass?.Technique.Effect ?? this.ActiveEffect;
                handler(new DrawCall
                {
                    Effect = effect,
                    Technique = pass?.Technique.Name ?? effect?.CurrentTechnique?.Name,
                    Pass = pass?.Name,
                    PrimitiveType = primitiveType,
                    PrimitiveCount = primitiveCount,
                    RenderTarget = this.renderTargets[0],
                    VertexBuffer = vertexBuffer
                });
            }
        }

        /// <summary>Shows the back buffer in the game window.</summary>
        internal void Present()
        {
            if (this.window != null && !this.IsDisposed)
            {
                this.window.Present(this.backBuffer);
            }
        }

        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.IsDisposed = true;
                this.backBuffer.Dispose();
            }
        }
    }

    /// <summary>What one Draw*Primitives call drew (RenderTarget null: the back buffer).</summary>
    internal sealed class DrawCall
    {
        public Effect Effect;
        public string Technique;
        public string Pass;
        public PrimitiveType PrimitiveType;
        public int PrimitiveCount;
        public RenderTarget RenderTarget;
        public VertexBuffer VertexBuffer;
    }

    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
        }

        public VertexStream this[int index] => this.streams[index] ?? (this.streams[index] = new VertexStream());
    }

    public sealed class VertexStream
    {
        internal VertexStream()
        {
        }

        public VertexBuffer VertexBuffer { get; private set; }

        /// <summary>Keeps the buffer only.</summary>
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            this.VertexBuffer = vertexBuffer;
        }
    }

    public sealed class ClipPlaneCollection
    {
        private readonly ClipPlane[] planes = { new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane() };

        internal ClipPlaneCollection()
        {
        }

        public ClipPlane this[int index] => this.planes[index];
    }

    public sealed class ClipPlane
    {
        internal ClipPlane()
        {
        }

        public Plane Plane { get; set; }

        public bool IsEnabled { get; set; }
    }
}
