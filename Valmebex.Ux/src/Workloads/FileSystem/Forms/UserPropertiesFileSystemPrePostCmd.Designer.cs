namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    partial class UserPropertiesFileSystemPrePostCmd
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesFileSystemPrePostCmd));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.buttonBrowsePost = new System.Windows.Forms.Button();
            this.buttonBrowsePre = new System.Windows.Forms.Button();
            this.textBoxPreSnapshotCmd = new System.Windows.Forms.TextBox();
            this.textBoxPostSnapshotCmd = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.errorTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // buttonBrowsePost
            // 
            resources.ApplyResources(this.buttonBrowsePost, "buttonBrowsePost");
            this.buttonBrowsePost.Name = "buttonBrowsePost";
            this.buttonBrowsePost.UseVisualStyleBackColor = true;
            this.buttonBrowsePost.Click += new System.EventHandler(this.buttonBrowsePost_Click);
            // 
            // buttonBrowsePre
            // 
            resources.ApplyResources(this.buttonBrowsePre, "buttonBrowsePre");
            this.buttonBrowsePre.Name = "buttonBrowsePre";
            this.buttonBrowsePre.UseVisualStyleBackColor = true;
            this.buttonBrowsePre.Click += new System.EventHandler(this.buttonBrowsePre_Click);
            // 
            // textBoxPreSnapshotCmd
            // 
            resources.ApplyResources(this.textBoxPreSnapshotCmd, "textBoxPreSnapshotCmd");
            this.textBoxPreSnapshotCmd.Name = "textBoxPreSnapshotCmd";
            // 
            // textBoxPostSnapshotCmd
            // 
            resources.ApplyResources(this.textBoxPostSnapshotCmd, "textBoxPostSnapshotCmd");
            this.textBoxPostSnapshotCmd.Name = "textBoxPostSnapshotCmd";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // errorTextBox
            // 
            this.errorTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.errorTextBox, "errorTextBox");
            this.errorTextBox.Name = "errorTextBox";
            this.errorTextBox.ReadOnly = true;
            // 
            // UserPropertiesFileSystemPrePostCmd
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.errorTextBox);
            this.Controls.Add(this.buttonBrowsePost);
            this.Controls.Add(this.buttonBrowsePre);
            this.Controls.Add(this.textBoxPreSnapshotCmd);
            this.Controls.Add(this.textBoxPostSnapshotCmd);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Name = "UserPropertiesFileSystemPrePostCmd";
            this.Load += new System.EventHandler(this.UserPropertiesFileSystemPrePostCmd_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button buttonBrowsePost;
        private System.Windows.Forms.Button buttonBrowsePre;
        private System.Windows.Forms.TextBox textBoxPreSnapshotCmd;
        private System.Windows.Forms.TextBox textBoxPostSnapshotCmd;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox errorTextBox;
    }
}
