using System;
using Tortabex.Deployment.Package.Products;

namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    /// <summary>
    /// Objet représentant une demande d'enregistrement d'un produit.
    /// </summary>
    class RollBack_ProductSave : RollBack_ItemBase
    {
        /// <summary>
        /// Retourne le produit devant être enregistré.
        /// </summary>
        public Product Product { get; private set; }

        /// <summary>
        /// Initialise une nouvelle instance du produit
        /// </summary>
        public RollBack_ProductSave(Product product)
        {
            // The product is required because Description, ToString and Execute all read it
            // without a null check.
            if (product == null) throw new ArgumentNullException("product");
            Product = product;
        }

        public override string Description
        {
            // This may be null when the product has no stored name.
            get { return Product.ProductName; }
        }

        public override string ToString()
        {
            return string.Format("ProductSave, Guid:{0}", Product.ProductGuid);
        }

        /// <summary>
        /// Executing this rollback item saves the whole package that holds the product.
        /// </summary>
        public override void Execute(RollBackProvider provider)
        {
			Product.Save();
		}
    }
}
