/*
 * Orders a product's components, and products among themselves, by their declared dependencies,
 * and decides which components an install or delete really affects. Component sequencing builds a
 * dependency tree from the product's component entries and linearizes it. It then keeps a
 * component only if its dependencies allow it, its installed state fits the action, it is selected
 * and its condition passes. Kept components name product GUIDs that come back as detected
 * dependencies; the disk space methods sum kept components and follow those GUIDs breadth-first
 * through the package. Delete sequencing writes InstanceSelected on the components it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Products;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Common;
using Tortabex.Deployment.Common.Exceptions;

namespace Tortabex.Deployment.Installers.Sequencing
{
    /// <summary>
    /// Service de séquençage d'installation de composants ou produits
    /// </summary>
    public class SequencingProvider
    {
        /// <summary>
        /// Every product lookup by GUID goes through this package; it is set only in the
        /// constructor, where null is refused.
        /// </summary>
        private DeploymentInstallationPackage _package;

        public DeploymentInstallationPackage Package { get => _package; private set => _package = value; }

        /// <summary>
        /// Initialisation du service de séquencage
        /// </summary>
        /// <param name="package">Package de deploiement contenant la liste des produits à installer
        /// et a partir desquels générer le séquencage...</param>
        public SequencingProvider(DeploymentInstallationPackage package)
        {
            if (package == null)
                throw new ArgumentNullException("package");
            Package = package;
        }

        /// <summary>
        /// Calcul de l'espace disque necessaire à l'installation d'un produit dans le mode spécifié.
        /// </summary>
        /// <param name="mainProductGuid">Guid du produit racine</param>
        /// <param name="mode">Mode (source / installé) du produit à utiliser pour le calcul de l'espace disque</param>
        /// <returns>Volume d'espace disque requis pour l'installation du produit et de ses sous-produits</returns>
        public long CalculateInstallationRequiredDiskSpace(
            Guid mainProductGuid,
            ProductSourceMode mode)
        {
            // An empty GUID is refused up front and reported as a null argument.
            if (mainProductGuid == Guid.Empty)
                throw new ArgumentNullException("mainProductGuid");

            Int64 volume = 0;
            // Breadth-first queue of products still to measure, seeded with the root product.
            var uprods = new Queue<ProductInstallationPackage>();
            uprods.Enqueue(Package[mainProductGuid, true]);

            // GUIDs already measured, so a product reached by several paths is counted once.
            // Example: root R needs P and Q, both need S; S is enqueued twice, but its second
            // dequeue hits the continue.
            var done = new List<Guid>();

            while (uprods.Count > 0)
            {
                var oprod = uprods.Dequeue();
                if (done.Contains(oprod.ProductGuid))
                    continue;
                done.Add(oprod.ProductGuid);
                Guid[] deps;
                // Adds only the components that Install sequencing keeps in this mode, and also
                // yields the product GUIDs those components depend on.
                volume += CalculateProductRequiredDiskSpace(oprod, mode, out deps);

                // Products already measured are not queued again; a duplicate still waiting in the
                // queue is caught by the check on dequeue.
                foreach (var dep in deps)
                {
                    if (!done.Contains(dep))
                    {
                        uprods.Enqueue(Package[dep, true]);
                    }
                }
            }
            return volume;
        }

        /// <summary>
        /// Calcul de l'espace disque necessaire à l'installation d'un produit dans le mode spécifié.
        /// </summary>
        /// <param name="product">Produit exploré</param>
        /// <param name="mode">Mode (source / installé) du produit à utiliser pour le calcul de l'espace disque</param>
        /// <returns>Volume d'espace disque requis pour l'installation du produit</returns>
        public long CalculateProductRequiredDiskSpace(
            ProductInstallationPackage product,
            ProductSourceMode mode)
        {
            // Only this public entry checks for null; the private overload below expects a
            // non-null product.
            if (product == null)
                throw new ArgumentNullException("product");

            Guid[] dependencies;

            return CalculateProductRequiredDiskSpace(product, mode, out dependencies);
        }

        /// <summary>
        /// Runs Install sequencing and sums ComponentRequiredDiskSpace over the kept components
        /// only. Example: A needs 100, is not installed, is selected and its condition holds; B
        /// needs 50 and is already installed. Only A is kept, so the result is 100.
        /// </summary>
        private long CalculateProductRequiredDiskSpace(
            ProductInstallationPackage product,
            ProductSourceMode mode,
            out Guid[] dependencies)
        {
            Component[] components;
            GenerateComponentSequencing(product, mode, ObjectAction.Install, out components, out dependencies);

            Int64 volume = 0;
            foreach (var component in components)
                volume += component.ComponentRequiredDiskSpace;
            return volume;
        }

        /// <summary>
        /// Génére l'ordre de séquencage d'installation/desinstallation des produits en fonction de leurs dépendances respectives.
        /// </summary>
        /// <param name="products">Produit d'entrée et liste de leurs dépendances associées</param>
        /// <param name="productsOrdered">Ordre de résolution des dépendances</param>
        /// <param name="reverse">Flag de génération en ordre inverse</param>
        public void GenerateProductSequencing(
            KeyValuePair<ProductInstallationPackage, Guid[]>[] products,
            out ProductInstallationPackage[] productsOrdered,
            bool reverse = false)
        {
            // Each input product becomes one tree node, indexed by ProductGuid so that dependency
            // GUIDs can be resolved to nodes.
            var tree = new DependencyTree<ProductInstallationPackage>();
            var oitems = new Dictionary<Guid, DependencyTree<ProductInstallationPackage>.DependencyItem>();

            foreach (var produit in products)
                tree.Elements.Add(oitems[produit.Key.ProductGuid] = new DependencyTree<ProductInstallationPackage>.DependencyItem(produit.Key));

            // Links are added only once every node exists, so a product may depend on one listed
            // later in the array. A GUID missing from the input throws ProductNotFoundException
            // naming that GUID and the product that asked for it.
            foreach (var produit in products)
                foreach (var pdep in produit.Value)
                {
                    DependencyTree<ProductInstallationPackage>.DependencyItem dependencyItem;
                    if (!oitems.TryGetValue(pdep, out dependencyItem))
                        throw new ProductNotFoundException(String.Format("{0} from {1}",
                            pdep,
                            produit.Key.ProductGuid));
                    oitems[produit.Key.ProductGuid].Dependencies.Add(dependencyItem);
                }

            // The order comes from the tree's linearization; node contents are unwrapped to
            // packages in that same order.
            var linearized = tree.Linearize();

            var po = new List<ProductInstallationPackage>();
            foreach (var prod in linearized)
            {
                po.Add(prod.Content);
            }

            // With reverse set, the same linearized order is returned backwards.
            if (reverse)
                po.Reverse();

            productsOrdered = po.ToArray();
        }

        /// <summary>
        /// Génére l'ordre de séquencage d'installation des composants produits
        /// en fonction de leurs dépendances respectives.
        /// </summary>
        /// <param name="product">Produit d'entrée</param>
        /// <param name="action">Action (installation / suppression) à séquencer</param>
        /// <param name="componentsOrdered">Composants du produit trié selon leurs dependances</param>
        /// <param name="detectedInstallationDependencies">GUID produits nécessaire à l'installation du produit</param>
        /// <param name="reverse">Flag de génération en ordre inverse</param>
        public void GenerateComponentSequencing(
            ProductInstallationPackage product,
            ObjectAction action,
            out Component[] componentsOrdered,
            out Guid[] detectedInstallationDependencies,
            bool reverse = false)
        {
            // The public overload always sequences against the installed product data.
            GenerateComponentSequencing(product, ProductSourceMode.Insalled, action, out componentsOrdered, out detectedInstallationDependencies, reverse);
        }

        private void GenerateComponentSequencing(
            ProductInstallationPackage product,
            ProductSourceMode mode,
            ObjectAction action,
            out Component[] componentsOrdered,
            out Guid[] detectedInstallationDependencies,
            bool reverse = false)
        {
            // The mode chooses which product data supplies the components, and
            // ValidateStateDependency is called first with flags matching that mode. Any other
            // mode throws NotSupportedException.
            Product productData;
            if (mode == ProductSourceMode.Insalled)
            {
                product.ValidateStateDependency(false, true);
                productData = product.InstalledProduct;
            }
            else if (mode == ProductSourceMode.Source)
            {
                product.ValidateStateDependency(true, false);
                productData = product.SourceProduct;
            }
            else
                throw new NotSupportedException(mode.ToString());

            switch (action)
            {
                // Ignore returns two empty arrays, so callers still get non-null outputs without a
                // tree being built or any condition being evaluated.
                case ObjectAction.Ignore:
                    componentsOrdered = new Component[] { };
                    detectedInstallationDependencies = new Guid[] { };
                    return;
                case ObjectAction.Install:
                case ObjectAction.Delete:
                    break;
                // Every other action, Default included, is rejected here before any component is
                // touched.
                default:
                    throw new NotSupportedException(action.ToString()+"@GenerateComponentSequencing:First");
            }

            // Each component is wrapped in a SequenceItem, so every node carries its own Included
            // flag for this run next to the component.
            var tree = new DependencyTree<SequenceItem<Component>>();
            var oitems = new Dictionary<Guid, DependencyTree<SequenceItem<Component>>.DependencyItem>();

            foreach (var comp in productData.Components.Entries)
                tree.Elements.Add(oitems[comp.Key] = new DependencyTree<SequenceItem<Component>>.DependencyItem(
                    new SequenceItem<Component>{Item = comp.Value}));
            
            // Dependencies are resolved only after all nodes exist. A dependency GUID that is not
            // among this product's components throws InvalidComponentDependenciesException naming
            // the GUID and the component.
            foreach(var oitem in oitems.Values)
                foreach (var cdep in oitem.Content.Item.ComponentDependencies)
                {
                    DependencyTree<SequenceItem<Component>>.DependencyItem compo;
                    if (!oitems.TryGetValue(cdep, out compo))
                        throw new InvalidComponentDependenciesException(String.Format("Impossible de résoudre la dépendance {0} pour le composant {1}",
                            cdep,
                            oitem.Content.Item.ComponentGuid));
                    oitem.Dependencies.Add(compo);
                }

            var linearized = tree.Linearize();

            var co = new List<Component>();
            var pdepends = new List<Guid>();

            //Control the sequenced content
            for (int liniVal = 0; liniVal < linearized.Length; liniVal++)
            {
                // Included starts false for each node and later nodes read it on their
                // dependencies. A dependency's flag therefore reflects a decision only once that
                // dependency's own iteration has set it.
                linearized[liniVal].Content.Included = false;
                var validate = true;

                // For Install the loop stops at the first blocking dependency; for Delete validate
                // is never cleared, so every dependency is visited.
                for(int di=0;di < linearized[liniVal].Dependencies.Count && validate;++di)
                {
                    var depsequenceitem = linearized[liniVal].Dependencies[di];
                    switch (action)
                    {
                        case ObjectAction.Install:
                            // Install: a dependency that is neither kept in this run nor already
                            // installed excludes this component. Example: B depends on A, and A is
                            // neither installed nor selected, so A is not included and B is
                            // discarded too. If A were installed, B could still be kept.
                            if (!depsequenceitem.Content.Included && !depsequenceitem.Content.Item.ComponentInstalled)
                            {
                                System.Diagnostics.Trace.WriteLine(
                                    String.Format("DependencyCheck Exclusion, Component: {0}({1}), Dependency: {2}({3})",
                                    linearized[liniVal].Content.Item.ComponentName,
                                    linearized[liniVal].Content.Item.ComponentGuid,
                                    depsequenceitem.Content.Item.ComponentName,
                                    depsequenceitem.Content.Item.ComponentGuid));
                                validate = false;
                            }
                            break;
                        case ObjectAction.Delete:
                            // Verify if component has been listed for deletion OR is not installed
                            if(depsequenceitem.Content.Included || !depsequenceitem.Content.Item.ComponentInstalled)
                            {
                                System.Diagnostics.Trace.WriteLine(
                                    String.Format("DependencyCheck ImplicitUnInstall, Component: {0}({1}), Dependency: {2}({3})",
                                    linearized[liniVal].Content.Item.ComponentName,
                                    linearized[liniVal].Content.Item.ComponentGuid,
                                    depsequenceitem.Content.Item.ComponentName,
                                    depsequenceitem.Content.Item.ComponentGuid));
                                linearized[liniVal].Content.Item.InstanceSelected = true;
                            }
                            break;
                        default:
                            throw new NotSupportedException(action.ToString() + "@GenerateComponentSequencing:Linearize");
                    }
                }
                // Only components that passed the dependency check reach the condition tests; the
                // others are dropped without their conditions being evaluated.
                if (validate)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format("ComponentCheck, Component: {0}({1}), Action:{2}, Installed:{3}, Selected:{4}",
                        linearized[liniVal].Content.Item.ComponentName,
                        linearized[liniVal].Content.Item.ComponentGuid,
                        action,
                        linearized[liniVal].Content.Item.ComponentInstalled,
                        linearized[liniVal].Content.Item.InstanceSelected));

                    switch (action)
                    {
                        case ObjectAction.Install:
                            // Kept for Install only if it is not yet installed, it is selected,
                            // and its installation condition evaluates true; && short-circuits, so
                            // the condition runs only when the first two tests pass.
                            linearized[liniVal].Content.Included = 
                                !linearized[liniVal].Content.Item.ComponentInstalled
                                && linearized[liniVal].Content.Item.InstanceSelected
                                && product.EvaluateCondition(linearized[liniVal].Content.Item.InstallationConditionId, action, linearized[liniVal].Content.Item);
                            break;
                        case ObjectAction.Delete:
                            // Kept for Delete only if it is installed, it is selected (possibly
                            // forced above), and its uninstallation condition evaluates true; the
                            // condition is evaluated only when the first two tests pass.
                            linearized[liniVal].Content.Included = 
                                linearized[liniVal].Content.Item.ComponentInstalled
                                && linearized[liniVal].Content.Item.InstanceSelected
                                && product.EvaluateCondition(linearized[liniVal].Content.Item.UnInstallationConditionId, action, linearized[liniVal].Content.Item);
                            break;
                        default:
                            throw new NotSupportedException(action.ToString() + "@GenerateComponentSequencing:Linearize");
                    }

                    if (linearized[liniVal].Content.Included)
                    {
                        System.Diagnostics.Trace.WriteLine("Include");
                        co.Add(linearized[liniVal].Content.Item);

                        // The product GUIDs of kept components are gathered without duplicates, in
                        // first-seen order, for Delete as well as for Install.
                        foreach(var depprod in linearized[liniVal].Content.Item.ProductDependencies)
                        {
                            System.Diagnostics.Trace.WriteLine(String.Format("DetectedDependency : {0}", depprod));
                            
                            if (!pdepends.Contains(depprod))
                                pdepends.Add(depprod);
                        }
                    }
                    else
                        System.Diagnostics.Trace.WriteLine("Discard");
                }
            }

            // Reverse flips only the kept components; the detected product dependencies keep the
            // order in which they were found.
            if (reverse)
                co.Reverse();
            componentsOrdered = co.ToArray();
            detectedInstallationDependencies = pdepends.ToArray();
        }
    }
}
