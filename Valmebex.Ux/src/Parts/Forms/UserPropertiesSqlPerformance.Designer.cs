namespace Valmebex.Ux.Parts.Forms
{
    partial class UserPropertiesSqlPerformance
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesSqlPerformance));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelSqlBufferSize = new System.Windows.Forms.Label();
            this.labelSqlBuffers = new System.Windows.Forms.Label();
            this.labelDpBufferSize = new System.Windows.Forms.Label();
            this.labelDpBuffers = new System.Windows.Forms.Label();
            this.labelStripes = new System.Windows.Forms.Label();
            this.textBoxDpBuffers = new System.Windows.Forms.TextBox();
            this.textBoxDpBufferSize = new System.Windows.Forms.TextBox();
            this.textBoxSqlBuffers = new System.Windows.Forms.TextBox();
            this.textBoxSqlBufferSize = new System.Windows.Forms.TextBox();
            this.textBoxStripes = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // labelSqlBufferSize
            // 
            resources.ApplyResources(this.labelSqlBufferSize, "labelSqlBufferSize");
            this.labelSqlBufferSize.Name = "labelSqlBufferSize";
            // 
            // labelSqlBuffers
            // 
            resources.ApplyResources(this.labelSqlBuffers, "labelSqlBuffers");
            this.labelSqlBuffers.Name = "labelSqlBuffers";
            // 
            // labelDpBufferSize
            // 
            resources.ApplyResources(this.labelDpBufferSize, "labelDpBufferSize");
            this.labelDpBufferSize.Name = "labelDpBufferSize";
            // 
            // labelDpBuffers
            // 
            resources.ApplyResources(this.labelDpBuffers, "labelDpBuffers");
            this.labelDpBuffers.Name = "labelDpBuffers";
            // 
            // labelStripes
            // 
            resources.ApplyResources(this.labelStripes, "labelStripes");
            this.labelStripes.Name = "labelStripes";
            // 
            // textBoxDpBuffers
            // 
            resources.ApplyResources(this.textBoxDpBuffers, "textBoxDpBuffers");
            this.textBoxDpBuffers.Name = "textBoxDpBuffers";
            this.textBoxDpBuffers.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // textBoxDpBufferSize
            // 
            resources.ApplyResources(this.textBoxDpBufferSize, "textBoxDpBufferSize");
            this.textBoxDpBufferSize.Name = "textBoxDpBufferSize";
            this.textBoxDpBufferSize.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // textBoxSqlBuffers
            // 
            resources.ApplyResources(this.textBoxSqlBuffers, "textBoxSqlBuffers");
            this.textBoxSqlBuffers.Name = "textBoxSqlBuffers";
            this.textBoxSqlBuffers.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // textBoxSqlBufferSize
            // 
            resources.ApplyResources(this.textBoxSqlBufferSize, "textBoxSqlBufferSize");
            this.textBoxSqlBufferSize.Name = "textBoxSqlBufferSize";
            this.textBoxSqlBufferSize.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // textBoxStripes
            // 
            resources.ApplyResources(this.textBoxStripes, "textBoxStripes");
            this.textBoxStripes.Name = "textBoxStripes";
            this.textBoxStripes.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // UserPropertiesSqlPerformance
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxStripes);
            this.Controls.Add(this.textBoxSqlBufferSize);
            this.Controls.Add(this.textBoxSqlBuffers);
            this.Controls.Add(this.textBoxDpBufferSize);
            this.Controls.Add(this.textBoxDpBuffers);
            this.Controls.Add(this.labelStripes);
            this.Controls.Add(this.labelSqlBufferSize);
            this.Controls.Add(this.labelSqlBuffers);
            this.Controls.Add(this.labelDpBufferSize);
            this.Controls.Add(this.labelDpBuffers);
            this.Name = "UserPropertiesSqlPerformance";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label labelSqlBufferSize;
        private System.Windows.Forms.Label labelSqlBuffers;
        private System.Windows.Forms.Label labelDpBufferSize;
        private System.Windows.Forms.Label labelDpBuffers;
        private System.Windows.Forms.Label labelStripes;
        private System.Windows.Forms.TextBox textBoxStripes;
        private System.Windows.Forms.TextBox textBoxSqlBufferSize;
        private System.Windows.Forms.TextBox textBoxSqlBuffers;
        private System.Windows.Forms.TextBox textBoxDpBufferSize;
        private System.Windows.Forms.TextBox textBoxDpBuffers;
    }
}
