namespace Valmebex.Ux.Views
{
    partial class ReportingControl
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportingControl));
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listViewReportList = new System.Windows.Forms.ListView();
            this.contextMenuStrip_Reporting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelActivity = new System.Windows.Forms.ToolStripLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripSeparatorInformation = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelInformation = new System.Windows.Forms.ToolStripLabel();
            this.ReportBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportBindingSource)).BeginInit();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listViewReportList);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.reportViewer1);
            this.splitContainer1.Panel2.Controls.Add(this.toolStrip1);
            // 
            // listViewReportList
            // 
            this.listViewReportList.ContextMenuStrip = this.contextMenuStrip_Reporting;
            resources.ApplyResources(this.listViewReportList, "listViewReportList");
            this.listViewReportList.FullRowSelect = true;
            this.listViewReportList.HideSelection = false;
            this.listViewReportList.MultiSelect = false;
            this.listViewReportList.Name = "listViewReportList";
            this.listViewReportList.UseCompatibleStateImageBehavior = false;
            this.listViewReportList.View = System.Windows.Forms.View.Details;
            this.listViewReportList.SelectedIndexChanged += new System.EventHandler(this.listViewReportList_SelectedIndexChanged);
            this.listViewReportList.DoubleClick += new System.EventHandler(this.listViewReportList_DoubleClick);
            // 
            // contextMenuStrip_Reporting
            // 
            this.contextMenuStrip_Reporting.Name = "contextMenuStrip_Reporting";
            resources.ApplyResources(this.contextMenuStrip_Reporting, "contextMenuStrip_Reporting");
            this.contextMenuStrip_Reporting.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Reporting_Opening);
            // 
            // reportViewer1
            // 
            resources.ApplyResources(this.reportViewer1, "reportViewer1");
            reportDataSource1.Name = "SoftwarePackage";
            reportDataSource1.Value = this.ReportBindingSource;
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource1);
            this.reportViewer1.LocalReport.ReportEmbeddedResource = "Fm.Ux.Reporting.SoftwarePackages.rdlc";
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ShowRefreshButton = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelActivity,
            this.toolStripProgressBar1,
            this.toolStripSeparatorInformation,
            this.toolStripLabelInformation});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripLabelActivity
            // 
            this.toolStripLabelActivity.Name = "toolStripLabelActivity";
            resources.ApplyResources(this.toolStripLabelActivity, "toolStripLabelActivity");
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            // 
            // toolStripSeparatorInformation
            // 
            this.toolStripSeparatorInformation.Name = "toolStripSeparatorInformation";
            resources.ApplyResources(this.toolStripSeparatorInformation, "toolStripSeparatorInformation");
            // 
            // toolStripLabelInformation
            // 
            this.toolStripLabelInformation.Name = "toolStripLabelInformation";
            resources.ApplyResources(this.toolStripLabelInformation, "toolStripLabelInformation");
            this.toolStripLabelInformation.TextChanged += new System.EventHandler(this.toolStripLabelInformation_TextChanged);
            // 
            // ReportBindingSource
            // 
            this.ReportBindingSource.DataSource = typeof(Valmebex.Reporting.SoftwarePackage);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1});
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // ReportingControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ReportingControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportBindingSource)).EndInit();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView listViewReportList;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.BindingSource ReportBindingSource;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Reporting;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabelActivity;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorInformation;
        private System.Windows.Forms.ToolStripLabel toolStripLabelInformation;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    }
}
