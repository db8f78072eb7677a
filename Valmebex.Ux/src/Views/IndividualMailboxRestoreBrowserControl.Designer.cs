#region using

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Ux.Parts.FastbackImr;
using Valmebex.Resources.Messages;

#endregion

namespace Valmebex.Ux.Views
{
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        /// <summary>
        /// Sets the cursor on each pane as well as on the control itself, since a child's own
        /// cursor shows while the mouse is over it.
        /// </summary>
        private void updateCursor(bool busy)
        {
            if (busy)
            {
                Cursor = Cursors.WaitCursor;
                destinationDataGridView.Cursor = Cursors.WaitCursor;
                sourceDataGridView.Cursor = Cursors.WaitCursor;
                destinationTreeView.Cursor = Cursors.WaitCursor;
                sourceTreeView.Cursor = Cursors.WaitCursor;
                richTextBox.Cursor= Cursors.WaitCursor;
            }
            else
            {
                Cursor = Cursors.Default;
                destinationDataGridView.Cursor = Cursors.Default;
                sourceDataGridView.Cursor = Cursors.Default;
                destinationTreeView.Cursor = Cursors.Default;
                sourceTreeView.Cursor = Cursors.Default;
                richTextBox.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Toggles both the panes and the matching actions together, so the two always agree.
        /// </summary>
        private void enableAndDisableView(bool enable)
        {
            if (enable)
            {
                destinationDataGridView.Enabled = true;
                sourceDataGridView.Enabled = true;
                destinationTreeView.Enabled = true;
                sourceTreeView.Enabled = true;
                richTextBox.Enabled = true;
            }
            else
            {
                destinationDataGridView.Enabled = false;
                sourceDataGridView.Enabled = false;
                destinationTreeView.Enabled = false;
                sourceTreeView.Enabled = false;
                richTextBox.Enabled = false;
            }
            // Menu actions follow the inverse of the view state, so menu actions are switched off
            // while the panes are disabled.
            DisableRDBActions(!enable);

            // Re-enabling re-derives the mailbox actions from the current selection instead of
            // blindly enabling them all, while disabling switches them off outright.
            if (enable)
                RefreshSelectionActions();
            else
                _imrAM.DisableMailboxActions(true);
        }

        public void ConnectExistingRDB(string rdbname)
        {
            // The placeholder root is set before AddRDB, so the tree shows progress while the
            // database is attached and is then rebuilt by RefreshSourceView.
            SetTreeRoot("Source", FmString.ConnectingToExistingRSG);
            _sourceData.AddRDB(rdbname);
            RefreshSourceView(null);
        }

        #region Initialization

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndividualMailboxRestoreBrowserControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.sourceTreeView = new System.Windows.Forms.TreeView();
            this.IMRContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemRestoreOriginalFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestoreOriginalMessage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestoreFolderSMTPServer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestoreSMTPServer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSaveMailMessageContent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestoreOriginalMalbox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemBrowseRestoreMailbox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCloseRestoreMailbox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOpenExchangeMailbox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOpenPST = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCloseExchangeMailbox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemClosePST = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOpenEDBFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestorePublicFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestoreArchiveMailbox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSaveMailAttachment = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListFastBack = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.publicFolderBrowserLabel = new System.Windows.Forms.Label();
            this.sourceDataGridView = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.labelFrom = new System.Windows.Forms.Label();
            this.labelReceivedAt = new System.Windows.Forms.Label();
            this.labelSubject = new System.Windows.Forms.Label();
            this.labelAttachments = new System.Windows.Forms.Label();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.destinationTreeView = new System.Windows.Forms.TreeView();
            this.destinationDataGridView = new System.Windows.Forms.DataGridView();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.toolStripMenuItemPopulateDeletedMailbox = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.IMRContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceDataGridView)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.destinationDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.splitContainer3);
            this.panel1.Name = "panel1";
            // 
            // splitContainer3
            // 
            resources.ApplyResources(this.splitContainer3, "splitContainer3");
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.splitContainer1);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer4);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.sourceTreeView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.SizeChanged += new System.EventHandler(this.splitContainer1_SizeChanged);
            // 
            // sourceTreeView
            // 
            this.sourceTreeView.ContextMenuStrip = this.IMRContextMenuStrip;
            resources.ApplyResources(this.sourceTreeView, "sourceTreeView");
            this.sourceTreeView.FullRowSelect = true;
            this.sourceTreeView.HideSelection = false;
            this.sourceTreeView.ImageList = this.imageListFastBack;
            this.sourceTreeView.Name = "sourceTreeView";
            this.sourceTreeView.ShowNodeToolTips = true;
            this.sourceTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.SourceItemDrag);
            this.sourceTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SourceAfterSelect);
            this.sourceTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
            // 
            // IMRContextMenuStrip
            // 
            this.IMRContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRestoreOriginalFolder,
            this.toolStripMenuItemRestoreOriginalMessage,
            this.toolStripMenuItemRestoreFolderSMTPServer,
            this.toolStripMenuItemRestoreSMTPServer,
            this.toolStripMenuItemSaveMailMessageContent,
            this.toolStripMenuItemRestoreOriginalMalbox,
            this.toolStripMenuItemBrowseRestoreMailbox,
            this.toolStripMenuItemCloseRestoreMailbox,
            this.toolStripMenuItemOpenExchangeMailbox,
            this.toolStripMenuItemOpenPST,
            this.toolStripMenuItemCloseExchangeMailbox,
            this.toolStripMenuItemClosePST,
            this.toolStripMenuItemOpenEDBFile,
            this.toolStripMenuItemNewFolder,
            this.toolStripMenuItemRestorePublicFolder,
            this.toolStripMenuItemRestoreArchiveMailbox,
            this.toolStripMenuItemSaveMailAttachment,
            this.toolStripMenuItemPopulateDeletedMailbox});
            this.IMRContextMenuStrip.Name = "IMRContextMenuStrip";
            resources.ApplyResources(this.IMRContextMenuStrip, "IMRContextMenuStrip");
            this.IMRContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.IMRContextMenuStrip_Opening);
            // 
            // toolStripMenuItemRestoreOriginalFolder
            // 
            this.toolStripMenuItemRestoreOriginalFolder.Name = "toolStripMenuItemRestoreOriginalFolder";
            resources.ApplyResources(this.toolStripMenuItemRestoreOriginalFolder, "toolStripMenuItemRestoreOriginalFolder");
            this.toolStripMenuItemRestoreOriginalFolder.Click += new System.EventHandler(this.toolStripMenuItemRestoreOriginalFolder_Click);
            // 
            // toolStripMenuItemRestoreOriginalMessage
            // 
            this.toolStripMenuItemRestoreOriginalMessage.Name = "toolStripMenuItemRestoreOriginalMessage";
            resources.ApplyResources(this.toolStripMenuItemRestoreOriginalMessage, "toolStripMenuItemRestoreOriginalMessage");
            this.toolStripMenuItemRestoreOriginalMessage.Click += new System.EventHandler(this.toolStripMenuItemRestoreOriginalMessage_Click);
            // 
            // toolStripMenuItemRestoreFolderSMTPServer
            // 
            this.toolStripMenuItemRestoreFolderSMTPServer.Name = "toolStripMenuItemRestoreFolderSMTPServer";
            resources.ApplyResources(this.toolStripMenuItemRestoreFolderSMTPServer, "toolStripMenuItemRestoreFolderSMTPServer");
            this.toolStripMenuItemRestoreFolderSMTPServer.Click += new System.EventHandler(this.toolStripMenuItemRestoreFolderSMTPServer_Click);
            // 
            // toolStripMenuItemRestoreSMTPServer
            // 
            this.toolStripMenuItemRestoreSMTPServer.Name = "toolStripMenuItemRestoreSMTPServer";
            resources.ApplyResources(this.toolStripMenuItemRestoreSMTPServer, "toolStripMenuItemRestoreSMTPServer");
            this.toolStripMenuItemRestoreSMTPServer.Click += new System.EventHandler(this.toolStripMenuItemRestoreSMTPServer_Click);
            // 
            // toolStripMenuItemSaveMailMessageContent
            // 
            this.toolStripMenuItemSaveMailMessageContent.Name = "toolStripMenuItemSaveMailMessageContent";
            resources.ApplyResources(this.toolStripMenuItemSaveMailMessageContent, "toolStripMenuItemSaveMailMessageContent");
            this.toolStripMenuItemSaveMailMessageContent.Click += new System.EventHandler(this.toolStripMenuItemSaveMailMessageContent_Click);
            // 
            // toolStripMenuItemRestoreOriginalMalbox
            // 
            this.toolStripMenuItemRestoreOriginalMalbox.Name = "toolStripMenuItemRestoreOriginalMalbox";
            resources.ApplyResources(this.toolStripMenuItemRestoreOriginalMalbox, "toolStripMenuItemRestoreOriginalMalbox");
            this.toolStripMenuItemRestoreOriginalMalbox.Click += new System.EventHandler(this.toolStripMenuItemRestoreOriginalMalbox_Click);
            // 
            // toolStripMenuItemBrowseRestoreMailbox
            // 
            this.toolStripMenuItemBrowseRestoreMailbox.Name = "toolStripMenuItemBrowseRestoreMailbox";
            resources.ApplyResources(this.toolStripMenuItemBrowseRestoreMailbox, "toolStripMenuItemBrowseRestoreMailbox");
            this.toolStripMenuItemBrowseRestoreMailbox.Click += new System.EventHandler(this.toolStripMenuItemBrowseRestoreMailbox_Click);
            // 
            // toolStripMenuItemCloseRestoreMailbox
            // 
            this.toolStripMenuItemCloseRestoreMailbox.Name = "toolStripMenuItemCloseRestoreMailbox";
            resources.ApplyResources(this.toolStripMenuItemCloseRestoreMailbox, "toolStripMenuItemCloseRestoreMailbox");
            this.toolStripMenuItemCloseRestoreMailbox.Click += new System.EventHandler(this.toolStripMenuItemCloseRestoreMailbox_Click);
            // 
            // toolStripMenuItemOpenExchangeMailbox
            // 
            this.toolStripMenuItemOpenExchangeMailbox.Name = "toolStripMenuItemOpenExchangeMailbox";
            resources.ApplyResources(this.toolStripMenuItemOpenExchangeMailbox, "toolStripMenuItemOpenExchangeMailbox");
            this.toolStripMenuItemOpenExchangeMailbox.Click += new System.EventHandler(this.toolStripMenuItemOpenExchangeMailbox_Click);
            // 
            // toolStripMenuItemOpenPST
            // 
            this.toolStripMenuItemOpenPST.Name = "toolStripMenuItemOpenPST";
            resources.ApplyResources(this.toolStripMenuItemOpenPST, "toolStripMenuItemOpenPST");
            this.toolStripMenuItemOpenPST.Click += new System.EventHandler(this.toolStripMenuItemOpenPST_Click);
            // 
            // toolStripMenuItemCloseExchangeMailbox
            // 
            this.toolStripMenuItemCloseExchangeMailbox.Name = "toolStripMenuItemCloseExchangeMailbox";
            resources.ApplyResources(this.toolStripMenuItemCloseExchangeMailbox, "toolStripMenuItemCloseExchangeMailbox");
            this.toolStripMenuItemCloseExchangeMailbox.Click += new System.EventHandler(this.toolStripMenuItemCloseExchangeMailbox_Click);
            // 
            // toolStripMenuItemClosePST
            // 
            this.toolStripMenuItemClosePST.Name = "toolStripMenuItemClosePST";
            resources.ApplyResources(this.toolStripMenuItemClosePST, "toolStripMenuItemClosePST");
            this.toolStripMenuItemClosePST.Click += new System.EventHandler(this.toolStripMenuItemClosePST_Click);
            // 
            // toolStripMenuItemOpenEDBFile
            // 
            this.toolStripMenuItemOpenEDBFile.Name = "toolStripMenuItemOpenEDBFile";
            resources.ApplyResources(this.toolStripMenuItemOpenEDBFile, "toolStripMenuItemOpenEDBFile");
            this.toolStripMenuItemOpenEDBFile.Click += new System.EventHandler(this.toolStripMenuItemOpenEDBFile_Click);
            // 
            // toolStripMenuItemNewFolder
            // 
            this.toolStripMenuItemNewFolder.Name = "toolStripMenuItemNewFolder";
            resources.ApplyResources(this.toolStripMenuItemNewFolder, "toolStripMenuItemNewFolder");
            this.toolStripMenuItemNewFolder.Click += new System.EventHandler(this.toolStripMenuItemNewFolder_Click);
            // 
            // toolStripMenuItemRestorePublicFolder
            // 
            this.toolStripMenuItemRestorePublicFolder.Name = "toolStripMenuItemRestorePublicFolder";
            resources.ApplyResources(this.toolStripMenuItemRestorePublicFolder, "toolStripMenuItemRestorePublicFolder");
            this.toolStripMenuItemRestorePublicFolder.Click += new System.EventHandler(this.toolStripMenuItemRestorePublicFolder_Click);
            // 
            // toolStripMenuItemRestoreArchiveMailbox
            // 
            this.toolStripMenuItemRestoreArchiveMailbox.Name = "toolStripMenuItemRestoreArchiveMailbox";
            resources.ApplyResources(this.toolStripMenuItemRestoreArchiveMailbox, "toolStripMenuItemRestoreArchiveMailbox");
            this.toolStripMenuItemRestoreArchiveMailbox.Click += new System.EventHandler(this.toolStripMenuItemRestoreArchiveMailbox_Click);
            // 
            // toolStripMenuItemSaveMailAttachment
            // 
            this.toolStripMenuItemSaveMailAttachment.Name = "toolStripMenuItemSaveMailAttachment";
            resources.ApplyResources(this.toolStripMenuItemSaveMailAttachment, "toolStripMenuItemSaveMailAttachment");
            this.toolStripMenuItemSaveMailAttachment.Click += new System.EventHandler(this.toolStripMenuItemSaveMailAttachment_Click);
            // 
            // imageListFastBack
            // 
            this.imageListFastBack.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageListFastBack, "imageListFastBack");
            this.imageListFastBack.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.publicFolderBrowserLabel);
            this.splitContainer2.Panel1.Controls.Add(this.sourceDataGridView);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel1);
            // 
            // publicFolderBrowserLabel
            // 
            resources.ApplyResources(this.publicFolderBrowserLabel, "publicFolderBrowserLabel");
            this.publicFolderBrowserLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.publicFolderBrowserLabel.Name = "publicFolderBrowserLabel";
            // 
            // sourceDataGridView
            // 
            this.sourceDataGridView.AllowUserToAddRows = false;
            this.sourceDataGridView.AllowUserToDeleteRows = false;
            this.sourceDataGridView.AllowUserToOrderColumns = true;
            this.sourceDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.sourceDataGridView, "sourceDataGridView");
            this.sourceDataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.sourceDataGridView.ContextMenuStrip = this.IMRContextMenuStrip;
            this.sourceDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.sourceDataGridView.GridColor = System.Drawing.SystemColors.ControlLightLight;
            this.sourceDataGridView.Name = "sourceDataGridView";
            this.sourceDataGridView.ReadOnly = true;
            this.sourceDataGridView.RowHeadersVisible = false;
            this.sourceDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.sourceDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sourceDataGridView.TabStop = false;
            this.sourceDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.MessageCellFormatting);
            this.sourceDataGridView.SelectionChanged += new System.EventHandler(this.SourceDataGridSelectionChanged);
            this.sourceDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SourceDataGridViewMouseDown);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.webBrowser, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.richTextBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel6, 0, 0);
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // webBrowser
            // 
            this.webBrowser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.WebBrowserShortcutsEnabled = false;
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.DocumentCompleted);
            this.webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.DocumentNavigating);
            // 
            // richTextBox
            // 
            this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.richTextBox, "richTextBox");
            this.richTextBox.Name = "richTextBox";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.panel6, "panel6");
            this.panel6.Name = "panel6";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.labelFrom, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelReceivedAt, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.labelSubject, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelAttachments, 1, 1);
            this.tableLayoutPanel2.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // labelFrom
            // 
            resources.ApplyResources(this.labelFrom, "labelFrom");
            this.labelFrom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelFrom.Name = "labelFrom";
            // 
            // labelReceivedAt
            // 
            resources.ApplyResources(this.labelReceivedAt, "labelReceivedAt");
            this.labelReceivedAt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelReceivedAt.Name = "labelReceivedAt";
            // 
            // labelSubject
            // 
            resources.ApplyResources(this.labelSubject, "labelSubject");
            this.labelSubject.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelSubject.Name = "labelSubject";
            // 
            // labelAttachments
            // 
            resources.ApplyResources(this.labelAttachments, "labelAttachments");
            this.labelAttachments.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelAttachments.Name = "labelAttachments";
            // 
            // splitContainer4
            // 
            resources.ApplyResources(this.splitContainer4, "splitContainer4");
            this.splitContainer4.Name = "splitContainer4";
            // 
            // splitContainer4.Panel1
            // 
            this.splitContainer4.Panel1.Controls.Add(this.destinationTreeView);
            // 
            // splitContainer4.Panel2
            // 
            this.splitContainer4.Panel2.Controls.Add(this.destinationDataGridView);
            // 
            // destinationTreeView
            // 
            this.destinationTreeView.AllowDrop = true;
            this.destinationTreeView.ContextMenuStrip = this.IMRContextMenuStrip;
            resources.ApplyResources(this.destinationTreeView, "destinationTreeView");
            this.destinationTreeView.FullRowSelect = true;
            this.destinationTreeView.HideSelection = false;
            this.destinationTreeView.ImageList = this.imageListFastBack;
            this.destinationTreeView.Name = "destinationTreeView";
            this.destinationTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.TreeAfterLabelEdit);
            this.destinationTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DestinationAfterSelect);
            this.destinationTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.DestinationDragDrop);
            this.destinationTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.DestinationDragOver);
            this.destinationTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
            // 
            // destinationDataGridView
            // 
            this.destinationDataGridView.AllowDrop = true;
            this.destinationDataGridView.AllowUserToAddRows = false;
            this.destinationDataGridView.AllowUserToDeleteRows = false;
            this.destinationDataGridView.AllowUserToOrderColumns = true;
            this.destinationDataGridView.AllowUserToResizeRows = false;
            this.destinationDataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.destinationDataGridView, "destinationDataGridView");
            this.destinationDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.destinationDataGridView.GridColor = System.Drawing.SystemColors.ControlLightLight;
            this.destinationDataGridView.MultiSelect = false;
            this.destinationDataGridView.Name = "destinationDataGridView";
            this.destinationDataGridView.ReadOnly = true;
            this.destinationDataGridView.RowHeadersVisible = false;
            this.destinationDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.destinationDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.MessageCellFormatting);
            this.destinationDataGridView.SelectionChanged += new System.EventHandler(this.DestinationSelectionChanged);
            this.destinationDataGridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.DataGridViewDragDrop);
            this.destinationDataGridView.DragOver += new System.Windows.Forms.DragEventHandler(this.DataGridViewDragOver);
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 500;
            this.refreshTimer.Tick += new System.EventHandler(this.RefreshTimerTick);
            // 
            // toolStripMenuItemPopulateDeletedMailbox
            // 
            this.toolStripMenuItemPopulateDeletedMailbox.Name = "toolStripMenuItemPopulateDeletedMailbox";
            resources.ApplyResources(this.toolStripMenuItemPopulateDeletedMailbox, "toolStripMenuItemPopulateDeletedMailbox");
            this.toolStripMenuItemPopulateDeletedMailbox.Click += new System.EventHandler(this.toolStripMenuItemPopulateDeletedMailbox_Click);
            // 
            // IndividualMailboxRestoreBrowserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "IndividualMailboxRestoreBrowserControl";
            this.panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.IMRContextMenuStrip.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sourceDataGridView)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
            this.splitContainer4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.destinationDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
