namespace BelvoNex.Engine.Graphics
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Description of object geometry.
    /// </summary>
    public class GeometryPack
    {
        /// <summary>
        /// The vertex buffer that contains the vertex data.
        /// </summary>
        private VertexBuffer vertexBuffer;

        /// <summary>
        /// Transformation to object geometry.
        /// </summary>
        private Matrix transformation;

        /// <summary>
        /// The vertex declaration that describes the vertex format.
        /// </summary>
        private VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Offset (in bytes) to the vertex data in the buffer.
        /// </summary>
        private int streamOffset;

        /// <summary>
        /// Number of bytes per vertex.
        /// </summary>
        private int vertexStride;

        /// <summary>
        /// Offset (in vertices) to add to each index in the index buffer.
        /// </summary>
        private int baseVertex;

        /// <summary>
        /// Number of primitives to render.
        /// </summary>
        private int primitiveCount;

        /// <summary>
        /// The type of primitives in the index buffer.
        /// </summary>
        private PrimitiveType primitiveType;

        /// <summary>
        /// Gets or sets the vertex buffer that contains the vertex data.
        /// </summary>
        public VertexBuffer VertexBuffer
        {
            get
            {
                return this.vertexBuffer;
            }
            
            set
            {
                if (value == null)
                {
                    // Null is rejected so every geometry pack always has a vertex buffer to draw
                    // from.
                    throw new ArgumentNullException(nameof(value));
                }

                this.vertexBuffer = value;
            }
        }

        /// <summary>
        /// Gets or sets transformation to object geometry.
        /// </summary>
        public Matrix Transformation
        {
            get
            {
                return this.transformation;
            }
            
            set
            {
                this.transformation = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertex declaration that describes the vertex format.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get
            {
                return this.vertexDeclaration;
            }
            
            set
            {
                if (value == null)
                {
                    // A declaration is always required to describe the vertex layout of the
                    // buffer.
                    throw new ArgumentNullException(nameof(value));
                }
             
                this.vertexDeclaration = value;
            }
        }

        /// <summary>
        /// Gets or sets offset (in bytes) to the vertex data in the buffer.
        /// </summary>
        public int StreamOffset
        {
            get
            {
                return this.streamOffset;
            }

            set
            {
                // Offset is in bytes; with a stride of 32, skipping 10 vertices means an offset of
                // 320.
                this.streamOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets number of bytes per vertex.
        /// </summary>
        public int VertexStride
        {
            get
            {
                return this.vertexStride;
            }

            set
            {
                // Stride must match the size of one vertex in the declaration, for example 32
                // bytes for position, normal and texture coordinate as three floats, three floats
                // and two floats.
                this.vertexStride = value;
            }
        }

        /// <summary>
        /// Gets or sets offset (in vertices) to add to each index in the index buffer.
        /// </summary>
        public int BaseVertex
        {
            get
            {
                return this.baseVertex;
            }

            set
            {
                this.baseVertex = value;
            }
        }

        /// <summary>
        /// Gets or sets number of primitives to render.
        /// </summary>
        public int PrimitiveCount
        {
            get
            {
                return this.primitiveCount;
            }

            set
            {
                // The number of primitives is not the number of vertices: a triangle list of 12
                // vertices holds 4 primitives, while a triangle strip of 12 vertices holds 10.
                this.primitiveCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of primitives in the index buffer.
        /// </summary>
        public PrimitiveType PrimitiveType
        {
            get
            {
                return this.primitiveType;
            }

            set
            {
                this.primitiveType = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="GeometryPack"/>.
        /// </summary>
        /// <param name="vertexBuffer">The vertex buffer that contains the vertex data.</param>
        /// <param name="vertexDeclaration">The vertex declaration that describes the vertex format.</param>
        /// <param name="transformation">Transformation to object geometry.</param>
        /// <param name="streamOffset">Offset (in bytes) to the vertex data in the buffer.</param>
        /// <param name="vertexStride">Number of bytes per vertex.</param>
        /// <param name="baseVertex">Offset (in vertices) to add to each index in the index buffer.</param>
        /// <param name="primitiveCount">Number of primitives to render.</param>
        /// <param name="primitiveType">The type of primitives in the index buffer.</param>
        public GeometryPack(VertexBuffer vertexBuffer, VertexDeclaration vertexDeclaration, Matrix transformation, int streamOffset, int vertexStride, int baseVertex, int primitiveCount, PrimitiveType primitiveType)
        {
            // Both references are checked before any field is set, so a failed construction leaves
            // no partially filled pack.
            if (vertexBuffer == null)
            {
                throw new ArgumentNullException(nameof(vertexBuffer));
            }

            if (vertexDeclaration == null)
            {
                throw new ArgumentNullException(nameof(vertexDeclaration));
            }

            this.vertexBuffer = vertexBuffer;
            this.vertexDeclaration = vertexDeclaration;
            this.transformation = transformation;
            this.streamOffset = streamOffset;
            this.vertexStride = vertexStride;
            this.baseVertex = baseVertex;
            this.primitiveCount = primitiveCount;
            // Numeric values are stored without range checks, so negative or mismatched counts
            // only surface when the geometry is drawn.
            this.primitiveType = primitiveType;
        }
    }
}
