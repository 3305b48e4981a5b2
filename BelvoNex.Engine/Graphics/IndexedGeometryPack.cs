namespace BelvoNex.Engine.Graphics
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Description of indexed object geometry.
    /// </summary>
    public class IndexedGeometryPack : GeometryPack
    {
        /// <summary>
        /// The index buffer to source data from.
        /// </summary>
        private IndexBuffer indexBuffer;

        /// <summary>
        /// Number of vertices to draw.
        /// </summary>
        private int verticesCount;

        /// <summary>
        /// Index location in the buffer to start reading vertices.
        /// </summary>
        private int startIndex;

        /// <summary>
        /// Gets or sets the index buffer to source data from.
        /// </summary>
        public IndexBuffer IndexBuffer
        {
            get
            {
                return this.indexBuffer;
            }
            
            set
            {
                if (value == null)
                {
                    // Null is rejected so indexed geometry always has indices to read.
                    throw new ArgumentNullException(nameof(value));
                }

                this.indexBuffer = value;
            }
        }

        /// <summary>
        /// Gets or sets number of vertices to draw.
        /// </summary>
        public int VerticesCount
        {
            get
            {
                return this.verticesCount;
            }

            set
            {
                this.verticesCount = value;
            }
        }

        /// <summary>
        /// Gets or sets index location in the buffer to start reading vertices.
        /// </summary>
        public int StartIndex
        {
            get
            {
                return this.startIndex;
            }
            
            set
            {
                this.startIndex = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="IndexedGeometryPack"/>.
        /// </summary>
        /// <param name="vertexBuffer">The vertex buffer that contains the vertex data.</param>
        /// <param name="indexBuffer">The index buffer to source data from.</param>
        /// <param name="vertexDeclaration">The vertex declaration that describes the vertex format.</param>
        /// <param name="transformation">Transformation to object geometry.</param>
        /// <param name="streamOffset">Offset (in bytes) to the vertex data in the buffer.</param>
        /// <param name="vertexStride">Number of bytes per vertex.</param>
        /// <param name="baseVertex">Offset (in vertices) to add to each index in the index buffer.</param>
        /// <param name="verticesCount">Number of vertices to draw.</param>
        /// <param name="startIndex">Index location in the buffer to start reading vertices.</param>
        /// <param name="primitiveCount">Number of primitives to render.</param>
        /// <param name="primitiveType">The type of primitives in the index buffer.</param>
        public IndexedGeometryPack(VertexBuffer vertexBuffer, IndexBuffer indexBuffer, VertexDeclaration vertexDeclaration, Matrix transformation, int streamOffset, int vertexStride, int baseVertex, int verticesCount, int startIndex, int primitiveCount, PrimitiveType primitiveType)
            : base(vertexBuffer, vertexDeclaration, transformation, streamOffset, vertexStride, baseVertex, primitiveCount, primitiveType)
        {
            // The base constructor has already checked the vertex buffer and declaration before
            // the index buffer is checked here.
            if (indexBuffer == null)
            {
                throw new ArgumentNullException(nameof(indexBuffer));
            }

            this.indexBuffer = indexBuffer;
            // The vertex count covers the range of vertices the indices refer to, counted from the
            // base vertex, and can differ from the number of indices read.
            this.verticesCount = verticesCount;
            // The start index counts indices, not bytes, within the index buffer.
            this.startIndex = startIndex;
        }
    }
}
