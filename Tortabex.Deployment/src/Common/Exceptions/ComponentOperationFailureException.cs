/*
 * Serializable exception type that adds no members of its own; each of its four constructors
 * passes its arguments straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    /// <summary>
    /// Une erreur s'est produite lors d'une opération sur un composant...
    /// </summary>
    [Serializable()]
    public class ComponentOperationFailureException : Exception
    {
        public ComponentOperationFailureException() { }

        public ComponentOperationFailureException(string message) : base(message) { }

        public ComponentOperationFailureException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// This constructor lets the runtime rebuild the exception from serialized data, which the
        /// Serializable attribute relies on.
        /// </summary>
        protected ComponentOperationFailureException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
