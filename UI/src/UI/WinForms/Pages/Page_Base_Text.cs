using System.Windows.Forms;

namespace UI.WinForms.Pages
{
    using Dialogs;

    /// <summary>
    /// A page that shows a text of the product's resources (licence, readme, end pages...). The
    /// header comes from the keys textKey + "_Title" and textKey + "_Description".
    /// </summary>
    public class Page_Base_Text : UI.WinForms.Pages.Page_Base
    {
        protected Panel panel3;
        protected RichTextBox contentTextBox;

        #region Code généré par le Concepteur de composants

        private void InitializeComponent()
        {
            this.panel3 = new System.Windows.Forms.Panel();
            this.contentTextBox = new System.Windows.Forms.RichTextBox();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel3.Controls.Add(this.contentTextBox);
            this.panel3.Location = new System.Drawing.Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(1);
            this.panel3.Size = new System.Drawing.Size(604, 242);
            this.panel3.TabIndex = 0;
            // 
            // contentTextBox
            // 
            this.contentTextBox.BackColor = System.Drawing.Color.White;
            this.contentTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.contentTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentTextBox.Location = new System.Drawing.Point(1, 1);
            this.contentTextBox.Name = "contentTextBox";
            this.contentTextBox.ReadOnly = true;
            this.contentTextBox.Size = new System.Drawing.Size(602, 240);
            this.contentTextBox.TabIndex = 0;
            this.contentTextBox.Text = "";
            // 
            // Page_Base_Text
            // 
            // The designed pages scale themselves; used directly, this class is the page.
            if (GetType() == typeof(Page_Base_Text))
            {
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            }
            this.Name = "Page_Base_Text";
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// For the designer only.
        /// </summary>
        public Page_Base_Text()
            : this(null, null)
        {
        }

        public Page_Base_Text(WizardForm wizard, string textKey)
            : base(wizard)
        {
            InitializeComponent();

            if (wizard == null)
                return;

            pageTitle.Text = Wizard.Manager.GetString(textKey + "_Title");
            pageDescription.Text = Wizard.Manager.GetString(textKey + "_Description");

            // The manager gives the key itself back when the product has no resources.
            CurrentText = Wizard.Manager.GetString(textKey);
            if (CurrentText == textKey)
                CurrentText = "";
            SetText(CurrentText);
        }

        /// <summary>
        /// The text of the resource; empty when the product has none.
        /// </summary>
        public string CurrentText { get; private set; }

        /// <summary>
        /// Shows a text, as RTF when it is RTF.
        /// </summary>
        protected void SetText(string text)
        {
            if (text.StartsWith(@"{\rtf"))
                contentTextBox.Rtf = text;
            else
                contentTextBox.Text = text;
        }
    }
}
