// Stand-in for XNA 1.0's graphics enumerations in Microsoft.Xna.Framework.Graphics (see README.md): the values the project uses.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend
    {
        Zero = 1,
        One = 2,
        SourceColor = 3,
        InverseSourceColor = 4,
        SourceAlpha = 5,
        InverseSourceAlpha = 6,
        DestinationAlpha = 7,
        InverseDestinationAlpha = 8,
        DestinationColor = 9,
        InverseDestinationColor = 10
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    [Flags]
    public enum ColorWriteChannels
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 4,
        Alpha = 8,
        All = 15
    }

    public enum CompareFunction
    {
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    public enum CubeMapFace
    {
        PositiveX,
        NegativeX,
        PositiveY,
        NegativeY,
        PositiveZ,
        NegativeZ
    }

    public enum DepthFormat
    {
        Unknown = -1,
        Depth15Stencil1 = 56,
        Depth16 = 54,
        Depth24 = 51,
        Depth24Stencil4 = 50,
        Depth24Stencil8 = 48,
        Depth24Stencil8Single = 49,
        Depth32 = 52
    }

    public enum PrimitiveType
    {
        PointList = 1,
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
        TriangleFan = 6
    }

    [Flags]
    public enum ResourceUsage
    {
        None = 0,
        WriteOnly = 8,
        Points = 64,
        Dynamic = 512
    }

    public enum ResourceManagementMode
    {
        Automatic,
        Manual
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public enum SetDataOptions
    {
        None = 0,
        NoOverwrite = 4096,
        Discard = 8192
    }

    /// <summary>
    /// XNA's ShaderProfile has more profiles than these six, such as PS_1_4.
    /// </summary>
    public enum ShaderProfile
    {
        PS_1_1,
        PS_2_0,
        PS_3_0,
        VS_1_1,
        VS_2_0,
        VS_3_0
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        Texture,
        BackToFront,
        FrontToBack
    }

    /// <summary>
    /// XNA's StencilOperation also has IncrementSaturation, DecrementSaturation and Invert, which
    /// this stub leaves out.
    /// </summary>
    public enum StencilOperation
    {
        Keep = 1,
        Zero = 2,
        Replace = 3,
        Increment = 7,
        Decrement = 8
    }

    /// <summary>Every format is kept as 8-bit R, G, B, A by the stand-in.</summary>
    public enum SurfaceFormat
    {
        Unknown = -1,
        Color = 1,
        Single = 2,
        Vector2 = 3,
        Vector4 = 4,
        HalfSingle = 5,
        HalfVector2 = 6,
        HalfVector4 = 7
    }

    public enum VertexElementFormat
    {
        Single = 0,
        Vector2 = 1,
        Vector3 = 2,
        Vector4 = 3,
        Color = 4,
        Byte4 = 5,
        Short2 = 6,
        Short4 = 7,
        HalfVector2 = 15,
        HalfVector4 = 16,
        Unused = 17
    }

    public enum VertexElementMethod
    {
        Default = 0
    }

    public enum VertexElementUsage
    {
        Position = 0,
        BlendWeight = 1,
        BlendIndices = 2,
        Normal = 3,
        PointSize = 4,
        TextureCoordinate = 5,
        Tangent = 6,
        Binormal = 7,
        Color = 10
    }
}
