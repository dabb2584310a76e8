/*
 * Tree of Feature nodes stored under a data entry and bound to the Product that owns it; the base
 * tree calls LoadObject to wrap each node entry as a Feature that points back to this tree.
 */
using Tortabex.Data;
using Tortabex.Data.Models;
using Tortabex.Deployment.Package.Products;
using System;

namespace Tortabex.Deployment.Package.Features
{
    public class FeaturesContainerTree : TreeObject<Feature>
    {
        public FeaturesContainerTree(Product product, IEntry key)
            : base(key)
        {
            if (product == null)
                throw new ArgumentNullException("product");
            Product = product;
        }

        public Product Product { get; private set; }

        public string DefaultFeaturePath
        {
            get
            {
                // Reads "full" when the stored field has not been set.
                return Get<string>("DefaultFeaturePath", "full");
            }
            set
            {
                Set<string>("DefaultFeaturePath", value);
            }
        }

        protected override Feature LoadObject(IEntry key)
        {
            return new Feature(this, key);
        }

        internal IEntry InternalKey
        {
            get { return Key; }
        }
    }
}
