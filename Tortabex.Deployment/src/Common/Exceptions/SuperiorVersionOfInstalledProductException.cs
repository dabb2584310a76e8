/*
 * Exception type for when the installed package has a higher version; it adds no data of its own
 * beyond the standard message and inner exception.
 */
using System;

namespace Tortabex.Deployment.Common.Exceptions
{
        /// <summary>
        /// Erreur lancée lorsque la package installé possède une version supérieure
        /// </summary>
        [global::System.Serializable]
        public class SuperiorVersionOfInstalledProductException : Exception
        {
            public SuperiorVersionOfInstalledProductException() { }
            public SuperiorVersionOfInstalledProductException(string message) : base(message) { }
            public SuperiorVersionOfInstalledProductException(string message, Exception inner) : base(message, inner) { }
            /// <summary>
            /// Standard serialization constructor that lets this Serializable exception be rebuilt
            /// from SerializationInfo.
            /// </summary>
            protected SuperiorVersionOfInstalledProductException(
              global::System.Runtime.Serialization.SerializationInfo info,
              global::System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }
}
