/*
 * Exception raised for invalid component dependencies. It offers the standard constructor set, and
 * the message and inner-exception forms pass straight through to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    [Serializable]
    public class InvalidComponentDependenciesException : Exception
    {
        #region Contructeurs

        public InvalidComponentDependenciesException() { }
        public InvalidComponentDependenciesException(string message) : base(message) { }
        public InvalidComponentDependenciesException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// The runtime serializer calls this constructor when deserializing, and the Serializable
        /// mark requires it. It restores the stored state through the base Exception constructor.
        /// </summary>
        protected InvalidComponentDependenciesException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }

        #endregion
    }
}
