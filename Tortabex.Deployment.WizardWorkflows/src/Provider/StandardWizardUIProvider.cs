/*
 * Drives a setup wizard on top of a SetupManager. Initialize stores the manager and creates a
 * StandardWizardBuilder bound to it. PrepareWizard then builds the workflow for a mode, sets
 * install flags, hands each page to an overridable hook, and subscribes to the workflow's Finished
 * event. StartDeploymentProcess runs install, delete, modify or reinstall through the manager with
 * a completion callback, records Success, and after a successful install or modify writes
 * "Applied" flags onto the installed feature tree before saving the installed product. The calls
 * must come in that order, since each reads state set by the previous one, and only Install and
 * UnInstall modes are handled.
 */
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Installers;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.UI;
using Tortabex.Deployment.WizardWorkflows.Wizard;
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace Tortabex.Deployment.WizardWorkflows.Provider
{
    /// <summary>
    /// Base class for windows standard wizard ui
    /// </summary>
    public abstract class StandardWizardUIProvider : DefaultDeploymentMessagesManager, IWizardUIProvider
    {

        #region Variables

        /// <summary>
        /// Holds the workflow built by PrepareWizard; it stays null until PrepareWizard runs, and
        /// StartDeploymentProcess reads its flags without a null check.
        /// </summary>
        private WizardWorkflowDescriptor g_WizardWorflow;
        private StandardWizardBuilder g_WizardBuilder;
        private SetupManager g_Manager;
        private WizardMode g_Mode;
        /// <summary>
        /// Becomes true only through the workflow's Finished event, and nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool g_Finished;
        /// <summary>
        /// Stays null until a deployment completion callback copies the manager's result into it.
        /// </summary>
        private bool? g_Success;

        #endregion

        #region Properties
        /// <summary>
        /// Get WizardWorkflowDescriptor
        /// </summary>
        public virtual WizardWorkflowDescriptor WizardWorflow
        {
            get { return g_WizardWorflow; }
            protected set { g_WizardWorflow = value; }
        }

        /// <summary>
        /// Get StandardWizardPagesBuilder
        /// </summary>
        public virtual StandardWizardBuilder WizardBuilder
        {
            get { return g_WizardBuilder; }
            protected set { g_WizardBuilder = value; }
        }

        /// <summary>
        /// Get SetupManager
        /// </summary>
        public virtual SetupManager Manager
        {
            get { return g_Manager; }
            protected set { g_Manager = value; }
        }

        /// <summary>
        /// Get MainProduct
        /// </summary>
        public virtual ProductInstallationPackage MainProduct
        {
            // Returns null when there is no manager, but PrepareWizard in Install mode and
            // StartDeploymentProcess dereference MainProduct without a check, so Initialize must
            // already have supplied a manager.
            get { return Manager == null ? null : Manager.MainProduct; }
        }

        /// <summary>
        /// Get Wizard Mode
        /// </summary>
        public virtual WizardMode Mode
        {
            get { return g_Mode; }
            protected set { g_Mode = value; }
        }

        /// <summary>
        /// Get Finished state
        /// </summary>
        public virtual bool Finished
        {
            get { return g_Finished; }
            protected set { g_Finished = value; }
        }

        /// <summary>
        /// Get or Set Setup Sucessfully completed
        /// </summary>
        public bool? Success
        {
            get { return g_Success; }
            set { g_Success = value; }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Initialize a new instance of the StandardWizardUIProvider class.
        /// </summary>
        public StandardWizardUIProvider() : base() 
        {
            Finished = false;
        }
        #endregion

        /// <summary>
        /// Initialize wizard manager
        /// </summary>
        /// <param name="manager">Setup manager</param>
        public virtual void Initialize(SetupManager manager)
        {
            Manager = manager;
            // The builder is bound to the same manager, and PrepareWizard calls
            // WizardBuilder.Make, so calling PrepareWizard before Initialize throws a
            // NullReferenceException.
            WizardBuilder = new StandardWizardBuilder(manager);
        }

        /// <summary>
        /// Prepare the wizard
        /// </summary>
        public virtual void PrepareWizard(WizardMode mode)
        {
            Mode = mode;
            // Each call replaces the current workflow with a new one built for the mode.
            WizardWorflow = WizardBuilder.Make(Mode);

            switch (Mode)
            {
                case WizardMode.Install:
                    WizardWorflow.Can_InstallEditTargetPath = true;
                    // The old-version prompt is enabled only when a product is already installed
                    // and its version is lower than the source version. For example, installed 1.0
                    // with source 2.0 gives true, while an equal or newer installed version, or no
                    // installed product, gives false.
                    WizardWorflow.Has_InstallUnInstallOldVersionPrompt = MainProduct.InstalledProduct != null && MainProduct.InstalledProduct.ProductVersion < MainProduct.SourceProduct.ProductVersion;
                    break;
                case WizardMode.UnInstall:
                    break;
                case WizardMode.Maintenance:
                // Maintenance and any other mode throw after Make has already replaced
                // WizardWorflow, so that workflow is left in place without page initialization or
                // a Finished subscription.
                default:
                    throw new NotSupportedException(Mode.ToString());
            }

            // Pages are initialized after the mode flags are set, so overrides of
            // InitializeWizardPage can read them.
            InitializeWizardPages();

            WizardWorflow.Finished += WizardWorflow_Finished;
        }

        /// <summary>
        /// Initialize the wizard pages
        /// </summary>
        protected virtual void InitializeWizardPages()
        {
            // Each entry's Value is passed to InitializeWizardPage; the base hook does nothing, so
            // only subclasses give this loop an effect.
            foreach (var page in WizardWorflow.Pages)
            {
                InitializeWizardPage(page.Value);
            }
        }

        /// <summary>
        /// On workflow finished
        /// </summary>
        protected virtual void WizardWorflow_Finished(object sender, EventArgs e)
        {
            Finished = true;
        }

        /// <summary>
        /// Initialize the specifyed page
        /// </summary>
        /// <param name="page">Wizard Page</param>
        protected virtual void InitializeWizardPage(WizardWorkflowItem page)
        {
        }

        #region IWizardProvider Members

        /// <summary>
        /// Run the wizard
        /// </summary>
        /// <returns></returns>
        public abstract bool RunWizard();
        /// <summary>
        /// UnInitialize an instance of the class.
        /// </summary>
        public void UnInitialize()
        {

        }
        /// <summary>
        /// Start the deployment process
        /// </summary>
        public virtual void StartDeploymentProcess(ProcessCompletionEventHandler completionHandler)
        {
            Trace.WriteLine(string.Format("StartDeploymentProcess:{0}", Mode));
            switch (Mode)
            {
                case WizardMode.Install:
                    // "== true" means a null custom-mode flag counts as not custom. In custom
                    // mode, the source "Custom" root feature is applied before installing;
                    // otherwise the manager installs with whatever features are already applied.
                    if (WizardWorflow.Can_InstallEditSelectedComponents && WizardWorflow.IsIn_InstallCustomSetupMode == true)
                    {// custom
                        MainProduct.FeaturesManager.ApplyFeature(ProductSourceMode.Source, MainProduct.FeaturesManager.FindRootFeature(ProductSourceMode.Source, "Custom"));
                    }
                    // The callback records Success on every completion. On success it saves the
                    // applied flags, then registers uninstallers, then saves the installed
                    // product, so the saved data includes the flags. The caller's handler, if any,
                    // runs last in both cases.
                    Manager.InstallExecute(true, delegate(SetupManager sender, ProcessCompletionEventArgs e)
                    {
                        Success = e.Success;
                        if (e.Success)
                        {
                            SaveAppliedFeaturesStateFromSource();

                            RegisterUninstallers();

                            Manager.MainProduct.InstalledProduct.Save();
                        }

                        if (completionHandler != null)
                            completionHandler(sender, e);
                    });
                    break;
                case WizardMode.UnInstall:
                    Trace.WriteLine(string.Format("UnInstall Mode:{0}", WizardWorflow.Mode_UnInstall));
                    // Delete is also the fallback for any uninstall mode not listed below.
                    switch (WizardWorflow.Mode_UnInstall)
                    {
                        case UnInstall_Mode.Delete:
                        default:
                            Manager.UnInstallExecute(true, delegate(SetupManager sender, ProcessCompletionEventArgs e)
                            {
                                Success = e.Success;
                                if (completionHandler != null)
                                    completionHandler(sender, e);
                            });
                            break;
                        case UnInstall_Mode.ModifyInstalledComponents:
                            // Applies the installed product's "Custom" root feature, so the modify
                            // step works on the components selected in the installed tree.
                            MainProduct.FeaturesManager.ApplyFeature(ProductSourceMode.InstalledProduct, MainProduct.FeaturesManager.FindRootFeature(ProductSourceMode.InstalledProduct, "Custom"));
                            Manager.ModifyInstallExecute(true, delegate(SetupManager sender, ProcessCompletionEventArgs e)
                            {
                                Success = e.Success;
                                if (e.Success)
                                {
                                    // The flags are written before Save so they are included in
                                    // what is saved.
                                    SaveAppliedFeaturesStateFromInstalled();
                                    Manager.MainProduct.InstalledProduct.Save();
                                }
                                if (completionHandler != null)
                                    completionHandler(sender, e);
                            });
                            break;
                        case UnInstall_Mode.ReInstall:
                            // Reinstall records Success but writes no feature flags and saves
                            // nothing.
                            Manager.ReInstallExecute(true, delegate(SetupManager sender, ProcessCompletionEventArgs e)
                            {
                                Success = e.Success;
                                if (completionHandler != null)
                                    completionHandler(sender, e);
                            });
                            break;
                    }
                    break;
                case WizardMode.Maintenance:
                default:
                    throw new NotSupportedException(Mode.ToString());
            }
        }

        private void SaveAppliedFeaturesStateFromInstalled()
        {
            // Clears Applied on the default installed feature, so only the flags on the custom
            // tree describe what is applied.
            Manager.MainProduct.FeaturesManager.GetDefaultFeature(ProductSourceMode.InstalledProduct).PropertiesKey["Applied"].setValue(false);

            var mgr = Manager.MainProduct.FeaturesManager;
            var customRoot = mgr.FindRootFeature(ProductSourceMode.InstalledProduct, "Custom");
            // Starts from the children of the installed "Custom" root, so the root itself gets no
            // flag.
            SaveAppliedFeaturesStateFromInstalled(customRoot.Children);
        }

        private void SaveAppliedFeaturesStateFromInstalled(IEnumerable<Tortabex.Deployment.Package.Features.Feature> features)
        {
            foreach (var item in features)
            {
                // Depth-first, with each parent's flag written before its children's, copying each
                // feature's InstanceSelected into its Applied property.
                item.PropertiesKey["Applied"].setValue(item.InstanceSelected);
                SaveAppliedFeaturesStateFromInstalled(item.Children);
            }
        }

        private void SaveAppliedFeaturesStateFromSource()
        {
            var mgr = Manager.MainProduct.FeaturesManager;
            // The same test as StartDeploymentProcess, so the flags follow the features installed.
            bool isCustomMode = WizardWorflow.Can_InstallEditSelectedComponents && WizardWorflow.IsIn_InstallCustomSetupMode == true;
            // When the source tree has no "Custom" root, custom mode falls back to the
            // full-selection branch, which marks the default installed feature as applied.
            if (isCustomMode && mgr.FindRootFeature(ProductSourceMode.Source, "Custom") != null)
            { // tree copy
                Manager.MainProduct.FeaturesManager.GetDefaultFeature(ProductSourceMode.InstalledProduct).PropertiesKey["Applied"].setValue(false);
                // Marks the default installed feature as not applied, then copies the selection
                // from the source custom tree onto the installed custom tree feature by feature.
                SaveAppliedFeaturesStateFromSource(mgr.FindRootFeature(ProductSourceMode.Source, "Custom").Children, mgr.FindRootFeature(ProductSourceMode.InstalledProduct, "Custom").Children);
            }
            else // full selection
                Manager.MainProduct.FeaturesManager.GetDefaultFeature(ProductSourceMode.InstalledProduct).PropertiesKey["Applied"].setValue(true);
        }

        private void SaveAppliedFeaturesStateFromSource(IEnumerable<Tortabex.Deployment.Package.Features.Feature> src_features, IEnumerable<Tortabex.Deployment.Package.Features.Feature> dst_features)
        {
            foreach (var item in src_features)
            {
                // Looks up the installed feature with the same Id; GetFeature throws
                // KeyNotFoundException when the installed tree has no such feature.
                var f = GetFeature(dst_features, item.Id);
                // Children are handled before the parent's own flag is set, the reverse of the
                // order used for the installed-only pass.
                SaveAppliedFeaturesStateFromSource(item.Children, f.Children);

                f.PropertiesKey["Applied"].setValue(item.InstanceSelected);
            }
        }

        private Tortabex.Deployment.Package.Features.Feature GetFeature(IEnumerable<Tortabex.Deployment.Package.Features.Feature> dst_features, string id)
        {
            foreach (var item in dst_features)
            {
                // Linear scan where the first match wins; the ordinal ignore-case comparison makes
                // "Core" match "CORE".
                if (string.Equals(item.Id, id, StringComparison.OrdinalIgnoreCase))
                    return item;
            }
            throw new KeyNotFoundException(id);
        }

        /// <summary>
        /// Register uninstall keys entries
        /// </summary>
        protected virtual void RegisterUninstallers()
        {
        }

        /// <summary>
        /// Suspend Thread
        /// </summary>
        public virtual bool PauseDeploymentProcessThread()
        {
            // Returns the manager's own result unchanged.
            return Manager.Suspend();
        }

        /// <summary>
        /// Resume Thread
        /// </summary>
        public virtual void ResumeDeploymentProcessThread()
        {
            Manager.Resume();
        }

        /// <summary>
        /// Calculate the required disk space for installation
        /// </summary>
        /// <param name="mainProductGuid">The main product identifier.</param>
        /// <param name="mode">Mode</param>
        /// <returns></returns>
        public virtual long CalculateInstallationRequiredDiskSpace(System.Guid mainProductGuid, ProductSourceMode mode)
        {
            return Manager.CalculateInstallationRequiredDiskSpace(mainProductGuid,mode);
        }
        #endregion

        #region DefaultDeploymentMessagesManager Members

        public override void ProgressStateChanged()
        {

        }

        #endregion
    }
}
