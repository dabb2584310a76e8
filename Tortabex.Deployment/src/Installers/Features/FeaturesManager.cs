using System;
using System.Collections.Generic;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Package.Features;
using Tortabex.Deployment.Package.Components;

namespace Tortabex.Deployment.Installers.Features
{
    /// <summary>
    /// Objet gérant les caractéristiques pour les produits et paquetages d'installation.
    /// </summary>
    public class FeaturesManager
    {
        /// <summary>
        /// Retourne le paquet d'installation du produit en cours de traitement
        /// </summary>
        public ProductInstallationPackage ProductPackage { get; private set; }

        /// <summary>
        /// Initialise une nouvelle instance de travail sur l'arbre de composants
        /// </summary>
        public FeaturesManager(ProductInstallationPackage productPackage)
        {
            if (productPackage == null) throw new ArgumentNullException("productPackage");

            ProductPackage = productPackage;
        }

        /// <summary>
        /// Sélectionne la caractéristique de base de l'arbre d'installation du mode spécifié comme caractéristique sélectionnée.
        /// </summary>
        public void ApplyDefaultFeature(ProductSourceMode mode)
        {
            // The default feature is marked selected first. Otherwise SelectFeature would return
            // at once and no component would be selected.
            var defaultFeature = GetDefaultFeature(mode);
            defaultFeature.InstanceSelected = true;
            ApplyFeature(mode, defaultFeature);
        }

        /// <summary>
        /// Retourne la caractéristique de base de l'arbre souhaité
        /// </summary>
        /// <param name="mode">Arbre d'état du produit</param>
        public Feature GetDefaultFeature(ProductSourceMode mode)
        {
            switch (mode)
            {
                case ProductSourceMode.Source:
                    // Source mode requires the source product and Insalled mode requires the
                    // installed product. Each branch validates its own dependency before reading
                    // the product.
                    ProductPackage.ValidateStateDependency(true, false);
                    // The default feature is looked up by path from the root of the chosen tree.
                    return ProductPackage.SourceProduct.Features.Root.Child(ProductPackage.SourceProduct.Features.DefaultFeaturePath);

                case ProductSourceMode.Insalled:
                    ProductPackage.ValidateStateDependency(false, true);
                    return ProductPackage.InstalledProduct.Features.Root.Child(ProductPackage.InstalledProduct.Features.DefaultFeaturePath);

                default:
                    throw new NotSupportedException(mode.ToString());
            }
        }

        /// <summary>
        /// Retourne la caractéristique racine d'identification spécifiée
        /// </summary>
        public Feature FindRootFeature(ProductSourceMode mode, string id)
        {
            Feature f;
            switch (mode)
            {
                case ProductSourceMode.Source:
                    ProductPackage.ValidateStateDependency(true, false);
                    // Returns null when no root child has this id, instead of throwing.
                    return ProductPackage.SourceProduct.Features.Root.TryGetChild(id, out f) ? f : null;

                case ProductSourceMode.Insalled:
                    ProductPackage.ValidateStateDependency(false, true);
                    return ProductPackage.InstalledProduct.Features.Root.TryGetChild(id, out f) ? f : null;

                default:
                    throw new NotSupportedException(mode.ToString());
            }
        }

        /// <summary>
        /// Retourne les caractéristiques de base du mode spécifié
        /// </summary>
        public IEnumerable<Feature> GetRootFeatures(ProductSourceMode mode)
        {
            switch (mode)
            {
                case ProductSourceMode.Source:
                    ProductPackage.ValidateStateDependency(true, false);
                    return ProductPackage.SourceProduct.Features.Root.Children;

                case ProductSourceMode.Insalled:
                    ProductPackage.ValidateStateDependency(false, true);
                    return ProductPackage.InstalledProduct.Features.Root.Children;

                default:
                    throw new NotSupportedException(mode.ToString());
            }
        }

        /// <summary>
        /// Sélectionne cette caractéristique avec ses enfants sélectionnés en les incluans et
        /// tout en rendant les autres caractéristiques non sélectionnées en les ignorant.
        /// </summary>
        public void ApplyFeature(ProductSourceMode mode, Feature feature)
        {
            if (feature == null) throw new ArgumentNullException("feature");

            // Every component is cleared before selection. This way, components from an earlier
            // selection do not stay selected.
            DeselectComponents(mode);
            SelectFeature(mode, feature);
        }

        /// <summary>
        /// Recursively select the specified feature.
        /// </summary>
        private void SelectFeature(ProductSourceMode mode, Feature feature)
        {
            switch (mode)
            {
                case ProductSourceMode.Source:
                    ProductPackage.ValidateStateDependency(true, false);
                    break;

                case ProductSourceMode.Insalled:
                    ProductPackage.ValidateStateDependency(false, true);
                    break;

                default:
                    throw new NotSupportedException(mode.ToString());
            }

            //Ignorer les features non sélectionnées.
            if (!feature.InstanceSelected ) return;

            // Indexing throws if a listed component id is absent from the product's components.
            foreach (Guid id in feature.IncludedComponents)
            {
                switch (mode)
	            {
                    case ProductSourceMode.Source:
                        ProductPackage.SourceProduct.Components[id].InstanceSelected = true;
                        break;

                    case ProductSourceMode.Insalled:
                        ProductPackage.InstalledProduct.Components[id].InstanceSelected = true;
                        break;

                    default:
                        throw new NotSupportedException(mode.ToString());
	            }
            }

            // The recursion descends into every child, but unselected children stop at the
            // InstanceSelected check. A whole unselected branch is therefore skipped even if its
            // descendants are marked selected.
            foreach (Feature f in feature.Children)
                SelectFeature(mode, f);
        }

        /// <summary>
        /// Désélectionne tous les composants d'installation du produit
        /// </summary>
        private void DeselectComponents(ProductSourceMode mode)
        {
            // Unlike the other methods, this does not call ValidateStateDependency before reading
            // the product.
            switch (mode)
            {
                case ProductSourceMode.Source:
                    foreach (var component in ProductPackage.SourceProduct.Components.Items)
                        component.InstanceSelected = false;
                    break;

                case ProductSourceMode.Insalled:
                foreach (var component in ProductPackage.InstalledProduct.Components.Items)
                        component.InstanceSelected = false;
                    break;

                default:
                    throw new NotSupportedException(mode.ToString());
            }
        }
    }
}
