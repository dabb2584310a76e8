using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.Compression;
using Tortabex.Deployment.Installers.Components;
using Tortabex.Deployment.Installers.RollBack;
using Tortabex.Deployment.Installers.RollBack.RollBackItems;
using Tortabex.Deployment.Logs;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Products;
using Tortabex.Deployment.Package.Resources;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Installers.Sequencing;
using System.IO;
using Tortabex.Deployment.Package.Objects;
using System.Diagnostics;

namespace Tortabex.Deployment.Installers
{
    /// <summary>
    /// Entry point for all deployment operations, from loading packages to sequencing
    /// and commiting deployment. It contains all objects and located providers
    /// that describe the entire deployment operations within a process.
    /// </summary>
    public class DeploymentManager
    {
        /// <summary>
        /// Gets the package that will be used as the installation source.
        /// </summary>
        /// <value>The package.</value>
        public DeploymentInstallationPackage Package { get; private set; }
        /// <summary>
        /// Gets the progress state provider that contains current information
        /// regarding the progress of the deployment.
        /// </summary>
        /// <value>The state of the progress.</value>
        public DeploymentProgressState ProgressState { get; private set; }
        /// <summary>
        /// Gets or sets the messages manager that will be used to display user readable messages.
        /// </summary>
        /// <value>The messages manager.</value>
        public IDeploymentMessagesManager MessagesManager { get; private set; }
        /// <summary>
        /// Gets the deployment sequencer that is used to generate install sequences.
        /// </summary>
        /// <value>The sequencer.</value>
        public SequencingProvider Sequencer { get; private set; }
        /// <summary>
        /// Gets the sequence installer that installs or uninstalls a set of components.
        /// </summary>
        /// <value>The component installer.</value>
        public ComponentInstaller ComponentInstaller { get; private set; }
        /// <summary>
        /// Gets the streams compression provider that gives access to compressed stream
        /// related operations.
        /// </summary>
        /// <value>The compressed streams provider.</value>
        public CompressedStreamsProvider CompressedStreamsProvider { get; private set; }
        /// <summary>
        /// Gets the cancel state provider that manages the installation's cancel state.
        /// </summary>
        /// <value>The cancel provider.</value>
        public CancelStateProvider CancelProvider { get; private set; }
        /// <summary>
        /// Gets the roll back provider that is responsible for managing the roll back process in the event of a cancelation or fatal error.
        /// </summary>
        /// <value>The roll back provider.</value>
        public RollBackProvider RollBackProvider { get; private set; }

