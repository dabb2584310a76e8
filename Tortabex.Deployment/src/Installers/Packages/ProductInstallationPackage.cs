/*
 * Holds one product's installation state inside a deployment package: the source product, the
 * installed product already registered on the platform, or both. It also keeps a case-insensitive
 * table of named values used to expand paths. The constructor builds the medias loader, features
 * manager and external actions manager around this instance, then fills the product variables from
 * DefaultProduct, which prefers the installed product. Path expansion needs an installed product,
 * because ParsePath first copies its target path and command lines into the table. Conditions and
 * custom actions go to the external actions manager. Registering and unregistering go through the
 * platform registration provider and update InstalledProduct.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Tortabex.Deployment.Installers.Features;
using Tortabex.Deployment.Installers.Medias;

using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Products;

using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.OSAL.Interfaces;

using Tortabex.Deployment.Installers.ExternalActions;

namespace Tortabex.Deployment.Installers.Packages
{
    public class ProductInstallationPackage
    {
        public MediasLoader MediasLoader { get; private set; }
        /// <summary>
        /// FeaturesManager
        /// </summary>
        public FeaturesManager FeaturesManager { get; private set; }
        /// <summary>
        /// BaseDirectory
        /// </summary>
        public String BaseDirectory { get; private set; }
        /// <summary>
        /// SpecialPaths
        /// </summary>
        public Dictionary<String, String> SpecialPaths { get; private set; }
        /// <summary>
        /// InstallationPackage
        /// </summary>
        public DeploymentInstallationPackage InstallationPackage { get; private set; }
        /// <summary>
        /// ActionsManager
        /// </summary>
        public ExternalActionsManager ExternalActionsManager { get; private set; }
        /// <summary>
        /// Create a new ProductInstallationPackage
        /// </summary>
        /// <param name="installationPackage">Installation package</param>
        /// <param name="source">Source product</param>
        /// <param name="installed">Installed product</param>
        /// <param name="baseDirectory">Base directory</param>
        public ProductInstallationPackage(DeploymentInstallationPackage installationPackage, Product source, Product installed, String baseDirectory)
        {
            if (installationPackage == null) throw new ArgumentNullException("deploymentInstallationPackage");
            // At least one product must be given. ProductGuid is taken from the source product
            // when present, otherwise from the installed one.
            if (source == null && installed == null) throw new ArgumentException("source == null && installed == null");
            InstallationPackage = installationPackage;
            // Keys ignore case, so "targetpath" and "TargetPath" share one entry when paths are
            // expanded.
            SpecialPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The TargetPath key exists from the start with a null value.
            // RefreshVariablesSpecialPathsSlim later fills it from the installed product.
            SpecialPaths["TargetPath"] = null;
            BaseDirectory = baseDirectory;
            SourceProduct = source;
            InstalledProduct = installed;
            if (SourceProduct == null)
                ProductGuid = InstalledProduct.ProductGuid;
            else
                ProductGuid = SourceProduct.ProductGuid;

            // These helpers receive this partly built instance, so only the products and
            // ProductGuid set above are ready when they start.
            MediasLoader = new MediasLoader(this, baseDirectory);
            FeaturesManager = new FeaturesManager(this);
            ExternalActionsManager = new ExternalActionsManager(this);

            // Must run after SourceProduct and InstalledProduct are assigned, because it reads
            // DefaultProduct.
            RefreshVariablesSepcialPaths();
        }

        public Guid ProductGuid { get; private set; }

        public Product SourceProduct { get; set; }
        public Product InstalledProduct { get; set; }

        /// <summary>
        /// Returns the installed product when one is loaded, otherwise the source product. The
        /// constructor requires at least one, but both properties have public setters.
        /// </summary>
        public Product DefaultProduct
        {
            get
            {
                return (InstalledProduct != null) ? InstalledProduct : SourceProduct;
            }
        }

        /// <summary>
        /// The checks run in order: first that any product is loaded at all, then the required
        /// source, then the required installed product. The first failure throws
        /// InvalidOperationException with a French message.
        /// </summary>
        public void ValidateStateDependency(bool requireSourceProductRecords, bool requireInstalledProductRecords)
        {
            if (SourceProduct == null && InstalledProduct == null)
                throw new InvalidOperationException("Aucun produit (installé ou source) n'a été chargé");
            if (requireSourceProductRecords == true && SourceProduct == null)
                throw new InvalidOperationException("Le produit source n'est pas disponible");
            if (requireInstalledProductRecords == true && InstalledProduct == null)
                throw new InvalidOperationException("Le produit installé n'est pas disponible");
        }

        public void ValidateStateDependency()
        {
            ValidateStateDependency(false, false);
        }

        /// <summary>
        /// Requires an installed product. It refreshes that product's target path and command lines
        /// before expanding, so the result uses its current values.
        /// </summary>
        public String ParsePath(String path)
        {
            ValidateStateDependency(false, true);
            RefreshVariablesSpecialPathsSlim();
            return ParseStaticPath(path);
        }

        #region Refresh empty names store

        /// <summary>
        /// Reads InstalledProduct and its ProductActions without null checks. Callers must make
        /// sure an installed product is loaded, as ParsePath does through ValidateStateDependency.
        /// </summary>
        public void RefreshVariablesSpecialPathsSlim()
        {
            SpecialPaths["TargetPath"] = InstalledProduct.TargetPath;
            SpecialPaths["Uninstaller"] = InstalledProduct.ProductActions.CommandLine_Uninstall;
            SpecialPaths["ReInstaller"] = InstalledProduct.ProductActions.CommandLine_ReInstall;
            SpecialPaths["ModifyApp"] = InstalledProduct.ProductActions.CommandLine_Modify;
        }

        /// <summary>
        /// Expands the named values in path through the platform directories provider, then runs
        /// the result through the manager's resource-string parsing. It does not refresh the table
        /// itself, so it expands whatever values were stored last.
        /// </summary>
        public String ParseStaticPath(String path)
        {
            String Result = OSALProvider.PlatformProvider.DirectoriesProvider.FormatPath(path, SpecialPaths);
            if (InstallationPackage != null)
                return InstallationPackage.Manager.ParseResourceString(Result);
            return Result;
        }
        #endregion

        /// <summary>
        /// Overwrites the descriptive entries from DefaultProduct. The date uses the current
        /// culture's short format, the Guid and version their ToString forms.
        /// </summary>
        public void RefreshVariablesSepcialPaths()
        {
            SpecialPaths["ProductAuthor"] = DefaultProduct.ProductAuthor;
            SpecialPaths["ProductCompany"] = DefaultProduct.ProductCompany;
            SpecialPaths["ProductDate"] = DefaultProduct.ProductDate.ToShortDateString();
            SpecialPaths["ProductDescription"] = DefaultProduct.ProductDescription;
            SpecialPaths["ProductGuid"] = DefaultProduct.ProductGuid.ToString();
            SpecialPaths["ProductKeywords"] = DefaultProduct.ProductKeywords;
            SpecialPaths["ProductName"] = DefaultProduct.ProductName;
            SpecialPaths["ProductUrl"] = DefaultProduct.ProductUrl;
            SpecialPaths["ProductVersion"] = DefaultProduct.ProductVersion.ToString();
        }

        public Boolean EvaluateCondition(string conditionId, ObjectAction action, Object conditionObject)
        {
            // When no condition id is given, no external evaluation happens. The result is then
            // true for every action except Ignore.
            if (String.IsNullOrEmpty(conditionId)) return (action != ObjectAction.Ignore);

            Trace.WriteLine(String.Format("Condition:{0}", conditionId));
            // The external actions manager decides, and the condition id and its result are both
            // traced.
            bool conditionResult = ExternalActionsManager.EvaluateCondition(conditionId, this, action, conditionObject);
            Trace.WriteLine(String.Format("Result : {0}", conditionResult));
            return conditionResult;
        }

        /// <summary>
        /// Here action is a local copy. A change the external action makes to it does not reach the
        /// caller, unlike the ref overload below.
        /// </summary>
        public void ExecuteCustomAction(String actionId, ObjectAction action, Component component, Object currentObject)
        {
            if (String.IsNullOrEmpty(actionId)) return;

            Trace.WriteLine(String.Format("CustomAction:{0}", actionId));
            ExternalActionsManager.ExecuteCustomAction(actionId, this, ref action, currentObject);
        }

        /// <summary>
        /// Same as above, but action is passed by reference, so the external action can change what
        /// the caller does with the object next.
        /// </summary>
        public void ExecuteCustomAction(String actionId, ref ObjectAction action, Component component, Object currentObject)
        {
            if (String.IsNullOrEmpty(actionId)) return;

            Trace.WriteLine(String.Format("CustomAction:{0}", actionId));
            ExternalActionsManager.ExecuteCustomAction(actionId, this, ref action, currentObject);
        }

        /// <summary>
        /// Registers the source product only when nothing is loaded and the platform has no record
        /// for this Guid, then reloads the registered copy and its variables unless loadAfter is
        /// false.
        /// </summary>
        internal void GenerateInstalledPackage(String targetPath, Boolean loadAfter = true)
        {
            // When an installed product is already loaded, the method does nothing at all.
            if (InstalledProduct == null)
            {
                // Registration is skipped when the platform already has a record for this Guid.
                // That existing record is still loaded below.
                if (OSALProvider.PlatformProvider.RegistrationProvider.IsProductRegistered(ProductGuid) == false)
                {
                    // Créer un nouvel enregistrement
                    ValidateStateDependency(true, false);

                    Trace.WriteLine(String.Format("RegisterProduct, Guid:{0}, Name:{1}, Target:{2}", ProductGuid, SourceProduct.ProductName, targetPath));
                    RegisteredProductInformations localInfo;
                    OSALProvider.PlatformProvider.RegistrationProvider.RegisterProduct(SourceProduct, targetPath, out localInfo);
                }
                // Charger l'installation depuis le registre
                if (loadAfter)
                {
                    // Reopens the record from the platform so InstalledProduct reflects what was
                    // registered. The variables are refreshed because DefaultProduct now switches
                    // to this product.
                    InstalledProduct = (Product)OSALProvider.PlatformProvider.RegistrationProvider.OpenRegisteredProduct(ProductGuid, false);
                    RefreshVariablesSepcialPaths();
                }
            }
        }

        /// <summary>
        /// Removes the platform record and clears InstalledProduct. If no source product remains,
        /// the package drops this instance, since it would hold no product at all.
        /// </summary>
        public void UnRegisterProduct()
        {
            // The trace reads DefaultProduct before InstalledProduct is cleared, so it shows the
            // installed name and target when one is loaded.
            Trace.WriteLine(String.Format("UnRegisterProduct, Guid:{0}, Name:{1}, Target:{2}", ProductGuid, DefaultProduct.ProductName, DefaultProduct.TargetPath));
            OSALProvider.PlatformProvider.RegistrationProvider.UnRegisterProduct(ProductGuid);
            InstalledProduct = null;
            if (SourceProduct == null)
                InstallationPackage.RemoveLoadedProduct(this);
        }
    }
}
