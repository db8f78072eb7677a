using Valmebex.Ux.Parts.Forms;

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    partial class FormPropertiesExchange
    {
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormPropertiesExchange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "FormPropertiesExchange";
            this.Load += new System.EventHandler(this.FormPropertiesExchange_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
