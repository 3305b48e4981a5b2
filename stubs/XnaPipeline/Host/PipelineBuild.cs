// Stand-in for the XNA content build host (see README.md): imports a source file, runs it through a processor
// found by class name in the host or a plug-in, and writes the result with the writers of both.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    internal sealed class PipelineBuild : ContentProcessorContext
    {
        private readonly string workingDirectory;
        private readonly List<Assembly> assemblies;
        private readonly Dictionary<Type, ContentTypeWriter> writers;
        private readonly ILookup<string, Type> processors;
        private readonly ContentBuildLogger logger = new ConsoleLogger();

        /// <param name="workingDirectory">What relative ExternalReference names resolve against.</param>
        internal PipelineBuild(string workingDirectory, IEnumerable<Assembly> plugins)
        {
            this.workingDirectory = workingDirectory;
            this.assemblies = new[] { typeof(PipelineBuild).Assembly }.Concat(plugins).ToList();
            List<Type> types = this.assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract).ToList();
            this.writers = BuiltInWriters.Create()
                .Concat(types.Where(t => t.IsDefined(typeof(ContentTypeWriterAttribute), false))
                    .Select(t => (ContentTypeWriter)Activator.CreateInstance(t, true)))
                .ToDictionary(w => w.TargetType);
            this.processors = types.Where(t => typeof(IContentProcessor).IsAssignableFrom(t)).ToLookup(t => t.Name);
        }

        /// <summary>Every file read since the last Clear: sources, the files they name, and built references.</summary>
        internal HashSet<string> Dependencies { get; } = new HashSet<string>();

        public override ContentBuildLogger Logger => this.logger;

        public override TOutput Convert<TInput, TOutput>(TInput input, string processorName)
        {
            return (TOutput)this.FindProcessor(processorName).Process(input, this);
        }

        public override ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName)
        {
            string source = Path.Combine(this.workingDirectory, sourceAsset.Filename.Replace('\\', Path.DirectorySeparatorChar));
            // This stub builds the referenced asset at once and returns the built object in the
            // reference's Content, under the source file's name, so writers put it inline in the
            // parent file. XNA's BuildAsset instead starts a separate build of the asset and
            // returns a reference to that build's own output file.
            return new ExternalReference<TOutput>(source) { Content = (TOutput)this.Build(source, processorName) };
        }

        internal object Build(string source, string processorName)
        {
            return this.FindProcessor(processorName).Process(Importers.Import(Path.GetFullPath(source), this), this);
        }

        internal void Write(object content, string outputFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outputFile)));
            using (FileStream stream = File.Create(outputFile))
            {
                ContentWriter.WriteAsset(this.writers, stream, content);
            }
        }

        internal Type FindType(string fullName)
        {
            return this.assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("No type " + fullName + " in the pipeline or its plug-ins.");
        }

        private IContentProcessor FindProcessor(string name)
        {
            Type type = this.processors[name].FirstOrDefault()
                ?? throw new InvalidOperationException("No processor " + name + " in the pipeline or its plug-ins.");
            return (IContentProcessor)Activator.CreateInstance(type, true);
        }

        private sealed class ConsoleLogger : ContentBuildLogger
        {
            public override void LogImportantMessage(string message, params object[] messageArgs)
            {
                Console.WriteLine(message, messageArgs);
            }
        }
    }
}
