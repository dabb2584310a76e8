/*
 * Install-type choice page with two buttons, typical and custom, each of which records the choice
 * in the workflow and advances at once. On each start the page disables Next, and it enables the
 * custom button only when the workflow lets the user edit the features or the target path.
 */
using Tortabex.Deployment.WizardWorkflows.Wizard;
using System.Windows.Forms;

namespace UI.WinForms.Pages
{
    using Dialogs;
    /// <summary>
    /// Choix du type d'installation : standard ou personnalisée
    /// </summary>
    public class Page_SelectWizardMode : UI.WinForms.Pages.Page_Base
    {
        /// <summary>
        /// Each button stores the mode and moves on; Next stays disabled until one is clicked. Only
        /// the custom mode shows the features and target path pages.
        /// </summary>
        private System.Windows.Forms.Button modeTypical;
        private System.Windows.Forms.Button modeCustom;

        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            this.modeTypical = new System.Windows.Forms.Button();
            this.modeCustom = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.modeCustom);
            this.panel1.Controls.Add(this.modeTypical);
            // 
            // modeTypical
            // 
            this.modeTypical.Location = new System.Drawing.Point(170, 67);
            this.modeTypical.Name = "modeTypical";
            this.modeTypical.Size = new System.Drawing.Size(271, 43);
            this.modeTypical.TabIndex = 0;
            this.modeTypical.Text = "Installation standard";
            this.modeTypical.UseVisualStyleBackColor = true;
            this.modeTypical.Click += new System.EventHandler(this.modeTypical_Click);
            // 
            // modeCustom
            // 
            this.modeCustom.Location = new System.Drawing.Point(170, 116);
            this.modeCustom.Name = "modeCustom";
            this.modeCustom.Size = new System.Drawing.Size(271, 43);
            this.modeCustom.TabIndex = 1;
            this.modeCustom.Text = "Installation personnalisée";
            this.modeCustom.UseVisualStyleBackColor = true;
            this.modeCustom.Click += new System.EventHandler(this.modeCustom_Click);
            // 
            // Page_SelectWizardMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_SelectWizardMode";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public Page_SelectWizardMode(WizardForm wizard)
            : base(wizard)
        {
            InitializeComponent();
            pageTitle.Text = Wizard.Manager.GetString("SetupMode_Title");
            pageDescription.Text = Wizard.Manager.GetString("SetupMode_Description");
            modeTypical.Text = Wizard.Manager.GetString("SetupMode_Typical");
            modeCustom.Text = Wizard.Manager.GetString("SetupMode_Custom");
        }

        public override void OnPage_Start(WizardWorkflowItem item)
        {
            base.OnPage_Start(item);

            // Custom is offered if either of the two edits is allowed, since either one gives the
            // custom path a page to show.
            modeCustom.Enabled = Wizard.UIProvider.WizardWorflow.Can_InstallEditSelectedComponents || Wizard.UIProvider.WizardWorflow.Can_InstallEditTargetPath;
            // Set again on every start, so coming back to this page always requires a new click.
            Item.CanNext = false;
            Wizard.RefreshButtonStates();
        }

        private void modeTypical_Click(object sender, System.EventArgs e)
        {
            // The choice is stored before Command_Next so the workflow sees it when it moves on.
            // CanNext is raised so the step's state allows Next.
            Wizard.UIProvider.WizardWorflow.IsIn_InstallCustomSetupMode = false;
            Item.CanNext = true;
            Wizard.UIProvider.WizardWorflow.Command_Next();
        }

        private void modeCustom_Click(object sender, System.EventArgs e)
        {
            Wizard.UIProvider.WizardWorflow.IsIn_InstallCustomSetupMode = true;
            Item.CanNext = true;
            Wizard.UIProvider.WizardWorflow.Command_Next();
        }
    }
}
