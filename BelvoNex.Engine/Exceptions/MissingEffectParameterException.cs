using System;

namespace BelvoNex.Engine.Exceptions
{
    /// <summary>
    /// Thrown when an effect lacks a parameter the engine needs.
    /// </summary>
    public class MissingEffectParameterException : BelvoNexException
    {
        public MissingEffectParameterException(string parameterName)
            : base(String.Format("Effect has no parameter {0}.", parameterName))
        {
        }
    }
}
