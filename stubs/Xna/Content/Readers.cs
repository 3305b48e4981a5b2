// Stand-in for XNA 1.0's built-in content type readers of simple values (see README.md and the format in ContentReader.cs).
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    internal sealed class BooleanReader : ContentTypeReader<bool>
    {
        protected override bool Read(ContentReader input, bool existingInstance) => input.ReadBoolean();
    }

    internal sealed class Int32Reader : ContentTypeReader<int>
    {
        protected override int Read(ContentReader input, int existingInstance) => input.ReadInt32();
    }

    internal sealed class SingleReader : ContentTypeReader<float>
    {
        protected override float Read(ContentReader input, float existingInstance) => input.ReadSingle();
    }

    internal sealed class StringReader : ContentTypeReader<string>
    {
        protected override string Read(ContentReader input, string existingInstance) => input.ReadString();
    }

    internal sealed class Vector2Reader : ContentTypeReader<Vector2>
    {
        protected override Vector2 Read(ContentReader input, Vector2 existingInstance) => input.ReadVector2();
    }

    internal sealed class Vector3Reader : ContentTypeReader<Vector3>
    {
        protected override Vector3 Read(ContentReader input, Vector3 existingInstance) => input.ReadVector3();
    }

    internal sealed class Vector4Reader : ContentTypeReader<Vector4>
    {
        protected override Vector4 Read(ContentReader input, Vector4 existingInstance) => input.ReadVector4();
    }

    internal sealed class MatrixReader : ContentTypeReader<Matrix>
    {
        protected override Matrix Read(ContentReader input, Matrix existingInstance) => input.ReadMatrix();
    }

    internal sealed class ColorReader : ContentTypeReader<Color>
    {
        protected override Color Read(ContentReader input, Color existingInstance) => input.ReadColor();
    }

    internal sealed class BoundingBoxReader : ContentTypeReader<BoundingBox>
    {
        protected override BoundingBox Read(ContentReader input, BoundingBox existingInstance) => new BoundingBox(input.ReadVector3(), input.ReadVector3());
    }

    internal sealed class BoundingSphereReader : ContentTypeReader<BoundingSphere>
    {
        protected override BoundingSphere Read(ContentReader input, BoundingSphere existingInstance) => new BoundingSphere(input.ReadVector3(), input.ReadSingle());
    }

    internal sealed class BlendReader : ContentTypeReader<Blend>
    {
        protected override Blend Read(ContentReader input, Blend existingInstance) => (Blend)input.ReadInt32();
    }
}
