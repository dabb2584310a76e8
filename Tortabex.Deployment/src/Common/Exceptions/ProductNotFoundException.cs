/*
 * Defines the exception type for a product that cannot be found. It carries only the standard
 * message and inner exception, passed unchanged to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    [Serializable]
    public class ProductNotFoundException : Exception
    {
        #region Constructors
        public ProductNotFoundException() { }
        public ProductNotFoundException(string message) : base(message) { }
        public ProductNotFoundException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Deserialization constructor, needed for this [Serializable] type to be rebuilt from
        /// serialized data.
        /// </summary>
        protected ProductNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }
}
