/*
 * Exception raised when a runtime cannot be used: a failed install, an unreadable manifest, a size
 * mismatch or no runtime installed. The protected constructor lets it be rebuilt by serialization.
 */
using System;

namespace Tortabex.Deployment.RuntimeManager.Exceptions
{
    [Serializable]
    public class InvalidRuntimeException : Exception
    {
        public InvalidRuntimeException() { }
        public InvalidRuntimeException(string message) : base(message) { }
        public InvalidRuntimeException(string message, Exception inner) : base(message, inner) { }
        protected InvalidRuntimeException(
          global::System.Runtime.Serialization.SerializationInfo info,
          global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
