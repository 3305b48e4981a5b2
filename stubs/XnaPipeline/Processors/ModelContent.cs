// Stand-in for XNA 1.0's built model (see README.md): ModelContent, its bones, meshes and mesh parts, holding
// what the model writer stores.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline.Processors
{
    public sealed class ModelContent
    {
        internal ModelContent(IList<ModelBoneContent> bones, IList<ModelMeshContent> meshes)
        {
            this.Bones = bones;
            this.Meshes = new ModelMeshContentCollection(meshes);
        }

        /// <summary>Parents come before their children; the first bone is the root.</summary>
        internal IList<ModelBoneContent> Bones { get; }
        public ModelMeshContentCollection Meshes { get; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// Here a bone is only reached internally and finds its parent only through ParentIndex. XNA's
    /// ModelBoneContent is public and links Parent, Children and Index, and XNA's ModelContent
    /// exposes its bones and a Root bone.
    /// </summary>
    internal sealed class ModelBoneContent
    {
        internal string Name;
        internal Matrix Transform;
        internal int ParentIndex;
    }

    public sealed class ModelMeshContent
    {
        internal string Name;
        internal int ParentBoneIndex;
        internal BoundingSphere BoundingSphere;
        internal byte[] VertexBuffer;
        internal List<int> IndexBuffer;
        internal List<ModelMeshPartContent> MeshParts;

        internal ModelMeshContent()
        {
        }

        public object Tag { get; set; }
    }

    internal sealed class ModelMeshPartContent
    {
        internal int StreamOffset;
        internal int BaseVertex;
        internal int NumVertices;
        internal int StartIndex;
        internal int PrimitiveCount;
        internal int VertexStride;
        internal VertexElement[] VertexElements;
        internal MaterialContent Material;
    }

    public sealed class ModelMeshContentCollection : ReadOnlyCollection<ModelMeshContent>
    {
        internal ModelMeshContentCollection(IList<ModelMeshContent> meshes) : base(meshes)
        {
        }
    }
}
