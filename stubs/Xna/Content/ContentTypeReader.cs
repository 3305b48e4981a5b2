// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Content.ContentTypeReader and ContentTypeReader<T> (see README.md): only what the project calls.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Xna.Framework.Content
{
    public abstract class ContentTypeReader
    {
        /// <summary>
        /// XNA's ContentTypeReader has a protected constructor that takes the target type and
        /// exposes TargetType. This internal parameterless one keeps no target type and lets only
        /// ContentTypeReader&lt;T&gt; derive from it.
        /// </summary>
        internal ContentTypeReader()
        {
        }

        internal abstract object Read(ContentReader input, object existingInstance);

        /// <summary>Creates the reader named "Type.Name, Assembly[, Version=...]" (see ContentReader.cs).</summary>
        internal static ContentTypeReader Create(string name)
        {
            string[] parts = name.Split(',');
            string typeName = parts[0].Trim();
            string assemblyName = parts.Length < 2 ? null : parts[1].Trim();
            Assembly assembly = assemblyName == null
                ? typeof(ContentTypeReader).Assembly
                : AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName) ?? LoadAssembly(assemblyName);
            Type type = assembly?.GetType(typeName);
            if (type == null || !typeof(ContentTypeReader).IsAssignableFrom(type))
            {
                throw new ContentLoadException("Cannot find the content type reader \"" + name + "\".");
            }
            return (ContentTypeReader)Activator.CreateInstance(type, true);
        }

        private static Assembly LoadAssembly(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll");
            try
            {
                return File.Exists(path) ? Assembly.LoadFrom(path) : Assembly.Load(name);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected ContentTypeReader()
        {
        }

        internal override object Read(ContentReader input, object existingInstance)
            => this.Read(input, existingInstance == null ? default(T) : (T)existingInstance);

        protected abstract T Read(ContentReader input, T existingInstance);
    }
}
