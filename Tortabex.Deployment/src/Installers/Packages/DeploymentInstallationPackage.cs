/*
 * Keeps the in-memory set of products for one deployment as ProductInstallationPackage entries
 * keyed by product GUID. An entry can carry a source product from a package, an installed product
 * opened from the platform registration store, or both. Each loader first looks for an existing
 * entry and fills in its missing side instead of adding a second entry. The indexer returns a
 * loaded product and by default falls back to loading it from the registry.
 */
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.Installers.RollBack;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package.Products;
using System;
using System.Collections.Generic;


namespace Tortabex.Deployment.Installers.Packages
{
    public class DeploymentInstallationPackage
    {
        public DeploymentInstallationPackage(DeploymentManager manager, string baseDirectory)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");
            Manager = manager;
            ProductsList = new List<ProductInstallationPackage>();
            BaseDirectory = baseDirectory;
        }


        public DeploymentManager Manager { get; private set; }


        public string BaseDirectory { get; private set; }


        #region Products List
        private List<ProductInstallationPackage> ProductsList { get; set; }

        public ProductInstallationPackage[] Products
        {
            get { return ProductsList.ToArray(); }
        }

        /// <summary>
        /// An empty GUID is rejected as if null. With the default flag true, an unloaded product is
        /// opened from the registry, which throws ProductNotInstalledException when the product is
        /// not registered; with false, ProductNotFoundException is thrown.
        /// </summary>
        public ProductInstallationPackage this[Guid productGuid, bool loadFromRegistryIfNotFound = true]
        {
            get
            {
                if (productGuid == Guid.Empty)
                    throw new ArgumentNullException("productGuid");

                ProductInstallationPackage res = FindProduct(productGuid);

                if (res != null)
                    return res;
                else
                {
                    if (loadFromRegistryIfNotFound)
                    {
                        return LoadProductFromRegistry(productGuid);
                    }
                    else
                    {
                        throw new ProductNotFoundException();
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first entry whose ProductGuid matches, or null unless
        /// mustExists asks for an exception instead.
        /// </summary>
        private ProductInstallationPackage FindProduct(Guid productGuid, bool mustExists = false)
        {
            ProductInstallationPackage res = ProductsList.Find(current => current.ProductGuid == productGuid);

            if (mustExists && (res == null))
                throw new ProductNotFoundException(productGuid.ToString());

            return res;
        }

        public bool IsProductLoaded(Guid productGuid)
        {
            return (FindProduct(productGuid) != null);
        }

        public ProductInstallationPackage LoadProductFromSource(Product source, bool readOnly = true)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // If an entry already exists, its source is set only when empty, so a later call never
            // replaces an earlier source product.
            ProductInstallationPackage productPackage = FindProduct(source.ProductGuid);

            if (productPackage == null)
            {
                productPackage = new ProductInstallationPackage(this, source, null, BaseDirectory);
                this.ProductsList.Add(productPackage);
            }
            else if (productPackage.SourceProduct == null)
                productPackage.SourceProduct = source;

            return productPackage;
        }

        public ProductInstallationPackage LoadProductFromRegistry(Guid productGuid, bool readOnly = false)
        {
            if (productGuid == Guid.Empty)
                throw new ArgumentNullException("productGuid");

            // The registration check comes first, so even a product already in the list throws
            // here once it is no longer registered.
            if (!OSALProvider.PlatformProvider.RegistrationProvider.IsProductRegistered(productGuid))
                throw new ProductNotInstalledException(productGuid.ToString());

            ProductInstallationPackage productPackage = FindProduct(productGuid);
            
            // if no productPackage, or if no InstalledProduct
            if ((productPackage == null) || (productPackage.InstalledProduct == null))
            {
                // The registry is opened only when the entry has no installed side yet, so
                // repeated calls reuse the first opened Product and the readOnly mode it was
                // opened with.
                Product installedProduct = (Product)OSALProvider.PlatformProvider.RegistrationProvider.OpenRegisteredProduct(productGuid, readOnly);

                if (productPackage == null)
                {
                    productPackage = new ProductInstallationPackage(this, null, installedProduct, BaseDirectory);
                    ProductsList.Add(productPackage);
                }
                else
                {
                    productPackage.InstalledProduct = installedProduct;
                }
            }

            return productPackage;
        }

        /// <summary>
        /// Removal uses the list's equality on the package object; a package not in the list leaves
        /// the list unchanged.
        /// </summary>
        internal void RemoveLoadedProduct(ProductInstallationPackage pPackage)
        {
            ProductsList.Remove(pPackage);
        }
        #endregion
    }
}
