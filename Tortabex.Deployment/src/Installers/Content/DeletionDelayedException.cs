/*
 * Exception type with the standard constructors. The message and inner forms forward to Exception
 * without adding any state of their own.
 */
using System;

using System.Runtime.Serialization;

namespace Tortabex.Deployment.Installers.Content
{
    [Serializable]
    public class DeletionDelayedException : Exception
    {
        #region Contructeurs

        public DeletionDelayedException() { }
        public DeletionDelayedException(string message) : base(message) { }
        public DeletionDelayedException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Deserialization constructor required by the Serializable mark. All state is restored by
        /// the base Exception.
        /// </summary>
        protected DeletionDelayedException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }

        #endregion
    }
}
