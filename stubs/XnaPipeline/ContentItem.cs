// Stand-in for XNA 1.0's content items (see README.md): ContentItem, ContentIdentity, ExternalReference<T>,
// NamedValueDictionary<T> and OpaqueDataDictionary, only what the project and the build host use.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public class ContentItem
    {
        private readonly OpaqueDataDictionary opaqueData = new OpaqueDataDictionary();

        public string Name { get; set; }
        public ContentIdentity Identity { get; set; }
        public OpaqueDataDictionary OpaqueData => this.opaqueData;
    }

    public class ContentIdentity
    {
        public ContentIdentity(string sourceFilename)
        {
            this.SourceFilename = sourceFilename;
        }

        public string SourceFilename { get; set; }
    }

    /// <summary>
    /// A file that the build turns into content of type T. A relative name resolves against the build's
    /// working directory, and '\' separates folders as on the host; once built, Content holds the result.
    /// </summary>
    public sealed class ExternalReference<T> : ContentItem
    {
        public ExternalReference(string filename)
        {
            this.Filename = filename;
        }

        public string Filename { get; set; }
        internal T Content { get; set; }
    }

    /// <summary>Keeps insertion order while nothing is removed.</summary>
    public class NamedValueDictionary<T> : Dictionary<string, T>
    {
    }

    public sealed class OpaqueDataDictionary : NamedValueDictionary<object>
    {
        public T GetValue<T>(string key, T defaultValue)
        {
            object value;
            return this.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }
    }
}
