// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.VertexBuffer and IndexBuffer (see README.md): they keep the bytes set into them.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        private readonly byte[] data;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode resourceManagementMode)
            : base(graphicsDevice)
        {
            // usage and resourceManagementMode are ignored: the bytes sit in a plain array, so
            // GetData also reads a WriteOnly buffer, which XNA refuses.
            this.data = new byte[sizeInBytes];
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, ResourceUsage usage)
            : this(graphicsDevice, Marshal.SizeOf(vertexType) * elementCount, usage, ResourceManagementMode.Automatic)
        {
        }

        public void SetData<T>(T[] data) where T : struct => this.SetData(0, data, 0, data.Length, 0, SetDataOptions.None);

        /// <summary>Writes elements [startIndex, startIndex + elementCount) at offsetInBytes, one every
        /// vertexStride bytes (0: the element size).</summary>
        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
            // options is ignored, so Discard and NoOverwrite change nothing here.
            BufferBytes.Copy(this.data, offsetInBytes, data, startIndex, elementCount, vertexStride, true);
        }

        public void GetData<T>(T[] data) where T : struct => BufferBytes.Copy(this.data, 0, data, 0, data.Length, 0, false);
    }

    public class IndexBuffer : GraphicsResource
    {
        private readonly byte[] data;

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, ResourceUsage usage)
            : base(graphicsDevice)
        {
            this.data = new byte[Marshal.SizeOf(indexType) * elementCount];
        }

        public void SetData<T>(T[] data) where T : struct => BufferBytes.Copy(this.data, 0, data, 0, data.Length, 0, true);

        public void GetData<T>(T[] data) where T : struct => BufferBytes.Copy(this.data, 0, data, 0, data.Length, 0, false);
    }

    internal static class BufferBytes
    {
        /// <summary>Copies elements between a struct array and a buffer's bytes, one every stride bytes.</summary>
        public static void Copy<T>(byte[] buffer, int offsetInBytes, T[] elements, int startIndex, int elementCount, int stride, bool toBuffer) where T : struct
        {
            if (elements == null)
            {
                throw new ArgumentNullException("data");
            }
            int size = Marshal.SizeOf(typeof(T));
            stride = stride == 0 ? size : stride;
            if (elementCount < 0 || startIndex < 0 || startIndex + elementCount > elements.Length || stride < size
                || (elementCount > 0 && (offsetInBytes < 0 || offsetInBytes + (elementCount - 1) * stride + size > buffer.Length)))
            {
                throw new ArgumentOutOfRangeException("data", "The data does not fit the buffer.");
            }
            GCHandle handle = GCHandle.Alloc(elements, GCHandleType.Pinned);
            try
            {
                IntPtr first = handle.AddrOfPinnedObject() + startIndex * size;
                // Elements without gaps between them go in one copy.
                int copies = stride == size ? Math.Min(1, elementCount) : elementCount;
                int length = stride == size ? size * elementCount : size;
                for (int i = 0; i < copies; i++)
                {
                    if (toBuffer)
                    {
                        Marshal.Copy(first + i * size, buffer, offsetInBytes + i * stride, length);
                    }
                    else
                    {
                        Marshal.Copy(buffer, offsetInBytes + i * stride, first + i * size, length);
                    }
                }
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
