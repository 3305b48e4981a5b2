using System;
using System.Runtime.Serialization;

namespace BelvoNex.Engine.Exceptions
{
    /// <summary>
    /// Base of the exceptions the engine throws for its own failures.
    /// </summary>
    [Serializable]
    public class BelvoNexException : Exception
    {
        public BelvoNexException(string message)
            : base(message)
        {
        }

        public BelvoNexException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected BelvoNexException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
