// Stand-in for XNA 1.0's processor plumbing (see README.md): IContentProcessor, ContentProcessor<TInput, TOutput>,
// ContentProcessorContext, ContentBuildLogger and ContentProcessorAttribute.
using System;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public interface IContentProcessor
    {
        object Process(object input, ContentProcessorContext context);
    }

    public abstract class ContentProcessor<TInput, TOutput> : IContentProcessor
    {
        public abstract TOutput Process(TInput input, ContentProcessorContext context);

        object IContentProcessor.Process(object input, ContentProcessorContext context) => this.Process((TInput)input, context);
    }

    /// <summary>What a processor may ask of the build: other processors by class name, and built files.</summary>
    public abstract class ContentProcessorContext
    {
        public abstract ContentBuildLogger Logger { get; }

        public abstract TOutput Convert<TInput, TOutput>(TInput input, string processorName);

        public abstract ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName);
    }

    public abstract class ContentBuildLogger
    {
        public abstract void LogImportantMessage(string message, params object[] messageArgs);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentProcessorAttribute : Attribute
    {
        public string DisplayName { get; set; }
    }
}
