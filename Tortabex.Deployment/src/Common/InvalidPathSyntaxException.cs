using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common
{
    /// <summary>
    /// Le chemin d'un dossier du package ne peut pas être découpé en dossiers.
    /// </summary>
    [Serializable()]
    public class InvalidPathSyntaxException : Exception
    {
        public InvalidPathSyntaxException() { }

        public InvalidPathSyntaxException(string message) : base(message) { }

        public InvalidPathSyntaxException(string message, Exception inner) : base(message, inner) { }

        protected InvalidPathSyntaxException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
