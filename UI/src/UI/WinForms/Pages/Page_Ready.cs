/*
 * Builds the summary text each time the ready page is shown. In install mode it reads the source
 * product, and otherwise the installed one. The feature list appears only for a custom install or
 * a modify. The required disk space appears only for an install. Going back from the install
 * summary after a typical choice clears the stored setup choice.
 */
using System;
using System.Collections.Generic;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Package.Features;
using Tortabex.Deployment.WizardWorkflows;
using Tortabex.Deployment.WizardWorkflows.Utils;
using Tortabex.Deployment.WizardWorkflows.Wizard;

namespace UI.WinForms.Pages
{
    using Dialogs;
    /// <summary>
    /// Summary before the deployment starts. The text is the resource of the page id, with {0} the
    /// product name, {1} the target path, {2} the chosen features (custom install and modify) and
    /// {3} the required space (install); Next reads the resource pageId + "_Next".
    /// </summary>
    public class Page_Ready : UI.WinForms.Pages.Page_Base_Text
    {
        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Page_Ready
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_Ready";
            this.ResumeLayout(false);

        }

        #endregion

        public Page_Ready(WizardForm wizard, string pageId)
            : base(wizard, pageId)
        {
            InitializeComponent();
            NextText = Wizard.Manager.GetString(pageId + "_Next");
        }

        public override void OnPage_Start(WizardWorkflowItem item)
        {
            base.OnPage_Start(item);

            var provider = Wizard.UIProvider;
            bool install = provider.Mode == WizardMode.Install;
            var product = install ? provider.MainProduct.SourceProduct : provider.MainProduct.InstalledProduct;
            ProductSourceMode sourceMode = install ? ProductSourceMode.Source : ProductSourceMode.InstalledProduct;

            // Stays empty unless a root feature with id Custom exists and the flow is a custom
            // install (true, not null or false) or modifies installed components.
            string features = "";
            Feature custom = provider.MainProduct.FeaturesManager.FindRootFeature(sourceMode, "Custom");
            if (custom != null && (install ? provider.WizardWorflow.IsIn_InstallCustomSetupMode == true : provider.WizardWorflow.Mode_UnInstall == UnInstall_Mode.ModifyInstalledComponents))
                features = ListSelectedFeatures(custom.Children, "");

            // Formatted for display. Modes other than install pass an empty string for {3}.
            string requiredSpace = install ? FormatUtils.FormatSize(provider.CalculateInstallationRequiredDiskSpace(Wizard.Manager.MainProductGuid, sourceMode)) : "";

            SetText(Wizard.Manager.GetString(Item.PageId, Wizard.Manager.MainProductName, provider.MainProduct.ParseStaticPath(product.InstanceTargetPath), features, requiredSpace));
        }

        /// <summary>
        /// A typical install is chosen again when going back.
        /// </summary>
        public override bool Validate_Previous()
        {
            // Only on the install summary, and only for the typical choice (false). A custom
            // choice (true) is kept.
            if (Item.PageId == StandardPagesId.Install_Ready && Wizard.UIProvider.WizardWorflow.IsIn_InstallCustomSetupMode == false)
                Wizard.UIProvider.WizardWorflow.IsIn_InstallCustomSetupMode = null;
            return base.Validate_Previous();
        }

        /// <summary>
        /// Walks the tree depth first. An unselected feature hides its whole subtree, even children
        /// that are selected. Each level adds four spaces, and a missing title falls back to the
        /// id. Example: selected A with selected child B gives "A", then "    B", each followed by
        /// a newline.
        /// </summary>
        private static string ListSelectedFeatures(IEnumerable<Feature> features, string indent)
        {
            string result = "";
            foreach (var feature in features)
            {
                if (feature.InstanceSelected)
                    result += indent + (string.IsNullOrEmpty(feature.Title) ? feature.Id : feature.Title) + Environment.NewLine
                        + ListSelectedFeatures(feature.Children, indent + "    ");
            }
            return result;
        }
    }
}
