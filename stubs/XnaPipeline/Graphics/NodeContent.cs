// Stand-in for XNA 1.0's scene content (see README.md): NodeContent, MeshContent, GeometryContent and their
// collections, only what the project and the build host use.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public class NodeContent : ContentItem
    {
        public NodeContent()
        {
            this.Children = new NodeContentCollection(this);
            this.Transform = Matrix.Identity;
        }

        public NodeContent Parent { get; internal set; }
        public NodeContentCollection Children { get; }

        /// <summary>Relative to the parent.</summary>
        public Matrix Transform { get; set; }

        public Matrix AbsoluteTransform => this.Parent == null ? this.Transform : this.Transform * this.Parent.AbsoluteTransform;
    }

    public sealed class NodeContentCollection : Collection<NodeContent>
    {
        private readonly NodeContent parent;

        internal NodeContentCollection(NodeContent parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Here only insertion sets Parent. XNA's child collections keep the parent link as their
        /// contents change. In this stub, a node that is removed, cleared or replaced through the
        /// indexer keeps its old Parent, and a node set through the indexer gets none.
        /// </summary>
        protected override void InsertItem(int index, NodeContent item)
        {
            item.Parent = this.parent;
            base.InsertItem(index, item);
        }
    }

    public class MeshContent : NodeContent
    {
        public MeshContent()
        {
            this.Geometry = new GeometryContentCollection(this);
        }

        /// <summary>In the mesh's own space; vertices refer to them by index.</summary>
        public PositionCollection Positions { get; } = new PositionCollection();
        public GeometryContentCollection Geometry { get; }
    }

    public sealed class GeometryContentCollection : Collection<GeometryContent>
    {
        private readonly MeshContent parent;

        internal GeometryContentCollection(MeshContent parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// As with nodes, only insertion sets a geometry's Parent here.
        /// </summary>
        protected override void InsertItem(int index, GeometryContent item)
        {
            item.Parent = this.parent;
            base.InsertItem(index, item);
        }
    }

    /// <summary>A triangle list with one material.</summary>
    public class GeometryContent : ContentItem
    {
        public MeshContent Parent { get; internal set; }
        public IndexCollection Indices { get; } = new IndexCollection();
        public VertexContent Vertices { get; } = new VertexContent();
        public MaterialContent Material { get; set; }
    }

    public sealed class PositionCollection : Collection<Vector3>
    {
    }

    public sealed class IndexCollection : Collection<int>
    {
    }
}
