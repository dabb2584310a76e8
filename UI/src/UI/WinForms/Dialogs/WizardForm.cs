/*
 * Hosts one page per workflow item in a single panel and shows only the page of the current step.
 * The UI provider's workflow raises CurrentChanged and Finished, which swap pages and close the
 * window. Each page must first be registered through RegisterPage, which stores it in the item's
 * local properties. Previous and Next ask the current page to validate before sending the workflow
 * command. Cancel asks for confirmation, and while a deployment runs it asks the engine to cancel
 * instead. Button states follow the current step's flags through RefreshButtonStates, which pages
 * also call after changing those flags.
 */
using System;
using System.Windows.Forms;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.WizardWorkflows.Wizard;
using Tortabex.Workflows;

using UI.WinForms.Pages;

namespace UI.WinForms.Dialogs
{
    /// <summary>
    /// The wizard window: it shows the page of the workflow's current step, and its buttons send
    /// the workflow's commands.
    /// </summary>
    public class WizardForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel pageHost;
        private System.Windows.Forms.Label buttonsLine;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;

        #region Ctors
        public WizardForm(WinFormsSetupUI uiProvider)
        {
            if (uiProvider == null) throw new ArgumentNullException("uiProvider");

            // Must be set before the lines below, since Manager reads through UIProvider.
            UIProvider = uiProvider;

            InitializeComponent();

            Text = Manager.MainProductName;
            btnPrevious.Text = Manager.GetString("Wizard_Previous");
            btnCancel.Text = Manager.GetString("Wizard_Cancel");
        }
        #endregion

        #region Properties
        public WinFormsSetupUI UIProvider { get; private set; }

        public SetupManager Manager
        {
            get { return UIProvider.Manager; }
        }

        /// <summary>
        /// The page shown; null before the workflow starts.
        /// </summary>
        public Page_Base CurrentPage { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the page of a workflow item, hidden until the item becomes current.
        /// </summary>
        public void RegisterPage(WizardWorkflowItem item, Page_Base page)
        {
            // WizardWorflow_CurrentChanged reads the page back under this same key, so every item
            // must be registered before it can become current.
            item.LocalProperties["Page"] = page;
            page.Visible = false;
            page.Dock = DockStyle.Fill;
            pageHost.Controls.Add(page);
        }

        /// <summary>
        /// The buttons follow the current step; on an end step Next reads Finish.
        /// </summary>
        public void RefreshButtonStates()
        {
            WorkflowStepBase<WizardWorkflowItem> step = UIProvider.WizardWorflow.Current;
            if (step == null)
                return;

            btnPrevious.Enabled = step.CanPrevious;
            btnNext.Enabled = step.CanNext;
            btnCancel.Enabled = step.CanCancel;

            // Precedence: a final step always shows Finish. Otherwise a page's own NextText wins,
            // as on the ready page. Failing both, the plain Next text is used.
            if (step is WorkflowStepFinal<WizardWorkflowItem>)
                btnNext.Text = Manager.GetString("Wizard_Finish");
            else if (CurrentPage != null && !string.IsNullOrEmpty(CurrentPage.NextText))
                btnNext.Text = CurrentPage.NextText;
            else
                btnNext.Text = Manager.GetString("Wizard_Next");
        }

        /// <summary>
        /// Shows the page of the new current step. The workflow raises this also when a command is
        /// refused, with the same step.
        /// </summary>
        public void WizardWorflow_CurrentChanged(object sender, EventArgs e)
        {
            WorkflowStepBase<WizardWorkflowItem> step = UIProvider.WizardWorflow.Current;
            if (step == null)
                return;

            Page_Base page = (Page_Base)step.Content.LocalProperties["Page"];
            // The page is swapped only when it differs. OnPage_Start still runs on every raise, so
            // pages must tolerate being started again on the same step.
            if (page != CurrentPage)
            {
                if (CurrentPage != null)
                    CurrentPage.Visible = false;
                CurrentPage = page;
                page.Visible = true;
            }
            // The page starts before the buttons are refreshed, so flags the page sets in
            // OnPage_Start show up at once.
            page.OnPage_Start(step.Content);
            RefreshButtonStates();
        }

        public void WizardWorflow_Finished(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Event Handlers
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            // A page returning false keeps the wizard on the current step.
            if (CurrentPage.Validate_Previous())
                UIProvider.WizardWorflow.Command_Previous();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (CurrentPage.Validate_Next())
                UIProvider.WizardWorflow.Command_Next();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The step is captured before the modal question so it can be compared once the answer
            // comes back.
            WorkflowStepBase<WizardWorkflowItem> step = UIProvider.WizardWorflow.Current;
            // The step may have moved on (end of the deployment) while the question was open.
            if (MessageBox.Show(this, Manager.GetString("Wizard_CancelConfirm"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes
                || step != UIProvider.WizardWorflow.Current)
                return;

            // A running deployment is cancelled by the engine; its end moves the wizard on.
            if (CurrentPage is Page_Progress)
            {
                // Cancel is disabled right away so a second request cannot be sent.
                // RefreshProgress keeps it off while the cancel is pending, and
                // Deployment_Completed then sends Command_Cancel.
                Manager.DeploymentManager.CancelProvider.RequestCancel();
                CurrentPage.Item.CanCancel = false;
                RefreshButtonStates();
            }
            else
                UIProvider.WizardWorflow.Command_Cancel();
        }

        private void WizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the window is Cancel; it is refused while the deployment runs.
            if (e.CloseReason == CloseReason.UserClosing && UIProvider.WizardWorflow.Current != null && !(UIProvider.WizardWorflow.Current is WorkflowStepFinal<WizardWorkflowItem>))
            {
                // Any user close is refused unless there is no step or the step is final. When
                // Cancel is enabled and no deployment runs, the close goes through the confirmed
                // Cancel path instead.
                e.Cancel = true;
                if (btnCancel.Enabled && !(CurrentPage is Page_Progress))
                    btnCancel_Click(sender, e);
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Layout only. The button texts set here are replaced: Previous and Cancel in the
        /// constructor, Next by RefreshButtonStates.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageHost = new System.Windows.Forms.Panel();
            this.buttonsLine = new System.Windows.Forms.Label();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pageHost
            // 
            this.pageHost.Location = new System.Drawing.Point(0, 0);
            this.pageHost.Name = "pageHost";
            this.pageHost.Size = new System.Drawing.Size(616, 320);
            this.pageHost.TabIndex = 0;
            // 
            // buttonsLine
            // 
            this.buttonsLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.buttonsLine.Location = new System.Drawing.Point(0, 320);
            this.buttonsLine.Name = "buttonsLine";
            this.buttonsLine.Size = new System.Drawing.Size(616, 2);
            this.buttonsLine.TabIndex = 1;
            // 
            // btnPrevious
            // 
            this.btnPrevious.Location = new System.Drawing.Point(361, 332);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(75, 23);
            this.btnPrevious.TabIndex = 2;
            this.btnPrevious.Text = "< Précédent";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(442, 332);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 3;
            this.btnNext.Text = "Suivant >";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(529, 332);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Annuler";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // WizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(616, 365);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.buttonsLine);
            this.Controls.Add(this.pageHost);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "WizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardForm_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
