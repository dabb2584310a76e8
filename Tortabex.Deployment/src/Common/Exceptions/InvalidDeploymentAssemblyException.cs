/*
 * Exception raised for a deployment assembly judged invalid, with the usual message,
 * inner-exception and serialization constructors.
 */
using System;

using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    [Serializable]
    public class InvalidDeploymentAssemblyException : Exception
    {
        public InvalidDeploymentAssemblyException() { }
        public InvalidDeploymentAssemblyException(string message) : base(message) { }
        public InvalidDeploymentAssemblyException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds the exception from serialized data, which [Serializable] exceptions need in
        /// order to cross serialization boundaries.
        /// </summary>
        protected InvalidDeploymentAssemblyException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
