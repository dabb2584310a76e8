/*
 * Exception raised for a missing runtime reference. It offers the usual constructors, and the
 * message and inner-exception forms are forwarded unchanged to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    [Serializable]
    public class MissingRuntimeReferenceException : Exception
    {
        #region Contructeurs

        public MissingRuntimeReferenceException() { }
        public MissingRuntimeReferenceException(string message) : base(message) { }
        public MissingRuntimeReferenceException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// The serializer needs this constructor because the class is Serializable. The base
        /// constructor rebuilds the message and inner exception.
        /// </summary>
        protected MissingRuntimeReferenceException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }

        #endregion
    }
}
