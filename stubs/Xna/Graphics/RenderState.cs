// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.RenderState and StateBlock (see README.md): they keep the values set.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class RenderState
    {
        internal State Values;

        internal RenderState()
        {
            this.Values.AlphaFunction = CompareFunction.Always;
            this.Values.ColorWriteChannels = ColorWriteChannels.All;
            this.Values.DepthBufferFunction = CompareFunction.LessEqual;
            this.Values.DepthBufferWriteEnable = true;
            this.Values.DestinationBlend = Blend.Zero;
            this.Values.PointSizeMax = 64;
            this.Values.SourceBlend = Blend.One;
            this.Values.StencilFunction = CompareFunction.Always;
            this.Values.StencilPass = StencilOperation.Keep;
        }

        public bool AlphaBlendEnable { get => this.Values.AlphaBlendEnable; set => this.Values.AlphaBlendEnable = value; }

        public CompareFunction AlphaFunction { get => this.Values.AlphaFunction; set => this.Values.AlphaFunction = value; }

        public bool AlphaTestEnable { get => this.Values.AlphaTestEnable; set => this.Values.AlphaTestEnable = value; }

        public ColorWriteChannels ColorWriteChannels { get => this.Values.ColorWriteChannels; set => this.Values.ColorWriteChannels = value; }

        public CompareFunction DepthBufferFunction { get => this.Values.DepthBufferFunction; set => this.Values.DepthBufferFunction = value; }

        public bool DepthBufferWriteEnable { get => this.Values.DepthBufferWriteEnable; set => this.Values.DepthBufferWriteEnable = value; }

        public Blend DestinationBlend { get => this.Values.DestinationBlend; set => this.Values.DestinationBlend = value; }

        public float PointSizeMax { get => this.Values.PointSizeMax; set => this.Values.PointSizeMax = value; }

        public bool PointSpriteEnable { get => this.Values.PointSpriteEnable; set => this.Values.PointSpriteEnable = value; }

        public int ReferenceStencil { get => this.Values.ReferenceStencil; set => this.Values.ReferenceStencil = value; }

        public Blend SourceBlend { get => this.Values.SourceBlend; set => this.Values.SourceBlend = value; }

        public bool ScissorTestEnable { get => this.Values.ScissorTestEnable; set => this.Values.ScissorTestEnable = value; }

        public bool StencilEnable { get => this.Values.StencilEnable; set => this.Values.StencilEnable = value; }

        public CompareFunction StencilFunction { get => this.Values.StencilFunction; set => this.Values.StencilFunction = value; }

        public StencilOperation StencilPass { get => this.Values.StencilPass; set => this.Values.StencilPass = value; }

        /// <summary>Every value of a render state, copied whole by state blocks.</summary>
        internal struct State
        {
            public bool AlphaBlendEnable;
            public CompareFunction AlphaFunction;
            public bool AlphaTestEnable;
            public ColorWriteChannels ColorWriteChannels;
            public CompareFunction DepthBufferFunction;
            public bool DepthBufferWriteEnable;
            public Blend DestinationBlend;
            public float PointSizeMax;
            public bool PointSpriteEnable;
            public int ReferenceStencil;
            public Blend SourceBlend;
            public bool ScissorTestEnable;
            public bool StencilEnable;
            public CompareFunction StencilFunction;
            public StencilOperation StencilPass;
        }
    }

    /// <summary>Captures the device's render state and puts it back.</summary>
    public class StateBlock : IDisposable
    {
        private readonly GraphicsDevice graphicsDevice;
        private RenderState.State saved;

        /// <summary>Captures the current render state.</summary>
        public StateBlock(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            this.graphicsDevice = graphicsDevice;
            this.Capture();
        }

        public void Capture()
        {
            // Only the render-state values in State are copied, so this block saves and restores
            // no textures, sampler states or other device state, whereas an XNA StateBlock
            // captures those as well.
            this.saved = this.graphicsDevice.RenderState.Values;
        }

        public void Apply()
        {
            this.graphicsDevice.RenderState.Values = this.saved;
        }

        /// <summary>
        /// Nothing is released here, as the stub holds no device resource, while the XNA StateBlock
        /// frees its device state block.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
