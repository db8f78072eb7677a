namespace Valmebex.Ux.Wizards
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	partial class TsmConfigurationPage5
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer _timer1 = new System.Windows.Forms.Timer();
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.CheckBox checkBoxRunVssDiagnostics;
		private System.Windows.Forms.CheckBox checkBoxRunVssDiagnostics1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label labelCongratulations;
		private System.Windows.Forms.Label labelIgnoreMe;
		private System.Windows.Forms.Label labelReadyToUse;
		private System.Windows.Forms.Label labelVssDiagnostics;
		private System.Windows.Forms.Label labelVssDiagnostics1;
		private System.Windows.Forms.LinkLabel linkLabelTsmServerConfiguration;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Panel panelNoServerConfigFiles;
		private System.Windows.Forms.Panel panelServerConfigFiles;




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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TsmConfigurationPage5));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label11 = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.labelReadyToUse = new System.Windows.Forms.Label();
			this.linkLabelTsmServerConfiguration = new System.Windows.Forms.LinkLabel();
			this.label3 = new System.Windows.Forms.Label();
			this.checkBoxRunVssDiagnostics = new System.Windows.Forms.CheckBox();
			this.labelVssDiagnostics = new System.Windows.Forms.Label();
			this.panelServerConfigFiles = new System.Windows.Forms.Panel();
			this.labelVssDiagnostics1 = new System.Windows.Forms.Label();
			this.checkBoxRunVssDiagnostics1 = new System.Windows.Forms.CheckBox();
			this.panelNoServerConfigFiles = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.labelIgnoreMe = new System.Windows.Forms.Label();
			this.labelCongratulations = new System.Windows.Forms.Label();
			this.panelServerConfigFiles.SuspendLayout();
			this.panelNoServerConfigFiles.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageList1, "imageList1");
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;

			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// listView1
			// 
			this.listView1.HideSelection = false;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelReadyToUse
			// 
			resources.ApplyResources(this.labelReadyToUse, "labelReadyToUse");
			this.labelReadyToUse.Name = "labelReadyToUse";
			// 
			// linkLabelTsmServerConfiguration
			// 
			resources.ApplyResources(this.linkLabelTsmServerConfiguration, "linkLabelTsmServerConfiguration");
			this.linkLabelTsmServerConfiguration.Name = "linkLabelTsmServerConfiguration";
			this.linkLabelTsmServerConfiguration.TabStop = true;
			this.linkLabelTsmServerConfiguration.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelTsmServerConfiguration_LinkClicked);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// checkBoxRunVssDiagnostics
			// 
			resources.ApplyResources(this.checkBoxRunVssDiagnostics, "checkBoxRunVssDiagnostics");
			this.checkBoxRunVssDiagnostics.Checked = true;
			this.checkBoxRunVssDiagnostics.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRunVssDiagnostics.Name = "checkBoxRunVssDiagnostics";
			this.checkBoxRunVssDiagnostics.UseVisualStyleBackColor = true;
			// 
			// labelVssDiagnostics
			// 
			resources.ApplyResources(this.labelVssDiagnostics, "labelVssDiagnostics");
			this.labelVssDiagnostics.Name = "labelVssDiagnostics";
			// 
			// panelServerConfigFiles
			// 
			this.panelServerConfigFiles.Controls.Add(this.labelVssDiagnostics1);
			this.panelServerConfigFiles.Controls.Add(this.checkBoxRunVssDiagnostics1);
			this.panelServerConfigFiles.Controls.Add(this.label11);
			this.panelServerConfigFiles.Controls.Add(this.label3);
			this.panelServerConfigFiles.Controls.Add(this.linkLabelTsmServerConfiguration);
			this.panelServerConfigFiles.Controls.Add(this.label1);
			resources.ApplyResources(this.panelServerConfigFiles, "panelServerConfigFiles");
			this.panelServerConfigFiles.Name = "panelServerConfigFiles";
			// 
			// labelVssDiagnostics1
			// 
			resources.ApplyResources(this.labelVssDiagnostics1, "labelVssDiagnostics1");
			this.labelVssDiagnostics1.Name = "labelVssDiagnostics1";
			// 
			// checkBoxRunVssDiagnostics1
			// 
			resources.ApplyResources(this.checkBoxRunVssDiagnostics1, "checkBoxRunVssDiagnostics1");
			this.checkBoxRunVssDiagnostics1.Checked = true;
			this.checkBoxRunVssDiagnostics1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRunVssDiagnostics1.Name = "checkBoxRunVssDiagnostics1";
			this.checkBoxRunVssDiagnostics1.UseVisualStyleBackColor = true;
			// 
			// panelNoServerConfigFiles
			// 
			this.panelNoServerConfigFiles.Controls.Add(this.label7);
			this.panelNoServerConfigFiles.Controls.Add(this.labelVssDiagnostics);
			this.panelNoServerConfigFiles.Controls.Add(this.checkBoxRunVssDiagnostics);
			resources.ApplyResources(this.panelNoServerConfigFiles, "panelNoServerConfigFiles");
			this.panelNoServerConfigFiles.Name = "panelNoServerConfigFiles";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// labelIgnoreMe
			// 
			resources.ApplyResources(this.labelIgnoreMe, "labelIgnoreMe");
			this.labelIgnoreMe.Name = "labelIgnoreMe";
			// 
			// labelCongratulations
			// 
			resources.ApplyResources(this.labelCongratulations, "labelCongratulations");
			this.labelCongratulations.Name = "labelCongratulations";
			// 
			// TsmConfigurationPage5
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.labelCongratulations);
			this.Controls.Add(this.panelServerConfigFiles);
			this.Controls.Add(this.labelIgnoreMe);
			this.Controls.Add(this.labelReadyToUse);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.panelNoServerConfigFiles);
			this.Name = "TsmConfigurationPage5";
			this.Load += new System.EventHandler(this.TsmConfigurationPage5_Load);
			this.panelServerConfigFiles.ResumeLayout(false);
			this.panelServerConfigFiles.PerformLayout();
			this.panelNoServerConfigFiles.ResumeLayout(false);
			this.panelNoServerConfigFiles.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
