/*
 * Holds the parameters of one geometry draw as plain mutable data: a vertex buffer with its
 * declaration, a world transformation, stream offset, vertex stride, base vertex, primitive count
 * and primitive type. IndexedBatchGeometryPack adds an index buffer, a vertex count and a start
 * index. Both classes only store values. Nothing here issues draws or checks that the numbers fit
 * the buffers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics {
  public class BatchGeometryPack {
    #region Fields

    private VertexBuffer vertexBuffer;
    private Matrix transformation;
    private VertexDeclaration vertexDeclaration;
    private int streamOffset;
    private int vertexStride;
    private int baseVertex;
    private int primitiveCount;
    private PrimitiveType primitiveType;

    #endregion

    #region Properties

    public VertexBuffer VertexBuffer {
      get { return vertexBuffer; }
      set {
        // Rejecting null here and in the constructor keeps the vertex buffer non-null for the
        // whole life of the pack, so readers never need a null check.
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        vertexBuffer = value;
      }
    }

    /// <summary>
    /// Matrix is a struct, so the getter returns a copy, and changing that copy does not change the
    /// pack.
    /// </summary>
    public Matrix Transformation {
      get { return transformation; }
      set { transformation = value; }
    }

    public VertexDeclaration VertexDeclaration {
      get { return vertexDeclaration; }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        vertexDeclaration = value;
      }
    }

    /// <summary>
    /// None of the integer properties are range-checked, so negative or oversized offsets, strides
    /// or counts are kept as given.
    /// </summary>
    public int StreamOffset {
      get { return streamOffset; }
      set { streamOffset = value; }
    }

    public int VertexStride {
      get { return vertexStride; }
      set { vertexStride = value; }
    }

    public int BaseVertex {
      get { return baseVertex; }
      set { baseVertex = value; }
    }

    public int PrimitiveCount {
      get { return primitiveCount; }
      set { primitiveCount = value; }
    }

    public PrimitiveType PrimitiveType {
      get { return primitiveType; }
      set { primitiveType = value; }
    }

    #endregion

    #region Constructor

    public BatchGeometryPack(VertexBuffer vertexBuffer, VertexDeclaration vertexDeclaration,
      Matrix transformation,
      int streamOffset, int vertexStride, int baseVertex, int primitiveCount,
      PrimitiveType primitiveType) {
      // Only the two reference arguments are checked. These are the same fields whose setters also
      // refuse null.
      if (vertexBuffer == null) {
        throw new ArgumentNullException("vertexBuffer");
      }
      if (vertexDeclaration == null) {
        throw new ArgumentNullException("vertexDeclaration");
      }
      this.vertexBuffer = vertexBuffer;
      this.vertexDeclaration = vertexDeclaration;
      this.transformation = transformation;
      this.streamOffset = streamOffset;
      this.vertexStride = vertexStride;
      this.baseVertex = baseVertex;
      this.primitiveCount = primitiveCount;
      this.primitiveType = primitiveType;
    }

    #endregion
  }

  public class IndexedBatchGeometryPack : BatchGeometryPack {
    #region Fields

    private IndexBuffer indexBuffer;
    private int verticesCount;
    private int startIndex;

    #endregion

    #region Properties

    public IndexBuffer IndexBuffer {
      get { return indexBuffer; }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        indexBuffer = value;
      }
    }

    public int VerticesCount {
      get { return verticesCount; }
      set { verticesCount = value; }
    }

    public int StartIndex {
      get { return startIndex; }
      set { startIndex = value; }
    }

    #endregion

    #region Constructor

    public IndexedBatchGeometryPack(VertexBuffer vertexBuffer, IndexBuffer indexBuffer,
      VertexDeclaration vertexDeclaration,
      Matrix transformation,
      int streamOffset,
      int vertexStride,
      int baseVertex, int verticesCount, int startIndex, int primitiveCount,
      PrimitiveType primitiveType) : base(vertexBuffer, vertexDeclaration, transformation,
        streamOffset, vertexStride, baseVertex, primitiveCount, primitiveType) {
      // This check runs after the base constructor, so a null vertex buffer or declaration is
      // reported before a null index buffer.
      if (indexBuffer == null) {
        throw new ArgumentNullException("indexBuffer");
      }
      this.indexBuffer = indexBuffer;
      this.verticesCount = verticesCount;
      this.startIndex = startIndex;
    }

    #endregion
  }
}
