using System;

namespace BelvoNex.Engine.Exceptions
{
    /// <summary>
    /// Thrown when an effect lacks a technique the engine needs, or the technique does not validate.
    /// </summary>
    public class MissingEffectTechniqueException : BelvoNexException
    {
        public MissingEffectTechniqueException(string techniqueName)
            : base(String.Format("Effect has no valid technique {0}.", techniqueName))
        {
        }
    }
}
