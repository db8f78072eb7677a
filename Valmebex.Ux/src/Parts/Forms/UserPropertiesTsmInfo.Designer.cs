namespace Valmebex.Ux.Parts.Forms
{
   partial class UserPropertiesTsmInfo
   {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Label labelPageTitle;
      private System.Windows.Forms.BindingSource tsmConnectionInfoBindingSource;
      private System.Windows.Forms.TextBox activePolicySetTextBox;
      private System.Windows.Forms.TextBox compressionModeTextBox;
      private System.Windows.Forms.TextBox defaultMgmtClassTextBox;
      private System.Windows.Forms.TextBox domainNameTextBox;
      private System.Windows.Forms.TextBox nodenameTextBox;
      private System.Windows.Forms.TextBox serverNameTextBox;
      private System.Windows.Forms.TextBox serverNetworkHostNameTextBox;
      private System.Windows.Forms.TextBox serverTypeTextBox;
      private System.Windows.Forms.TextBox serverVersionTextBox;
      private System.Windows.Forms.TextBox tsmApiVersionTextBox;

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.Windows.Forms.Label activePolicySetLabel;
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesTsmInfo));
         this.labelPageTitle = new System.Windows.Forms.Label();
         this.tsmConnectionInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
         this.activePolicySetTextBox = new System.Windows.Forms.TextBox();
         this.compressionModeTextBox = new System.Windows.Forms.TextBox();
         this.defaultMgmtClassTextBox = new System.Windows.Forms.TextBox();
         this.domainNameTextBox = new System.Windows.Forms.TextBox();
         this.nodenameTextBox = new System.Windows.Forms.TextBox();
         this.serverNameTextBox = new System.Windows.Forms.TextBox();
         this.serverNetworkHostNameTextBox = new System.Windows.Forms.TextBox();
         this.serverTypeTextBox = new System.Windows.Forms.TextBox();
         this.serverVersionTextBox = new System.Windows.Forms.TextBox();
         this.tsmApiVersionTextBox = new System.Windows.Forms.TextBox();
         activePolicySetLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label compressionModeLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label defaultMgmtClassLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label domainNameLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label nodenameLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label serverNameLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label serverNetworkHostNameLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label serverTypeLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label serverVersionLabel = new System.Windows.Forms.Label();
         System.Windows.Forms.Label tsmApiVersionLabel = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(this.tsmConnectionInfoBindingSource)).BeginInit();
         this.SuspendLayout();
         // 
         // activePolicySetLabel
         // 
         resources.ApplyResources(activePolicySetLabel, "activePolicySetLabel");
         activePolicySetLabel.Name = "activePolicySetLabel";
         // 
         // compressionModeLabel
         // 
         resources.ApplyResources(compressionModeLabel, "compressionModeLabel");
         compressionModeLabel.Name = "compressionModeLabel";
         // 
         // defaultMgmtClassLabel
         // 
         resources.ApplyResources(defaultMgmtClassLabel, "defaultMgmtClassLabel");
         defaultMgmtClassLabel.Name = "defaultMgmtClassLabel";
         // 
         // domainNameLabel
         // 
         resources.ApplyResources(domainNameLabel, "domainNameLabel");
         domainNameLabel.Name = "domainNameLabel";
         // 
         // nodenameLabel
         // 
         resources.ApplyResources(nodenameLabel, "nodenameLabel");
         nodenameLabel.Name = "nodenameLabel";
         // 
         // serverNameLabel
         // 
         resources.ApplyResources(serverNameLabel, "serverNameLabel");
         serverNameLabel.Name = "serverNameLabel";
         // 
         // serverNetworkHostNameLabel
         // 
         resources.ApplyResources(serverNetworkHostNameLabel, "serverNetworkHostNameLabel");
         serverNetworkHostNameLabel.Name = "serverNetworkHostNameLabel";
         // 
         // serverTypeLabel
         // 
         resources.ApplyResources(serverTypeLabel, "serverTypeLabel");
         serverTypeLabel.Name = "serverTypeLabel";
         // 
         // serverVersionLabel
         // 
         resources.ApplyResources(serverVersionLabel, "serverVersionLabel");
         serverVersionLabel.Name = "serverVersionLabel";
         // 
         // tsmApiVersionLabel
         // 
         resources.ApplyResources(tsmApiVersionLabel, "tsmApiVersionLabel");
         tsmApiVersionLabel.Name = "tsmApiVersionLabel";
         // 
         // labelPageTitle
         // 
         resources.ApplyResources(this.labelPageTitle, "labelPageTitle");
         this.labelPageTitle.Name = "labelPageTitle";
         // 
         // tsmConnectionInfoBindingSource
         // 
         this.tsmConnectionInfoBindingSource.DataSource = typeof(Capability.Implementations.Common.TsmConnectionInfo);
         // 
         // activePolicySetTextBox
         // 
         this.activePolicySetTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.activePolicySetTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "ActivePolicySet", true));
         resources.ApplyResources(this.activePolicySetTextBox, "activePolicySetTextBox");
         this.activePolicySetTextBox.Name = "activePolicySetTextBox";
         this.activePolicySetTextBox.ReadOnly = true;
         this.activePolicySetTextBox.TabStop = false;
         // 
         // compressionModeTextBox
         // 
         this.compressionModeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.compressionModeTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "CompressionMode", true));
         resources.ApplyResources(this.compressionModeTextBox, "compressionModeTextBox");
         this.compressionModeTextBox.Name = "compressionModeTextBox";
         this.compressionModeTextBox.ReadOnly = true;
         this.compressionModeTextBox.TabStop = false;
         // 
         // defaultMgmtClassTextBox
         // 
         this.defaultMgmtClassTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.defaultMgmtClassTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "DefaultMgmtClass", true));
         resources.ApplyResources(this.defaultMgmtClassTextBox, "defaultMgmtClassTextBox");
         this.defaultMgmtClassTextBox.Name = "defaultMgmtClassTextBox";
         this.defaultMgmtClassTextBox.ReadOnly = true;
         this.defaultMgmtClassTextBox.TabStop = false;
         // 
         // domainNameTextBox
         // 
         this.domainNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.domainNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "DomainName", true));
         resources.ApplyResources(this.domainNameTextBox, "domainNameTextBox");
         this.domainNameTextBox.Name = "domainNameTextBox";
         this.domainNameTextBox.ReadOnly = true;
         this.domainNameTextBox.TabStop = false;
         // 
         // nodenameTextBox
         // 
         this.nodenameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.nodenameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "Nodename", true));
         resources.ApplyResources(this.nodenameTextBox, "nodenameTextBox");
         this.nodenameTextBox.Name = "nodenameTextBox";
         this.nodenameTextBox.ReadOnly = true;
         this.nodenameTextBox.TabStop = false;
         // 
         // serverNameTextBox
         // 
         this.serverNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.serverNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "ServerName", true));
         resources.ApplyResources(this.serverNameTextBox, "serverNameTextBox");
         this.serverNameTextBox.Name = "serverNameTextBox";
         this.serverNameTextBox.ReadOnly = true;
         this.serverNameTextBox.TabStop = false;
         // 
         // serverNetworkHostNameTextBox
         // 
         this.serverNetworkHostNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.serverNetworkHostNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "ServerNetworkHostName", true));
         resources.ApplyResources(this.serverNetworkHostNameTextBox, "serverNetworkHostNameTextBox");
         this.serverNetworkHostNameTextBox.Name = "serverNetworkHostNameTextBox";
         this.serverNetworkHostNameTextBox.ReadOnly = true;
         this.serverNetworkHostNameTextBox.TabStop = false;
         // 
         // serverTypeTextBox
         // 
         this.serverTypeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.serverTypeTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "ServerType", true));
         resources.ApplyResources(this.serverTypeTextBox, "serverTypeTextBox");
         this.serverTypeTextBox.Name = "serverTypeTextBox";
         this.serverTypeTextBox.ReadOnly = true;
         this.serverTypeTextBox.TabStop = false;
         // 
         // serverVersionTextBox
         // 
         this.serverVersionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.serverVersionTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "ServerVersion", true));
         resources.ApplyResources(this.serverVersionTextBox, "serverVersionTextBox");
         this.serverVersionTextBox.Name = "serverVersionTextBox";
         this.serverVersionTextBox.ReadOnly = true;
         this.serverVersionTextBox.TabStop = false;
         // 
         // tsmApiVersionTextBox
         // 
         this.tsmApiVersionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.tsmApiVersionTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.tsmConnectionInfoBindingSource, "TsmApiVersion", true));
         resources.ApplyResources(this.tsmApiVersionTextBox, "tsmApiVersionTextBox");
         this.tsmApiVersionTextBox.Name = "tsmApiVersionTextBox";
         this.tsmApiVersionTextBox.ReadOnly = true;
         this.tsmApiVersionTextBox.TabStop = false;
         // 
         // UserPropertiesTsmInfo
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(activePolicySetLabel);
         this.Controls.Add(this.activePolicySetTextBox);
         this.Controls.Add(compressionModeLabel);
         this.Controls.Add(this.compressionModeTextBox);
         this.Controls.Add(defaultMgmtClassLabel);
         this.Controls.Add(this.defaultMgmtClassTextBox);
         this.Controls.Add(domainNameLabel);
         this.Controls.Add(this.domainNameTextBox);
         this.Controls.Add(nodenameLabel);
         this.Controls.Add(this.nodenameTextBox);
         this.Controls.Add(serverNameLabel);
         this.Controls.Add(this.serverNameTextBox);
         this.Controls.Add(serverNetworkHostNameLabel);
         this.Controls.Add(this.serverNetworkHostNameTextBox);
         this.Controls.Add(serverTypeLabel);
         this.Controls.Add(this.serverTypeTextBox);
         this.Controls.Add(serverVersionLabel);
         this.Controls.Add(this.serverVersionTextBox);
         this.Controls.Add(tsmApiVersionLabel);
         this.Controls.Add(this.tsmApiVersionTextBox);
         this.Controls.Add(this.labelPageTitle);
         this.Name = "UserPropertiesTsmInfo";
         ((System.ComponentModel.ISupportInitialize)(this.tsmConnectionInfoBindingSource)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion
   }
}
