/*
 * Borderless, screen-centred splash with a fixed label and a marquee progress bar. It has no
 * control box and no taskbar button, and its only code builds these controls.
 */
namespace UI.WinForms.Dialogs
{
    /// <summary>
    /// Splash shown while the package loads. No language is known yet, so its text is fixed.
    /// </summary>
    public class LoadingForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel border;
        private System.Windows.Forms.Label lbLoading;
        private System.Windows.Forms.ProgressBar progress;

        public LoadingForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.border = new System.Windows.Forms.Panel();
            this.lbLoading = new System.Windows.Forms.Label();
            this.progress = new System.Windows.Forms.ProgressBar();
            this.border.SuspendLayout();
            this.SuspendLayout();
            // 
            // border
            // 
            this.border.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.border.Controls.Add(this.progress);
            this.border.Controls.Add(this.lbLoading);
            this.border.Dock = System.Windows.Forms.DockStyle.Fill;
            this.border.Location = new System.Drawing.Point(0, 0);
            this.border.Name = "border";
            this.border.Size = new System.Drawing.Size(320, 90);
            this.border.TabIndex = 0;
            // 
            // lbLoading
            // 
            this.lbLoading.Location = new System.Drawing.Point(20, 18);
            this.lbLoading.Name = "lbLoading";
            this.lbLoading.Size = new System.Drawing.Size(278, 20);
            this.lbLoading.TabIndex = 0;
            this.lbLoading.Text = "Loading...";
            // 
            // progress
            // 
            this.progress.Location = new System.Drawing.Point(20, 48);
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(278, 20);
            this.progress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progress.TabIndex = 1;
            // 
            // LoadingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 90);
            this.ControlBox = false;
            this.Controls.Add(this.border);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LoadingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.border.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
