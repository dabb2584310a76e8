/*
 * Starts the deployment the first time it is shown and displays the engine's progress state.
 * RefreshProgress copies a snapshot into two labelled bars and recomputes whether Cancel is
 * allowed. The completion callback arrives on the deployment thread and is marshalled to the UI
 * thread. There it picks the workflow command from the result and the cancel source.
 */
using System;
using System.Windows.Forms;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Installers;
using Tortabex.Deployment.WizardWorkflows.Wizard;

namespace UI.WinForms.Pages
{
    using Dialogs;
    /// <summary>
    /// Runs the deployment of the wizard's mode when first shown and follows its progress. At the
    /// end it moves to the success page (Terminate), the cancel page (cancelled by the user) or the
    /// error page.
    /// </summary>
    public class Page_Progress : UI.WinForms.Pages.Page_Base
    {
        private System.Windows.Forms.Label lbActionTitle;
        private System.Windows.Forms.Label lbActionDescription;
        private System.Windows.Forms.ProgressBar progressMain;
        private System.Windows.Forms.Label lbSubDescription;
        private System.Windows.Forms.ProgressBar progressSub;
        /// <summary>
        /// Filled in place by every RefreshProgress call.
        /// </summary>
        private DeploymentProgressSnapshoot snapshot = new DeploymentProgressSnapshoot();
        /// <summary>
        /// Guards against a second deployment when the workflow raises CurrentChanged again on this
        /// step.
        /// </summary>
        private bool started;

        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            this.lbActionTitle = new System.Windows.Forms.Label();
            this.lbActionDescription = new System.Windows.Forms.Label();
            this.progressMain = new System.Windows.Forms.ProgressBar();
            this.lbSubDescription = new System.Windows.Forms.Label();
            this.progressSub = new System.Windows.Forms.ProgressBar();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressSub);
            this.panel1.Controls.Add(this.lbSubDescription);
            this.panel1.Controls.Add(this.progressMain);
            this.panel1.Controls.Add(this.lbActionDescription);
            this.panel1.Controls.Add(this.lbActionTitle);
            // 
            // lbActionTitle
            // 
            this.lbActionTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbActionTitle.Location = new System.Drawing.Point(24, 40);
            this.lbActionTitle.Name = "lbActionTitle";
            this.lbActionTitle.Size = new System.Drawing.Size(560, 16);
            this.lbActionTitle.TabIndex = 0;
            // 
            // lbActionDescription
            // 
            this.lbActionDescription.Location = new System.Drawing.Point(24, 60);
            this.lbActionDescription.Name = "lbActionDescription";
            this.lbActionDescription.Size = new System.Drawing.Size(560, 30);
            this.lbActionDescription.TabIndex = 1;
            // 
            // progressMain
            // 
            this.progressMain.Location = new System.Drawing.Point(24, 95);
            this.progressMain.Name = "progressMain";
            this.progressMain.Size = new System.Drawing.Size(560, 20);
            this.progressMain.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressMain.TabIndex = 2;
            // 
            // lbSubDescription
            // 
            this.lbSubDescription.Location = new System.Drawing.Point(24, 130);
            this.lbSubDescription.Name = "lbSubDescription";
            this.lbSubDescription.Size = new System.Drawing.Size(560, 30);
            this.lbSubDescription.TabIndex = 3;
            // 
            // progressSub
            // 
            this.progressSub.Location = new System.Drawing.Point(24, 165);
            this.progressSub.Name = "progressSub";
            this.progressSub.Size = new System.Drawing.Size(560, 20);
            this.progressSub.TabIndex = 4;
            // 
            // Page_Progress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_Progress";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public Page_Progress(WizardForm wizard, string pageId)
            : base(wizard)
        {
            InitializeComponent();
            // Texts come from the resources pageId + "_Title" and pageId + "_Description". For a
            // page id X, those are X_Title and X_Description.
            pageTitle.Text = Wizard.Manager.GetString(pageId + "_Title");
            pageDescription.Text = Wizard.Manager.GetString(pageId + "_Description");
        }

        public override void OnPage_Start(WizardWorkflowItem item)
        {
            base.OnPage_Start(item);

            // The page is started again when a command is refused: the deployment runs once.
            if (started)
                return;
            started = true;

            // Cancel follows the engine (RefreshProgress); the end of the deployment moves on.
            Item.CanNext = false;
            Item.CanPrevious = false;
            // All three buttons are off before the deployment starts. RefreshProgress later turns
            // Cancel back on when the engine allows it.
            Item.CanCancel = false;
            Wizard.RefreshButtonStates();
            Wizard.UIProvider.StartDeploymentProcess(Deployment_Completed);
        }

        /// <summary>
        /// Shows the engine's progress state; on the UI thread.
        /// </summary>
        public void RefreshProgress()
        {
            Wizard.Manager.DeploymentManager.ProgressState.GetState(snapshot);
            lbActionTitle.Text = snapshot.actionTitle;
            lbActionDescription.Text = snapshot.actionDescription;
            lbSubDescription.Text = snapshot.actionSubDescription;
            SetProgress(progressMain, snapshot.progressValue, snapshot.progressMax);
            SetProgress(progressSub, snapshot.subProgressValue, snapshot.subProgressMax);

            CancelStateProvider cancel = Wizard.Manager.DeploymentManager.CancelProvider;
            // Recomputed on every refresh, so Cancel stays disabled once a cancel is pending even
            // if the engine still allows cancelling.
            Item.CanCancel = cancel.CanCancel && !cancel.CancelPending;
            Wizard.RefreshButtonStates();
        }

        /// <summary>
        /// A negative value means the length is not known yet.
        /// </summary>
        private static void SetProgress(ProgressBar bar, int value, int max)
        {
            // Examples: a value of -1 gives a marquee and leaves the range untouched. A value of 7
            // with max 0 gives Maximum 1 and Value 1. A value of 12 with max 10 is clamped to 10.
            // Maximum is set before Value so the value stays in range.
            bar.Style = value < 0 ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            if (value >= 0)
            {
                bar.Maximum = Math.Max(max, 1);
                bar.Value = Math.Min(value, bar.Maximum);
            }
        }

        /// <summary>
        /// Called on the deployment thread.
        /// </summary>
        private void Deployment_Completed(SetupManager sender, ProcessCompletionEventArgs e)
        {
            // BeginInvoke returns without waiting. The workflow commands run later on the UI
            // thread.
            Wizard.BeginInvoke(new MethodInvoker(delegate
            {
                var workflow = Wizard.UIProvider.WizardWorflow;
                // Terminate, not Next: Next ends the Delete and Modify workflows without their
                // success page.
                if (e.Success)
                    workflow.Command_Terminate();
                else if (Wizard.Manager.DeploymentManager.CancelProvider.CancelSource == CancelStateSource.User)
                {
                    // Cancel may have been cleared by the Cancel button or by RefreshProgress, so
                    // it is allowed again before the cancel command is sent.
                    Item.CanCancel = true;
                    workflow.Command_Cancel();
                }
                else
                    workflow.Command_Error();
            }));
        }
    }
}
