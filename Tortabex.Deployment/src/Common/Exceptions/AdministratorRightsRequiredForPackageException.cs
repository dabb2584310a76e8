/*
 * Defines the exception type for a package that needs administrator rights. It adds no members of
 * its own and only forwards its constructor arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Tortabex.Deployment.Common.Exceptions
{
    [Serializable]
    public class AdministratorRightsRequiredForPackageException : Exception
    {
        #region Constructors
        public AdministratorRightsRequiredForPackageException() { }
        public AdministratorRightsRequiredForPackageException(string message) : base(message) { }
        public AdministratorRightsRequiredForPackageException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Deserialization constructor, which a [Serializable] exception needs in order to be
        /// rebuilt from serialized data.
        /// </summary>
        protected AdministratorRightsRequiredForPackageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }
}
