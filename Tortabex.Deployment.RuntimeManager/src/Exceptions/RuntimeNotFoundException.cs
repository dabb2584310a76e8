/*
 * Exception thrown by Delete and LoadExact when the requested version has no manifest in the base
 * directory. It carries the version text as its message and adds no members.
 */
using System;

namespace Tortabex.Deployment.RuntimeManager.Exceptions
{
    [global::System.Serializable]
    public class RuntimeNotFoundException : Exception
    {
        public RuntimeNotFoundException() { }
        public RuntimeNotFoundException(string message) : base(message) { }
        public RuntimeNotFoundException(string message, Exception inner) : base(message, inner) { }
        protected RuntimeNotFoundException(
          global::System.Runtime.Serialization.SerializationInfo info,
          global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

}
