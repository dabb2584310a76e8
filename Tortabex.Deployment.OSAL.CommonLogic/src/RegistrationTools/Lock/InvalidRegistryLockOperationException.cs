/*
 * Exception type for failed registry lock operations, with the standard constructors, including
 * the serialization one that rebuilds a Serializable instance from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools.Lock
{
    /// <summary>
    /// Represents an exception for some failure during a registry lock operation.
    /// </summary>
    [Serializable]
    public class InvalidRegistryLockOperationException : Exception
    {
        public InvalidRegistryLockOperationException() {}
        public InvalidRegistryLockOperationException(string message) : base(message) {}
        public InvalidRegistryLockOperationException(string message, Exception inner) : base(message, inner) {}
        /// <summary>
        /// Called by the runtime during deserialization.
        /// </summary>
        protected InvalidRegistryLockOperationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }
}
