/*
 * Exception type for a runtime version that is already installed. It adds nothing to Exception
 * beyond the standard constructors, including the protected one used when the exception is
 * deserialized.
 */
using System;

namespace Tortabex.Deployment.RuntimeManager.Exceptions
{
    [global::System.Serializable]
    public class RuntimeAlreadyInstalledException : Exception
    {
        public RuntimeAlreadyInstalledException() { }
        public RuntimeAlreadyInstalledException(string message) : base(message) { }
        public RuntimeAlreadyInstalledException(string message, Exception inner) : base(message, inner) { }
        protected RuntimeAlreadyInstalledException(
          global::System.Runtime.Serialization.SerializationInfo info,
          global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

}
