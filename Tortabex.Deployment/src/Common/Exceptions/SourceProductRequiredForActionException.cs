/*
 * Serializable exception type with the usual four constructors, each forwarding to Exception
 * without adding any state or behaviour.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    /// <summary>
    /// Un produit source est requis pour l'opération souhaitée.
    /// </summary>
    [Serializable()]
    public class SourceProductRequiredForActionException : Exception
    {
        public SourceProductRequiredForActionException() { }

        public SourceProductRequiredForActionException(string message) : base(message) { }

        public SourceProductRequiredForActionException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// This protected constructor lets the exception be rebuilt by runtime serialization, as
        /// the Serializable attribute requires.
        /// </summary>
        protected SourceProductRequiredForActionException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
