/*
 * Defines the program's exception hierarchy, rooted at RomantiqueException, which derives from
 * System.Exception. Entity-management failures share an intermediate base, and invalid-call and
 * missing-module failures derive directly from the root. Each type offers an empty constructor and
 * one that takes a message, so any of them can be caught through the root or its nearer base.
 */
using System;

namespace BelvoNex.Common
{
    internal class RomantiqueException : Exception
    {
        public RomantiqueException()
        {
        }

        public RomantiqueException(string in_sMessage)
            : base(in_sMessage)
        {
        }
    }

    internal class EntityManagementException : RomantiqueException
    {
        public EntityManagementException()
        {
        }

        public EntityManagementException(string in_sMessage)
            : base(in_sMessage)
        {
        }
    }

    internal class SectorIntersectionException : EntityManagementException
    {
        public SectorIntersectionException()
        {
        }

        public SectorIntersectionException(string in_sMessage)
            : base(in_sMessage)
        {
        }
    }

    internal class NoSectorFoundForEntityException : EntityManagementException
    {
        public NoSectorFoundForEntityException()
        {
        }

        public NoSectorFoundForEntityException(string in_sMessage)
            : base(in_sMessage)
        {
        }
    }

    internal class InvalidCallException : RomantiqueException
    {
        public InvalidCallException()
        {
        }

        public InvalidCallException(string in_sMessage)
            : base(in_sMessage)
        {
        }
    }

    internal class ModuleNotAvaliableException : RomantiqueException
    {
        public ModuleNotAvaliableException()
        {
        }

        /// <summary>
        /// Builds the message from the given name, so "X" becomes "X is not avaliable."
        /// </summary>
        public ModuleNotAvaliableException(string in_sServiceName)
            : base(in_sServiceName + " is not avaliable.")
        {
        }
    }
}
