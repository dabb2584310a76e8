/*
 * Error end page that shows the reported exception's message in a label above the text box, with
 * the full exception text in the box.
 */
using Tortabex.Deployment.WizardWorkflows.Wizard;

namespace UI.WinForms.Pages
{
    using Dialogs;
    /// <summary>
    /// Error end page: the message of the error the deployment reported, its details below.
    /// </summary>
    public class Page_Finish : UI.WinForms.Pages.Page_Base_Text
    {
        private System.Windows.Forms.Label lbMessage;

        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            this.lbMessage = new System.Windows.Forms.Label();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentTextBox
            // 
            this.contentTextBox.Size = new System.Drawing.Size(602, 195);
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(3, 50);
            this.panel3.Size = new System.Drawing.Size(604, 197);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lbMessage);
            // 
            // lbMessage
            // 
            this.lbMessage.Location = new System.Drawing.Point(3, 3);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(604, 44);
            this.lbMessage.TabIndex = 1;
            // 
            // Page_Finish
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Page_Finish";
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public Page_Finish(WizardForm wizard, string pageId)
            : base(wizard, pageId)
        {
            InitializeComponent();
        }

        public override void OnPage_Start(WizardWorkflowItem item)
        {
            base.OnPage_Start(item);

            // Without a reported error the page keeps the text of its resource.
            var error = Wizard.UIProvider.LastException;
            if (error != null)
            {
                // The label gets the short message, and ToString adds the exception type, inner
                // exceptions and stack trace for the text area.
                lbMessage.Text = error.Message;
                SetText(error.ToString());
            }
        }
    }
}
