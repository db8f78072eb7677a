namespace Valmebex.Ux.Views
{
  partial class SchedulingControl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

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
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchedulingControl));
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel5 = new System.Windows.Forms.Panel();
      this.listViewSchedules = new System.Windows.Forms.ListView();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.panelSchedules = new System.Windows.Forms.Panel();
      this.labelSchedules = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel4 = new System.Windows.Forms.Panel();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.listViewScheduledActivity = new System.Windows.Forms.ListView();
      this.richTextEditor = new Valmebex.Ux.TracesAndLogs.RichTextEditor();
      this.panelScheduledActivity = new System.Windows.Forms.Panel();
      this.labelScheduledActivity = new System.Windows.Forms.Label();
      this.scheduleItemsBindingSource = new System.Windows.Forms.BindingSource(this.components);
      this.contextMenuStrip_Schedule = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.fmStringDeleteShortcutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fmStringEnableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fmStringChangeShortcutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fmStringRunToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStrip_ScheduledActivity = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.fmStringDeleteScheduledActivityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel5.SuspendLayout();
      this.panelSchedules.SuspendLayout();
      this.panel1.SuspendLayout();
      this.panel4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.panelScheduledActivity.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.scheduleItemsBindingSource)).BeginInit();
      this.contextMenuStrip_Schedule.SuspendLayout();
      this.contextMenuStrip_ScheduledActivity.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlDark;
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
      this.splitContainer1.Panel1.Controls.Add(this.panel2);
      // 
      // splitContainer1.Panel2
      // 
      resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
      this.splitContainer1.Panel2.Controls.Add(this.panel1);
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.panel5);
      this.panel2.Controls.Add(this.panelSchedules);
      this.panel2.Name = "panel2";
      // 
      // panel5
      // 
      this.panel5.Controls.Add(this.listViewSchedules);
      resources.ApplyResources(this.panel5, "panel5");
      this.panel5.Name = "panel5";
      // 
      // listViewSchedules
      // 
      this.listViewSchedules.ContextMenuStrip = this.contextMenuStrip_Schedule;
      resources.ApplyResources(this.listViewSchedules, "listViewSchedules");
      this.listViewSchedules.FullRowSelect = true;
      this.listViewSchedules.HideSelection = false;
      this.listViewSchedules.Name = "listViewSchedules";
      this.listViewSchedules.SmallImageList = this.imageList;
      this.listViewSchedules.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listViewSchedules.UseCompatibleStateImageBehavior = false;
      this.listViewSchedules.View = System.Windows.Forms.View.Details;
      this.listViewSchedules.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewSchedules_ItemSelectionChanged);
      this.listViewSchedules.SelectedIndexChanged += new System.EventHandler(this.listViewSchedules_SelectedIndexChanged);
      this.listViewSchedules.DoubleClick += new System.EventHandler(this.listViewSchedules_DoubleClick);
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      resources.ApplyResources(this.imageList, "imageList");
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // panelSchedules
      // 
      this.panelSchedules.BackColor = System.Drawing.SystemColors.ActiveCaption;
      this.panelSchedules.Controls.Add(this.labelSchedules);
      resources.ApplyResources(this.panelSchedules, "panelSchedules");
      this.panelSchedules.Name = "panelSchedules";
      // 
      // labelSchedules
      // 
      resources.ApplyResources(this.labelSchedules, "labelSchedules");
      this.labelSchedules.ForeColor = System.Drawing.SystemColors.ControlText;
      this.labelSchedules.Name = "labelSchedules";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.panel4);
      this.panel1.Controls.Add(this.panelScheduledActivity);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // panel4
      // 
      this.panel4.Controls.Add(this.splitContainer2);
      resources.ApplyResources(this.panel4, "panel4");
      this.panel4.Name = "panel4";
      // 
      // splitContainer2
      // 
      resources.ApplyResources(this.splitContainer2, "splitContainer2");
      this.splitContainer2.Name = "splitContainer2";
      // 
      // splitContainer2.Panel1
      // 
      this.splitContainer2.Panel1.Controls.Add(this.listViewScheduledActivity);
      // 
      // splitContainer2.Panel2
      // 
      this.splitContainer2.Panel2.Controls.Add(this.richTextEditor);
      // 
      // listViewScheduledActivity
      // 
      this.listViewScheduledActivity.ContextMenuStrip = this.contextMenuStrip_ScheduledActivity;
      resources.ApplyResources(this.listViewScheduledActivity, "listViewScheduledActivity");
      this.listViewScheduledActivity.FullRowSelect = true;
      this.listViewScheduledActivity.HideSelection = false;
      this.listViewScheduledActivity.Name = "listViewScheduledActivity";
      this.listViewScheduledActivity.SmallImageList = this.imageList;
      this.listViewScheduledActivity.UseCompatibleStateImageBehavior = false;
      this.listViewScheduledActivity.View = System.Windows.Forms.View.Details;
      this.listViewScheduledActivity.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewSelectableItems_ItemSelectionChangedAsync);
      this.listViewScheduledActivity.SelectedIndexChanged += new System.EventHandler(this.listViewScheduledActivity_SelectedIndexChanged);
      // 
      // richTextEditor
      // 
      this.richTextEditor.DisplayFont = new System.Drawing.Font("Courier New", 10F);
      resources.ApplyResources(this.richTextEditor, "richTextEditor");
      this.richTextEditor.FullPath = null;
      this.richTextEditor.MaxMbToDisplay = 1U;
      this.richTextEditor.Name = "richTextEditor";
      this.richTextEditor.TextBody = "";
      // 
      // panelScheduledActivity
      // 
      this.panelScheduledActivity.BackColor = System.Drawing.SystemColors.ActiveCaption;
      this.panelScheduledActivity.Controls.Add(this.labelScheduledActivity);
      resources.ApplyResources(this.panelScheduledActivity, "panelScheduledActivity");
      this.panelScheduledActivity.Name = "panelScheduledActivity";
      // 
      // labelScheduledActivity
      // 
      resources.ApplyResources(this.labelScheduledActivity, "labelScheduledActivity");
      this.labelScheduledActivity.ForeColor = System.Drawing.SystemColors.ControlText;
      this.labelScheduledActivity.Name = "labelScheduledActivity";
      // 
      // scheduleItemsBindingSource
      // 
      this.scheduleItemsBindingSource.DataSource = typeof(Valmebex.Ux.Scheduling.ScheduleItem);
      // 
      // contextMenuStrip_Schedule
      // 
      this.contextMenuStrip_Schedule.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fmStringDeleteShortcutToolStripMenuItem,
            this.fmStringEnableToolStripMenuItem,
            this.fmStringChangeShortcutToolStripMenuItem,
            this.fmStringRunToolStripMenuItem});
      this.contextMenuStrip_Schedule.Name = "contextMenuStrip_Schedule";
      resources.ApplyResources(this.contextMenuStrip_Schedule, "contextMenuStrip_Schedule");
      this.contextMenuStrip_Schedule.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Schedule_Opening);
      // 
      // fmStringDeleteShortcutToolStripMenuItem
      // 
      this.fmStringDeleteShortcutToolStripMenuItem.Name = "fmStringDeleteShortcutToolStripMenuItem";
      resources.ApplyResources(this.fmStringDeleteShortcutToolStripMenuItem, "fmStringDeleteShortcutToolStripMenuItem");
      // 
      // fmStringEnableToolStripMenuItem
      // 
      this.fmStringEnableToolStripMenuItem.Name = "fmStringEnableToolStripMenuItem";
      resources.ApplyResources(this.fmStringEnableToolStripMenuItem, "fmStringEnableToolStripMenuItem");
      // 
      // fmStringChangeShortcutToolStripMenuItem
      // 
      this.fmStringChangeShortcutToolStripMenuItem.Name = "fmStringChangeShortcutToolStripMenuItem";
      resources.ApplyResources(this.fmStringChangeShortcutToolStripMenuItem, "fmStringChangeShortcutToolStripMenuItem");
      // 
      // fmStringRunToolStripMenuItem
      // 
      this.fmStringRunToolStripMenuItem.Name = "fmStringRunToolStripMenuItem";
      resources.ApplyResources(this.fmStringRunToolStripMenuItem, "fmStringRunToolStripMenuItem");
      // 
      // contextMenuStrip_ScheduledActivity
      // 
      this.contextMenuStrip_ScheduledActivity.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fmStringDeleteScheduledActivityToolStripMenuItem});
      this.contextMenuStrip_ScheduledActivity.Name = "contextMenuStrip_ScheduledActivity";
      resources.ApplyResources(this.contextMenuStrip_ScheduledActivity, "contextMenuStrip_ScheduledActivity");
      this.contextMenuStrip_ScheduledActivity.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_ScheduledActivity_Opening);
      // 
      // fmStringDeleteScheduledActivityToolStripMenuItem
      // 
      this.fmStringDeleteScheduledActivityToolStripMenuItem.Name = "fmStringDeleteScheduleActivityToolStripMenuItem";
      resources.ApplyResources(this.fmStringDeleteScheduledActivityToolStripMenuItem, "fmStringDeleteScheduleActivityToolStripMenuItem");
      // 
      // SchedulingControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.ActiveCaption;
      this.Controls.Add(this.splitContainer1);
      this.Name = "SchedulingControl";
      this.Load += new System.EventHandler(this.SchedulingControl_Load);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.panel5.ResumeLayout(false);
      this.panelSchedules.ResumeLayout(false);
      this.panelSchedules.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.panel4.ResumeLayout(false);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
      this.splitContainer2.ResumeLayout(false);
      this.panelScheduledActivity.ResumeLayout(false);
      this.panelScheduledActivity.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.scheduleItemsBindingSource)).EndInit();
      this.contextMenuStrip_Schedule.ResumeLayout(false);
      this.contextMenuStrip_ScheduledActivity.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.BindingSource scheduleItemsBindingSource;
    private System.Windows.Forms.Panel panel4;
    private System.Windows.Forms.Panel panelScheduledActivity;
    private System.Windows.Forms.Label labelScheduledActivity;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.ListView listViewScheduledActivity;
    private Valmebex.Ux.TracesAndLogs.RichTextEditor richTextEditor;
    private System.Windows.Forms.Panel panel5;
    private System.Windows.Forms.Panel panelSchedules;
    private System.Windows.Forms.Label labelSchedules;
    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.ListView listViewSchedules;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Schedule;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip_ScheduledActivity;
    private System.Windows.Forms.ToolStripMenuItem fmStringDeleteShortcutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem fmStringEnableToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem fmStringChangeShortcutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem fmStringRunToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem fmStringDeleteScheduledActivityToolStripMenuItem;
  }
}
