namespace Valmebex.Ux.Parts.Forms
{
    partial class UserPropertiesSqlLogging
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button buttonPruneFilesNow;
        private System.Windows.Forms.Label labelNumberDaysKeep;
        private System.Windows.Forms.CheckBox checkBoxPruneFiles;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.Label labelLogName;
        private System.Windows.Forms.PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.TextBox textBoxDaysKeep;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesSqlLogging));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.buttonPruneFilesNow = new System.Windows.Forms.Button();
            this.labelNumberDaysKeep = new System.Windows.Forms.Label();
            this.checkBoxPruneFiles = new System.Windows.Forms.CheckBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.labelLogName = new System.Windows.Forms.Label();
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.textBoxDaysKeep = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // buttonPruneFilesNow
            // 
            resources.ApplyResources(this.buttonPruneFilesNow, "buttonPruneFilesNow");
            this.buttonPruneFilesNow.Name = "buttonPruneFilesNow";
            this.buttonPruneFilesNow.UseVisualStyleBackColor = true;
            this.buttonPruneFilesNow.Click += new System.EventHandler(this.buttonPruneFilesNow_Click);
            // 
            // labelNumberDaysKeep
            // 
            resources.ApplyResources(this.labelNumberDaysKeep, "labelNumberDaysKeep");
            this.labelNumberDaysKeep.Name = "labelNumberDaysKeep";
            // 
            // checkBoxPruneFiles
            // 
            resources.ApplyResources(this.checkBoxPruneFiles, "checkBoxPruneFiles");
            this.checkBoxPruneFiles.Checked = true;
            this.checkBoxPruneFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPruneFiles.Name = "checkBoxPruneFiles";
            this.checkBoxPruneFiles.UseVisualStyleBackColor = true;
            this.checkBoxPruneFiles.CheckedChanged += new System.EventHandler(this.checkBoxPruneFiles_CheckedChanged);
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxFileName
            // 
            resources.ApplyResources(this.textBoxFileName, "textBoxFileName");
            this.textBoxFileName.Name = "textBoxFileName";
            // 
            // labelLogName
            // 
            resources.ApplyResources(this.labelLogName, "labelLogName");
            this.labelLogName.Name = "labelLogName";
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // textBoxDaysKeep
            // 
            resources.ApplyResources(this.textBoxDaysKeep, "textBoxDaysKeep");
            this.textBoxDaysKeep.Name = "textBoxDaysKeep";
            this.textBoxDaysKeep.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // UserPropertiesSqlLogging
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxDaysKeep);
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.buttonPruneFilesNow);
            this.Controls.Add(this.labelNumberDaysKeep);
            this.Controls.Add(this.checkBoxPruneFiles);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelLogName);
            this.Name = "UserPropertiesSqlLogging";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
