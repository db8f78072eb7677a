namespace Valmebex.Ux.Workloads.Exchange.Forms
{
  partial class UserPropertiesExchangeVssBackup
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox comboBoxDestination;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBoxLocalNodeName;
    private System.Windows.Forms.TextBox textBoxRemoteNodeName;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.CheckBox JITVSScheckBox;
    private System.Windows.Forms.CheckBox stopServicescheckBox;
    private System.Windows.Forms.PictureBox pictureBoxMessage;
    private System.Windows.Forms.TextBox textBoxMessage;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesExchangeVssBackup));
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.label1 = new System.Windows.Forms.Label();
      this.comboBoxDestination = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.textBoxLocalNodeName = new System.Windows.Forms.TextBox();
      this.textBoxRemoteNodeName = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.JITVSScheckBox = new System.Windows.Forms.CheckBox();
      this.stopServicescheckBox = new System.Windows.Forms.CheckBox();
      this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
      this.textBoxMessage = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
      this.SuspendLayout();
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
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
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // textBoxLocalNodeName
      // 
      resources.ApplyResources(this.textBoxLocalNodeName, "textBoxLocalNodeName");
      this.textBoxLocalNodeName.Name = "textBoxLocalNodeName";
      // 
      // textBoxRemoteNodeName
      // 
      resources.ApplyResources(this.textBoxRemoteNodeName, "textBoxRemoteNodeName");
      this.textBoxRemoteNodeName.Name = "textBoxRemoteNodeName";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // JITVSScheckBox
      // 
      resources.ApplyResources(this.JITVSScheckBox, "JITVSScheckBox");
      this.JITVSScheckBox.Checked = true;
      this.JITVSScheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.JITVSScheckBox.Name = "JITVSScheckBox";
      this.JITVSScheckBox.UseVisualStyleBackColor = true;
      // 
      // stopServicescheckBox
      // 
      this.stopServicescheckBox.Checked = true;
      this.stopServicescheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      resources.ApplyResources(this.stopServicescheckBox, "stopServicescheckBox");
      this.stopServicescheckBox.Name = "stopServicescheckBox";
      this.stopServicescheckBox.UseVisualStyleBackColor = true;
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
      this.textBoxMessage.TabStop = false;
      // 
      // UserPropertiesExchangeVssBackup
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.pictureBoxMessage);
      this.Controls.Add(this.textBoxMessage);
      this.Controls.Add(this.stopServicescheckBox);
      this.Controls.Add(this.JITVSScheckBox);
      this.Controls.Add(this.textBoxRemoteNodeName);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.textBoxLocalNodeName);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.comboBoxDestination);
      this.Controls.Add(this.label1);
      this.Name = "UserPropertiesExchangeVssBackup";
      this.Load += new System.EventHandler(this.UserPropertiesExchangeVssBackup_Load);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
