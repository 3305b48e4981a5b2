// Stand-in for XNA 1.0's ContentWriter (see README.md): writes an asset in the .xnb layout that the runtime
// stand-in's ContentReader reads, recording the reader of each object in the file's reader table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler
{
    public sealed class ContentWriter : BinaryWriter
    {
        private readonly IDictionary<Type, ContentTypeWriter> writers;
        private readonly List<string> readers = new List<string>();

        private ContentWriter(IDictionary<Type, ContentTypeWriter> writers, Stream output) : base(output)
        {
            this.writers = writers;
        }

        /// <summary>Header ("XNBs", version 1, the reader names), then the asset as an object record.</summary>
        internal static void WriteAsset(IDictionary<Type, ContentTypeWriter> writers, Stream output, object asset)
        {
            MemoryStream body = new MemoryStream();
            ContentWriter content = new ContentWriter(writers, body);
            content.WriteObject(asset);
            content.Flush();

            ContentWriter file = new ContentWriter(writers, output);
            file.Write(Encoding.ASCII.GetBytes("XNBs"));
            file.Write((byte)1);
            file.Write7BitEncodedInt(content.readers.Count);
            foreach (string reader in content.readers)
                file.Write(reader);
            file.Write(body.ToArray());
            file.Flush();
        }

        internal new void Write7BitEncodedInt(int value) => base.Write7BitEncodedInt(value);

        public void Write(Vector2 value)
        {
            this.Write(value.X);
            this.Write(value.Y);
        }

        public void Write(Vector3 value)
        {
            this.Write(value.X);
            this.Write(value.Y);
            this.Write(value.Z);
        }

        public void Write(Vector4 value)
        {
            this.Write(value.X);
            this.Write(value.Y);
            this.Write(value.Z);
            this.Write(value.W);
        }

        public void Write(Matrix value)
        {
            this.Write(new Vector4(value.M11, value.M12, value.M13, value.M14));
            this.Write(new Vector4(value.M21, value.M22, value.M23, value.M24));
            this.Write(new Vector4(value.M31, value.M32, value.M33, value.M34));
            this.Write(new Vector4(value.M41, value.M42, value.M43, value.M44));
        }

        public void Write(Color value)
        {
            this.Write(new[] { value.R, value.G, value.B, value.A });
        }

        /// <summary>
        /// 0 for null, else 1 + the index of the value's reader in the table, then what the writer of the
        /// value's type (or nearest base type) writes.
        /// </summary>
        public void WriteObject<T>(T value)
        {
            if (value == null)
            {
                this.Write7BitEncodedInt(0);
                return;
            }

            ContentTypeWriter writer = null;
            for (Type type = value.GetType(); writer == null; type = type.BaseType)
            {
                if (type == null)
                    throw new InvalidOperationException("No content writer for " + value.GetType() + ".");
                this.writers.TryGetValue(type, out writer);
            }

            string reader = writer.GetRuntimeReader(TargetPlatform.Windows);
            if (!this.readers.Contains(reader))
                this.readers.Add(reader);
            this.Write7BitEncodedInt(this.readers.IndexOf(reader) + 1);
            writer.Write(this, value);
        }
    }
}
