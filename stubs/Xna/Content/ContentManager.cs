// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Content.ContentManager and ContentLoadException (see README.md): loads the .xnb files of the stand-in content pipeline.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> assets = new Dictionary<string, object>();
        private readonly List<IDisposable> resources = new List<IDisposable>();
        private bool disposed;

        /// <summary>The root is relative to the program's folder.</summary>
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            if (rootDirectory == null)
            {
                throw new ArgumentNullException("rootDirectory");
            }
            this.ServiceProvider = serviceProvider;
            this.RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; }

        public string RootDirectory { get; }

        /// <summary>Reads &lt;root&gt;/&lt;assetName&gt;.xnb once; later loads of the name give the same object.</summary>
        public virtual T Load<T>(string assetName)
        {
            if (assetName == null)
            {
                throw new ArgumentNullException("assetName");
            }
            if (this.disposed)
            {
                throw new ObjectDisposedException("ContentManager");
            }
            object asset;
            if (!this.assets.TryGetValue(assetName, out asset))
            {
                asset = this.ReadAsset(assetName);
                this.assets.Add(assetName, asset);
            }
            if (asset != null && !(asset is T))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\": it holds a " + asset.GetType() + ", not a " + typeof(T) + ".");
            }
            return (T)asset;
        }

        /// <summary>Disposes everything loaded so far and forgets it.</summary>
        public virtual void Unload()
        {
            foreach (IDisposable resource in this.resources)
            {
                resource.Dispose();
            }
            this.resources.Clear();
            this.assets.Clear();
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.Unload();
                this.disposed = true;
            }
        }

        internal void Track(object asset)
        {
            IDisposable resource = asset as IDisposable;
            if (resource != null)
            {
                this.resources.Add(resource);
            }
        }

        private object ReadAsset(string assetName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.RootDirectory, assetName + ".xnb")
                .Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\": file not found: " + path);
            }
            try
            {
                using (ContentReader reader = new ContentReader(this, File.OpenRead(path), assetName))
                {
                    return reader.ReadAsset();
                }
            }
            catch (Exception e) when (!(e is ContentLoadException))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\" from " + path + ": " + e.Message, e);
            }
        }
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }

        public ContentLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
