// Stand-in for XNA 1.0's vertex data (see README.md): VertexContent, VertexChannelCollection, VertexChannel<T>
// and VertexChannelNames, only what the project and the build host use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    /// <summary>Each vertex is an index into the mesh's Positions plus one value of every channel.</summary>
    public sealed class VertexContent
    {
        internal VertexContent()
        {
        }

        /// <summary>
        /// XNA exposes PositionIndices as a public VertexChannel&lt;int&gt;; here it is an internal
        /// plain list.
        /// </summary>
        internal List<int> PositionIndices { get; } = new List<int>();
        public VertexChannelCollection Channels { get; } = new VertexChannelCollection();
        public int VertexCount => this.PositionIndices.Count;

        /// <summary>Vertex i becomes the former vertex order[i].</summary>
        internal void Reorder(int[] order)
        {
            int[] positions = order.Select(i => this.PositionIndices[i]).ToArray();
            this.PositionIndices.Clear();
            this.PositionIndices.AddRange(positions);
            foreach (VertexChannel channel in this.Channels)
            {
                channel.Reorder(order);
            }
        }
    }

    public abstract class VertexChannel
    {
        internal VertexChannel(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
        internal abstract Type ElementType { get; }

        internal abstract object GetItem(int index);

        internal abstract void Reorder(int[] order);
    }

    public sealed class VertexChannel<T> : VertexChannel
    {
        private List<T> items;

        internal VertexChannel(string name, IEnumerable<T> items) : base(name)
        {
            this.items = new List<T>(items);
        }

        /// <summary>
        /// Read-only here, whereas XNA's channel indexer also sets. To change values, add the
        /// channel again under the same name.
        /// </summary>
        public T this[int index] => this.items[index];
        internal override Type ElementType => typeof(T);

        internal override object GetItem(int index) => this.items[index];

        internal override void Reorder(int[] order)
        {
            this.items = order.Select(i => this.items[i]).ToList();
        }
    }

    public sealed class VertexChannelCollection : IEnumerable<VertexChannel>
    {
        private readonly List<VertexChannel> channels = new List<VertexChannel>();

        internal VertexChannelCollection()
        {
        }

        public bool Contains(string name) => this.channels.Any(c => c.Name == name);

        public VertexChannel<T> Get<T>(string name) => (VertexChannel<T>)this.channels.First(c => c.Name == name);

        /// <summary>Replaces a channel of the same name.</summary>
        public VertexChannel<T> Add<T>(string name, IEnumerable<T> values)
        {
            VertexChannel<T> channel = new VertexChannel<T>(name, values);
            this.channels.RemoveAll(c => c.Name == name);
            this.channels.Add(channel);
            return channel;
        }

        public IEnumerator<VertexChannel> GetEnumerator() => this.channels.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    /// <summary>A channel name is a VertexElementUsage name followed by the usage index.</summary>
    public static class VertexChannelNames
    {
        public static string Normal(int usageIndex) => "Normal" + usageIndex;

        public static string TextureCoordinate(int usageIndex) => "TextureCoordinate" + usageIndex;

        public static string Tangent(int usageIndex) => "Tangent" + usageIndex;

        public static string Binormal(int usageIndex) => "Binormal" + usageIndex;
    }
}
