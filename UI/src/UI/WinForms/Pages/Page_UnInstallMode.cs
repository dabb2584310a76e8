/*
 * Uninstall-mode wizard page with three buttons: reinstall, modify and remove. Next is disabled
 * when the page starts, so the user has to press one of the buttons. Each button stores its
 * UnInstall_Mode in the workflow, enables Next and moves the workflow forward at once. Reinstall
 * and modify are enabled only as far as the workflow's flags allow, while the remove button is
 * left as the designer made it.
 */
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.WizardWorkflows.Wizard;
using System.Windows.Forms;

namespace UI.WinForms.Pages
{
    using Dialogs;
    /// <summary>
    /// Choix du mode d'installation
    /// </summary>
    public class Page_UnInstallMode : UI.WinForms.Pages.Page_Base
    {
        private System.Windows.Forms.Button modeReInstall;
        private System.Windows.Forms.Button modeUninstall;
        private System.Windows.Forms.Button modeModify;

        /// <summary>
        /// Nettoie les ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.modeReInstall = new System.Windows.Forms.Button();
            this.modeModify = new System.Windows.Forms.Button();
            this.modeUninstall = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.modeUninstall);
            this.panel1.Controls.Add(this.modeModify);
            this.panel1.Controls.Add(this.modeReInstall);
            // 
            // modeReInstall
            // 
            this.modeReInstall.Location = new System.Drawing.Point(170, 43);
            this.modeReInstall.Name = "modeReInstall";
            this.modeReInstall.Size = new System.Drawing.Size(271, 43);
            this.modeReInstall.TabIndex = 2;
            this.modeReInstall.Text = "Installation personnalisée";
            this.modeReInstall.UseVisualStyleBackColor = true;
            this.modeReInstall.Click += new System.EventHandler(this.modeReInstall_Click);
            // 
            // modeModify
            // 
            this.modeModify.Location = new System.Drawing.Point(171, 92);
            this.modeModify.Name = "modeModify";
            this.modeModify.Size = new System.Drawing.Size(271, 43);
            this.modeModify.TabIndex = 3;
            this.modeModify.Text = "Installation personnalisée";
            this.modeModify.UseVisualStyleBackColor = true;
            this.modeModify.Click += new System.EventHandler(this.modeModify_Click);
            // 
            // modeUninstall
            // 
            this.modeUninstall.Location = new System.Drawing.Point(171, 141);
            this.modeUninstall.Name = "modeUninstall";
            this.modeUninstall.Size = new System.Drawing.Size(271, 43);
            this.modeUninstall.TabIndex = 4;
            this.modeUninstall.Text = "Installation personnalisée";
            this.modeUninstall.UseVisualStyleBackColor = true;
            this.modeUninstall.Click += new System.EventHandler(this.modeUninstall_Click);
            // 
            // Page_UnInstallMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_UnInstallMode";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Unlike the other pages, which accept a null wizard, this constructor reads
        /// Wizard.Manager at once, so it needs a wizard.
        /// </summary>
        public Page_UnInstallMode(WizardForm wizard)
            : base(wizard)
        {
            InitializeComponent();
            pageTitle.Text = Wizard.Manager.GetString("UninstallMode_Title");
            pageDescription.Text = Wizard.Manager.GetString("UninstallMode_Description");
            modeUninstall.Text = Wizard.Manager.GetString("UninstallMode_Delete");
            modeReInstall.Text = Wizard.Manager.GetString("UninstallMode_ReInstall");
            // Each designer placeholder text is replaced by its resource string, so the three
            // buttons only differ in wording from here on.
            modeModify.Text = Wizard.Manager.GetString("UninstallMode_Modify");
        }

        public override void OnPage_Start(WizardWorkflowItem item)
        {
            base.OnPage_Start(item);

            modeReInstall.Enabled = Wizard.UIProvider.WizardWorflow.Can_UnInstallReInstall;
            modeModify.Enabled = Wizard.UIProvider.WizardWorflow.can_UnInstallModifyInstalledComponents;
            // Next stays blocked until a mode button is pressed, and RefreshButtonStates is called
            // after the change so the wizard's buttons reflect it.
            Item.CanNext = false;
            Wizard.RefreshButtonStates();
        }

        private void modeReInstall_Click(object sender, System.EventArgs e)
        {
            // The mode is stored before Command_Next, so the next step sees the choice; CanNext is
            // set back to true, undoing the block set when the page started.
            Wizard.UIProvider.WizardWorflow.Mode_UnInstall = UnInstall_Mode.Component_UnInstallOnly_ReInstallMode;
            Item.CanNext = true;
            Wizard.UIProvider.WizardWorflow.Command_Next();
        }

        private void modeModify_Click(object sender, System.EventArgs e)
        {
            Wizard.UIProvider.WizardWorflow.Mode_UnInstall = UnInstall_Mode.Component_UnInstallOnly_ModifyMode;
            Item.CanNext = true;
            Wizard.UIProvider.WizardWorflow.Command_Next();
        }

        private void modeUninstall_Click(object sender, System.EventArgs e)
        {
            Wizard.UIProvider.WizardWorflow.Mode_UnInstall = UnInstall_Mode.Component_UnInstallOnly_UnInstallMode;
            Item.CanNext = true;
            Wizard.UIProvider.WizardWorflow.Command_Next();
        }
    }
}
