/*
 * Shows a language choice before the setup wizard when the main product offers two or more
 * cultures, and applies the choice to the UI manager's CurrentCulture. The static SelectLang entry
 * point handles the zero- and one-culture cases itself and only builds the form for larger lists.
 * The form fills its combo box in the same order as the culture array, so a combo index is also an
 * index into Cultures. It preselects the installed UI culture, and every later selection change is
 * written to the manager at once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Tortabex.Deployment;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.RuntimeManager;
using Tortabex.Deployment.RuntimeManager.Client;

using UI.WinForms.Pages;

namespace UI.WinForms.Dialogs
{
	/// <summary>
	/// Description résumée de SelectLang.
	/// </summary>
	public class SelectLangForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Only the button captions are translated in code; the window title and icon come from the
		/// designer.
		/// </summary>
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.ComboBox langSelector;
		private WinFormsSetupUI m_UIProvider;
		/// <summary>
		/// Same order as langSelector.Items, which the change handler relies on.
		/// </summary>
		private Tortabex.Deployment.Package.Objects.DeploymentCultureInfo[] m_cultures;
		
		private System.ComponentModel.IContainer components = null;

		#region Ctors
		public SelectLangForm(WinFormsSetupUI uiProvider, Tortabex.Deployment.Package.Objects.DeploymentCultureInfo[] cultures)
		{
			if (uiProvider == null) throw new ArgumentNullException("uiProvider");
			if (cultures == null) throw new ArgumentNullException("cultures");

			UIProvider = uiProvider;
			Cultures = cultures;
			

			// Requis pour la prise en charge du Concepteur Windows Forms
			InitializeComponent();

			nextButton.Text = UIProvider.Manager.GetString("Wizard_Next");
			cancelBtn.Text = UIProvider.Manager.GetString("Wizard_Cancel");


			// The first pass needs an exact name match with the installed UI culture, for example
			// "fr-FR" against "fr-FR".
			bool cultureFound = false;
			int index = 0;
			// populate combobox from Culture.
			foreach(Tortabex.Deployment.Package.Objects.DeploymentCultureInfo c in cultures)
			{
				// The comboboxitem is filled by the native culture name.
				langSelector.Items.Add(c.WrappedCultureInfo.NativeName);

				// Mark combobox to this culture.
				if (c.Name.Equals(System.Globalization.CultureInfo.InstalledUICulture.Name))
				{
					cultureFound = true;
					langSelector.SelectedIndex = index;
				}
				index++;
			}

			if (!cultureFound)
			{
				index = 0;
				// The fallback pass matches by prefix without regard to case: an installed "fr-FR"
				// matches a culture named "fr". There is no break, so if several cultures match,
				// the last one in the array stays selected.
				foreach(Tortabex.Deployment.Package.Objects.DeploymentCultureInfo c in cultures)
				{
					if (!string.IsNullOrEmpty(System.Globalization.CultureInfo.InstalledUICulture.Name) &&
						System.Globalization.CultureInfo.InstalledUICulture.Name.StartsWith(c.Name,StringComparison.OrdinalIgnoreCase))
					{
						cultureFound = true;
						langSelector.SelectedIndex = index;
					}
					index++;
				}
			}

			// Update the currently used language for this form.
			if (!cultureFound)
				langSelector.SelectedIndex = 0;
			else
			{
				// The index setting in the loops already raised the change handler; this reassigns it.
				UIProvider.Manager.CurrentCulture = Cultures[langSelector.SelectedIndex];
			}

			// Localiser en fonction de la culture choisie, quelle que soit la branche qui l'a choisie.
			nextButton.Text = UIProvider.Manager.GetString("Wizard_Next");
			// At this point the captions come from the chosen culture rather than from the one
			// that was current when the constructor started.
			cancelBtn.Text = UIProvider.Manager.GetString("Wizard_Cancel");
		}
		#endregion

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);

			// Setting TopMost and then clearing it brings the dialog in front of other windows
			// without leaving it always on top.
			TopMost = true;
			TopMost = false;
		}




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

		#region Properties
		public WinFormsSetupUI UIProvider
		{
			get { return m_UIProvider;}
			private set { m_UIProvider = value;}
		}
		public Tortabex.Deployment.Package.Objects.DeploymentCultureInfo[] Cultures
		{
			get { return m_cultures;}
			private set { m_cultures = value;}
		}

		#endregion

		#region Methods.

		/// <summary>
		/// Returns false only when the user closes the dialog without OK. The return value does not
		/// say which culture is current, because the combo box has already written every selection
		/// to the manager, even one followed by Cancel.
		/// </summary>
		public static bool SelectLang(WinFormsSetupUI uiProvider)
		{
			if (uiProvider == null) throw new ArgumentNullException("uiProvider");

			Tortabex.Deployment.Package.Objects.DeploymentCultureInfo[] cultures = uiProvider.MainProduct.DefaultProduct.Resources.AvailableCultures;
			// With no cultures, the manager falls back to the invariant culture and no dialog is
			// shown.
			if (cultures == null || cultures.Length < 1)
			{
				uiProvider.Manager.CurrentCulture = Tortabex.Deployment.Package.Objects.DeploymentCultureInfo.InvariantCulture;

				return true;
			}
				// Only use Current Culture, no more lang form available.
			else if (cultures.Length == 1)
			{
				uiProvider.Manager.CurrentCulture = cultures[0];
				return true;
			}
				// Choose your language form
			else
			{
				// A form shown modally is not disposed when it closes, so it is disposed here.
				using (SelectLangForm form = new SelectLangForm(uiProvider,cultures))
				{
					// Choose your language
					if (form.ShowDialog()!= DialogResult.OK)
						return false;

					return true;
				}
			}
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectLangForm));
			this.cancelBtn = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.langSelector = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(297, 77);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(75, 23);
			this.cancelBtn.TabIndex = 0;
			this.cancelBtn.Text = "Annuler";
			this.cancelBtn.UseVisualStyleBackColor = true;
			// 
			// nextButton
			// 
			this.nextButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.nextButton.Location = new System.Drawing.Point(216, 77);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(75, 23);
			this.nextButton.TabIndex = 1;
			this.nextButton.Text = "Suivant";
			this.nextButton.UseVisualStyleBackColor = true;
			// 
			// langSelector
			// 
			this.langSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.langSelector.FormattingEnabled = true;
			this.langSelector.Location = new System.Drawing.Point(12, 35);
			this.langSelector.Name = "langSelector";
			this.langSelector.Size = new System.Drawing.Size(360, 21);
			this.langSelector.TabIndex = 2;
			this.langSelector.SelectedIndexChanged += new System.EventHandler(this.langSelector_SelectedIndexChanged);
			// 
			// SelectLangForm
			// 
			this.AcceptButton = this.nextButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new System.Drawing.Size(384, 112);
			this.ControlBox = false;
			this.Controls.Add(this.langSelector);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.cancelBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SelectLangForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DreamShield";
			this.ResumeLayout(false);

		}
#endregion

#region EventHandlers.
		/// <summary>
		/// Fires on every index change, including the ones the constructor makes, so the manager
		/// always tracks the visible selection.
		/// </summary>
		private void langSelector_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UIProvider.Manager.CurrentCulture = Cultures[langSelector.SelectedIndex];
		}
#endregion
	}
}
