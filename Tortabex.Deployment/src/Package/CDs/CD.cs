/*
 * One CD record inside a CDs container. Its guid is parsed from the entry name, and its
 * description is kept as a stored value.
 */
using Tortabex.Deployment.Common.Data;
using Tortabex.Data;
using Tortabex.Data.Models;
using System;

namespace Tortabex.Deployment.Package.CDs
{
    /// <summary>
    /// Provides access to one CD
    /// </summary>
    public class CD : InstancedDeletableKeyObject
    {
        private CDsContainer _CDsContainer;

        public CDsContainer CDsContainer
        {
            get { return _CDsContainer; }
            private set { _CDsContainer = value; }
        }

        public CD(CDsContainer cdsContainer, IEntry key) : base(key)
        {
            if (cdsContainer == null)
                throw new ArgumentNullException("cdsContainer");

            CDsContainer = cdsContainer;
        }

        /// <summary>
        /// Key.Name is parsed on every read, so an entry whose name is not a guid makes this throw
        /// FormatException.
        /// </summary>
        public Guid CDGuid { get { return new Guid(Key.Name); } }

        public string CDDescription { get { return Get<string>("CDDescription", null); } set { Set<string>("CDDescription", value); } }
    }
}
