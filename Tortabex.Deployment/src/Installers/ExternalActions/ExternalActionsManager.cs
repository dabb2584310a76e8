/*
 * Resolves a product's condition and custom-action ids to provider objects loaded from assembly
 * packs, and runs them. Each Get method checks a cache for its kind of provider, keyed by id
 * without regard to case. On a miss it reads the id's reference list from DefaultProduct, and
 * LoadPackReferenceAndSearchForId loads each referenced pack through PacksManager in Sequence
 * order. EvaluateCondition folds all condition providers into one boolean, and ExecuteCustomAction
 * runs every action provider in turn on a shared by-ref action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tortabex.Deployment.Common;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.AssemblyPacks;
using Tortabex.Deployment.Package.ExternalAssemblyActions;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.ExternalActions;
using System.Linq;

namespace Tortabex.Deployment.Installers.ExternalActions
{
    public class ExternalActionsManager
    {
        #region PROPERTIES

        public AssemblyPacksContainer Assemblies
        {
            get
            {
                // The product's state check runs on every read of this property, before
                // InstalledProduct is touched.
                Product.ValidateStateDependency(false, true);
                return Product.InstalledProduct.ExternalAssemblies;
            }
        }

        public ProductInstallationPackage Product { get; private set; }

        Dictionary<string, IExternalCustomActionsProvider[]> RunningCustomActions { get; set; }

        Dictionary<string, IExternalConditionsProvider[]> RunningConditions { get; set; }

        public AssemblyPacksManager PacksManager { get; private set; }

        #endregion PROPERTIES

        #region CONSTRUCTOR

        public ExternalActionsManager(ProductInstallationPackage package)
        {
            if (package == null) throw new ArgumentNullException("package");
            this.Product = package;

            // Case-insensitive keys: "Setup" and "setup" share one cache entry in each dictionary.
            RunningConditions = new Dictionary<string, IExternalConditionsProvider[]>(StringComparer.OrdinalIgnoreCase);
            RunningCustomActions = new Dictionary<string, IExternalCustomActionsProvider[]>(StringComparer.OrdinalIgnoreCase);
            // Created after both caches exist and given this manager, so packs are loaded on its
            // behalf.
            PacksManager = new AssemblyPacksManager(this);
        }
        #endregion CONSTRUCTOR

        #region EXTERNAL ASSEMBLY ACTION LOADER

        /// <summary>
        /// Charge les pack d'une référence
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="System.IO.InvalidDataException"> si la référence ne comporte pas les propriétés pour charger la dll demandée</exception>
        /// <returns></returns>
        object LoadPackReferenceAndSearchForId(ExternalAssemblyActionReferenceList data, string id, bool isCondition)
        {
            AssemblyLocator.Init();

            List<IExternalConditionsProvider> conds = new List<IExternalConditionsProvider>();
            List<IExternalCustomActionsProvider> actions = new List<IExternalCustomActionsProvider>();

            // on remet en ordre les éléments en fonction de leur attribut order
            var orderedRefs = new List<ExternalAssemblyActionReference>(data.Items);
            // Sorts a copy, leaving data.Items as is; Sequence 3, 1, 2 loads packs in the order 1,
            // 2, 3. List.Sort is not stable, so equal Sequence values may load in any order.
            orderedRefs.Sort(
                (p, q) =>
                {
                    return p.Sequence.CompareTo(q.Sequence);
                });

            foreach (ExternalAssemblyActionReference act in orderedRefs)
            {
                // A pack may add to both lists; only the kind requested is cached and returned
                // below.
                PacksManager.LoadPack(act.AssemblyPackId, conds, actions);
            }

            // An empty result is not cached, so an id whose packs give no providers is loaded
            // again on every request. Only the kind asked for is cached: a condition and a custom
            // action may share an id and reference other packs.
            if (isCondition && conds.Count > 0)
                RunningConditions[id] = conds.ToArray();

            if (!isCondition && actions.Count > 0)
                RunningCustomActions[id] = actions.ToArray();

            // A new array is returned even when the cache was just filled; the cast to object lets
            // both array types share one return type.
            return isCondition ? (object)conds.ToArray() : actions.ToArray();
        }

        #endregion EXTERNAL ASSEMBLY ACTION LOADER

        #region CONDITIONS & ACTOIONS PROVIDERS

        /// <summary>
        /// Obtient le tableau des fournisseur d'action d'une récté
        /// </summary>
        /// <param name="id"></param>
        /// <exception cref="System.ArgumentNullException">id est null ou vide</exception>
        /// <returns></returns>
        IExternalConditionsProvider[] GetConditionProvider(string id)
        {
            // EvaluateCondition and ExecuteCustomAction screen out null and empty ids before these
            // lookups, so the exception only reaches other callers.
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException("id");

            IExternalConditionsProvider[] res;
            // cache ?
            if (RunningConditions.TryGetValue(id, out res))
                return res;
            else
            {
                ExternalAssemblyActionReferenceList data = Product.DefaultProduct.Conditions[id];

                return (IExternalConditionsProvider[])LoadPackReferenceAndSearchForId(data, id, true);
            }
        }

        IExternalCustomActionsProvider[] GetCustomActionsProvider(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException("id");

            IExternalCustomActionsProvider[] res;
            // cache ?
            if (RunningCustomActions.TryGetValue(id, out res))
                return res;
            else
            {
                ExternalAssemblyActionReferenceList data = Product.DefaultProduct.CustomActions[id];
                return (IExternalCustomActionsProvider[])LoadPackReferenceAndSearchForId(data, id, false);
            }
        }

        #endregion CONDITIONS & ACTOIONS PROVIDERS

        #region EXECUTION

        /// <summary>
        /// Evalue une condition
        /// </summary>
        /// <param name="conditionId"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool EvaluateCondition(string conditionId, ProductInstallationPackage product, ObjectAction action, object conditionObject)
        {
            // With no condition id, every action except Ignore passes.
            if (String.IsNullOrEmpty(conditionId))
                return action != ObjectAction.Ignore;

            var providers = GetConditionProvider(conditionId);
            // Starts true and goes by ref to each provider in order, so a later provider can
            // overrule an earlier one. With no providers the result stays true; if the first sets
            // false and the second leaves it alone, the result is false.
            bool ret = true;
            foreach (var p in providers)
            {
                System.Diagnostics.Trace.WriteLine(p.GetType().AssemblyQualifiedName);
                p.ResolveCondition(null, product, action, conditionObject, ref ret);
                
            }
            return ret;
        }

        public void ExecuteCustomAction(string actionId, ProductInstallationPackage product, ref ObjectAction action, object currentObject)
        {
            // An empty id runs nothing and leaves action unchanged; otherwise each provider sees
            // the action as the previous one left it.
            if (!string.IsNullOrEmpty(actionId))
            {
                var providers = GetCustomActionsProvider(actionId);
                foreach (var p in providers)
                {
                    System.Diagnostics.Trace.WriteLine( p.GetType().AssemblyQualifiedName);
                    p.ExecuteCustomAction(null, product, ref action, currentObject);
                }
            }
        }

        #endregion EXECUTION
    }
}
