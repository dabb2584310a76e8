/*
 * A keyed container of products in a deployment package. It maps each Guid key to and from its
 * string name and builds a Product for each stored entry. The empty Guid is rejected as a key.
 */
using System;
using Tortabex.Data;
using Tortabex.Data.Models;
using Tortabex.Deployment.Package.Objects;

namespace Tortabex.Deployment.Package.Products
{
    public class ProductsContainer : ContainerObject<Guid, Product>
    {
        #region BASE PROPERTIES
        public DeploymentPackage DeploymentPackage { get; private set; }
        #endregion BASE PROPERTIES

        #region CONSTRUCTOR

        public ProductsContainer(DeploymentPackage deploymentPackage, IEntry key)
            : base(key)
        {
            if (deploymentPackage == null) throw new ArgumentNullException("deploymentPackage");

            this.DeploymentPackage = deploymentPackage;
        }

        #endregion CONSTRUCTOR

        #region KEYED ACCEPT/ENUMERATE

        protected override void ValidateKey(Guid key)
        {
            // Guid.Empty counts as a missing key and throws before the base container's own checks
            // run.
            if (key.Equals(Guid.Empty)) throw new ArgumentNullException("key");
            base.ValidateKey(key);
        }
        #endregion KEYED ACCEPT/ENUMERATE

        #region  NAME ACCEPT/ENUMERATE
        protected override Guid MapKeyForName(string name)
        {
            // Throws FormatException for a name that is not a Guid; the names written by
            // MapNameForKey always parse back to the same key.
            return new Guid(name);
        }

        protected override string MapNameForKey(Guid key)
        {
            return key.ToString();
        }

        #endregion  NAME ACCEPT/ENUMERATE

        /// <summary>
        /// The key itself is not used; the Product is built from this container and the stored
        /// entry.
        /// </summary>
        protected override Product ObjectForKey(Guid key, IEntry entry)
        {
            return new Product(this, entry);
        }

    }
}
