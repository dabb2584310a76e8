using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Package.Features;
using Tortabex.Deployment.WizardWorkflows;
using Tortabex.Deployment.WizardWorkflows.Provider;
using Tortabex.Deployment.WizardWorkflows.Wizard;

using UI.WinForms.Dialogs;
using UI.WinForms.Pages;

namespace UI.WinForms
{
    /// <summary>
    /// The WinForms wizard: one page per workflow item, shown in a <see cref="WizardForm"/>.
    /// </summary>
    public class WinFormsSetupUI : StandardWizardUIProvider
    {
        /// <summary>
        /// 1 while a progress refresh is queued on the form.
        /// </summary>
        private int progressRefreshPending;

        /// <summary>
        /// The wizard window; created by PrepareWizard.
        /// </summary>
        public WizardForm Wizard { get; private set; }

        /// <summary>
        /// The last error reported by the deployment, shown by the error page.
        /// </summary>
        public Exception LastException { get; private set; }

        /// <summary>
        /// The form exists before the base builds the workflow, because the pages are created then.
        /// </summary>
        public override void PrepareWizard(WizardMode mode)
        {
            Wizard = new WizardForm(this);
            base.PrepareWizard(mode);

            WizardWorflow.CurrentChanged += Wizard.WizardWorflow_CurrentChanged;
            WizardWorflow.Finished += Wizard.WizardWorflow_Finished;
        }

        /// <summary>
        /// Runs the wizard on the calling thread until its window closes.
        /// </summary>
        public override bool RunWizard()
        {
            WizardWorflow.Start();
            Application.Run(Wizard);
            Wizard.Dispose();
            return Success == true;
        }

        /// <summary>
        /// Every page is created here, once: some set workflow flags that later conditions read.
        /// </summary>
        protected override void InitializeWizardPage(WizardWorkflowItem item)
        {
            string id = item.PageId;
            Page_Base page;

            if (id == StandardPagesId.Install_Welcome || id == StandardPagesId.UnInstall_Welcome)
                page = new Page_Welcome(Wizard, Mode);
            else if (id == StandardPagesId.Install_Licence)
                page = new Page_Licence(Wizard);
            else if (id == StandardPagesId.Install_Readme)
            {
                Page_Base_Text readme = new Page_Base_Text(Wizard, "readme");
                WizardWorflow.Has_ReadmePage = !string.IsNullOrEmpty(readme.CurrentText);
                page = readme;
            }
            else if (id == StandardPagesId.Install_UnInstallOldVersionPrompt)
                page = new Page_Base_Text(Wizard, "OldVersion");
            else if (id == StandardPagesId.Install_SelectWizardMode)
                page = new Page_SelectWizardMode(Wizard);
            else if (id == StandardPagesId.Install_SelectComponents)
                page = new Page_SelectFeatures(Wizard, ProductSourceMode.Source);
            else if (id == StandardPagesId.UnInstall_ModifyInstalled_SelectComponents)
            {
                // The tree shows what is installed: the Applied flags saved by the last install.
                ReadAppliedFeaturesState();
                Page_SelectFeatures features = new Page_SelectFeatures(Wizard, ProductSourceMode.InstalledProduct);
                WizardWorflow.can_UnInstallModifyInstalledComponents = features.CustomFeature != null;
                page = features;
            }
            else if (id == StandardPagesId.Install_SelectTargetPath)
                page = new Page_SelectTargetPath(Wizard);
            else if (id == StandardPagesId.UnInstall_SelectMode)
                page = new Page_UnInstallMode(Wizard);
            // The *_Ready, *_Progress and *_Error ids; the others (*_Success, *_Cancel) only show
            // their text.
            else if (id.EndsWith("_Ready"))
                page = new Page_Ready(Wizard, id);
            else if (id.EndsWith("Progress"))
                page = new Page_Progress(Wizard, id);
            else if (id.EndsWith("_Error"))
                page = new Page_Finish(Wizard, id);
            else
                page = new Page_Base_Text(Wizard, id);

            Wizard.RegisterPage(item, page);
        }

        /// <summary>
        /// Copies the Applied flags of the installed "Custom" tree to the selection; a full install
        /// (default feature applied) selects every feature.
        /// </summary>
        private void ReadAppliedFeaturesState()
        {
            var mgr = MainProduct.FeaturesManager;
            var custom = mgr.FindRootFeature(ProductSourceMode.InstalledProduct, "Custom");
            if (custom == null)
                return;

            var defaultProperties = mgr.GetDefaultFeature(ProductSourceMode.InstalledProduct).PropertiesKey;
            ReadAppliedFeaturesState(custom.Children, defaultProperties.FieldExists("Applied") && defaultProperties["Applied"].getValue(false));
        }

        private void ReadAppliedFeaturesState(IEnumerable<Feature> features, bool fullSelection)
        {
            foreach (var item in features)
            {
                if (fullSelection)
                    item.InstanceSelected = true;
                else if (item.PropertiesKey.FieldExists("Applied"))
                    item.InstanceSelected = item.PropertiesKey["Applied"].getValue(false);
                ReadAppliedFeaturesState(item.Children, fullSelection);
            }
        }

        /// <summary>
        /// Called by the deployment thread, often: one refresh at a time is queued on the form.
        /// </summary>
        public override void ProgressStateChanged()
        {
            if (Wizard == null || !Wizard.IsHandleCreated)
                return;

            if (Interlocked.Exchange(ref progressRefreshPending, 1) == 0)
                Wizard.BeginInvoke(new MethodInvoker(delegate
                {
                    Interlocked.Exchange(ref progressRefreshPending, 0);
                    Page_Progress page = Wizard.CurrentPage as Page_Progress;
                    if (page != null)
                        page.RefreshProgress();
                }));
        }

        /// <summary>
        /// Called by the deployment thread; the error page shows it when the deployment ends.
        /// </summary>
        public override void InstallerException(Exception ex)
        {
            LastException = ex;
        }
    }
}
