/*
 * Signals that a requested service cannot be supplied, with a message built from nothing, a name
 * or a type, and optionally carrying an inner exception as the cause.
 */
using System;
using System.Runtime.Serialization;

namespace BelvoNex.Engine.Exceptions
{
    [Serializable]
    public class ServiceNotAvailableException : BelvoNexException
    {
        public ServiceNotAvailableException()
            : base("Requested service is not available.")
        {
        }

        public ServiceNotAvailableException(string serviceName)
            : base(String.Format("Requested service {0} is not available.", serviceName))
        {
        }

        /// <summary>
        /// serviceType must not be null, because its FullName is read while the message is built.
        /// </summary>
        public ServiceNotAvailableException(Type serviceType)
            : base(String.Format("Requested service of type {0} is not available.", serviceType.FullName))
        {
        }

        public ServiceNotAvailableException(string serviceName, Exception inner)
            : base(String.Format("Requested service {0} is not available.", serviceName), inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception during deserialization, with the base class restoring the state.
        /// </summary>
        protected ServiceNotAvailableException(
    SerializationInfo info,
    StreamingContext context)
            : base(info, context)
        {
        }
    }
}
