// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GameServiceContainer (see README.md): only what the project calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>Throws if a provider is already registered for the type.</summary>
        public void AddService(Type type, object provider)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (!type.IsInstanceOfType(provider))
            {
                throw new ArgumentException("The provider is not a " + type + ".", "provider");
            }
            if (this.services.ContainsKey(type))
            {
                throw new ArgumentException("A service of type " + type + " is already registered.", "type");
            }
            this.services.Add(type, provider);
        }

        /// <summary>Null when no provider is registered for the type.</summary>
        public object GetService(Type type)
        {
            object provider;
            this.services.TryGetValue(type, out provider);
            return provider;
        }

        public void RemoveService(Type type) => this.services.Remove(type);
    }
}
