/*
 * Runs a WinForms restore browser with a source tree and grid fed from a mounted RDB, a
 * destination tree and grid, a message preview pane, and context-menu texts for an MMC form view.
 * The constructor builds the designer controls and resets both views without touching the host.
 * Initialize must then supply the form view, host control, mail data interface and exchange
 * manager, because most later methods use those fields without null checks. Refreshes run in a
 * fixed order: RefreshActions calls RefreshSourceActions, which sends mount flags to the action
 * manager, and then HandleSelectionChanged, which pushes status text and rebuilds selection
 * actions. Background task completion goes through CommonBackgroundWorkComplete. Dispose removes
 * temporary data and shuts the mail data interface down.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.ManagementConsole;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Dp.Client;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Common;
using Valmebex.Common;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Exchange;
using Valmebex.Ux.FastBackImr;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.FastbackImr.ActionManagers;
using Valmebex.Ux.Parts.FastbackImr;
using Valmebex.Mapi;
using Valmebex.Model;
using Microsoft.Win32;

namespace Valmebex.Ux.Views
{
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        #region Properties
        public bool Active
        {
            // The && short-circuits, so the scope node lookup in IsRestoreControlSelected runs
            // only once the flag is set. An Active getter call made before Initialize therefore
            // does not touch the null _formView, as long as the flag is false.
            get
            { 
                return _imrSelected && IsRestoreControlSelected();
            }
            // The setter stores only the flag. Active can still read false after being set to true
            // if the host's selected index is not 1.
            set 
            { 
                _imrSelected = value; 
            }
        }

        public MapiFilter Filter { get; set; }
        #endregion

        #region Local variables
        /// <summary>
        /// Set in Initialize by casting the FormView argument. IsRestoreControlSelected and
        /// RefreshSelectionActions dereference it directly.
        /// </summary>
        private FmFormView _formView;
        private WorkloadHostControl _hostControl;
        private MailDataInterface _mailDataInterface;
        private Dp.Client.ExchangeManager _exchangeManager;

        /// <summary>
        /// Constructed at field initialization so InitializeSourceView, called from the
        /// constructor, can reset and re-root it before Initialize runs.
        /// </summary>
        private IMRTreeSource _sourceData = new IMRTreeSource();
        /// <summary>
        /// Also created eagerly, for the same reason as _sourceData, because
        /// InitializeDestinationView runs inside the constructor.
        /// </summary>
        private IMRTreeDestination _destData = new IMRTreeDestination();
        /// <summary>
        /// Stays null until Initialize. DisableRDBActions, ClearSourceActions and the refresh
        /// methods call it without a check.
        /// </summary>
        private IMRActionManager _imrAM;

        /// <summary>
        /// Optional callback. When non-null, HandleSelectionChanged passes it the text built by
        /// GetStatusMessage on each selection refresh.
        /// </summary>
        public Action<string> _updateStatusTextFunc; 

        // A flag to specify whether current drag and drop is started.
        private bool _bDragging = false;

        // This is to disable the preview panel when users select a
        // source data grid item.
        private bool disableMessageContentView = false;

        // Flag storing if this view active or not.
        private bool _imrSelected;
        #endregion

        #region Designer variables
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ImageList imageListFastBack;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.DataGridView sourceDataGridView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.RichTextBox richTextBox;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label labelFrom;
        private System.Windows.Forms.Label labelReceivedAt;
        private System.Windows.Forms.Label labelSubject;
        private System.Windows.Forms.Label labelAttachments;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.TreeView destinationTreeView;
        private System.Windows.Forms.DataGridView destinationDataGridView;
        private System.Windows.Forms.Timer refreshTimer;
        private System.Windows.Forms.TreeView sourceTreeView;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.ContextMenuStrip IMRContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestoreOriginalFolder;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestoreOriginalMessage;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestoreFolderSMTPServer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestoreSMTPServer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSaveMailMessageContent;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestoreOriginalMalbox;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBrowseRestoreMailbox;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCloseRestoreMailbox;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenExchangeMailbox;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenPST;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCloseExchangeMailbox;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemClosePST;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenEDBFile;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewFolder;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestorePublicFolder;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestoreArchiveMailbox;
        private System.Windows.Forms.Label publicFolderBrowserLabel;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSaveMailAttachment;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPopulateDeletedMailbox;
        #endregion

        // this collection will contain all the mailboxes from the Exec Create MailboxHistoryControl
        public Valmebex.Common.FmBindingList<IExcMailBoxInfoItem> mailboxHistoryItems = new Valmebex.Common.FmBindingList<IExcMailBoxInfoItem>();

        // True if using user input and not persistent.
        private bool _getHistoryFromDialog;

        /// <summary>
        /// Exceptions during setup are traced and swallowed, so a failure in InitializeViews leaves
        /// a control that is constructed but only partly reset.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public IndividualMailboxRestoreBrowserControl()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                InitializeComponent();
                // Fills the parent container, so the host's layout decides the browser's size.
                Dock = DockStyle.Fill;

                // This tells the data grid views not to autogenerate columns from data content in the
                // data source. You have to create your own columns and specify their properties.
                destinationDataGridView.AutoGenerateColumns = false;
                sourceDataGridView.AutoGenerateColumns = false;

                // Safe to run here because it uses only designer controls, the image list and the
                // eagerly created tree models, none of which depend on Initialize.
                InitializeViews();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Temporary cleanup and shutdown run before the disposing check. They therefore happen on
        /// both the explicit-dispose path and the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Clean up all the temporary files.
            //
            DeleteTempFolder();

            // Runs after DeleteTempFolder, so that cleanup can still call into the mail data
            // interface before Shutdown.
            StopMailDataInterface();            

            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This function is to initialize allow SourceTree/DestTree/ViewList to connect to the current
        /// MailDataInterface and ExchangeManager.
        /// Call this function when the form view is loaded.
        /// </summary> 
        public void Initialize(WorkloadHostControl host, FormView view, MailDataInterface maildata, Dp.Client.ExchangeManager exchangeManager)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The cast throws if the view is not an FmFormView. Initialize has no try/catch, so
            // that exception reaches the caller.
            _formView = (FmFormView)view;
            _hostControl = host;

            Tm.TraceInformation(Tm.TraceFm, string.Format("{0} Initialize maildata, exchangemanager and context", "Initialize()"));

            // This function initialize all the variables that we require to use the MailDataInterface class,
            // and get the tree view and data grid view working.
            _mailDataInterface = maildata;
            // Stored as given. SetExchangeManager can later replace it without touching the mail
            // data interface or the action manager.
            _exchangeManager = exchangeManager; 

            // Initialize action manager
            _imrAM = new IMRActionManager((FmFormView)view);
            // Must complete before any Refresh*, DisableRDBActions or ClearSourceActions call,
            // since those all forward to this instance.
            _imrAM.InitializeActions();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Sets the ExchangeManager.
        /// </summary>
        public void SetExchangeManager(Dp.Client.ExchangeManager exchangeManager)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Replaces only this reference. The action manager and mail data interface set up in
            // Initialize stay as they were.
            _exchangeManager = exchangeManager;
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Initializes the data grid views (source & destination) and the tree views (source & destination).
        /// </summary>   
        internal void InitializeViews()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Images load before either tree is rebuilt, because both root nodes ask for image
                // index 10 as their normal and selected image.
                ImageManager.LoadFastBackImrImages(imageListFastBack);

                // Source view resets before the destination view. Each has its own try/catch, so a
                // failure in one does not stop the other.
                InitializeSourceView();
                InitializeDestinationView(); 
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Initializes the source tree and data grid views.
        /// </summary>
        public void InitializeSourceView()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                //
                // Initializing tree view
                //
                sourceTreeView.Nodes.Clear();
                // The model's RDB list is cleared along with the visible nodes, so the tree and
                // model stay in step. After this MountedRDB is expected to report nothing until a
                // new mount.
                _sourceData.ResetRDBList();
                TreeNode node0 = new TreeNode(FmString.BrowseRestoreMailbox, 10, 10);
                sourceTreeView.Nodes.Add(node0);
                // Links the model to the new root node. RefreshSelectionActions later reads each
                // node's Tag as IMRTreedata and skips nodes whose IsRoot is true.
                _sourceData.AssociateNode(node0);

                //
                // initializing data grid views
                //

                sourceDataGridView.DataSource = null;
                // The data source is detached before the columns are dropped, so the grid holds no
                // rows while the four columns are rebuilt. Rows reappear only when a new
                // DataSource is assigned.
                sourceDataGridView.Columns.Clear();
                DataGridViewImageColumn column0 = new DataGridViewImageColumn();
                // The icon column has no DataPropertyName, so it is not bound to any property of
                // the row item.
                column0.Width = 24;
 
                DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
                // Binds to the Column1String property of each bound item. With AutoGenerateColumns
                // off, only these four columns ever show.
                column1.DataPropertyName = "Column1String";
                column1.HeaderText = FmString.From;
                
                DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
                column2.DataPropertyName = "Column2String";
                column2.HeaderText = FmString.Subject;
                
                DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
                column3.DataPropertyName = "Column3String";
                column3.HeaderText = FmString.ReceivedAt;
                // This makes the time on the 3rd column of the data grid view to be visable.
                column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                // The order of Add calls fixes the display order: icon, From, Subject, ReceivedAt.
                sourceDataGridView.Columns.Add(column0);
                sourceDataGridView.Columns.Add(column1);
                sourceDataGridView.Columns.Add(column2);
                sourceDataGridView.Columns.Add(column3);

                // A reset source view must not keep showing the last previewed message.
                ClearPreviewPanel();

                // Hidden on every source reset. Any code that shows it must run after this.
                publicFolderBrowserLabel.Visible = false;

                // This is to inialize the IMRActionManager to get the correct RestoreOriginalFolder context menu tex
                toolStripMenuItemRestoreOriginalFolder.Text = FmString.RestoreOriginalFolder;
                // All menu captions are reassigned from FmString resources on every source reset,
                // not only the first time.
                toolStripMenuItemRestoreOriginalMessage.Text = FmString.RestoreOriginalMessage;
                toolStripMenuItemRestoreFolderSMTPServer.Text = FmString.RestoreFolderSMTPServer;
                toolStripMenuItemRestoreSMTPServer.Text = FmString.RestoreSMTPServer;
                toolStripMenuItemSaveMailMessageContent.Text = FmString.SaveMailMessageContent;
                toolStripMenuItemRestoreOriginalMalbox.Text = FmString.RestoreOriginalMalbox;
                toolStripMenuItemBrowseRestoreMailbox.Text = FmString.BrowseRestoreMailbox;
                toolStripMenuItemCloseRestoreMailbox.Text = FmString.CloseRestoreMailbox;
                toolStripMenuItemOpenExchangeMailbox.Text = FmString.OpenExchangeMailbox;
                toolStripMenuItemOpenPST.Text = FmString.OpenPST;
                toolStripMenuItemCloseExchangeMailbox.Text = FmString.CloseExchangeMailbox;
                toolStripMenuItemClosePST.Text = FmString.ClosePST;
                toolStripMenuItemOpenEDBFile.Text = FmString.OpenEDBFile;
                toolStripMenuItemNewFolder.Text = FmString.NewFolder;
                toolStripMenuItemRestorePublicFolder.Text = FmString.BatchRestorePublicFolder;
                toolStripMenuItemRestoreArchiveMailbox.Text = FmString.BatchRestoreArchiveMailbox;
                toolStripMenuItemSaveMailAttachment.Text = FmString.SaveMailAttachment;
                toolStripMenuItemPopulateDeletedMailbox.Text = FmString.PopulateDeletedMailbox;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Initializes the destination tree and data grid views.
        /// </summary>
        public void InitializeDestinationView()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Initializing tree view
                //
                destinationTreeView.Nodes.Clear();
                // Clears the destination model's mailbox list in step with the visible nodes.
                _destData.ResetMailboxList();
                // The root's text must stay equal to FmString.BrowseDestination while nothing is
                // open. RefreshSourceActions compares Nodes[0].Text against that string to decide
                // whether a destination mailbox is present.
                TreeNode node0 = new TreeNode(FmString.BrowseDestination, 10, 10);
                destinationTreeView.Nodes.Add(node0);
                _destData.AssociateNode(node0);

                //
                // initializing data grid views
                //
                destinationDataGridView.DataSource = null;
                destinationDataGridView.Columns.Clear();
                DataGridViewImageColumn column0 = new DataGridViewImageColumn();
                // The icon column is explicitly unsortable, while the three text columns below
                // sort automatically on a header click.
                column0.SortMode = DataGridViewColumnSortMode.NotSortable;   
                column0.Width = 24;
              
                DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
                column1.SortMode = DataGridViewColumnSortMode.Automatic;   
                column1.DataPropertyName = "Column1String";
                column1.HeaderText = FmString.From;
                               
                DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
                column2.SortMode = DataGridViewColumnSortMode.Automatic;   
                column2.DataPropertyName = "Column2String";
                column2.HeaderText = FmString.Subject;

                DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
                column3.SortMode = DataGridViewColumnSortMode.Automatic;   
                column3.DataPropertyName = "Column3String";
                column3.HeaderText = FmString.ReceivedAt;
                // This makes the time on the 3rd column of the data grid view to be visable.
                column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                destinationDataGridView.Columns.Add(column0);
                destinationDataGridView.Columns.Add(column1);
                destinationDataGridView.Columns.Add(column2);
                destinationDataGridView.Columns.Add(column3);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
  
        /// <summary>
        /// Trace file and flags are filled only when ExcTraceEnableDp is on, and are null
        /// otherwise. A remote computer node supplies credential and computer name; a local node,
        /// or no node at all, supplies config and option files instead.
        /// </summary>
        private void SetDefaultContextValue(ref IExcContext context)
        {
            context.TraceFile = (Valmebex.Ux.Properties.Settings.Default.ExcTraceEnableDp) ? StringUtils.Quoted(Files.TraceFileExc) : null;
            context.TraceFlags = (Valmebex.Ux.Properties.Settings.Default.ExcTraceEnableDp) ? Valmebex.Ux.Properties.Settings.Default.ExcTraceFlags : null;

            if (_hostControl.MyComputerScopeNode != null &&
                !_hostControl.MyComputerScopeNode.IsLocalComputerNode)
            {
                context.Credential = ScopeNodeManager.GetCredential(_hostControl.MyComputerScopeNode.NodeInstanceId);
                context.ComputerName = ScopeNodeManager.GetComputerName(_hostControl.MyComputerScopeNode.NodeInstanceId);
            }
            else
            {
                // Whether MmcCmdLineOptionsManager holds a value decides if the file is set. The
                // quoted path itself comes from Files.
                context.ConfigFile = string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeCfgFile) ? null : StringUtils.Quoted(Files.DpExchangeCfgFile);
                context.TsmOptFile = string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeOptFile) ? null : StringUtils.Quoted(Files.DpExchangeOptFile);
            }
        }

        /// <summary>
        /// Defaults to disabling. Calling it with false re-enables the RDB actions. Forwards
        /// straight to the action manager, so Initialize must have run.
        /// </summary>
        public void DisableRDBActions(bool disable = true)
        {
            Tm.TraceEnter(Tm.TraceFm);
            _imrAM.DisableRDBActions(disable);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// No Active check here, unlike the refresh methods. It clears the action manager whenever
        /// it is called.
        /// </summary>
        public void ClearSourceActions()
        {
            _imrAM.ClearSourceActions();
        }
 
        private void RefreshSourceActions()
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (Active)
            {
                // Old source actions are cleared first so the rebuilt set below does not stack on
                // stale entries.
                ClearSourceActions();

                // Note: if mail data interface is busy, then disable all the actions from
                // the RDB data just in case someone is running 'Open PST' or 'Unmount RDB'
                // while the task is running.
                //
                _imrAM.DisableRDBActions(IsMailDataInterfaceBusy());

                // True whenever MountedRDB returns an object, that is, whenever an RDB is
                // currently mounted.
                bool bRDBMountable = !(_sourceData.MountedRDB() == null);
                // Relies on Nodes[0] existing, which InitializeDestinationView guarantees. Any
                // root text other than the BrowseDestination placeholder counts as an open
                // destination mailbox.
                bool bMbMountable = (String.Compare(destinationTreeView.Nodes[0].Text, FmString.BrowseDestination) != 0);           
                IComputer comp = ScopeNodeManager.GetIComputer(_hostControl.MyComputerScopeNode);
                // Requires no mounted RDB, a resolved IComputer, and IsExchangeMRIsConfig false. A
                // null computer always gives false.
                bool bPstMountable = !bRDBMountable && comp != null && !comp.IsExchangeMRIsConfig;
                // Example: destination root renamed and its first child titled "D:\data\x.edb"
                // gives true, because the text contains ":\". A first child titled with a plain
                // mailbox name gives false.
                bool bEDBMountable = bMbMountable && (destinationTreeView.Nodes[0].FirstNode != null && destinationTreeView.Nodes[0].FirstNode.Text.Contains(":\\"));

                // The four flags are passed in this fixed order: RDB, mailbox, PST, EDB.
                _imrAM.RefreshSourceActions(bRDBMountable, bMbMountable, bPstMountable, bEDBMountable);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This collectively refreshes all the action panes of MMC console.
        /// </summary>
        public void RefreshActions()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Source actions are rebuilt first, then status text and selection actions. Any
            // exception from either step is traced and not rethrown.
            if (Active)
            {
                try
                {
                    RefreshSourceActions();

                    HandleSelectionChanged();
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public void RefreshSelectionActions()
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (Active)
            {
                try
                {
                    // Both the action-pane items and the selection data are cleared up front. Root
                    // nodes, RDB nodes and an empty tree selection therefore leave the pane empty.
                    _formView.SelectionData.ActionsPaneItems.Clear();
                    _formView.SelectionData.Clear();

                    if (sourceTreeView.SelectedNode != null)
                    {
                        IMRTreedata imrdata = sourceTreeView.SelectedNode.Tag as IMRTreedata;
                        // Holds true when the mail data interface is not busy, and is passed to
                        // the action manager in that sense.
                        bool bInterfaceBusy = !IsMailDataInterfaceBusy();

                        if (!imrdata.IsRoot() && !imrdata.IsRDB())
                        {
                            if (imrdata.IsMailbox())
                            {
                                // Mailbox nodes get no message status object, so their actions do
                                // not depend on grid rows.
                                _imrAM.RefreshSelectionActions(imrdata, null, bInterfaceBusy);
                            }
                            else if (imrdata.IsFolder())
                            {
                                MailboxFolder folder = (imrdata as IMRTreeFolder).Folder;
                                IMRSelectedMessagesStatus selMsgStatus = new IMRSelectedMessagesStatus();

                                // Counts selected grid rows. The loop below reads only those rows.
                                selMsgStatus.nMessages = sourceDataGridView.SelectedRows.Count;
                                selMsgStatus.bAttachmentAvailable = false;
                                selMsgStatus.bSmtpAvailable = true; // Assume it's available at the start
                                
                                // Example: three rows are selected and the second bound Message
                                // has a type other than Mail, RSS or RSSPost. The loop sets
                                // bSmtpAvailable false at i = 1 and breaks. Rows whose bound item
                                // is not a Message are skipped.
                                if (selMsgStatus.nMessages > 0)
                                {
                                    for (int i = 0; i < selMsgStatus.nMessages; i++)
                                    {
                                        Valmebex.Mapi.Message msg = sourceDataGridView.SelectedRows[i].DataBoundItem as Valmebex.Mapi.Message;

                                        if (msg != null && msg.Type != Valmebex.Mapi.Message.MessageType.Mail &&
                                            msg.Type != Valmebex.Mapi.Message.MessageType.RSS &&
                                            msg.Type != Valmebex.Mapi.Message.MessageType.RSSPost)
                                        {
                                            selMsgStatus.bSmtpAvailable = false;
                                            break;
                                        }
                                    }
                                }
                                else if (folder.Type != MailboxFolder.FolderType.Mail &&
                                        folder.Type != MailboxFolder.FolderType.RSSFeed &&
                                        folder.Type != MailboxFolder.FolderType.RSSFeedRoot &&
                                        folder.Type != MailboxFolder.FolderType.RSSSubscription)
                                {
                                    selMsgStatus.bSmtpAvailable = false;
                                }

                                // Attachment availability is computed only for exactly one
                                // selected row. With two or more selected it stays false even if
                                // every message has attachments.
                                if (selMsgStatus.nMessages == 1)
                                {
                                    Valmebex.Mapi.Message msg = sourceDataGridView.SelectedRows[0].DataBoundItem as Valmebex.Mapi.Message;
                                    // Any non-empty Attachments string counts as having
                                    // attachments.
                                    selMsgStatus.bAttachmentAvailable = !string.IsNullOrEmpty(msg.Attachments);
                                }

                                _imrAM.RefreshSelectionActions(imrdata, selMsgStatus, bInterfaceBusy);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Status text is sent before the actions are rebuilt. Both read the same current tree
        /// selection.
        /// </summary>
        private void HandleSelectionChanged()
        {
            if (_updateStatusTextFunc != null)
            {
                _updateStatusTextFunc(GetStatusMessage());
            }

            RefreshSelectionActions();    

        }

        public void StartMailDataInterface()
        {
            // Currently, this has no usage and everything is completed during initialization
        }

        /// <summary>
        /// Safe to call before Initialize: with no interface assigned it only traces.
        /// </summary>
        public void StopMailDataInterface()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Stop the MailDataInterface if it's been initialized
            if (_mailDataInterface != null)
            {
                _mailDataInterface.Shutdown();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This function checks to see if we are in restore control view.
        /// </summary>  
        private bool IsRestoreControlSelected()
        {
           bool bSelected = false; 
           // Throws if the form view's scope node is not an FmScopeNode.
           FmScopeNode FmSN = (FmScopeNode)_formView.ScopeNode;
           WorkloadHostControl oWorkload = FmSN.MyWorkloadHostControl;
           // Workload names are compared case-insensitively under the current culture. A host for
           // a different workload never counts as selected.
           if (oWorkload._workload.Name.Equals(_hostControl._workload.Name, StringComparison.CurrentCultureIgnoreCase))
           {
               // Only selected index 1 of that host counts as the restore view; every other index
               // yields false.
               if (oWorkload.getSelectedIndex() == 1) 
               { 
                   bSelected = true;
               }
           }
           return bSelected;
        }

        /// <summary>
        /// Sets whether restored messages are marked as unread.
        /// </summary>
        public void SetMailboxRestoreUnread(bool value)
        {
            // Writes straight through to the interface, so Initialize must have supplied a
            // non-null MailDataInterface.
            _mailDataInterface.RestoreAsUnread = value;
        }

        /// <summary>
        /// This method is a statement to clean up the temp folder made by MailDataInterface.
        /// </summary>
        public void DeleteTempFolder()
        {
            Tm.TraceEnter(Tm.TraceFm);
           
            string errMsg = string.Empty;

            // To clear the temporary folder created by the binary and file whenever we need to
            if (_mailDataInterface != null)
            {
                // Failures are not thrown. They are read back through Failed and traced together
                // with lastRC.
                _mailDataInterface.DeleteTempFolder();

                if (_mailDataInterface.Failed(out errMsg) == true)
                    Tm.TraceError(Tm.TraceFm, _mailDataInterface.lastRC, errMsg);
            }

            // unpopulate all mailboxes
            if (_sourceData.MountedRDB() != null)
            {
                // After temporary data is removed, every mailbox in the mounted RDB's list has
                // IsPopulated reset to false, so none still reports populated content.
                _sourceData.MountedRDB().MailboxList.ForEach(
                    (mb) =>
                    {
                        mb.Mailbox.IsPopulated = false;
                    });
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Static, so it reads everything from the task. A task whose MyData is not ExcData throws
        /// inside the try, and the task is left unchanged apart from tracing.
        /// </summary>
        private static void UpdateTaskStatusFields(Tasks.WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                ExcData excData;
                IExcContext context;
                
                excData = task.MyData as ExcData;
                // If Context is not an ExcContext, the as-cast gives null and Result and Messages
                // are not touched.
                context = excData.Context as ExcContext;
                if (context != null)
                {
                    if (context.Status != null)
                    {
                        IExcStatus status;

                        status = context.Status;
                        // Only RC 0 maps to Succeeded; every non-zero code maps to Failed.
                        if (status.RC == 0)
                        {
                            task.Result = FmString.Succeeded;
                        }
                        else
                        {
                            task.Result = FmString.Failed;
                        }

                        if (status.Messages == null || status.Messages.Count == 0)
                        {
                            // An empty string has to be set here, otherwise the
                            // messages get added again later on and show up twice
                            task.Messages = string.Empty;
                        }
                        else
                        {
                            // Example: messages "A\n" and "B" join to "A\n, B". Trim leaves that
                            // unchanged because the newline is interior, and Replace turns it into
                            // "A , B".
                            task.Messages = string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Returns the same task instance it received, after updating it in place.
        /// </summary>
        public Tasks.WorkloadTask CommonBackgroundWorkComplete(Tasks.WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Update the task fields
                UpdateTaskStatusFields(task);

                // Refreshes only when Active, because RefreshActions checks it, so a completion
                // arriving while another view is shown updates just the task.
                RefreshActions();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Has three outcomes: NoRDBOpened when nothing is mounted, NoMBSelected when no mailbox
        /// name can be found, and otherwise MBSelected formatted with name then type.
        /// </summary>
        private string GetStatusMessage()
        {
            string mbDisplayName = string.Empty;
            string mbType = "UserMailbox";

            // Check if RDB is mounted
            if (_sourceData.MountedRDB() == null)
            {
                mbDisplayName = FmString.NoRDBOpened;
            }
            else
            {
                string mbName = string.Empty;

                // Root and RDB nodes are neither mailbox nor folder, so mb stays null and the
                // result falls through to NoMBSelected.
                if (sourceTreeView.SelectedNode != null)
                {
                    IMRTreedata imrdata = sourceTreeView.SelectedNode.Tag as IMRTreedata;
                    Mailbox mb = null;

                    if (imrdata.IsMailbox())
                    {
                        mb = (imrdata as IMRTreeMailbox).Mailbox;
                    }
                    else if (imrdata.IsFolder())
                    {
                        // For a folder node, the owning mailbox supplies both the name and the
                        // type.
                        mb = (imrdata as IMRTreeFolder).Folder.Mailbox;
                    }

                    if (mb != null)
                    {
                        mbName = mb.DisplayName;
                        mbType = mb.MailboxType;
                    }
                }

                // Check if MB is selected
                if (string.IsNullOrEmpty(mbName))
                {
                    mbDisplayName = FmString.NoMBSelected;
                }
                else
                {
                    // Example: a mailbox named "Sales" of type "SharedMailbox" fills {0} with
                    // "Sales" and {1} with "SharedMailbox".
                    mbDisplayName = string.Format(FmString.MBSelected, mbName, mbType);
                }
            }

            return mbDisplayName;
        }

        /// <summary>
        /// Resets the preview panel to its default state.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        private void ClearPreviewPanel()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Labels go back to their bare headers with a trailing colon, for example "From:",
            // with no value after them.
            labelFrom.Text = FmString.From + ":";
            labelSubject.Text = FmString.Subject + ":";
            labelReceivedAt.Text = FmString.ReceivedAt + ":";
            labelAttachments.Text = FmString.Attachments + ":";
            richTextBox.Text = "";

            // The visibility checks set each property only when it would change.
            if (webBrowser.Visible)
            {
                webBrowser.Visible = false;
            }

            // The rich text box becomes the visible preview after a reset, and the web browser is
            // hidden.
            if (!richTextBox.Visible)
            {
                richTextBox.Visible = true;
            }

            if (webBrowser.Document != null)
            {
                // Writing an empty string replaces any HTML already loaded, so the hidden browser
                // does not keep the previous message's content.
                webBrowser.Document.Write(string.Empty);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
