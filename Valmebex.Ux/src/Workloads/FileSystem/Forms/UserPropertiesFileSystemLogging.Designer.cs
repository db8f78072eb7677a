using System.ComponentModel;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    partial class UserPropertiesFileSystemLogging
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Button buttonPruneFilesNow;
        private Label labelNumberDaysKeep;
        private CheckBox checkBoxPruneFiles;
        private Button buttonBrowse;
        private TextBox textBoxFileName;
        private Label labelLogName;
        private ErrorProvider errorProvider1;
        private TextBox textBoxMessage;
        private PictureBox pictureBoxMessage;
        private TextBox textBoxDaysKeep;
        private Label labelLastPruneDate;
        private TextBox textBoxLastPruneDate;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesFileSystemLogging));
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.buttonPruneFilesNow = new System.Windows.Forms.Button();
            this.labelNumberDaysKeep = new System.Windows.Forms.Label();
            this.checkBoxPruneFiles = new System.Windows.Forms.CheckBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.labelLogName = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.textBoxDaysKeep = new System.Windows.Forms.TextBox();
            this.textBoxLastPruneDate = new System.Windows.Forms.TextBox();
            this.labelLastPruneDate = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxMessage.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            // 
            // buttonPruneFilesNow
            // 
            resources.ApplyResources(this.buttonPruneFilesNow, "buttonPruneFilesNow");
            this.buttonPruneFilesNow.Name = "buttonPruneFilesNow";
            this.buttonPruneFilesNow.UseVisualStyleBackColor = true;
            this.buttonPruneFilesNow.Click += new System.EventHandler(this.buttonPruneFilesNow_ClickAsync);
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
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // textBoxDaysKeep
            // 
            resources.ApplyResources(this.textBoxDaysKeep, "textBoxDaysKeep");
            this.textBoxDaysKeep.Name = "textBoxDaysKeep";
            this.textBoxDaysKeep.Validated += new System.EventHandler(this.textBoxes_Validated);
            // 
            // textBoxLastPruneDate
            // 
            this.textBoxLastPruneDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxLastPruneDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            resources.ApplyResources(this.textBoxLastPruneDate, "textBoxLastPruneDate");
            this.textBoxLastPruneDate.Name = "textBoxLastPruneDate";
            this.textBoxLastPruneDate.ReadOnly = true;
            // 
            // labelLastPruneDate
            // 
            resources.ApplyResources(this.labelLastPruneDate, "labelLastPruneDate");
            this.labelLastPruneDate.Name = "labelLastPruneDate";
            // 
            // UserPropertiesFileSystemLogging
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelLastPruneDate);
            this.Controls.Add(this.textBoxLastPruneDate);
            this.Controls.Add(this.textBoxDaysKeep);
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.buttonPruneFilesNow);
            this.Controls.Add(this.labelNumberDaysKeep);
            this.Controls.Add(this.checkBoxPruneFiles);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelLogName);
            this.Name = "UserPropertiesFileSystemLogging";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
