// Stand-in for XNA 1.0's ModelProcessor (see README.md): turns a node tree into a model, one bone per node, one
// mesh per MeshContent and one part per geometry, each part's material converted by ConvertMaterial.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline.Processors
{
    public class ModelProcessor : ContentProcessor<NodeContent, ModelContent>
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            List<ModelBoneContent> bones = new List<ModelBoneContent>();
            List<ModelMeshContent> meshes = new List<ModelMeshContent>();
            // A material shared by several geometries is converted once.
            Dictionary<MaterialContent, MaterialContent> materials = new Dictionary<MaterialContent, MaterialContent>();
            AddNode(input, -1, bones, meshes,
                m => materials.TryGetValue(m, out MaterialContent converted) ? converted : materials[m] = this.ConvertMaterial(m, context));
            return new ModelContent(bones, meshes);
        }

        /// <summary>Runs the material through MaterialProcessor.</summary>
        protected virtual MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            return context.Convert<MaterialContent, MaterialContent>(material, typeof(MaterialProcessor).Name);
        }

        private static void AddNode(NodeContent node, int parentIndex, List<ModelBoneContent> bones, List<ModelMeshContent> meshes, Func<MaterialContent, MaterialContent> convert)
        {
            int index = bones.Count;
            bones.Add(new ModelBoneContent { Name = node.Name, Transform = node.Transform, ParentIndex = parentIndex });
            MeshContent mesh = node as MeshContent;
            if (mesh != null)
                meshes.Add(BuildMesh(mesh, index, convert));

            foreach (NodeContent child in node.Children)
                AddNode(child, index, bones, meshes, convert);
        }

        /// <summary>
        /// The parts share one vertex buffer, each part's vertices at its StreamOffset, and one index buffer.
        /// A vertex is its position followed by one element per channel.
        /// </summary>
        private static ModelMeshContent BuildMesh(MeshContent mesh, int boneIndex, Func<MaterialContent, MaterialContent> convert)
        {
            MemoryStream vertexData = new MemoryStream();
            BinaryWriter vertices = new BinaryWriter(vertexData);
            List<int> indices = new List<int>();
            List<ModelMeshPartContent> parts = new List<ModelMeshPartContent>();
            foreach (GeometryContent geometry in mesh.Geometry)
            {
                List<VertexElement> elements = new List<VertexElement> { new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0) };
                short offset = 12;
                foreach (VertexChannel channel in geometry.Vertices.Channels)
                {
                    // Usage and usage index come from splitting trailing digits off the channel
                    // name. For example, TextureCoordinate0 gives usage TextureCoordinate and
                    // index 0. A name with no trailing digits makes byte.Parse throw, and a base
                    // name that is not a VertexElementUsage member makes Enum.Parse throw.
                    string usage = channel.Name.TrimEnd("0123456789".ToCharArray());
                    VertexElementFormat format = (VertexElementFormat)Enum.Parse(typeof(VertexElementFormat), channel.ElementType.Name);
                    elements.Add(new VertexElement(0, offset, format, VertexElementMethod.Default,
                        (VertexElementUsage)Enum.Parse(typeof(VertexElementUsage), usage), byte.Parse(channel.Name.Substring(usage.Length))));
                    offset += (short)Marshal.SizeOf(channel.ElementType);
                }

                parts.Add(new ModelMeshPartContent
                {
                    StreamOffset = (int)vertexData.Length,
                    NumVertices = geometry.Vertices.VertexCount,
                    StartIndex = indices.Count,
                    PrimitiveCount = geometry.Indices.Count / 3,
                    VertexStride = offset,
                    VertexElements = elements.ToArray(),
                    Material = convert(geometry.Material ?? new BasicMaterialContent())
                });
                for (int i = 0; i < geometry.Vertices.VertexCount; i++)
                {
                    WriteElement(vertices, mesh.Positions[geometry.Vertices.PositionIndices[i]]);
                    foreach (VertexChannel channel in geometry.Vertices.Channels)
                        WriteElement(vertices, channel.GetItem(i));
                }
                indices.AddRange(geometry.Indices);
            }

            // Centred on the positions' box, reaching the farthest position.
            BoundingBox box = mesh.Positions.Count > 0 ? BoundingBox.CreateFromPoints(mesh.Positions) : new BoundingBox();
            Vector3 center = (box.Min + box.Max) * 0.5f;
            float radius = mesh.Positions.Select(p => (p - center).Length()).DefaultIfEmpty(0f).Max();
            return new ModelMeshContent
            {
                Name = mesh.Name,
                ParentBoneIndex = boneIndex,
                BoundingSphere = new BoundingSphere(center, radius),
                VertexBuffer = vertexData.ToArray(),
                IndexBuffer = indices,
                MeshParts = parts
            };
        }

        private static void WriteElement(BinaryWriter output, object value)
        {
            foreach (float f in Floats(value))
                output.Write(f);
        }

        /// <summary>
        /// Only float and Vector2 to Vector4 channel values become vertex data here, and any other
        /// type, such as a Color channel, throws. XNA's model processing also writes colour and
        /// packed-vector channels.
        /// </summary>
        private static float[] Floats(object value)
        {
            switch (value)
            {
                case float f: return new[] { f };
                case Vector2 v: return new[] { v.X, v.Y };
                case Vector3 v: return new[] { v.X, v.Y, v.Z };
                case Vector4 v: return new[] { v.X, v.Y, v.Z, v.W };
                default: throw new NotSupportedException("Vertex channels of " + value.GetType() + " are not supported.");
            }
        }
    }
}
