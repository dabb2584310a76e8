/*
 * Welcome page of the wizard: its heading depends on the WizardMode, and every text is a resource
 * string formatted with the main product's default name. Install, UnInstall and Modify each have
 * their own heading key; any other mode uses Welcome_Config. The base page's title and description
 * are blanked, leaving the three labels as the page's only text.
 */
using Tortabex.Deployment.Assistant;
using System.Windows.Forms;

namespace UI.WinForms.Pages
{
    using Dialogs;

    /// <summary>
    /// Fenetre courante SETUP
    /// </summary>
    public class Page_Welcome : UI.WinForms.Pages.Page_Base
    {
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Label textSub;
        private System.Windows.Forms.Label textMain;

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
            this.lbTitle = new System.Windows.Forms.Label();
            this.textSub = new System.Windows.Forms.Label();
            this.textMain = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.textSub);
            this.panel1.Controls.Add(this.textMain);
            this.panel1.Controls.Add(this.lbTitle);
            // 
            // lbTitle
            // 
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new System.Drawing.Point(24, 20);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(554, 39);
            this.lbTitle.TabIndex = 0;
            this.lbTitle.Text = "label1";
            // 
            // textSub
            // 
            this.textSub.Location = new System.Drawing.Point(37, 155);
            this.textSub.Name = "textSub";
            this.textSub.Size = new System.Drawing.Size(559, 29);
            this.textSub.TabIndex = 4;
            this.textSub.Text = "label1";
            // 
            // textMain
            // 
            this.textMain.Location = new System.Drawing.Point(37, 59);
            this.textMain.Name = "textMain";
            this.textMain.Size = new System.Drawing.Size(559, 96);
            this.textMain.TabIndex = 3;
            this.textMain.Text = "label1";
            // 
            // Page_Welcome
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_Welcome";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initialization de la fenetre
        /// </summary>
        /// <param name="wizard"></param>
        /// <param name="mode">Mode d'ouverture de cette page</param>
        public Page_Welcome(WizardForm wizard, WizardMode mode)
            : base(wizard)
        {
            InitializeComponent();
            pageDescription.Text = "";
            pageTitle.Text = "";

            // With no wizard the labels keep their designer text "label1".
            if (Wizard == null)
                return;

            string welcomeMessage = "";
            switch (mode)
            {
                case WizardMode.Install:
                    welcomeMessage = Wizard.Manager.GetString("Welcome_Install", wizard.UIProvider.MainProduct.DefaultProduct.ProductName);
                    break;
                case WizardMode.UnInstall:
                    welcomeMessage = Wizard.Manager.GetString("Welcome_Delete", wizard.UIProvider.MainProduct.DefaultProduct.ProductName);
                    break;
                case WizardMode.Modify:
                    welcomeMessage = Wizard.Manager.GetString("Welcome_Update", wizard.UIProvider.MainProduct.DefaultProduct.ProductName);
                    break;
                default:
                    // Any mode not listed above gets the configuration heading.
                    welcomeMessage = Wizard.Manager.GetString("Welcome_Config", wizard.UIProvider.MainProduct.DefaultProduct.ProductName);
                    break;
            }

            lbTitle.Text = welcomeMessage;
            // The main and sub texts are the same for every mode; only the heading changes.
            textMain.Text = Wizard.Manager.GetString("Welcome_MainText", wizard.UIProvider.MainProduct.DefaultProduct.ProductName);
            textSub.Text = Wizard.Manager.GetString("Welcome_SubText", wizard.UIProvider.MainProduct.DefaultProduct.ProductName);
        }
    }
}
