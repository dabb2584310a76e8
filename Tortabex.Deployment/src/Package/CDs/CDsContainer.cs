/*
 * Maps CDs to entries by guid. The guid's string form is used as the entry name, parsing that name
 * gives the key back, and each CD created is handed this container as its owner.
 */
using Tortabex.Deployment.Common.Data;
using Tortabex.Data;
using Tortabex.Data.Models;
using System;

namespace Tortabex.Deployment.Package.CDs
{
    /// <summary>
    /// Provides access to all package's CD
    /// </summary>
    public class CDsContainer : ContainerObject<Guid, CD>
    {
        private Products.Product _Product;

        public Products.Product Product
        {
            get { return _Product; }
            private set { _Product = value; }
        }

        public CDsContainer(Products.Product product, IEntry key) : base(key)
        {
            if (product == null)
                throw new ArgumentNullException("package");
            Product = product;
        }

        protected override Guid MapKeyForName(string name)
        {
            // A name that is not a valid guid makes this throw FormatException.
            return new Guid(name);
        }

        protected override string MapNameForKey(Guid key)
        {
            // Guid.ToString uses the default hyphenated format, which new Guid in MapKeyForName
            // parses back to the same value.
            return key.ToString();
        }

        protected override CD ObjectForKey(Guid key, IEntry entry)
        {
            return new CD(this, entry);
        }
    }
}