        private bool _disableCancel = false;
        /// <summary>
        /// Gets or sets a value indicating whether the deployment manager should refrain from
        /// providing cancel capacities or alternatively if it should disable cancel ataractions
        /// during an on going process.
        /// </summary>
        /// <value><c>true</c> if cancel disabled; otherwise, <c>false</c>.</value>
        public bool DisableCancel
        {
            get { return _disableCancel; }
            set
            {
                _disableCancel = value;
                // Turning the flag on also turns cancel off immediately. Turning it off again does
                // not restore CanCancel; the next operation sets it.
                if (value)
                    CancelProvider.CanCancel = false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentManager"/> class.
        /// </summary>
        /// <param name="messagesManager">The messages manager (can be null).</param>
        /// <param name="baseDirectory">The base directory.</param>
        public DeploymentManager(IDeploymentMessagesManager messagesManager, string baseDirectory)
        {
            // A null messages manager is replaced by the default one, so MessagesManager is never
            // null.
            if (messagesManager == null)
                messagesManager = new DefaultDeploymentMessagesManager();
            LogsManager.InitializeEventLog();
            RunningPackages = new List<DeploymentPackage>();
            MessagesManager = messagesManager;
            CancelProvider = new CancelStateProvider();
            // The rollback provider and progress state receive this instance, and the sequencer is
            // built from Package. That makes this construction order binding.
            RollBackProvider = new RollBackProvider(this);
            CompressedStreamsProvider = new CompressedStreamsProvider();
            ProgressState = new DeploymentProgressState(this);
            this.Package = new DeploymentInstallationPackage(this, baseDirectory);
            Sequencer = new SequencingProvider(Package);
            ComponentInstaller = new ComponentInstaller(Sequencer);
        }

        private List<DeploymentPackage> RunningPackages { get; set; }

        /// <summary>
        /// Disposes the attached packages.
        /// </summary>
        public void CloseAttachedPackages()
        {
        	foreach (DeploymentPackage currentPackage in RunningPackages)
        	{
				currentPackage.Close();
			}
            // The list is cleared after closing so that a second call does not close the same
            // packages again.
            RunningPackages.Clear();
        }

        /// <summary>
        /// Loads a package from a file.
        /// </summary>
        /// <param name="packageFile">An installation package declaration file (usually with .dip extension).</param>
        /// <param name="readOnly">Specifies if the package can only be read/queried or if operations may be performed (add/remove files, write to registries..)</param>
        /// <param name="tempDirectory">Destination path for temporary files (use if extraction to original location is not possible or as an exemple if this package is a one shot program)</param>
        /// <returns>The GUID of the installation package read from the file</returns>
        public Guid LoadPackageFromFile(string packageFile, bool readOnly = true, string tempDirectory = null)
        {
            if (string.IsNullOrEmpty(packageFile))
                throw new ArgumentNullException("packageFile");
            // The exception message is the parameter name, not the missing path.
            if (!File.Exists(packageFile))
                throw new FileNotFoundException("packageFile");
            DeploymentPackage package = new DeploymentPackage(packageFile, readOnly, tempDirectory);
            // The package is tracked before its products are loaded, so CloseAttachedPackages
            // still closes it if loading a product throws.
            RunningPackages.Add(package);
            foreach (Product currentProduct in package.Products.Items)
            {
                Package.LoadProductFromSource(currentProduct, readOnly);
            }
            return package.MainProductGuid;
        }

        /// <summary>
        /// Loads a package from the system's registry.
        /// </summary>
        /// <param name="productGuid">Installed product registration's GUID.</param>
        /// <param name="readOnly">Specifies if the package can only be read/queried or if operations may be performed</param>
        public void LoadProductFromRegistry(Guid productGuid, bool readOnly = false)
        {
            if (!IsProductInstalled(productGuid))
            {
                throw new ProductNotInstalledException();
            }
            Package.LoadProductFromRegistry(productGuid, readOnly);

        }
        /// <summary>
        /// Determines whether a specified product is registered in the appropriate registry or repository.
        /// </summary>
        /// <param name="productGuid">The product GUID.</param>
        /// <returns></returns>
        public bool IsProductInstalled(Guid productGuid)
        {
            return OSALProvider.PlatformProvider.RegistrationProvider.IsProductRegistered(productGuid);
        }
        /// <summary>
        /// Determines whether the specified product shall be installed for administrator use only.
        /// </summary>
        /// <param name="productGuid">The product GUID.</param>
        /// <returns></returns>
        public bool IsAdministratorProduct(Guid productGuid)
        {
            return OSALProvider.PlatformProvider.RegistrationProvider.IsAdministratorProduct(productGuid);
        }

        /// <summary>
        /// Modifies an already installed product with customized included or excluded components for this current installation.
        /// </summary>
        /// <param name="productGuid">The product GUID.</param>
        public bool ModifyInstallProduct(Guid productGuid)
        {

            // Check administrator rights
            AdminCheck(productGuid);

            // Determine language culture
            var register = OSALProvider.PlatformProvider.RegistrationProvider;
            var info = register.GetRegisteredInfos(productGuid);
            var packageCulture = new DeploymentCultureInfo(info.InstalledCulture);
            this.Package[productGuid, true].DefaultProduct.Resources.CurrentCulture = packageCulture;

            // Reset cache
            GetString(packageCulture, null);

            CancelProvider.Reset();
            CancelProvider.CanCancel = false;
            DeploymentProgressSnapshoot init = InitializeProgressState();
            var package = this.Package[productGuid, true];


            /* What we have to do :
             * 1. Get all installed components and sort them by :
             *  - Currently installed
             *  - Marked in current installation pre list
             *  We can then determine uninstall-wanted and install-wanted list of components
             * 2. Uninstall the components that are installed but no longer selected.
             * 3. Install components that are selected but not yet installed.
             */

            Trace.WriteLine("Begin Modify");

            List<Component> installComponentsWanted = new List<Component>();
            List<Component> unInstallComponentsWanted = new List<Component>();

            foreach (Component c in package.InstalledProduct.Components.Items)
            {
                if (c.ComponentInstalled)
                {
                    if (!c.InstanceSelected)
                    {
                        Trace.WriteLine(String.Format("Component Uninstall Task : {0}({1})", c.ComponentName, c.ComponentGuid));
                        unInstallComponentsWanted.Add(c);
                    }
                    else
                    {
                        Trace.WriteLine(String.Format("Component Already Installed and Selected : {0}({1})", c.ComponentName, c.ComponentGuid));
                    }
                }
                else
                {
                    if (c.InstanceSelected)
                    {
                        Trace.WriteLine(String.Format("Component Install Task : {0}({1})", c.ComponentName, c.ComponentGuid));
                        installComponentsWanted.Add(c);
                    }
                    else
                    {
                        Trace.WriteLine(String.Format("Component Not Installed and Not Selected : {0}({1})", c.ComponentName, c.ComponentGuid));
                    }
                }
            }

            // Determine if media is embedded
            if (package.SourceProduct == null)
            {
                foreach (var wanted in installComponentsWanted)
                {
                    foreach (var mediaDependency in wanted.MediasDependencies)
                    {
                        if (!package.MediasLoader.IsMediaEmbedded(mediaDependency))
                        {
                            Trace.WriteLine(String.Format("Media availability check failed. Component: {0}({1}), Media: {2}", wanted.ComponentName, wanted.ComponentGuid, mediaDependency));
                            throw new SourceProductRequiredForActionException();
                        }
                    }
                }
            }


            int stepCount = 0;
            foreach (var c in installComponentsWanted)
            {
                stepCount += c.ComponentContentStepCount;
            }
            foreach (var c in unInstallComponentsWanted)
            {
                stepCount += c.ComponentContentStepCount;
            }

            Trace.WriteLine("Begin process");

            init.actionTitle = package.DefaultProduct.ProductName;
            init.actionDescription = "";
            init.progressMax = stepCount;
            init.progressValue = 0;
            ProgressState.SetState(init,
                DeploymentProgressSnapshootItem.progressValue |
                DeploymentProgressSnapshootItem.progressMax |
                DeploymentProgressSnapshootItem.actionTitle |
                DeploymentProgressSnapshootItem.actionDescription);


            // Uninstall
            foreach (var c in package.InstalledProduct.Components.Items)
            {
                c.InstanceSelected = unInstallComponentsWanted.Contains(c);
            }

            // A component that fails leaves false to return; the product is still saved with the
            // state each component reached.
            bool result = true;
            Component[] sequence;
            Guid[] dependenciesUnInstallations;
            Sequencer.GenerateComponentSequencing(package, ObjectAction.Delete, out sequence, out dependenciesUnInstallations, false);
            foreach (var c in sequence)
            {
                result &= ComponentInstaller.UnInstallComponent(package, c);
            }

            // Install
            foreach (var c in package.InstalledProduct.Components.Items)
            {
                c.InstanceSelected = installComponentsWanted.Contains(c);
            }

            Sequencer.GenerateComponentSequencing(package, ObjectAction.Install, out sequence, out dependenciesUnInstallations, false);
            for (int i = 0; i < sequence.Length; i++)
            {
                result &= ComponentInstaller.InstallComponent(package, sequence[i]);
            }


            ProgressState.SetStateItem(GetString(packageCulture, "Sequencer_RegisteringApplication", package.DefaultProduct.ProductName), DeploymentProgressSnapshootItem.actionDescription);

            package.InstalledProduct.Save();


            return result;
        }

        /// <summary>
        /// Reinstalls the already installed product.
        /// </summary>
        /// <param name="productGuid">The product GUID.</param>
        public bool ReInstallproduct(Guid productGuid)
        {

            // Check administrator rights
            AdminCheck(productGuid);

            // Determine language culture
            var register = OSALProvider.PlatformProvider.RegistrationProvider;
            var info = register.GetRegisteredInfos(productGuid);
            var packageCulture = new DeploymentCultureInfo(info.InstalledCulture);
            this.Package[productGuid, true].DefaultProduct.Resources.CurrentCulture = packageCulture;

            // Reset cache
            GetString(packageCulture, null);


            CancelProvider.Reset();
            CancelProvider.CanCancel = false;
            DeploymentProgressSnapshoot init = InitializeProgressState();
            var package = this.Package[productGuid, true];


            /* What we have to do :
             * 1. Uninstall all components in the order they were installed.
             * 2. Reinstall all components in the revert order they were uninstalled.
             */

            Trace.WriteLine("Begin ReInstall");

            List<Guid> installComponentsWanted = new List<Guid>();
            foreach (Component c in package.InstalledProduct.Components.Items)
            {
                if (c.ComponentInstalled)
                {
                    Trace.WriteLine(String.Format("Installed Component: {0}({1})", c.ComponentName, c.ComponentGuid));
                    installComponentsWanted.Add(c.ComponentGuid);
                    c.InstanceSelected = true;
                }
            }

            // Generate install/uninstall sequence
            Component[] sequence;
            Guid[] dependenciesSequence;
            Sequencer.GenerateComponentSequencing(package, ObjectAction.Delete, out sequence, out dependenciesSequence, false);


            // Determine if media is embedded
            if (package.SourceProduct == null)
            {
                foreach (var wanted in sequence)
                {
                    foreach (var mediaDependency in wanted.MediasDependencies)
                    {
                        if (!package.MediasLoader.IsMediaEmbedded(mediaDependency))
                        {
                            Trace.WriteLine(String.Format("Media availability check failed. Component: {0}({1}), Media: {2}", wanted.ComponentName, wanted.ComponentGuid, mediaDependency));
                            throw new SourceProductRequiredForActionException();
                        }
                    }
                }
            }


            int stepCount = 0;
            foreach (var c in sequence)
            {
                // Each component is counted twice because it is uninstalled and then installed
                // again. For example, components of 4 and 6 content steps give a maximum of 20.
                stepCount += c.ComponentContentStepCount * 2;
            }

            Trace.WriteLine("Begin process");

            init.actionTitle = package.DefaultProduct.ProductName;
            init.actionDescription = "";
            init.progressMax = stepCount;
            init.progressValue = 0;
            ProgressState.SetState(init,
                DeploymentProgressSnapshootItem.progressValue |
                DeploymentProgressSnapshootItem.progressMax |
                DeploymentProgressSnapshootItem.actionTitle |
                DeploymentProgressSnapshootItem.actionDescription);


            // A component that fails leaves false to return; the product is still saved with the
            // state each component reached.
            bool result = true;
            // Uninstall
            for (int i = 0; i < sequence.Length; i++)
            {
                result &= ComponentInstaller.UnInstallComponent(package, sequence[i]);
            }

            // Reinstall
            for (int i = sequence.Length - 1; i >= 0; i--)
            {
                result &= ComponentInstaller.InstallComponent(package, sequence[i]);
            }


            ProgressState.SetStateItem(GetString(packageCulture, "Sequencer_RegisteringApplication", package.DefaultProduct.ProductName), DeploymentProgressSnapshootItem.actionDescription);

            package.InstalledProduct.Save();


            return result;
        }

        /// <summary>
        /// Installs all products that are contained within the targeted package.
        /// </summary>
        /// <param name="productGuid">The product GUID.</param>
        /// <param name="uiCulture">User interface culture to use</param>
        /// <returns></returns>
        public bool InstallProduct(Guid productGuid, DeploymentCultureInfo uiCulture)
        {
            return GenericProductAction(productGuid, DeploymentManagerAction.Install, uiCulture);
        }

        /// <summary>
        /// Uninstalls all products that share this product's GUID.
        /// </summary>
        /// <param name="productGuid">The product GUID.</param>
        public bool UnInstallProduct(Guid productGuid)
        {
            var register = OSALProvider.PlatformProvider.RegistrationProvider;
            var info = register.GetRegisteredInfos(productGuid);
            return GenericProductAction(productGuid, DeploymentManagerAction.UnInstall, new DeploymentCultureInfo(info.InstalledCulture));
        }

        /// <summary>
        /// Runs an install or uninstall across the requested product and every product it depends
        /// on. Only Install and UnInstall are accepted; anything else throws before any state
        /// changes. Returns true after a commit, false after a rollback or an uncancellable
        /// failure.
        /// </summary>
        private bool GenericProductAction(Guid productGuid, DeploymentManagerAction action, DeploymentCultureInfo uiCulture)
        {
            if (action != DeploymentManagerAction.Install &&
                action != DeploymentManagerAction.UnInstall)
                throw new NotSupportedException(action.ToString());

            // Check administrator rights
            AdminCheck(productGuid);

            this.Package[productGuid, true].DefaultProduct.Resources.CurrentCulture = uiCulture;

            // Reset cache
            GetString(uiCulture, null);


            CancelProvider.Reset();
            CancelProvider.CanCancel = !DisableCancel;
            DeploymentProgressSnapshoot init = InitializeProgressState();
            try
            {
                // Generate sequences
                Dictionary<Guid, Component[]> productsComponentsOrdered;
                List<KeyValuePair<ProductInstallationPackage, Guid[]>> productsDependencies;
                GenericProductAction_GenerateSequence(productGuid, action, init, out productsComponentsOrdered, out productsDependencies, uiCulture);

                if (!CancelProvider.CancelPending)
                {
                    // Global Installation Process
                    ProductInstallationPackage[] processOrder;
                    // The last argument reverses the product order for uninstall, so dependent
                    // products are processed before the products they depend on.
                    Sequencer.GenerateProductSequencing(productsDependencies.ToArray(), out processOrder, action == DeploymentManagerAction.UnInstall);

                    // Compute global number of steps
                    init.progressValue = 0;
                    init.progressMax = 0;
                    for (int i = 0; i < processOrder.Length; i++)
                    {
                        var product = processOrder[i];
                        init.progressMax++;
                        var components = productsComponentsOrdered[product.ProductGuid];
                        for (int j = 0; j < components.Length; j++)
                        {
                            init.progressMax += 1 + components[j].ComponentContentStepCount; // +1 because Sequencer_RegisteringApplication
                        }
                    }
                    ProgressState.SetState(init, DeploymentProgressSnapshootItem.progressValue | DeploymentProgressSnapshootItem.progressMax);

                    // Cancel stays off for the whole uninstall pass and only follows DisableCancel
                    // for installs. A rollback would then never have to restore components that
                    // were partly removed.
                    CancelProvider.CanCancel = !DisableCancel && action != DeploymentManagerAction.UnInstall;

                    for (int i = 0; i < processOrder.Length && !CancelProvider.CancelPending; i++)
                    {
                        var product = processOrder[i];
                        init.actionTitle = product.DefaultProduct.ProductName;
                        init.actionDescription = "";
                        ProgressState.SetState(init, DeploymentProgressSnapshootItem.actionTitle | DeploymentProgressSnapshootItem.actionDescription);

                        // Component installation
                        var components = productsComponentsOrdered[product.ProductGuid];
                        for (int j = 0; j < components.Length && !CancelProvider.CancelPending; j++)
                        {
                            bool componentDone = false;
                            init.actionDescription = components[j].ComponentName;
                            ProgressState.SetState(init, DeploymentProgressSnapshootItem.actionDescription);

                            if (action == DeploymentManagerAction.Install)
                            {
                                if (!ComponentInstaller.InstallComponent(product, components[j]))
                                {
                                    throw new ComponentOperationFailureException(GetString(null, "Component_InstallFailure", components[j].ComponentGuid));
                                }
                                componentDone = true;
                            }
                            else
                            {
                                if (!ComponentInstaller.UnInstallComponent(product, components[j]))
                                {
                                    throw new ComponentOperationFailureException(GetString(null, "Component_UnInstallFailure", components[j].ComponentGuid));
                                }
                                componentDone = true;
                            }
                            // Only the extra per-component step is counted here; the content steps
                            // are assumed to be advanced by the component installer itself.
                            if (componentDone)
                            {
                                // We consider here 0 steps so the user-cancel callback can leave the components system clean
                                ProgressState.IncProgress(1);
                            }
                        }

                        // Registration is skipped when a cancel is pending, so a product whose
                        // components were cut short is never saved or unregistered.
                        if (!CancelProvider.CancelPending)
                        {
                            // Registering or UnRegistering
                            if (action == DeploymentManagerAction.UnInstall)
                            {
                                if (IsProductInstalled(product.ProductGuid))
                                {
                                    // Unregistering is done only when the rollback provider
                                    // accepts an action it cannot undo. If it refuses, the product
                                    // stays registered.
                                    if (RollBackProvider.NotifyNonCompatibleAction())
                                    {
                                        init.actionDescription = GetString(null, "Sequencer_UnRegisteringApplication", product.DefaultProduct.ProductName);
                                        ProgressState.SetState(init, DeploymentProgressSnapshootItem.actionDescription);
                                        product.UnRegisterProduct();
                                    }
                                }
                            }
                            else
                            {
                                init.actionDescription = GetString(null, "Sequencer_RegisteringApplication", product.DefaultProduct.ProductName);
                                ProgressState.SetState(init, DeploymentProgressSnapshootItem.actionDescription);
                                product.InstalledProduct.Save();
                                // The save is recorded after it happens so that a later rollback
                                // can undo this product's registration.
                                RollBackProvider.RecordAction(new RollBack_ProductSave(product.InstalledProduct));
                            }
                            // The system's record is refreshed after each product, so
                            // IsProductInstalled reflects the change when later products are
                            // checked.
                            OSALProvider.CurrentProvider.CurrentPlatformProvider.RegistrationProvider.RefreshSystemState();
                            init.actionDescription = "";
                            ProgressState.SetState(init, DeploymentProgressSnapshootItem.actionDescription);
                            ProgressState.IncProgress(1);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A component failure thrown while a cancel is already pending comes from the
                // cancel itself, so it is not reported to the user as an installer error.
                if (ex is ComponentOperationFailureException && CancelProvider.CancelPending)
                {
                    // Do nothing, internal cancel
                }
                else
                {
                    MessagesManager.InstallerException(ex);
                }
                // A failure is turned into a cancel only while cancelling is allowed, so the
                // rollback below can undo the work. When it is not allowed (always during
                // uninstall, or when DisableCancel is set), nothing is rolled back and false is
                // returned at once.
                if(CancelProvider.CanCancel)
                {
                    CancelProvider.InternalRequestCancel();
                }
                else
                {
                    MessagesManager.InstallerUnCancellableException(ex);
                    return false;
                }
            }


            // Reached both after a normal run and after a cancellable failure. A pending cancel,
            // whether user-requested or raised by the catch above, rolls back everything recorded;
            // otherwise the recorded actions are committed.
            if (CancelProvider.CancelPending)
            {
                RollBackProvider.RollBack();
                return false;
            }
            RollBackProvider.Commit();
            return true;
        }

        private DeploymentProgressSnapshoot InitializeProgressState()
        {
            DeploymentProgressSnapshoot init = new DeploymentProgressSnapshoot();
            init.actionTitle = GetString(null, "Configuration_GeneratingActions");
            init.actionDescription = "";
            init.progressMax = 0;
            // A value of -1 with a maximum of 0 marks the progress as not yet measurable while the
            // sequences are generated.
            init.progressValue = -1;
            ProgressState.SetState(init);
            return init;
        }
        private void AdminCheck(Guid productGuid)
        {
            // Only products marked as administrator packages require the check. Others run with
            // any rights.
            if (this.Package[productGuid, true].DefaultProduct.IsAdministratorPackage)
            {
                if (!OSALProvider.CurrentProvider.CurrentPlatformProvider.UserRightsProvider.HasAdministratorRights)
                    throw new UnauthorizedAccessException(GetString(null, "Admin_InsuficientRights"));
            }

        }

        #region Strings Resolution

        private ResourcesContainer GetStringCache { get; set; }

        /// <summary>
        /// Gets or sets the current culture for resource resolution.
        /// </summary>
        /// <value>The current culture.</value>
        public Package.Objects.DeploymentCultureInfo CurrentCulture
        {
            get
            {
                return GetStringCache == null ? null : GetStringCache.CurrentCulture;
            }
            set
            {
                // Setting the culture is done through GetString with an empty key, which also
                // creates the cache on first use.
                GetString(value, "");
            }
        }

        /// <summary>
        /// Parses the resource string.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public string ParseResourceString(string content)
        {
            // Tries to create the cache first. If the main product has no resources, the cache
            // stays null and the content is returned unparsed.
            if (GetStringCache == null)
            {
                //Init the GetStringCache in case is is not.
                GetString(null, string.Empty);
            }
            if (GetStringCache != null)
            {
                return GetStringCache.Parse(content);
            }
            else
            {
                return content;
            }
        }

        /// <summary>
        /// Gets the string for the current Product resources.
        /// </summary>
        /// <param name="culture">The culture. If null, uses current.</param>
        /// <param name="key">The key.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public string GetString(Package.Objects.DeploymentCultureInfo culture, string key, params object[] args)
        {
            try
            {
                if (GetStringCache == null)
                {
                    // The cache is built once from MainProductGuid's resources, so it depends on
                    // MainProductGuid being set before the first lookup. Switching products later
                    // only changes the culture, never the resource set.
                    ResourcesContainer resources = this.Package[MainProductGuid, true].DefaultProduct.Resources;
                    if (resources == null)
                    {
                        Trace.WriteLine(String.Format("Resources resolution failure. Product:{0}, Key:{1}", MainProductGuid, key));
                        // The cache is left null here, so the next call tries again.
                        return key;
                    }
                    GetStringCache = resources.AsCached();
                }
                if (culture != null)
                    GetStringCache.CurrentCulture = culture;

                return GetStringCache.GetString(key, args);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                Trace.WriteLine(Environment.StackTrace);
                return key;
            }
        }
        #endregion

        #region Generic Product Action_Generate Sequence

        /// <summary>
        /// Walks the dependency graph breadth-first from the requested product. It builds each
        /// product's ordered component list and the dependencies reported for it. A product already
        /// in the dictionary is skipped, so shared or circular dependencies are sequenced only
        /// once. The walk stops early when a cancel is pending.
        /// </summary>
        private void GenericProductAction_GenerateSequence(Guid productGuid, DeploymentManagerAction action, DeploymentProgressSnapshoot state,
            out Dictionary<Guid, Component[]> productsComponentsOrdered,
            out List<KeyValuePair<ProductInstallationPackage, Guid[]>> productsDependencies,
            DeploymentCultureInfo uiCulture)
        {
            // Dependency resolution
            productsComponentsOrdered = new Dictionary<Guid, Component[]>();
            productsDependencies = new List<KeyValuePair<ProductInstallationPackage, Guid[]>>();
            Queue<Guid> productsToPrepare = new Queue<Guid>();
            productsToPrepare.Enqueue(productGuid);

            while (productsToPrepare.Count > 0 && !CancelProvider.CancelPending)
            {
                ProductInstallationPackage current = this.Package[productsToPrepare.Dequeue(), true];
                if (!productsComponentsOrdered.ContainsKey(current.ProductGuid))
                {
                    state.actionDescription = GetString(null, "Sequencer_PublishingApplication", current.DefaultProduct.ProductName);
                    ProgressState.SetState(state, DeploymentProgressSnapshootItem.actionDescription);

                    // Create instance if not already created (Valid only and only in install mode)
                    if (action == DeploymentManagerAction.Install && current.InstalledProduct == null)
                    {
                        RollBackProvider.RecordAction(new RollBack_GeneratedProduct(current));
                        current.GenerateInstalledPackage(current.ParseStaticPath(current.SourceProduct.InstanceTargetPath), true);
                        current.DefaultProduct.Resources.CurrentCulture = uiCulture;

                        // Copies the instance properties from the source components into the new
                        // instance, overwriting existing keys. This assumes every installed
                        // component GUID also exists in the source product.
                        foreach (Component c in current.InstalledProduct.Components.Items)
                        {
                            CopyDictionary(current.SourceProduct.Components[c.ComponentGuid].InstanceProperties, c.InstanceProperties);
                        }

                        // The uninstall action is registered while the sequences are still being
                        // built, before any component is installed.
                        if (current.DefaultProduct.SupportAction_Uninstall)
                        {
                            OSALProvider.CurrentProvider.CurrentPlatformProvider.RegistrationProvider.RegisterProductAction(current.InstalledProduct, ProductUserAction.Uninstall, null);
                        }
                    }

                    Component[] currentComponentsOrder;
                    Guid[] currentDependencies;

                    Sequencer.GenerateComponentSequencing(
                        current,
                        action == DeploymentManagerAction.Install ? ObjectAction.Install : ObjectAction.Delete,
                        out currentComponentsOrder,
                        out currentDependencies,
                        action == DeploymentManagerAction.UnInstall);

                    productsComponentsOrdered[current.ProductGuid] = currentComponentsOrder;
                    productsDependencies.Add(new KeyValuePair<ProductInstallationPackage, Guid[]>(current, currentDependencies));
                    foreach (Guid g in currentDependencies)
                        productsToPrepare.Enqueue(g);
                }
            }
            state.actionDescription = "";
            ProgressState.SetState(state, DeploymentProgressSnapshootItem.actionDescription);
			

        }

        private void CopyDictionary(Dictionary<string, object> src, Dictionary<string, object> dst)
        {
            foreach (KeyValuePair<string, object> p in src)
            {
                // Entries are added or overwritten, never removed, and the values are shared
                // rather than cloned.
                dst[p.Key] = p.Value;
            }
        }
        #endregion

        public Guid MainProductGuid { get; set; }
    }

}
