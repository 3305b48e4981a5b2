// Stand-in for XNA 1.0's built-in content writers (see README.md): each writes what the runtime stand-in's
// reader of the same name (Microsoft.Xna.Framework.Content.<Name>) reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler
{
    internal sealed class BuiltInWriter<T> : ContentTypeWriter<T>
    {
        private readonly string reader;
        private readonly Action<ContentWriter, T> write;

        internal BuiltInWriter(string reader, Action<ContentWriter, T> write)
        {
            this.reader = reader;
            this.write = write;
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) => "Microsoft.Xna.Framework.Content." + this.reader + ", Microsoft.Xna.Framework";

        protected internal override void Write(ContentWriter output, T value) => this.write(output, value);
    }

    internal static class BuiltInWriters
    {
        internal static IEnumerable<ContentTypeWriter> Create() => new ContentTypeWriter[]
        {
            new BuiltInWriter<bool>("BooleanReader", (o, v) => o.Write(v)),
            new BuiltInWriter<int>("Int32Reader", (o, v) => o.Write(v)),
            new BuiltInWriter<float>("SingleReader", (o, v) => o.Write(v)),
            new BuiltInWriter<string>("StringReader", (o, v) => o.Write(v)),
            new BuiltInWriter<Vector2>("Vector2Reader", (o, v) => o.Write(v)),
            new BuiltInWriter<Vector3>("Vector3Reader", (o, v) => o.Write(v)),
            new BuiltInWriter<Vector4>("Vector4Reader", (o, v) => o.Write(v)),
            new BuiltInWriter<Matrix>("MatrixReader", (o, v) => o.Write(v)),
            new BuiltInWriter<Color>("ColorReader", (o, v) => o.Write(v)),
            new BuiltInWriter<BoundingBox>("BoundingBoxReader", (o, v) => { o.Write(v.Min); o.Write(v.Max); }),
            new BuiltInWriter<BoundingSphere>("BoundingSphereReader", (o, v) => { o.Write(v.Center); o.Write(v.Radius); }),
            new BuiltInWriter<Blend>("BlendReader", (o, v) => o.Write((int)v)),
            new BuiltInWriter<TextureContent>("Texture2DReader", WriteTexture),
            new BuiltInWriter<EffectContent>("EffectReader", WriteEffect),
            new BuiltInWriter<BasicMaterialContent>("BasicEffectReader", WriteBasicMaterial),
            new BuiltInWriter<EffectMaterialContent>("EffectMaterialReader", WriteEffectMaterial),
            new BuiltInWriter<SpriteFontContent>("SpriteFontReader", WriteFont),
            new BuiltInWriter<ModelContent>("ModelReader", WriteModel)
        };

        /// <summary>Only level 0 goes into the file; the level count tells how many the texture had.</summary>
        private static void WriteTexture(ContentWriter output, TextureContent value)
        {
            output.Write((int)SurfaceFormat.Color);
            output.Write(value.Width);
            output.Write(value.Height);
            output.Write(value.Mipmaps.Count);
            output.Write(value.Mipmaps[0]);
        }

        /// <summary>
        /// The effect goes out as the length-prefixed UTF-8 bytes of its text, where XNA writes
        /// compiled effect code.
        /// </summary>
        private static void WriteEffect(ContentWriter output, EffectContent value)
        {
            byte[] code = Encoding.UTF8.GetBytes(value.EffectCode);
            output.Write(code.Length);
            output.Write(code);
        }

        /// <summary>
        /// Only the texture and the diffuse colour are written. XNA's BasicMaterialContent also
        /// carries alpha, emissive and specular colour, specular power and vertex colouring, and
        /// this writer leaves them out.
        /// </summary>
        private static void WriteBasicMaterial(ContentWriter output, BasicMaterialContent value)
        {
            ExternalReference<TextureContent> texture;
            value.Textures.TryGetValue("Texture", out texture);
            output.WriteObject(texture?.Content);
            output.Write(value.DiffuseColor);
        }

        /// <summary>The textures, then the opaque values of a kind an effect parameter takes, by name.</summary>
        private static void WriteEffectMaterial(ContentWriter output, EffectMaterialContent value)
        {
            Type[] kinds = { typeof(bool), typeof(int), typeof(float), typeof(string), typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Matrix) };
            List<KeyValuePair<string, object>> parameters = value.Textures.Select(t => new KeyValuePair<string, object>(t.Key, t.Value.Content))
                .Concat(value.OpaqueData.Where(d => d.Value != null && kinds.Contains(d.Value.GetType()))).ToList();
            output.WriteObject(value.Effect.Content);
            output.Write7BitEncodedInt(parameters.Count);
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                output.Write(parameter.Key);
                output.WriteObject(parameter.Value);
            }
        }

        private static void WriteFont(ContentWriter output, SpriteFontContent value)
        {
            output.Write(value.FontName);
            output.Write(value.Size);
            output.Write((int)value.Style);
        }

        private static void WriteModel(ContentWriter output, ModelContent value)
        {
            output.Write(value.Bones.Count);
            foreach (ModelBoneContent bone in value.Bones)
            {
                output.Write(bone.Name ?? string.Empty);
                output.Write(bone.Transform);
                output.Write(bone.ParentIndex);
            }

            output.Write(value.Meshes.Count);
            foreach (ModelMeshContent mesh in value.Meshes)
            {
                output.Write(mesh.Name ?? string.Empty);
                output.Write(mesh.ParentBoneIndex);
                output.Write(mesh.BoundingSphere.Center);
                output.Write(mesh.BoundingSphere.Radius);
                output.Write(mesh.VertexBuffer.Length);
                output.Write(mesh.VertexBuffer);
                output.Write(mesh.IndexBuffer.Count);
                foreach (int index in mesh.IndexBuffer)
                    output.Write(checked((ushort)index));
                output.Write(mesh.MeshParts.Count);
                foreach (ModelMeshPartContent part in mesh.MeshParts)
                {
                    foreach (int field in new[] { part.StreamOffset, part.BaseVertex, part.NumVertices, part.StartIndex, part.PrimitiveCount, part.VertexStride, part.VertexElements.Length })
                        output.Write(field);
                    foreach (VertexElement element in part.VertexElements)
                    {
                        output.Write(element.Stream);
                        output.Write(element.Offset);
                        output.Write((int)element.VertexElementFormat);
                        output.Write((int)element.VertexElementMethod);
                        output.Write((int)element.VertexElementUsage);
                        output.Write(element.UsageIndex);
                    }
                    output.WriteObject(part.Material);
                    // This stub's mesh parts have no Tag, unlike XNA's ModelMeshPartContent, so
                    // null is written where a part's Tag goes.
                    output.WriteObject<object>(null);
                }
                output.WriteObject(mesh.Tag);
            }

            output.WriteObject(value.Tag);
        }
    }
}
