using System.ComponentModel;
using System.Windows.Forms;

namespace Valmebex.Ux.Parts.Forms
{
    partial class UserPropertiesSqlVssBackup
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private ErrorProvider errorProvider1;
        private TextBox textBoxRemoteNodeName;
        private Label labelRemoteNodeName;
        private TextBox textBoxLocalNodeName;
        private Label labelLocalNodeName;
        private Label labelDestination;
        private ComboBox comboBoxDestination;
        private CheckBox JITVSScheckBox;
        private bool _isLocalConfigured=false;
        private bool _isTsmConfigured = false;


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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesSqlVssBackup));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.textBoxRemoteNodeName = new System.Windows.Forms.TextBox();
            this.labelRemoteNodeName = new System.Windows.Forms.Label();
            this.textBoxLocalNodeName = new System.Windows.Forms.TextBox();
            this.labelLocalNodeName = new System.Windows.Forms.Label();
            this.labelDestination = new System.Windows.Forms.Label();
            this.comboBoxDestination = new System.Windows.Forms.ComboBox();
            this.JITVSScheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // textBoxRemoteNodeName
            // 
            resources.ApplyResources(this.textBoxRemoteNodeName, "textBoxRemoteNodeName");
            this.textBoxRemoteNodeName.Name = "textBoxRemoteNodeName";
            // 
            // labelRemoteNodeName
            // 
            resources.ApplyResources(this.labelRemoteNodeName, "labelRemoteNodeName");
            this.labelRemoteNodeName.Name = "labelRemoteNodeName";
            // 
            // textBoxLocalNodeName
            // 
            resources.ApplyResources(this.textBoxLocalNodeName, "textBoxLocalNodeName");
            this.textBoxLocalNodeName.Name = "textBoxLocalNodeName";
            // 
            // labelLocalNodeName
            // 
            resources.ApplyResources(this.labelLocalNodeName, "labelLocalNodeName");
            this.labelLocalNodeName.Name = "labelLocalNodeName";
            // 
            // labelDestination
            // 
            resources.ApplyResources(this.labelDestination, "labelDestination");
            this.labelDestination.Name = "labelDestination";
            // 
            // comboBoxDestination
            // 
            this.comboBoxDestination.FormattingEnabled = true;
            this.comboBoxDestination.Items.AddRange(new object[] {
            resources.GetString("comboBoxDestination.Items"),
            resources.GetString("comboBoxDestination.Items1"),
            resources.GetString("comboBoxDestination.Items2")});
            resources.ApplyResources(this.comboBoxDestination, "comboBoxDestination");
            this.comboBoxDestination.Name = "comboBoxDestination";
            // 
            // JITVSScheckBox
            // 
            resources.ApplyResources(this.JITVSScheckBox, "JITVSScheckBox");
            this.JITVSScheckBox.Checked = true;
            this.JITVSScheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.JITVSScheckBox.Name = "JITVSScheckBox";
            this.JITVSScheckBox.UseVisualStyleBackColor = true;
            // 
            // UserPropertiesSqlVssBackup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.JITVSScheckBox);
            this.Controls.Add(this.comboBoxDestination);
            this.Controls.Add(this.textBoxRemoteNodeName);
            this.Controls.Add(this.labelRemoteNodeName);
            this.Controls.Add(this.textBoxLocalNodeName);
            this.Controls.Add(this.labelLocalNodeName);
            this.Controls.Add(this.labelDestination);
            this.Name = "UserPropertiesSqlVssBackup";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
