// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.Model, ModelBone, ModelMesh, ModelMeshPart and their collections (see README.md): only what the project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class Model
    {
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            this.Bones = new ModelBoneCollection(bones);
            this.Meshes = new ModelMeshCollection(meshes);
        }

        public ModelBoneCollection Bones { get; }

        public ModelMeshCollection Meshes { get; }

        public object Tag { get; set; }

        /// <summary>Each bone's transform composed with its parent's absolute one; bones come parents first.</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            if (destinationBoneTransforms == null)
            {
                throw new ArgumentNullException("destinationBoneTransforms");
            }
            if (destinationBoneTransforms.Length < this.Bones.Count)
            {
                throw new ArgumentOutOfRangeException("destinationBoneTransforms");
            }
            foreach (ModelBone bone in this.Bones)
            {
                destinationBoneTransforms[bone.Index] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    /// <summary>
    /// There is no Children collection here, unlike XNA's ModelBone: only the link to the parent is
    /// kept.
    /// </summary>
    public sealed class ModelBone
    {
        internal ModelBone(string name, int index, Matrix transform)
        {
            this.Name = name;
            this.Index = index;
            this.Transform = transform;
        }

        public string Name { get; }

        public int Index { get; }

        public ModelBone Parent { get; internal set; }

        /// <summary>Relative to the parent bone.</summary>
        public Matrix Transform { get; set; }
    }

    /// <summary>
    /// There is no Draw method here, unlike XNA's ModelMesh, whose Draw sets each part's buffers
    /// and draws the part with its effect.
    /// </summary>
    public sealed class ModelMesh
    {
        internal ModelMesh()
        {
        }

        public string Name { get; internal set; }

        public ModelBone ParentBone { get; internal set; }

        public BoundingSphere BoundingSphere { get; internal set; }

        public VertexBuffer VertexBuffer { get; internal set; }

        public IndexBuffer IndexBuffer { get; internal set; }

        public ModelMeshPartCollection MeshParts { get; internal set; }

        public object Tag { get; set; }
    }

    public sealed class ModelMeshPart
    {
        internal ModelMeshPart()
        {
        }

        public int StreamOffset { get; internal set; }

        public int BaseVertex { get; internal set; }

        public int NumVertices { get; internal set; }

        public int StartIndex { get; internal set; }

        public int PrimitiveCount { get; internal set; }

        public int VertexStride { get; internal set; }

        public VertexDeclaration VertexDeclaration { get; internal set; }

        public Effect Effect { get; set; }

        public object Tag { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones)
            : base(bones)
        {
        }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts)
            : base(parts)
        {
        }
    }
}
