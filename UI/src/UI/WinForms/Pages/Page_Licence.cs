/*
 * Wizard page that shows a licence text, supplied by the base text page under the "licence" key,
 * and blocks the Next step until the accept box is checked. The constructor also records on the
 * workflow whether the page counts as present, based on whether that text is empty. Both entering
 * the page and toggling the box go through one method that recomputes whether Next is allowed and
 * asks the wizard to redraw its buttons.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Tortabex.Deployment;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.WizardWorkflows;
using Tortabex.Deployment.WizardWorkflows.Wizard;
using Tortabex.Deployment.WizardWorkflows.Utils;

using UI.WinForms.Dialogs;

namespace UI.WinForms.Pages
{
	/// <summary>
	/// Page de la licence.
	/// </summary>
	public class Page_Licence : UI.WinForms.Pages.Page_Base_Text
	{
		#region Fields

		private System.Windows.Forms.CheckBox acceptLicenceBox;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Ctors
		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		/// <param name="wizard"></param>
		public Page_Licence(UI.WinForms.Dialogs.WizardForm wizard) : base(wizard, "licence")
		{
			InitializeComponent();

			// Mise à jour du flag indiquant si la page de licence est visible.
			Wizard.UIProvider.WizardWorflow.Has_LicencePage = !string.IsNullOrEmpty(base.CurrentText);


			this.acceptLicenceBox.Text = Wizard.Manager.GetString("Licence_Accept");
			this.pageTitle.Text = Wizard.Manager.GetString("Licence_Title");
			this.pageDescription.Text = Wizard.Manager.GetString("Licence_Description");
		}
		#endregion



		#region Form code générated

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.acceptLicenceBox = new System.Windows.Forms.CheckBox();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentTextBox
            // 
            this.contentTextBox.Size = new System.Drawing.Size(602, 217);
            // 
            // panel3
            // 
            this.panel3.Size = new System.Drawing.Size(604, 219);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.acceptLicenceBox);
            this.panel1.Controls.SetChildIndex(this.acceptLicenceBox, 0);
            this.panel1.Controls.SetChildIndex(this.panel3, 0);
            // 
            // acceptLicenceBox
            // 
            this.acceptLicenceBox.AutoSize = true;
            this.acceptLicenceBox.Location = new System.Drawing.Point(4, 230);
            this.acceptLicenceBox.Name = "acceptLicenceBox";
            this.acceptLicenceBox.Size = new System.Drawing.Size(171, 17);
            this.acceptLicenceBox.TabIndex = 2;
            this.acceptLicenceBox.Text = "J\'accepte le contrat de licence";
            this.acceptLicenceBox.UseVisualStyleBackColor = true;
            this.acceptLicenceBox.CheckedChanged += new System.EventHandler(this.acceptLicenceBox_CheckedChanged);
            // 
            // Page_Licence
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_Licence";
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion




		#region Private methods.

		private void RefreshUIState()
		{
			// The checkbox keeps its state while the page instance lives, so coming back to the
			// page keeps an earlier acceptance.
			Item.CanNext = acceptLicenceBox.Checked;
			Wizard.RefreshButtonStates();
		}

		#endregion

		#region Public Methods

		public override void OnPage_Start(Tortabex.Deployment.WizardWorkflows.Wizard.WizardWorkflowItem item)
		{
			base.OnPage_Start (item);
			// Re-evaluated on each entry so Next matches the checkbox before the user touches it.
			RefreshUIState();
		}

		#endregion


		#region Event Handlers.

		private void acceptLicenceBox_CheckedChanged(object sender, System.EventArgs e)
		{
			RefreshUIState();
		}

		#endregion
	}
}
