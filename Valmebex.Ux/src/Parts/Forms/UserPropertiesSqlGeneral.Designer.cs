namespace Valmebex.Ux.Parts.Forms
{
    partial class UserPropertiesSqlGeneral
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label labelEstimateChange;
        private System.Windows.Forms.CheckBox checkBoxVssBackup;
        private System.Windows.Forms.CheckBox checkBoxTapeMount;
        private System.Windows.Forms.Label labelFromServer;
        private System.Windows.Forms.TextBox textBoxFromServer;
        private System.Windows.Forms.TextBox textBoxSqlServer;
        private System.Windows.Forms.Label labelSQLServer;
        private System.Windows.Forms.CheckBox checkBoxSQLCompress;
        private System.Windows.Forms.TextBox textBoxChange;
        private System.Windows.Forms.PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.CheckBox checkBoxSQLCheckSum;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesSqlGeneral));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelEstimateChange = new System.Windows.Forms.Label();
            this.checkBoxVssBackup = new System.Windows.Forms.CheckBox();
            this.checkBoxTapeMount = new System.Windows.Forms.CheckBox();
            this.labelFromServer = new System.Windows.Forms.Label();
            this.textBoxFromServer = new System.Windows.Forms.TextBox();
            this.textBoxSqlServer = new System.Windows.Forms.TextBox();
            this.labelSQLServer = new System.Windows.Forms.Label();
            this.checkBoxSQLCompress = new System.Windows.Forms.CheckBox();
            this.textBoxChange = new System.Windows.Forms.TextBox();
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.checkBoxSQLCheckSum = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            this.SuspendLayout();
            this.errorProvider1.ContainerControl = this;
            // 
            // labelEstimateChange
            // 
            resources.ApplyResources(this.labelEstimateChange, "labelEstimateChange");
            this.labelEstimateChange.Name = "labelEstimateChange";
            // 
            // checkBoxVssBackup
            // 
            resources.ApplyResources(this.checkBoxVssBackup, "checkBoxVssBackup");
            this.checkBoxVssBackup.Name = "checkBoxVssBackup";
            this.checkBoxVssBackup.UseVisualStyleBackColor = true;
            // 
            // checkBoxTapeMount
            // 
            resources.ApplyResources(this.checkBoxTapeMount, "checkBoxTapeMount");
            this.checkBoxTapeMount.Name = "checkBoxTapeMount";
            this.checkBoxTapeMount.UseVisualStyleBackColor = true;
            // 
            // labelFromServer
            // 
            resources.ApplyResources(this.labelFromServer, "labelFromServer");
            this.labelFromServer.Name = "labelFromServer";
            // 
            // textBoxFromServer
            // 
            resources.ApplyResources(this.textBoxFromServer, "textBoxFromServer");
            this.textBoxFromServer.Name = "textBoxFromServer";
            // 
            // textBoxSqlServer
            // 
            resources.ApplyResources(this.textBoxSqlServer, "textBoxSqlServer");
            this.textBoxSqlServer.Name = "textBoxSqlServer";
            // 
            // labelSQLServer
            // 
            resources.ApplyResources(this.labelSQLServer, "labelSQLServer");
            this.labelSQLServer.Name = "labelSQLServer";
            // 
            // checkBoxSQLCompress
            // 
            resources.ApplyResources(this.checkBoxSQLCompress, "checkBoxSQLCompress");
            this.checkBoxSQLCompress.Name = "checkBoxSQLCompress";
            this.checkBoxSQLCompress.UseVisualStyleBackColor = true;
            // 
            // textBoxChange
            // 
            resources.ApplyResources(this.textBoxChange, "textBoxChange");
            this.textBoxChange.Name = "textBoxChange";
            this.textBoxChange.Validated += new System.EventHandler(this.textBoxChange_Validated);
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
            // checkBoxSQLCheckSum
            // 
            resources.ApplyResources(this.checkBoxSQLCheckSum, "checkBoxSQLCheckSum");
            this.checkBoxSQLCheckSum.Name = "checkBoxSQLCheckSum";
            this.checkBoxSQLCheckSum.UseVisualStyleBackColor = true;
            // 
            // UserPropertiesSqlGeneral
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxSQLCheckSum);
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.textBoxChange);
            this.Controls.Add(this.checkBoxSQLCompress);
            this.Controls.Add(this.labelEstimateChange);
            this.Controls.Add(this.checkBoxVssBackup);
            this.Controls.Add(this.checkBoxTapeMount);
            this.Controls.Add(this.labelFromServer);
            this.Controls.Add(this.textBoxFromServer);
            this.Controls.Add(this.textBoxSqlServer);
            this.Controls.Add(this.labelSQLServer);
            this.Name = "UserPropertiesSqlGeneral";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
