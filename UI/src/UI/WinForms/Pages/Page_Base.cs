using Tortabex.Deployment.WizardWorkflows.Wizard;
using System.Windows.Forms;

namespace UI.WinForms.Pages
{
    using Dialogs;

    /// <summary>
    /// Base of the wizard pages: a white header (title and description) above the content panel.
    /// </summary>
    public class Page_Base : UserControl
    {
        protected Panel panel1;
        protected Panel panel2;
        protected Label pageTitle;
        protected Label pageDescription;
        private Label headerLine;

        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pageTitle = new System.Windows.Forms.Label();
            this.pageDescription = new System.Windows.Forms.Label();
            this.headerLine = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Location = new System.Drawing.Point(3, 63);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(610, 257);
            this.panel1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.pageDescription);
            this.panel2.Controls.Add(this.pageTitle);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(616, 60);
            this.panel2.TabIndex = 1;
            // 
            // pageTitle
            // 
            this.pageTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pageTitle.Location = new System.Drawing.Point(12, 9);
            this.pageTitle.Name = "pageTitle";
            this.pageTitle.Size = new System.Drawing.Size(592, 16);
            this.pageTitle.TabIndex = 0;
            // 
            // pageDescription
            // 
            this.pageDescription.Location = new System.Drawing.Point(24, 27);
            this.pageDescription.Name = "pageDescription";
            this.pageDescription.Size = new System.Drawing.Size(580, 30);
            this.pageDescription.TabIndex = 1;
            // 
            // headerLine
            // 
            this.headerLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.headerLine.Location = new System.Drawing.Point(0, 60);
            this.headerLine.Name = "headerLine";
            this.headerLine.Size = new System.Drawing.Size(616, 2);
            this.headerLine.TabIndex = 2;
            // 
            // Page_Base
            // 
            // No scaling here: each designed page scales itself, once.
            this.Controls.Add(this.headerLine);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "Page_Base";
            this.Size = new System.Drawing.Size(616, 320);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// For the designer only.
        /// </summary>
        public Page_Base()
            : this(null)
        {
        }

        /// <summary>
        /// The wizard may be null (designer); the pages then skip their texts.
        /// </summary>
        public Page_Base(WizardForm wizard)
        {
            Wizard = wizard;
            InitializeComponent();
        }

        public WizardForm Wizard { get; private set; }

        /// <summary>
        /// The workflow item of this page; null until the page is first shown.
        /// </summary>
        public WizardWorkflowItem Item { get; private set; }

        /// <summary>
        /// Text of the Next button on this page; the form's default when empty.
        /// </summary>
        public string NextText { get; protected set; }

        /// <summary>
        /// Called each time the workflow makes this page current.
        /// </summary>
        public virtual void OnPage_Start(WizardWorkflowItem item)
        {
            Item = item;
        }

        /// <summary>
        /// False keeps the wizard on this page when Next is clicked.
        /// </summary>
        public virtual bool Validate_Next()
        {
            return true;
        }

        /// <summary>
        /// False keeps the wizard on this page when Previous is clicked.
        /// </summary>
        public virtual bool Validate_Previous()
        {
            return true;
        }
    }
}
