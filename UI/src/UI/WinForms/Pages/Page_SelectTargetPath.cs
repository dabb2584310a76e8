/*
 * Wizard page where the user picks the installation folder. It shows the space the install needs
 * and the free space on the chosen path. Entering the page loads the product's stored target path
 * and computes the required size. Each edit of the path box is written straight back to the
 * product and refreshes the labels and the Next state. Validate_Next then checks for an empty
 * path, too little disk space, and whether the folder can be created. It proves the folder can be
 * created by creating it and then removing what it added.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Tortabex.Deployment;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.WizardWorkflows;
using Tortabex.Deployment.WizardWorkflows.Wizard;
using Tortabex.Deployment.WizardWorkflows.Utils;
using Tortabex.Deployment.Installers.Packages;


using UI.WinForms.Dialogs;

namespace UI.WinForms.Pages
{
	/// <summary>
	/// Page de la sélection du répertoire d'installation.
	/// </summary>
	public class Page_SelectTargetPath : UI.WinForms.Pages.Page_Base
	{
		#region Fields
		/// <summary>
		/// Set only in OnPage_Start; Validate_Next compares free space against it.
		/// </summary>
		private long m_requiredDiskSpace;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox targetPathBox;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.FolderBrowserDialog browseForFolder;
		private System.Windows.Forms.Label lbRequiredSpace;
		private System.Windows.Forms.Label lbAvailableDiskSpace;
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Public properties.
		public long RequiredDiskSpace 
		{
			get { return m_requiredDiskSpace;}
			private set { m_requiredDiskSpace = value;}
		}

		#endregion


		#region Ctors
		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		/// <param name="wizard"></param>
		public Page_SelectTargetPath(UI.WinForms.Dialogs.WizardForm wizard) : base(wizard)
		{
			InitializeComponent();

			pageTitle.Text = Wizard.Manager.GetString("CustomInstallation_Title");
			pageDescription.Text = Wizard.Manager.GetString("DirSelect_Description");
			btnBrowse.Text = Wizard.Manager.GetString("DirSelect_Browse");
			label1.Text = Wizard.Manager.GetString("DirSelect_SelectDirectoryBox");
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
            this.label1 = new System.Windows.Forms.Label();
            this.targetPathBox = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.browseForFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.lbRequiredSpace = new System.Windows.Forms.Label();
            this.lbAvailableDiskSpace = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lbAvailableDiskSpace);
            this.panel1.Controls.Add(this.lbRequiredSpace);
            this.panel1.Controls.Add(this.btnBrowse);
            this.panel1.Controls.Add(this.targetPathBox);
            this.panel1.Controls.Add(this.label1);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 82);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Dossier d\'installation :";
            // 
            // targetPathBox
            // 
            this.targetPathBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.targetPathBox.Location = new System.Drawing.Point(24, 98);
            this.targetPathBox.Name = "targetPathBox";
            this.targetPathBox.Size = new System.Drawing.Size(557, 20);
            this.targetPathBox.TabIndex = 1;
            this.targetPathBox.TextChanged += new System.EventHandler(this.targetPathBox_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(24, 124);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "Parcourir";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lbRequiredSpace
            // 
            this.lbRequiredSpace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbRequiredSpace.Location = new System.Drawing.Point(105, 124);
            this.lbRequiredSpace.Name = "lbRequiredSpace";
            this.lbRequiredSpace.Size = new System.Drawing.Size(476, 13);
            this.lbRequiredSpace.TabIndex = 4;
            this.lbRequiredSpace.Text = "label2";
            this.lbRequiredSpace.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbAvailableDiskSpace
            // 
            this.lbAvailableDiskSpace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbAvailableDiskSpace.Location = new System.Drawing.Point(105, 137);
            this.lbAvailableDiskSpace.Name = "lbAvailableDiskSpace";
            this.lbAvailableDiskSpace.Size = new System.Drawing.Size(476, 13);
            this.lbAvailableDiskSpace.TabIndex = 5;
            this.lbAvailableDiskSpace.Text = "label2";
            this.lbAvailableDiskSpace.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Page_SelectTargetPath
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_SelectTargetPath";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


		#region Page state


		private void RefreshPageState()
		{
			// When the platform cannot report free space, the label is blanked and no disk check
			// is made here.
			if(Tortabex.Deployment.OSAL.OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.SupportGetDiskFreeSpace == true)
			{
				if( string.IsNullOrEmpty(targetPathBox.Text) == true )
				{
					lbAvailableDiskSpace.Text = Wizard.Manager.GetString("DirSelect_EmptyDirectory");
				}
				else
				{
					long diskspace = OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.GetDiskFreeSpace(targetPathBox.Text);
					// Any value of zero or below is shown as "no size available" instead of a
					// number.
					if(diskspace <= 0)
					{
						lbAvailableDiskSpace.Text = Wizard.Manager.GetString("DirSelect_NoSizeAvailable");
					}
					else
					{
						lbAvailableDiskSpace.Text = Wizard.Manager.GetString("DirSelect_SizeAvailable", FormatUtils.FormatSize(diskspace));
					}
				}
			}
			// Cannot determinate free space, do not show the value.
			else
				lbAvailableDiskSpace.Text = "";

			// Item can be null here, in which case only the labels are updated. Next needs only a
			// non-empty path; the stricter checks wait for Validate_Next.
			if (null != Item)
			{
				Item.CanNext = !string.IsNullOrEmpty(targetPathBox.Text);
				Wizard.RefreshButtonStates();
			}
		}

		#endregion


		#region Private methods.
		/// <summary>
		/// Walks from the target upward and collects each missing directory, deepest first,
		/// stopping at the first one that exists. For example, with C:\A present, C:\A\B\C gives
		/// ["C:\A\B\C", "C:\A\B"].
		/// </summary>
		private List<string> GetNonExistantDirectories(string TargetDirectoryName)
		{
			string path = TargetDirectoryName;
			DirectoryInfo di = null;
			List<string> result=new List<string>();

			while (di == null || !di.Exists)
			{
				di = new DirectoryInfo(path);
				if (!di.Exists)
					result.Add(path);
				else
					break;

				path = Path.GetDirectoryName(path);
			}

			return result;
		}
		#endregion


		#region Public methods.
		public override void OnPage_Start(Tortabex.Deployment.WizardWorkflows.Wizard.WizardWorkflowItem item)
		{
			base.OnPage_Start (item);

			// Only apply Custom mode in Wipe For Edit scenario.
			if (Wizard.UIProvider.WizardWorflow.Can_InstallEditSelectedComponents == true)
				Wizard.Manager.MainProduct.FeaturesManager.ApplyFeature(
					ProductSourceMode.Original,
					Wizard.Manager.MainProduct.FeaturesManager.FindRootFeature(
						ProductSourceMode.Original,
						"Custom"
						));

			// Setting Text raises TextChanged when the value differs, which stores the parsed path
			// back into InstanceTargetPath.
			targetPathBox.Text = Wizard.UIProvider.MainProduct.ParseStaticPath(Wizard.UIProvider.MainProduct.SourceProduct.InstanceTargetPath);
            
			RequiredDiskSpace = Wizard.UIProvider.CalculateInstallationRequiredDiskSpace(Wizard.Manager.MainProductGuid,ProductSourceMode.Original);
			lbRequiredSpace.Text = Wizard.Manager.GetString( "DirSelect_SizeRequired", new object[]{FormatUtils.FormatSize(RequiredDiskSpace)});
		
			// Called explicitly because TextChanged does not fire when the text is unchanged, and
			// because RequiredDiskSpace is only set just above.
			RefreshPageState();
		}
		#endregion
		#region Event Handlers.
		private void targetPathBox_TextChanged(object sender, System.EventArgs e)
		{
			// Every keystroke is stored in the product unchanged, so the target path is live state
			// rather than something committed on Next.
			Wizard.UIProvider.MainProduct.SourceProduct.InstanceTargetPath = targetPathBox.Text;
			RefreshPageState();
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			if (browseForFolder.ShowDialog() == DialogResult.OK)
			{
				// Goes through TextChanged, so a browsed path is stored and refreshed like a typed
				// one.
				targetPathBox.Text = browseForFolder.SelectedPath;
			}
		}

		public override bool Validate_Next()
		{
			if (base.Validate_Next() == false)
				return false;
			string targetPath = targetPathBox.Text;

			// Déclaration d'un répertoire d'installation.
			if( string.IsNullOrEmpty(targetPath) == true)
			{
				MessageBox.Show(Wizard.Manager.GetString("DirSelect_EmptyDirectory"), Wizard.Manager.GetString("Common_Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// Check Free disk space
			if(Tortabex.Deployment.OSAL.OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.SupportGetDiskFreeSpace == true)
			{
				long diskspace = OSALProvider.CurrentProvider.CurrentPlatformProvider.DirectoriesProvider.GetDiskFreeSpace(targetPathBox.Text);
				if(diskspace <= 0)
				{
					// Zero or negative free space is reported as a read-only target and blocks the
					// step.
					MessageBox.Show(Wizard.Manager.GetString("DirSelect_ReadOnlyDirectory"), Wizard.Manager.GetString("Common_Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				if(diskspace < RequiredDiskSpace)
				{
					// The message gets the raw byte counts. For example, 500000000 required
					// against 200000000 free blocks the step.
					MessageBox.Show(Wizard.Manager.GetString("DirSelect_DriveToSmall",RequiredDiskSpace,diskspace), Wizard.Manager.GetString("Common_Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}


			// Test du répertoire.
			if( Directory.Exists (targetPath) == false)
			{
				try
				{
					// The list is taken before creating, so it names only the directories this
					// check adds.
					List<string> nonExistants = GetNonExistantDirectories(targetPath);
					try
					{
						DirectoryInfo dinfo = new DirectoryInfo(targetPath);
						dinfo.Create();
					}
					finally
					{
						//Delete the directories which has created
						for (int i = 0; i < nonExistants.Count; i++)
						{
							try
							{
								// Deletion runs deepest first, because a non-recursive
								// Directory.Delete only removes empty directories. Failures are
								// ignored, so a partly created tree may remain.
								Directory.Delete(nonExistants[i]);
							}
							catch
							{}
						}
					}
				}
				catch(System.Exception e)
				{
					// Any failure while listing or creating, including a bad path, is reported
					// with the exception message and keeps the user on the page.
					MessageBox.Show(Wizard.Manager.GetString("DirSelect_CannotCreateTarget",targetPath,e.Message), Wizard.Manager.GetString("Common_Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}
			return true;
		}
		#endregion

	}
}
