/*
 * Rollback step that undoes a product registration by calling UnRegisterProduct on the stored
 * installation package. The product name is captured once for Description, while ToString reads
 * the product GUID each time it is called.
 */
#region Using Directives
using System;
#endregion

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    internal class RollBack_GeneratedProduct : RollBack_ItemBase
    {
        #region Properties
        public Packages.ProductInstallationPackage Product { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Filled from DefaultProduct.ProductName at construction, so a later change to the name is
        /// not reflected in Description.
        /// </summary>
        private string description = "";

        public RollBack_GeneratedProduct(Packages.ProductInstallationPackage product)
        {
            if (product == null)
                throw new ArgumentNullException("product");

            this.Product = product;
            description = this.Product.DefaultProduct.ProductName;
        }
        #endregion

        #region Methods
        #region Overrides of RollBack_ItemBase
        public override string Description
        {
            get { return description; }
        }

        public override string ToString()
        {
            return string.Format("GeneratedProduct, Guid:{0}", this.Product.ProductGuid);
        }

        public override void Execute(RollBackProvider provider)
        {
            this.Product.UnRegisterProduct();
        }
        #endregion
        #endregion
    }
}
