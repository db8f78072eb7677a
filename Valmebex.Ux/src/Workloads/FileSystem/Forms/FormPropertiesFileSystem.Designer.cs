namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    partial class FormPropertiesFileSystem
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "FormPropertiesFileSystem";
            this.Load += new System.EventHandler(this.FormPropertiesFileSystem_Load);
            this.ResumeLayout(false);
        }
    }
}
