// Stand-in for XNA 1.0's ContentTypeWriter, ContentTypeWriter<T> and ContentTypeWriterAttribute (see README.md).
using System;

namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler
{
    /// <summary>Writes objects of TargetType; the reader named by GetRuntimeReader reads them back at run time.</summary>
    public abstract class ContentTypeWriter
    {
        protected ContentTypeWriter(Type targetType)
        {
            this.TargetType = targetType;
        }

        public Type TargetType { get; }

        public abstract string GetRuntimeReader(TargetPlatform targetPlatform);

        public virtual string GetRuntimeType(TargetPlatform targetPlatform) => this.TargetType.AssemblyQualifiedName;

        protected internal abstract void Write(ContentWriter output, object value);
    }

    public abstract class ContentTypeWriter<T> : ContentTypeWriter
    {
        protected ContentTypeWriter() : base(typeof(T))
        {
        }

        protected internal override void Write(ContentWriter output, object value) => this.Write(output, (T)value);

        protected internal abstract void Write(ContentWriter output, T value);
    }

    /// <summary>Marks a writer that the build should find in a plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentTypeWriterAttribute : Attribute
    {
    }
}
