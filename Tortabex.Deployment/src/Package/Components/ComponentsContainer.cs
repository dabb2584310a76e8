using System;
using System.Collections.Generic;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Components;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.Package.Components
{
    /// <summary>
    /// Repertoire des composants d'un produit
    /// </summary>
    public class ComponentsContainer : ContainerObject<Guid, Component>
    {
        private Package.Products.Product _product;

        public Package.Products.Product Product { get => _product; private set => _product = value; }

        /// <summary>
        /// Initialise le repertoire des composants d'un produit
        /// </summary>
        /// <param name="product">Produit contenu dans le repertoire</param>
        /// <param name="key">Cléf de la base de donnée pour accéder à la table ComponentsContainer</param>
        public ComponentsContainer(Package.Products.Product product, IEntry key)
            : base(key)
        {
            // A container always belongs to one product; the check runs before the base key is
            // used for anything product-related.
            if (product == null)
                throw new ArgumentNullException("product");
            Product = product;

            // Reading the root component here makes the Guid.Empty entry get looked up or created
            // in the cache as soon as the container is built.
            var rootcompo = RootComponent;
        }

        /// <summary>
        /// Renvoi de composant racine du produit (GUID.Empty)
        /// </summary>
        public Component RootComponent
        {
            get
            {
                return this[Guid.Empty];
            }
        }

        protected override Guid MapKeyForName(string name)
        {
            // Entry names must be parseable GUID strings; any other name throws a FormatException
            // here.
            return new Guid(name);
        }

        protected override string MapNameForKey(Guid key)
        {
            return key.ToString();
        }

        protected override Component ObjectForKey(Guid key, IEntry entry)
        {
            return new Component(this, entry);
        }

        /// <summary>
        /// Correction sur le GUID du composant (il est généré automatiquement lors de l'installation)
        /// </summary>
        /// <param name="productComponent"></param>
        /// <param name="old"></param>
        /// <param name="value"></param>
        internal void _CacheReplace(Component productComponent, Guid old, Guid value)
        {
            // Removing the old key first keeps one component from sitting in the cache under two
            // GUIDs once its GUID is reassigned.
            Cache.Remove(old);
            Cache[value] = productComponent;
        }
    }
}
