// Stand-in for XNA 1.0's built-in content type readers of graphics objects (see README.md and the format in ContentReader.cs).
using System.Drawing;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    internal sealed class Texture2DReader : ContentTypeReader<Texture2D>
    {
        protected override Texture2D Read(ContentReader input, Texture2D existingInstance)
        {
            SurfaceFormat format = (SurfaceFormat)input.ReadInt32();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            int levels = input.ReadInt32();
            // Only one level of RGBA bytes is read and set as the top level, whatever the format
            // and level count say. XNA's reader reads a byte count and data for each level.
            byte[] rgba = input.ReadBytes(width * height * 4);
            if (rgba.Length != width * height * 4)
            {
                throw new EndOfStreamException();
            }
            Graphics.Color[] pixels = new Graphics.Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Graphics.Color(rgba[4 * i], rgba[4 * i + 1], rgba[4 * i + 2], rgba[4 * i + 3]);
            }
            Texture2D texture = new Texture2D(input.GraphicsDevice, width, height, levels, ResourceUsage.None, format);
            texture.SetData(pixels);
            return texture;
        }
    }

    internal sealed class EffectReader : ContentTypeReader<Effect>
    {
        protected override Effect Read(ContentReader input, Effect existingInstance)
        {
            int byteCount = input.ReadInt32();
            // The bytes are decoded as UTF-8 text for the Effect constructor, whereas XNA's reader
            // passes them on as compiled effect code.
            return new Effect(input.GraphicsDevice, Encoding.UTF8.GetString(input.ReadBytes(byteCount)));
        }
    }

    internal sealed class BasicEffectReader : ContentTypeReader<BasicEffect>
    {
        protected override BasicEffect Read(ContentReader input, BasicEffect existingInstance)
        {
            // Only the texture and diffuse color are read. XNA's reader also reads emissive and
            // specular color, specular power, alpha and vertex-color use.
            BasicEffect effect = new BasicEffect(input.GraphicsDevice, null);
            effect.Texture = input.ReadObject<Texture2D>();
            effect.DiffuseColor = input.ReadVector3();
            return effect;
        }
    }

    /// <summary>Gives the effect, with the material's values set on the parameters it declares.</summary>
    internal sealed class EffectMaterialReader : ContentTypeReader<Effect>
    {
        protected override Effect Read(ContentReader input, Effect existingInstance)
        {
            Effect effect = input.ReadObject<Effect>();
            for (int count = input.ReadCount(); count > 0; count--)
            {
                EffectParameter parameter = effect.Parameters[input.ReadString()];
                object value = input.ReadObject<object>();
                if (parameter != null && (value is Texture2D || value is float || value is int || value is bool || value is Vector2
                    || value is Vector3 || value is Vector4 || value is Matrix || value is string))
                {
                    parameter.Value = value;
                }
            }
            return effect;
        }
    }

    internal sealed class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        protected override SpriteFont Read(ContentReader input, SpriteFont existingInstance)
        {
            // The font is built from a system font's name, size and style. XNA's reader reads a
            // glyph texture, glyph rectangles, a character map and spacing.
            return new SpriteFont(new Font(input.ReadString(), input.ReadSingle(), (FontStyle)input.ReadInt32(), GraphicsUnit.Point));
        }
    }

    internal sealed class ModelReader : ContentTypeReader<Model>
    {
        protected override Model Read(ContentReader input, Model existingInstance)
        {
            GraphicsDevice device = input.GraphicsDevice;
            ModelBone[] bones = new ModelBone[input.ReadInt32()];
            int[] parents = new int[bones.Length];
            for (int i = 0; i < bones.Length; i++)
            {
                bones[i] = new ModelBone(input.ReadString(), i, input.ReadMatrix());
                parents[i] = input.ReadInt32();
            }
            for (int i = 0; i < bones.Length; i++)
            {
                bones[i].Parent = parents[i] < 0 ? null : bones[parents[i]];
            }

            ModelMesh[] meshes = new ModelMesh[input.ReadInt32()];
            for (int i = 0; i < meshes.Length; i++)
            {
                ModelMesh mesh = new ModelMesh
                {
                    Name = input.ReadString(),
                    ParentBone = bones[input.ReadInt32()],
                    BoundingSphere = new BoundingSphere(input.ReadVector3(), input.ReadSingle())
                };
                byte[] vertices = input.ReadBytes(input.ReadInt32());
                mesh.VertexBuffer = input.Own(new VertexBuffer(device, vertices.Length, ResourceUsage.None, ResourceManagementMode.Automatic));
                mesh.VertexBuffer.SetData(vertices);
                // Indices are always 16-bit here, while XNA index buffers can also hold 32-bit
                // ones.
                short[] indices = new short[input.ReadInt32()];
                for (int j = 0; j < indices.Length; j++)
                {
                    indices[j] = input.ReadInt16();
                }
                mesh.IndexBuffer = input.Own(new IndexBuffer(device, typeof(short), indices.Length, ResourceUsage.None));
                mesh.IndexBuffer.SetData(indices);
                ModelMeshPart[] parts = new ModelMeshPart[input.ReadInt32()];
                for (int j = 0; j < parts.Length; j++)
                {
                    parts[j] = this.ReadPart(input, device);
                }
                mesh.MeshParts = new ModelMeshPartCollection(parts);
                mesh.Tag = input.ReadObject<object>();
                meshes[i] = mesh;
            }

            return new Model(bones, meshes) { Tag = input.ReadObject<object>() };
        }

        private ModelMeshPart ReadPart(ContentReader input, GraphicsDevice device)
        {
            ModelMeshPart part = new ModelMeshPart
            {
                StreamOffset = input.ReadInt32(),
                BaseVertex = input.ReadInt32(),
                NumVertices = input.ReadInt32(),
                StartIndex = input.ReadInt32(),
                PrimitiveCount = input.ReadInt32(),
                VertexStride = input.ReadInt32()
            };
            VertexElement[] elements = new VertexElement[input.ReadInt32()];
            for (int k = 0; k < elements.Length; k++)
            {
                elements[k] = new VertexElement(input.ReadInt16(), input.ReadInt16(), (VertexElementFormat)input.ReadInt32(),
                    (VertexElementMethod)input.ReadInt32(), (VertexElementUsage)input.ReadInt32(), input.ReadByte());
            }
            part.VertexDeclaration = input.Own(new VertexDeclaration(device, elements));
            part.Effect = input.ReadObject<Effect>();
            part.Tag = input.ReadObject<object>();
            return part;
        }
    }
}
