namespace Valmebex.Ux.Views
{
    partial class SelectableItemsControl
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectableItemsControl));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonOutputNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOutputSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorOutput1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonOutputCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorOutput2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonOutputSendMail = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.richTextBoxOutput = new System.Windows.Forms.RichTextBox();
            this.contextMenuStripOutput = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripSplitButtonCmdType = new System.Windows.Forms.ToolStripSplitButton();
            this.dPCLIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.powerShellToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButtonCmdletChooser = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCmdNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCmdCut = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdPaste = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCmdSchedule = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorCancel = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonExecute = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDisplayAsList = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCancel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonTips = new System.Windows.Forms.ToolStripButton();
            this.toolStripProgressBarCmd = new System.Windows.Forms.ToolStripProgressBar();
            this.splitContainerCmdletDisplay = new System.Windows.Forms.SplitContainer();
            this.richTextBoxCmd = new System.Windows.Forms.RichTextBox();
            this.contextMenuStripCmd = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dataGridViewCmdlets = new System.Windows.Forms.DataGridView();
            this.cmdletNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.moduleNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cmdletInfoSummaryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonCmdletCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdletCopyTemplate = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCmdletsFileSystem = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdletsDpSql = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdletsDpExchange = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCmdletsMmc = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOutputClearAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCopy = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.textEntryTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerCmdletDisplay)).BeginInit();
            this.splitContainerCmdletDisplay.Panel1.SuspendLayout();
            this.splitContainerCmdletDisplay.Panel2.SuspendLayout();
            this.splitContainerCmdletDisplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCmdlets)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdletInfoSummaryBindingSource)).BeginInit();
            this.toolStrip4.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "db.ico");
            this.imageList1.Images.SetKeyName(1, "Message.ico");
            // 
            // splitContainer2
            // 
            this.splitContainer2.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel3);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.toolStrip2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonOutputNew,
            this.toolStripButtonOutputSaveAs,
            this.toolStripSeparatorOutput1,
            this.toolStripButtonOutputCopy,
            this.toolStripSeparatorOutput2,
            this.toolStripButtonOutputSendMail});
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripButtonOutputNew
            // 
            this.toolStripButtonOutputNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonOutputNew, "toolStripButtonOutputNew");
            this.toolStripButtonOutputNew.Name = "toolStripButtonOutputNew";
            this.toolStripButtonOutputNew.Click += new System.EventHandler(this.toolStripButtonOutputNew_Click);
            // 
            // toolStripButtonOutputSaveAs
            // 
            this.toolStripButtonOutputSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonOutputSaveAs, "toolStripButtonOutputSaveAs");
            this.toolStripButtonOutputSaveAs.Name = "toolStripButtonOutputSaveAs";
            this.toolStripButtonOutputSaveAs.Click += new System.EventHandler(this.toolStripButtonOutputSaveAs_Click);
            // 
            // toolStripSeparatorOutput1
            // 
            this.toolStripSeparatorOutput1.Name = "toolStripSeparatorOutput1";
            resources.ApplyResources(this.toolStripSeparatorOutput1, "toolStripSeparatorOutput1");
            // 
            // toolStripButtonOutputCopy
            // 
            this.toolStripButtonOutputCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonOutputCopy, "toolStripButtonOutputCopy");
            this.toolStripButtonOutputCopy.Name = "toolStripButtonOutputCopy";
            this.toolStripButtonOutputCopy.Click += new System.EventHandler(this.toolStripButtonOutputCopy_Click);
            // 
            // toolStripSeparatorOutput2
            // 
            this.toolStripSeparatorOutput2.Name = "toolStripSeparatorOutput2";
            resources.ApplyResources(this.toolStripSeparatorOutput2, "toolStripSeparatorOutput2");
            // 
            // toolStripButtonOutputSendMail
            // 
            this.toolStripButtonOutputSendMail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonOutputSendMail, "toolStripButtonOutputSendMail");
            this.toolStripButtonOutputSendMail.Name = "toolStripButtonOutputSendMail";
            this.toolStripButtonOutputSendMail.Click += new System.EventHandler(this.toolStripButtonOutputSendMail_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.richTextBoxOutput);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // richTextBoxOutput
            // 
            this.richTextBoxOutput.ContextMenuStrip = this.contextMenuStripOutput;
            resources.ApplyResources(this.richTextBoxOutput, "richTextBoxOutput");
            this.richTextBoxOutput.Name = "richTextBoxOutput";
            this.richTextBoxOutput.SelectionChanged += new System.EventHandler(this.richTextBoxOutput_SelectionChanged);
            this.richTextBoxOutput.TextChanged += new System.EventHandler(this.richTextBoxOutput_TextChanged);
            // 
            // contextMenuStripOutput
            // 
            this.contextMenuStripOutput.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStripOutput, "contextMenuStripOutput");
            this.contextMenuStripOutput.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripOutput_Opening);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.toolStrip3, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.splitContainerCmdletDisplay, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // toolStrip3
            // 
            this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButtonCmdType,
            this.toolStripButtonCmdletChooser,
            this.toolStripSeparator4,
            this.toolStripButtonCmdNew,
            this.toolStripButtonCmdOpen,
            this.toolStripButtonCmdSaveAs,
            this.toolStripSeparator1,
            this.toolStripButtonCmdCut,
            this.toolStripButtonCmdCopy,
            this.toolStripButtonCmdPaste,
            this.toolStripSeparator3,
            this.toolStripButtonCmdSchedule,
            this.toolStripSeparatorCancel,
            this.toolStripButtonExecute,
            this.toolStripButtonDisplayAsList,
            this.toolStripButtonCancel,
            this.toolStripSeparator2,
            this.toolStripButtonTips,
            this.toolStripProgressBarCmd});
            resources.ApplyResources(this.toolStrip3, "toolStrip3");
            this.toolStrip3.Name = "toolStrip3";
            // 
            // toolStripSplitButtonCmdType
            // 
            this.toolStripSplitButtonCmdType.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButtonCmdType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dPCLIToolStripMenuItem,
            this.powerShellToolStripMenuItem});
            resources.ApplyResources(this.toolStripSplitButtonCmdType, "toolStripSplitButtonCmdType");
            this.toolStripSplitButtonCmdType.Name = "toolStripSplitButtonCmdType";
            this.toolStripSplitButtonCmdType.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripSplitButtonCmdType_DropDownItemClicked);
            // 
            // dPCLIToolStripMenuItem
            // 
            this.dPCLIToolStripMenuItem.Name = "dPCLIToolStripMenuItem";
            resources.ApplyResources(this.dPCLIToolStripMenuItem, "dPCLIToolStripMenuItem");
            // 
            // powerShellToolStripMenuItem
            // 
            this.powerShellToolStripMenuItem.Name = "powerShellToolStripMenuItem";
            resources.ApplyResources(this.powerShellToolStripMenuItem, "powerShellToolStripMenuItem");
            // 
            // toolStripButtonCmdletChooser
            // 
            this.toolStripButtonCmdletChooser.CheckOnClick = true;
            this.toolStripButtonCmdletChooser.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletChooser, "toolStripButtonCmdletChooser");
            this.toolStripButtonCmdletChooser.Name = "toolStripButtonCmdletChooser";
            this.toolStripButtonCmdletChooser.Click += new System.EventHandler(this.toolStripButtonCmdletChooser_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButtonCmdNew
            // 
            this.toolStripButtonCmdNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdNew, "toolStripButtonCmdNew");
            this.toolStripButtonCmdNew.Name = "toolStripButtonCmdNew";
            this.toolStripButtonCmdNew.Click += new System.EventHandler(this.toolStripButtonCmdNew_Click);
            // 
            // toolStripButtonCmdOpen
            // 
            this.toolStripButtonCmdOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdOpen, "toolStripButtonCmdOpen");
            this.toolStripButtonCmdOpen.Name = "toolStripButtonCmdOpen";
            this.toolStripButtonCmdOpen.Click += new System.EventHandler(this.toolStripButtonCmdOpen_Click);
            // 
            // toolStripButtonCmdSaveAs
            // 
            this.toolStripButtonCmdSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdSaveAs, "toolStripButtonCmdSaveAs");
            this.toolStripButtonCmdSaveAs.Name = "toolStripButtonCmdSaveAs";
            this.toolStripButtonCmdSaveAs.Click += new System.EventHandler(this.toolStripButtonCmdSaveAs_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonCmdCut
            // 
            this.toolStripButtonCmdCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdCut, "toolStripButtonCmdCut");
            this.toolStripButtonCmdCut.Name = "toolStripButtonCmdCut";
            this.toolStripButtonCmdCut.Click += new System.EventHandler(this.toolStripButtonCmdCut_Click);
            // 
            // toolStripButtonCmdCopy
            // 
            this.toolStripButtonCmdCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdCopy, "toolStripButtonCmdCopy");
            this.toolStripButtonCmdCopy.Name = "toolStripButtonCmdCopy";
            this.toolStripButtonCmdCopy.Click += new System.EventHandler(this.toolStripButtonCmdCopy_Click);
            // 
            // toolStripButtonCmdPaste
            // 
            this.toolStripButtonCmdPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdPaste, "toolStripButtonCmdPaste");
            this.toolStripButtonCmdPaste.Name = "toolStripButtonCmdPaste";
            this.toolStripButtonCmdPaste.Click += new System.EventHandler(this.toolStripButtonCmdPaste_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButtonCmdSchedule
            // 
            this.toolStripButtonCmdSchedule.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdSchedule, "toolStripButtonCmdSchedule");
            this.toolStripButtonCmdSchedule.Name = "toolStripButtonCmdSchedule";
            this.toolStripButtonCmdSchedule.Click += new System.EventHandler(this.toolStripButtonCmdSchedule_Click);
            // 
            // toolStripSeparatorCancel
            // 
            this.toolStripSeparatorCancel.Name = "toolStripSeparatorCancel";
            resources.ApplyResources(this.toolStripSeparatorCancel, "toolStripSeparatorCancel");
            // 
            // toolStripButtonExecute
            // 
            this.toolStripButtonExecute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonExecute, "toolStripButtonExecute");
            this.toolStripButtonExecute.Name = "toolStripButtonExecute";
            this.toolStripButtonExecute.Click += new System.EventHandler(this.toolStripButtonExecute_Click);
            // 
            // toolStripButtonDisplayAsList
            // 
            this.toolStripButtonDisplayAsList.CheckOnClick = true;
            this.toolStripButtonDisplayAsList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonDisplayAsList, "toolStripButtonDisplayAsList");
            this.toolStripButtonDisplayAsList.Name = "toolStripButtonDisplayAsList";
            // 
            // toolStripButtonCancel
            // 
            this.toolStripButtonCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCancel, "toolStripButtonCancel");
            this.toolStripButtonCancel.Name = "toolStripButtonCancel";
            this.toolStripButtonCancel.Click += new System.EventHandler(this.toolStripButtonCancel_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButtonTips
            // 
            this.toolStripButtonTips.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButtonTips, "toolStripButtonTips");
            this.toolStripButtonTips.Name = "toolStripButtonTips";
            this.toolStripButtonTips.Click += new System.EventHandler(this.toolStripButtonTips_Click);
            // 
            // toolStripProgressBarCmd
            // 
            this.toolStripProgressBarCmd.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBarCmd.Name = "toolStripProgressBarCmd";
            resources.ApplyResources(this.toolStripProgressBarCmd, "toolStripProgressBarCmd");
            // 
            // splitContainerCmdletDisplay
            // 
            resources.ApplyResources(this.splitContainerCmdletDisplay, "splitContainerCmdletDisplay");
            this.splitContainerCmdletDisplay.Name = "splitContainerCmdletDisplay";
            this.splitContainerCmdletDisplay.Panel1.Controls.Add(this.richTextBoxCmd);
            this.splitContainerCmdletDisplay.Panel2.Controls.Add(this.dataGridViewCmdlets);
            this.splitContainerCmdletDisplay.Panel2.Controls.Add(this.toolStrip4);
            this.splitContainerCmdletDisplay.Panel2.Controls.Add(this.toolStrip1);
            // 
            // richTextBoxCmd
            // 
            this.richTextBoxCmd.AcceptsTab = true;
            this.richTextBoxCmd.ContextMenuStrip = this.contextMenuStripCmd;
            resources.ApplyResources(this.richTextBoxCmd, "richTextBoxCmd");
            this.richTextBoxCmd.Name = "richTextBoxCmd";
            this.richTextBoxCmd.SelectionChanged += new System.EventHandler(this.richTextBoxCmd_SelectionChanged);
            this.richTextBoxCmd.TextChanged += new System.EventHandler(this.richTextBoxCmd_TextChanged);
            this.richTextBoxCmd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBoxCmd_KeyDown);
            this.richTextBoxCmd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.richTextBoxCmd_KeyPress);
            // 
            // contextMenuStripCmd
            // 
            this.contextMenuStripCmd.Name = "contextMenuStripCmd";
            resources.ApplyResources(this.contextMenuStripCmd, "contextMenuStripCmd");
            this.contextMenuStripCmd.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripCmd_Opening);
            // 
            // dataGridViewCmdlets
            // 
            this.dataGridViewCmdlets.AllowUserToAddRows = false;
            this.dataGridViewCmdlets.AllowUserToDeleteRows = false;
            this.dataGridViewCmdlets.AllowUserToResizeRows = false;
            this.dataGridViewCmdlets.AutoGenerateColumns = false;
            this.dataGridViewCmdlets.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewCmdlets.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewCmdlets.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewCmdlets.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cmdletNameDataGridViewTextBoxColumn,
            this.moduleNameDataGridViewTextBoxColumn});
            this.dataGridViewCmdlets.DataSource = this.cmdletInfoSummaryBindingSource;
            resources.ApplyResources(this.dataGridViewCmdlets, "dataGridViewCmdlets");
            this.dataGridViewCmdlets.MultiSelect = false;
            this.dataGridViewCmdlets.Name = "dataGridViewCmdlets";
            this.dataGridViewCmdlets.ReadOnly = true;
            this.dataGridViewCmdlets.RowHeadersVisible = false;
            this.dataGridViewCmdlets.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCmdlets.DoubleClick += new System.EventHandler(this.dataGridViewCmdlets_DoubleClick);
            // 
            // cmdletNameDataGridViewTextBoxColumn
            // 
            this.cmdletNameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.cmdletNameDataGridViewTextBoxColumn.DataPropertyName = "CmdletName";
            resources.ApplyResources(this.cmdletNameDataGridViewTextBoxColumn, "cmdletNameDataGridViewTextBoxColumn");
            this.cmdletNameDataGridViewTextBoxColumn.Name = "cmdletNameDataGridViewTextBoxColumn";
            this.cmdletNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // moduleNameDataGridViewTextBoxColumn
            // 
            this.moduleNameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.moduleNameDataGridViewTextBoxColumn.DataPropertyName = "ModuleName";
            resources.ApplyResources(this.moduleNameDataGridViewTextBoxColumn, "moduleNameDataGridViewTextBoxColumn");
            this.moduleNameDataGridViewTextBoxColumn.Name = "moduleNameDataGridViewTextBoxColumn";
            this.moduleNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // cmdletInfoSummaryBindingSource
            // 
            this.cmdletInfoSummaryBindingSource.DataSource = typeof(CmdletInfoSummary);
            // 
            // toolStrip4
            // 
            resources.ApplyResources(this.toolStrip4, "toolStrip4");
            this.toolStrip4.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCmdletCopy,
            this.toolStripButtonCmdletCopyTemplate});
            this.toolStrip4.Name = "toolStrip4";
            // 
            // toolStripButtonCmdletCopy
            // 
            this.toolStripButtonCmdletCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletCopy, "toolStripButtonCmdletCopy");
            this.toolStripButtonCmdletCopy.Name = "toolStripButtonCmdletCopy";
            this.toolStripButtonCmdletCopy.Click += new System.EventHandler(this.toolStripButtonCmdletCopy_Click);
            // 
            // toolStripButtonCmdletCopyTemplate
            // 
            this.toolStripButtonCmdletCopyTemplate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletCopyTemplate, "toolStripButtonCmdletCopyTemplate");
            this.toolStripButtonCmdletCopyTemplate.Name = "toolStripButtonCmdletCopyTemplate";
            this.toolStripButtonCmdletCopyTemplate.Click += new System.EventHandler(this.toolStripButtonCmdletCopyTemplate_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxSearch,
            this.toolStripSeparator7,
            this.toolStripButtonCmdletsFileSystem,
            this.toolStripButtonCmdletsDpSql,
            this.toolStripButtonCmdletsDpExchange,
            this.toolStripButtonCmdletsMmc,
            this.toolStripSeparator6,
            this.toolStripButtonHelp});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripTextBoxSearch
            // 
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            resources.ApplyResources(this.toolStripTextBoxSearch, "toolStripTextBoxSearch");
            this.toolStripTextBoxSearch.TextChanged += new System.EventHandler(this.toolStripTextBoxSearch_TextChanged);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // toolStripButtonCmdletsFileSystem
            // 
            this.toolStripButtonCmdletsFileSystem.Checked = true;
            this.toolStripButtonCmdletsFileSystem.CheckOnClick = true;
            this.toolStripButtonCmdletsFileSystem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonCmdletsFileSystem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletsFileSystem, "toolStripButtonCmdletsFileSystem");
            this.toolStripButtonCmdletsFileSystem.Name = "toolStripButtonCmdletsFileSystem";
            this.toolStripButtonCmdletsFileSystem.CheckedChanged += new System.EventHandler(this.toolStripButtonCmdletsFileSystem_CheckedChanged);
            // 
            // toolStripButtonCmdletsDpSql
            // 
            this.toolStripButtonCmdletsDpSql.CheckOnClick = true;
            this.toolStripButtonCmdletsDpSql.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletsDpSql, "toolStripButtonCmdletsDpSql");
            this.toolStripButtonCmdletsDpSql.Name = "toolStripButtonCmdletsDpSql";
            this.toolStripButtonCmdletsDpSql.CheckedChanged += new System.EventHandler(this.toolStripButtonCmdletsDpSql_CheckedChanged);
            // 
            // toolStripButtonCmdletsDpExchange
            // 
            this.toolStripButtonCmdletsDpExchange.CheckOnClick = true;
            this.toolStripButtonCmdletsDpExchange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletsDpExchange, "toolStripButtonCmdletsDpExchange");
            this.toolStripButtonCmdletsDpExchange.Name = "toolStripButtonCmdletsDpExchange";
            this.toolStripButtonCmdletsDpExchange.CheckedChanged += new System.EventHandler(this.toolStripButtonCmdletsDpExchange_CheckedChanged);
            // 
            // toolStripButtonCmdletsMmc
            // 
            this.toolStripButtonCmdletsMmc.CheckOnClick = true;
            this.toolStripButtonCmdletsMmc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCmdletsMmc, "toolStripButtonCmdletsMmc");
            this.toolStripButtonCmdletsMmc.Name = "toolStripButtonCmdletsMmc";
            this.toolStripButtonCmdletsMmc.CheckedChanged += new System.EventHandler(this.toolStripButtonCmdletsMmc_CheckedChanged);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
            // 
            // toolStripButtonOutputClearAll
            // 
            this.toolStripButtonOutputClearAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonOutputClearAll, "toolStripButtonOutputClearAll");
            this.toolStripButtonOutputClearAll.Name = "toolStripButtonOutputClearAll";
            this.toolStripButtonOutputClearAll.Click += new System.EventHandler(this.toolStripButtonOutputNew_Click);
            // 
            // toolStripButtonCopy
            // 
            this.toolStripButtonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCopy, "toolStripButtonCopy");
            this.toolStripButtonCopy.Name = "toolStripButtonCopy";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // textEntryTimer
            // 
            this.textEntryTimer.Interval = 500;
            this.textEntryTimer.Tick += new System.EventHandler(this.textEntryTimer_Tick);
            // 
            // SelectableItemsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Controls.Add(this.splitContainer2);
            this.Name = "SelectableItemsControl";
            this.Load += new System.EventHandler(this.SelectableItemsControl_Load);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.splitContainerCmdletDisplay.Panel1.ResumeLayout(false);
            this.splitContainerCmdletDisplay.Panel2.ResumeLayout(false);
            this.splitContainerCmdletDisplay.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerCmdletDisplay)).EndInit();
            this.splitContainerCmdletDisplay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCmdlets)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdletInfoSummaryBindingSource)).EndInit();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButtonOutputClearAll;
        private System.Windows.Forms.ToolStripButton toolStripButtonCopy;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripOutput;
        private System.Windows.Forms.RichTextBox richTextBoxCmd;
        private System.Windows.Forms.ToolStripButton toolStripButtonOutputNew;
        private System.Windows.Forms.ToolStripButton toolStripButtonOutputSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorOutput1;
        private System.Windows.Forms.ToolStripButton toolStripButtonOutputCopy;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorOutput2;
        private System.Windows.Forms.ToolStripButton toolStripButtonOutputSendMail;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdNew;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdOpen;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdSaveAs;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdCut;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdCopy;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdPaste;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarCmd;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdSchedule;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripCmd;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButtonExecute;
        private System.Windows.Forms.ToolStripButton toolStripButtonCancel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorCancel;
        private System.Windows.Forms.ToolStripButton toolStripButtonTips;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButtonCmdType;
        private System.Windows.Forms.ToolStripMenuItem dPCLIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem powerShellToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RichTextBox richTextBoxOutput;
        private System.Windows.Forms.SplitContainer splitContainerCmdletDisplay;
        private System.Windows.Forms.DataGridView dataGridViewCmdlets;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletChooser;
        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletCopy;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletCopyTemplate;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletsFileSystem;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletsDpSql;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletsDpExchange;
        private System.Windows.Forms.ToolStripButton toolStripButtonCmdletsMmc;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
        private System.Windows.Forms.Timer textEntryTimer;
        private System.Windows.Forms.BindingSource cmdletInfoSummaryBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn cmdletNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn moduleNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.ToolStripButton toolStripButtonDisplayAsList;
    }
}
