/*
 * Drives the mailbox restore browser's source and destination panes. Mailbox history is fetched
 * through a submitted WorkloadTask, which sets the busy cursor on submit and clears it in its UI
 * callback. The source folder tree is built from each folder's path segments. The shared
 * IMRContextMenuStrip is rebuilt on every opening from the selected tree node or grid rows, and
 * most click handlers are traced wrappers around the class's restore, open and close operations.
 * Tree and grid selection both read the IMRTreedata tags on tree nodes: they bind messages, start
 * population or pick a preview routine, and IsMailDataInterfaceBusy gates menu items while another
 * operation runs.
 */
using Task = System.Threading.Tasks.Task;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

using Capability.Contracts.Exchange;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.FastBackImr;
using Valmebex.Ux.Parts.FastbackImr;
using Valmebex.Ux.Parts.Root;
using Valmebex.Mapi;
using Valmebex.Resources.Messages;
using Valmebex.Common;
using Valmebex.Tasks;


using FMSource =Valmebex.Ux.Workloads.Exchange;
using Valmebex.Ux.Workloads.Exchange;
using Message = Valmebex.Mapi.Message;
using Valmebex.Reporting;


namespace Valmebex.Ux.Views
{
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
   
        /// <summary>
        /// Builds the request for the mailbox history query and hands it to WorkloadTaskManager,
        /// which runs GetMailboxHistoryBackgroundWork, then
        /// GetMailboxHistoryBackgroundWorkUpdateUI, then CommonBackgroundWorkComplete. Control
        /// returns at once, with only the cursor showing that work is pending.
        /// </summary>
        private void GetMailboxHistoryItem()
        {
            Tm.TraceEnter(Tm.TraceFm);
      
            IExcContext context = new Capability.Implementations.Exchange.ExcContext();
            // The context is passed by ref, so SetDefaultContextValue may replace the instance as
            // well as fill it; ExcData is built after this call so that it holds whichever
            // instance came back.
            SetDefaultContextValue(ref context);
            ExcData myData = new ExcData() { Context = context };

            // The node instance id is copied only when the scope node resolves to a computer;
            // otherwise the data is submitted without one.
            Model.IComputer computer = ScopeNodeManager.GetIComputer(_hostControl.MyComputerScopeNode);
            if (myData != null && computer != null)
            {
                myData.NodeInstanceId = computer.NodeInstanceId;
            }

            WorkloadTask task = new WorkloadTask()
            {
                Name = "GetMailboxHistory",
                MyData = myData,
                Description = FmString.ObtainMailboxHistory,
                BackgroundWork = GetMailboxHistoryBackgroundWork,
                UpdateUI = GetMailboxHistoryBackgroundWorkUpdateUI,
                BackgroundWorkComplete = CommonBackgroundWorkComplete
            };
            WorkloadTaskManager.SubmitTask(task);
            // Set after SubmitTask; GetMailboxHistoryBackgroundWorkUpdateUI sets it back to false.
            updateCursor(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs the history query with the context from the submitted task's ExcData. Only the
        /// latest entries, as chosen by ExchangeUtilHelper.getLatestMailboxHistory, are kept, in
        /// the mailboxHistoryItems field. If anything throws, the exception is traced,
        /// mailboxHistoryItems keeps its previous value and EndTime is not set. The task is
        /// returned in every case, so the workload chain continues.
        /// </summary>
        public WorkloadTask GetMailboxHistoryBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                var capabilityManager = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create(null);

                var data = task.MyData as ExcData;
                var context = data.Context;
                // A password callback already on the context is kept; the task's own check is
                // attached only when none is set.
                if (context.TsmPwdCallbackFunc == null)
                    context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                // StartTime and EndTime bracket the query and filtering steps only; EndTime is
                // assigned after mailboxHistoryItems is replaced.
                context.StartTime = DateTime.Now;

                List<IExcMailBoxInfoItem> tempVersionLog = capabilityManager.queryMailboxHistory(context);

                List<IExcMailBoxInfoItem> latestVersionLog = ExchangeUtilHelper.getLatestMailboxHistory(tempVersionLog);

                // The field is replaced with a new binding list rather than updated in place, so
                // anything bound to the old list keeps showing the old entries.
                mailboxHistoryItems = new FmBindingList<IExcMailBoxInfoItem>(latestVersionLog);
                context.EndTime = DateTime.Now;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

      
        /// <summary>
        /// Only resets the cursor that GetMailboxHistoryItem set; the history list is not bound
        /// here.
        /// </summary>
        public void GetMailboxHistoryBackgroundWorkUpdateUI(WorkloadTask task)
        {
            updateCursor(false);
        }
        
        /// <summary>
        /// Adds one tree node per folder of the mailbox under root, nesting by the segments
        /// returned from GetFolders. Each node gets an IMRTreeFolder tag linking it to its folder,
        /// and the folder's DisplayName and Mailbox are set as a side effect. An exception stops
        /// the loop, so folders after the failing one are not drawn, and it is traced rather than
        /// rethrown.
        /// </summary>
        private void DrawSourceFolderNode(TreeView tree, TreeNode root, Mailbox mailbox)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (mailbox.Folders != null && mailbox.Folders.Count > 0)
                {
                    foreach (MailboxFolder folder in mailbox.Folders)
                    {
                        string[] folderArray = folder.GetFolders();

                        // A first segment that equals the non-IPM recoverable items prefix exactly
                        // (ordinal) is shown under RECOVERABLE_ITEMS_FOLDER_NAME. Later segments
                        // are matched against node text, so the renamed segment must match the
                        // text of the node drawn for that folder.
                        if (folderArray.Length > 0 && string.Compare(folderArray[0], MailDataInterface.NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX) == 0)
                        {
                            folderArray[0] = MailDataInterface.RECOVERABLE_ITEMS_FOLDER_NAME;
                        }

                        // The last segment is the node text. With segments ["Inbox", "Projects"],
                        // the node reads "Projects" and is nested under the node whose text is
                        // "Inbox".
                        string text = folderArray[folderArray.Length - 1];
                        // An explicit TypeName wins; otherwise the folder's Type enum value
                        // indexes FolderTypeString, and that string picks both the normal and
                        // selected image.
                        string folderTypeString = folder.TypeName != null ? folder.TypeName : folder.FolderTypeString[(int)folder.Type];

                        TreeNode node = new TreeNode(text, ImageManager.GetFastBackImrImageIndex(folderTypeString), ImageManager.GetFastBackImrImageIndex(folderTypeString));

                        folder.DisplayName = text;
                        folder.Mailbox = mailbox;


                        IMRTreeFolder imrTreeFolder = new IMRTreeFolder()
                        {
                            Folder = folder,
                            TreeNode = node,
                        };
                        // Links the tree node and the folder wrapper, which SourceAfterSelect and
                        // the context menu later read back through node.Tag.
                        imrTreeFolder.AssociateNode(node);

                        // A single segment is a top-level folder and goes directly under root,
                        // without a search.
                        if (folderArray.Length == 1)
                        {
                            root.Nodes.Add(node);
                        }
                        else
                        {
                            // find the parent node
                            TreeNode parentNode = root;
                            bool found = false;

                            // Walks the ancestor segments one at a time from the root, descending
                            // into the child whose text matches the segment exactly (ordinal,
                            // case-sensitive CompareTo). When a segment has no match, the walk
                            // stops and the new node is added once under the deepest node reached.
                            for (int i = 0; i < folderArray.Length - 1; i++)
                            {
                                found = false;
                                // Children are scanned from last to first, so when two siblings
                                // share the same text the one added most recently is chosen as the
                                // parent. Parents are found only if they were drawn earlier in
                                // mailbox.Folders; a child listed before its parent ends up under
                                // the deepest ancestor already drawn, which may be root.
                                for (int j = parentNode.Nodes.Count - 1; j >= 0; j--)
                                {
                                    TreeNode childNode = parentNode.Nodes[j];
                                    if (childNode.Text.CompareTo(folderArray[i]) == 0)
                                    {
                                        parentNode = childNode;
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    break;
                                }
                            }
                            parentNode.Nodes.Add(node);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
      
        /// <summary>
        /// Runs IMRContextMenuStrip_OpeningAsync synchronously, despite its name, so that the items
        /// it builds and any e.Cancel it sets are in place before the strip decides whether to
        /// show.
        /// </summary>
        private void IMRContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            IMRContextMenuStrip_OpeningAsync(sender, e);

            Tm.TraceReturn(Tm.TraceFm);
        }
        
        /// <summary>
        /// An async void event handler: the WinForms event returns at the first await, and the
        /// closing trace runs when the restore finishes.
        /// </summary>
        private async void toolStripMenuItemRestoreOriginalFolder_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await RestoreOriginalFolderAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }


        /// <summary>
        /// Returns a Task rather than void, so the caller can await the message restore.
        /// </summary>
        private async Task Handle_toolStripMenuItemRestoreOriginalMessage_ClickAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            await RestoreOriginalMessagesAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }
        
        private void toolStripMenuItemRestoreFolderSMTPServer_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            RestoreFolderSMTP();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestoreSMTPServer_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            RestoreMailSMTP();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Calls SaveMailMessageContent directly, with no await.
        /// </summary>
        private async void toolStripMenuItemSaveMailMessageContent_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            SaveMailMessageContent();
            
            Tm.TraceReturn(Tm.TraceFm);
        }


        
        private async void toolStripMenuItemRestoreOriginalMalbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            await RestoreOriginalMailAsync();
            Tm.TraceReturn(Tm.TraceFm);
        }

        
        /// <summary>
        /// Moves the inner splitter one pixel out and back. Each assignment goes through the
        /// SplitterDistance setter, so splitContainer2 re-applies its split after the outer
        /// container resizes, and the distance ends unchanged.
        /// </summary>
        private void splitContainer1_SizeChanged(object sender, EventArgs e)
        {
            if (splitContainer2 != null)
            {
                splitContainer2.SplitterDistance += 1;
                splitContainer2.SplitterDistance -= 1;
            }
        }
       
        private void toolStripMenuItemBrowseRestoreMailbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            RestoreMailboxDBintoRDB();

            Tm.TraceReturn(Tm.TraceFm);
        }

       
        private void toolStripMenuItemCloseRestoreMailbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            RemoveRDB();

            Tm.TraceReturn(Tm.TraceFm);
        }

       
        private void toolStripMenuItemOpenExchangeMailbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            RestoreExchange();

            Tm.TraceReturn(Tm.TraceFm);
        }

       
        private void toolStripMenuItemOpenPST_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            OpenPST();

            Tm.TraceReturn(Tm.TraceFm);
        }

      
        /// <summary>
        /// Closing an Exchange mailbox and closing a PST take the same path; the menu shows only
        /// one of the two items, depending on the mounted destination.
        /// </summary>
        private void toolStripMenuItemCloseExchangeMailbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            CloseDestination();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemClosePST_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            CloseDestination();

            Tm.TraceReturn(Tm.TraceFm);
        }

     
        private void toolStripMenuItemOpenEDBFile_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            OpenEDBFile();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemNewFolder_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            NewFolder();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestorePublicFolder_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            IMRRestorePublicFolder();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private void toolStripMenuItemRestoreArchiveMailbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            IMRRestoreArchiveMailbox();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private async void toolStripMenuItemSaveMailAttachment_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            await SaveMailAttachmentAsync();
            Tm.TraceReturn(Tm.TraceFm);
        }
   
        /// <summary>
        /// Calls the synchronous wrapper PopulateDeletedMailboxAsync, which in turn calls
        /// PopulateDeletedMailbox.
        /// </summary>
        private void toolStripMenuItemPopulateDeletedMailbox_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            PopulateDeletedMailboxAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }
        
        /// <summary>
        /// Updates the message grid and preview when a source tree node is selected, then calls
        /// HandleSelectionChanged. A folder either binds its loaded messages or starts population.
        /// A user mailbox starts folder population if needed. Any other node clears the grid and
        /// preview. A node whose Tag is not IMRTreedata makes data null, so the first IsFolder call
        /// throws; the catch traces it and HandleSelectionChanged is skipped.
        /// </summary>
        private void SourceAfterSelect(object sender, TreeViewEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                IMRTreedata data = e.Node.Tag as IMRTreedata;

                if (data.IsFolder())
                {
                    // The grid's Tag records which tree node its rows came from.
                    sourceDataGridView.Tag = e.Node;

                    MailboxFolder folder = (data as IMRTreeFolder).Folder;

                    if (folder != null)
                    {
                        ClearPreviewPanel();
                        publicFolderBrowserLabel.Visible = false;

                        FormatColumnHeaders(sourceDataGridView, folder);

                        // A null Messages list marks a folder whose messages were never fetched;
                        // an empty but non-null list is bound like any other list and does not
                        // trigger population.
                        if (folder.Messages == null)
                        {
                            //this folder has not been populated
                            Tm.TraceInformation(Tm.TraceFm, "Populate folder: {0}", folder.Path);
                            sourceDataGridView.DataSource = null;
                            publicFolderBrowserLabel.Visible = false;
                            ClearPreviewPanel();

                            // Grid binding is left to the population path; here the grid is only
                            // emptied so rows from the previously selected folder do not stay
                            // visible.
                            PopulateSourceMailboxFolderContent(e.Node);
                        }
                        else
                        {
                            // A new binding list is made over the folder's messages on each
                            // selection, with sorting on and an empty search filter, so a filter
                            // from an earlier binding is not carried over.
                            FmBindingList<Message> list = new FmBindingList<Message>(folder.Messages);
                            list.SortingEnabled = true;
                            list.SearchFilter = string.Empty;

                            // The flag is raised before the grid is rebound and its selection
                            // cleared, so it is already set when those two steps run.
                            disableMessageContentView = true;
                            sourceDataGridView.DataSource = list;
                            sourceDataGridView.ClearSelection();
                        }
                    }
                }
                else if (data.IsMailbox())
                {
                    sourceDataGridView.Rows.Clear();
                    publicFolderBrowserLabel.Visible = false;
                    ClearPreviewPanel();

                    Mailbox box = (data as IMRTreeMailbox).Mailbox;
                    // Only unpopulated mailboxes whose type is "UserMailbox", compared
                    // case-insensitively, are populated here; archive, public folder and other
                    // mailbox types are not.
                    if (box != null && !box.IsPopulated && string.Compare(box.MailboxType, "UserMailbox", true) == 0)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Populate mailbox {0} folders", box.DisplayName);
                        PopulateMailboxFoldersList("Source", box, null);
                    }

                    // Public folder mailboxes only show the browser label; their folders are not
                    // populated on selection.
                    if (box != null && string.Compare(box.MailboxType, "PublicFolderMailbox", true) == 0)
                    {
                        publicFolderBrowserLabel.Visible = true;
                    }
                }
                else
                {
                    sourceDataGridView.Rows.Clear();
                    publicFolderBrowserLabel.Visible = false;
                    ClearPreviewPanel();
                }

                HandleSelectionChanged();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Clears the shared IMRContextMenuStrip and refills it from the pre-built menu items,
        /// according to the control that opened it and what is selected there. Enabled states are
        /// recomputed on every opening, and IsMailDataInterfaceBusy is called again for each item
        /// rather than once, so the result reflects the moment each item is set up. If the source
        /// is neither tree and the grid has no selected rows, the opening is cancelled.
        /// </summary>
        private void IMRContextMenuStrip_OpeningAsync(object sender, CancelEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            ContextMenuStrip menu = sender as ContextMenuStrip;

            IMRContextMenuStrip.Items.Clear();

            if (menu.SourceControl == sourceTreeView)
            {
                

                // With no selected node in the source tree, nothing is added and the opening is
                // not cancelled.
                if (sourceTreeView.SelectedNode != null)
                {
                    IMRTreedata data = sourceTreeView.SelectedNode.Tag as IMRTreedata;

                    // A node without IMRTreedata is treated like the root. At most one recovery
                    // database is offered at a time: close it if one is mounted, otherwise browse
                    // for it or open an EDB file.
                    if (data == null || data.IsRoot() || data.IsRDB())
                    {
                        bool mounted = _sourceData.MountedRDB() != null ? true : false;

                        //only enable open DB item when no DB is open
                        if (mounted)
                        {
                            IMRContextMenuStrip.Items.Add(toolStripMenuItemCloseRestoreMailbox);
                        }
                        else
                        {
                            IMRContextMenuStrip.Items.Add(toolStripMenuItemBrowseRestoreMailbox);
                            IMRContextMenuStrip.Items.Add(toolStripMenuItemOpenEDBFile);
                        }
                    }
                    else if (data.IsFolder())
                    {
                        MailboxFolder folder = (data as IMRTreeFolder).Folder;
                        Mailbox box = folder.Mailbox;

                        bool isSMTP = false;
                        // A folder counts as loaded once its Messages list exists, even if it is
                        // empty; restoring a folder whose messages were never fetched stays
                        // disabled.
                        bool isMessageLoaded = folder.Messages == null ? false : true;

                        toolStripMenuItemRestoreOriginalFolder.Enabled = IsMailDataInterfaceBusy() ? false : isMessageLoaded;
                        IMRContextMenuStrip.Items.Add(toolStripMenuItemRestoreOriginalFolder);

                        // Only SentItem, AllPublicFolder, SearchRoot and Root folders can be sent
                        // to an SMTP server; the item is still added for other folders, but
                        // disabled.
                        if (folder.Type == MailboxFolder.FolderType.SentItem ||
                            folder.Type == MailboxFolder.FolderType.AllPublicFolder ||
                            folder.Type == MailboxFolder.FolderType.SearchRoot ||
                            folder.Type == MailboxFolder.FolderType.Root)
                        {
                            isSMTP = true;
                        }

                        // && binds tighter than ?:, so this reads (not busy && isSMTP) ?
                        // isMessageLoaded : false. An idle, loaded SentItem folder gives true; an
                        // idle, unloaded SentItem folder gives false.
                        toolStripMenuItemRestoreFolderSMTPServer.Enabled = !IsMailDataInterfaceBusy() && isSMTP ? isMessageLoaded : false;
                        IMRContextMenuStrip.Items.Add(toolStripMenuItemRestoreFolderSMTPServer);
                    }
                    else if (data.IsMailbox())
                    {
                        Mailbox box = (data as IMRTreeMailbox).Mailbox;

                        // Only mailboxes whose type is "UserMailbox" (case-insensitive) get items;
                        // other mailbox types add nothing, and the opening is not cancelled.
                        if (string.Compare(box.MailboxType, "UserMailbox", true) == 0)
                        {
                            // A deleted mailbox has two steps: populate is enabled until
                            // IsPopulated is set, and restore becomes enabled only after it is
                            // set.
                            if (box.IsDeletedMailbox)
                            {
                                toolStripMenuItemPopulateDeletedMailbox.Enabled = !IsMailDataInterfaceBusy() && !box.IsPopulated;
                                IMRContextMenuStrip.Items.Add(toolStripMenuItemPopulateDeletedMailbox);

                                toolStripMenuItemRestoreOriginalMalbox.Enabled = !IsMailDataInterfaceBusy() && box.IsPopulated;
                                IMRContextMenuStrip.Items.Add(toolStripMenuItemRestoreOriginalMalbox);
                            }
                            else
                            {
                                toolStripMenuItemRestoreOriginalMalbox.Enabled = !IsMailDataInterfaceBusy() && box.IsPopulated;
                                IMRContextMenuStrip.Items.Add(toolStripMenuItemRestoreOriginalMalbox);
                            }
                        }
                    }
                }
            }
            else if (menu.SourceControl == destinationTreeView)
            {
                IMRTreedata data = destinationTreeView.SelectedNode.Tag as IMRTreedata;

                // The destination counts as mounted when at least one mailbox is open; the first
                // entry in MailboxList decides whether the PST or the Exchange close item is
                // shown.
                bool mounted = _destData.MailboxNumber > 0 ? true : false;

                if (data == null || data.IsRoot())
                {
                    if (mounted)
                    {
                        if (_destData.MailboxList[0].Mailbox.IsPST)
                        { IMRContextMenuStrip.Items.Add(toolStripMenuItemClosePST); }
                        else
                        { IMRContextMenuStrip.Items.Add(toolStripMenuItemCloseExchangeMailbox); }
                    }
                    else
                    {
                        IMRContextMenuStrip.Items.Add(toolStripMenuItemOpenExchangeMailbox);
                        IMRContextMenuStrip.Items.Add(toolStripMenuItemOpenPST);
                    }
                }
                else if (data.IsMailbox())
                {
                    // Mailbox nodes get the close item matching their own IsPST flag, plus New
                    // Folder.
                    if ((data as IMRTreeMailbox).Mailbox.IsPST)
                    { IMRContextMenuStrip.Items.Add(toolStripMenuItemClosePST); }
                    else
                    { IMRContextMenuStrip.Items.Add(toolStripMenuItemCloseExchangeMailbox); }

                    IMRContextMenuStrip.Items.Add(toolStripMenuItemNewFolder);
                }
                else if (data.IsFolder())
                {
                    IMRContextMenuStrip.Items.Add(toolStripMenuItemNewFolder);
                }

                // Runs after all destination items are added and overrides any earlier Enabled
                // value, so while busy every destination item is shown disabled.
                foreach (ToolStripItem item in IMRContextMenuStrip.Items)
                {
                    item.Enabled = !IsMailDataInterfaceBusy();
                }
            }
            else if (menu.SourceControl is DataGridView && sourceDataGridView.SelectedRows.Count > 0)
            {
                // isSMTP starts true and is cleared by the first selected row whose type is not
                // MailMessage, TaskRequestAccepted or Appointment.
                bool isSMTP = true;
                bool isMessageLoaded = false;

                // The mailbox is null when the selected source tree node is not a folder.
                Mailbox box = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder)?.Folder.Mailbox;

                // isMessageLoaded is set only for a single selected MailMessage whose RawContent
                // is null; it then disables all three items below, and the type scan is skipped.
                if (sourceDataGridView.SelectedRows.Count == 1)
                {
                    DataGridViewRow row1 = sourceDataGridView.SelectedRows[0];
                    Message msg = row1.DataBoundItem as Message;
                    if (msg.Type == Message.MessageType.MailMessage && msg.RawContent == null)
                    {
                        isMessageLoaded = true;
                    }
                }

                if (!isMessageLoaded)
                {
                    for (int i = 0; i < sourceDataGridView.SelectedRows.Count; i++)
                    {
                        DataGridViewRow row1 = sourceDataGridView.SelectedRows[i];
                        Message msg = row1.DataBoundItem as Message;

                        // Rows whose DataBoundItem is not a Message are passed over and do not
                        // clear isSMTP. For example, a selection of one mail message and one
                        // contact clears isSMTP, which disables SMTP restore and saving but leaves
                        // restore to original enabled when idle.
                        if (msg != null &&
                            msg.Type != Message.MessageType.MailMessage &&
                            msg.Type != Message.MessageType.TaskRequestAccepted &&
                            msg.Type != Message.MessageType.Appointment)
                        {
                            isSMTP = false;
                            break;
                        }
                    }
                }

                toolStripMenuItemRestoreOriginalMessage.Enabled = !IsMailDataInterfaceBusy() && !isMessageLoaded;
                IMRContextMenuStrip.Items.Add(toolStripMenuItemRestoreOriginalMessage);
                toolStripMenuItemRestoreSMTPServer.Enabled = !IsMailDataInterfaceBusy() && isSMTP == true && !isMessageLoaded;
                IMRContextMenuStrip.Items.Add(toolStripMenuItemRestoreSMTPServer);
                // Parsed as (not busy && exactly one row && !isMessageLoaded) ? isSMTP : false, so
                // saving content needs a single row and an SMTP-capable message type.
                toolStripMenuItemSaveMailMessageContent.Enabled = !IsMailDataInterfaceBusy() && sourceDataGridView.SelectedRows.Count == 1 && !isMessageLoaded ? isSMTP : false;
                IMRContextMenuStrip.Items.Add(toolStripMenuItemSaveMailMessageContent);
            }
            else
            {
                // Cancelling keeps the emptied strip from opening over other controls or over the
                // grid when no rows are selected.
                e.Cancel = true;
            }

            Tm.TraceReturn(Tm.TraceFm);
        }


        
        /// <summary>
        /// Reads the mailbox from the selected source node, which must be tagged IMRTreeMailbox;
        /// the restore-mailbox item is only added to the menu for such nodes.
        /// </summary>
        private async Task RestoreOriginalMailAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            Mailbox box = (sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox;
            await RestoreOriginalMailboxAsync(box);
            Tm.TraceReturn(Tm.TraceFm);
        }
        private async Task RestoreOriginalMessagesAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Messages are collected from the grid's selected rows before the node check, so the
            // list reflects the selection at click time.
            List<Message> itemList = GetMessageByRows(sourceDataGridView.SelectedRows);
            
            // Always double check the victim mailbox - Sent Item folder of a terminated mailbox can have different 'this' mailbox object

            if (sourceTreeView.SelectedNode.Tag is IMRTreeFolder)
            {
                Mailbox box = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder.Mailbox;
                await RestoreOriginalMsgAsync(box, itemList);
            }
            else
            {
                // Selected rows shown under a non-folder source node do not go through
                // RestoreOriginalMsgAsync here; a modal dialog is shown and the method returns
                // after it closes.
                using (MessageDialog dialog = new MessageDialog("MAPI Restore - Internal Error", "MyTreeNode unexpected.", MessageBoxButtons.OK))
                {
                    dialog.ShowDialog();
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Chooses the preview for the current grid selection from three things: whether the
        /// selected tree node is a folder or a mailbox, for a mailbox its type, and the selected
        /// message's Type. Exactly one selected row is needed for a preview, and more rows clear
        /// it. Every branch except the public folder mailbox hides publicFolderBrowserLabel.
        /// HandleSelectionChanged runs after any branch that does not throw.
        /// </summary>
        private async Task SourceDataGridSelectionChangedAsync(object sender, EventArgs e)
        {
            try
            {
                if (sourceDataGridView.SelectedRows.Count > 0)
                {
                    if (sourceTreeView.SelectedNode.Tag is IMRTreeFolder)
                    {
                        MailboxFolder folder = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder;
                        Mailbox box = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder.Mailbox;
                        if (sourceDataGridView.SelectedRows.Count == 1)
                        {
                            DataGridViewRow row = sourceDataGridView.SelectedRows[0];
                            Message messageContentItem = row.DataBoundItem as Message;

                            // Under a folder node, only MailMessage is rendered from RawContent,
                            // and the folder's mailbox is passed with true. A mail message without
                            // RawContent shows pictureBoxUnavailable instead.
                            if (messageContentItem.Type == Message.MessageType.MailMessage)
                            {
                                if (messageContentItem.RawContent == null)
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    ClearPreviewPanel();
                                    pictureBoxUnavailable.Visible = true;
                                }
                                else
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await DisplayMailMessageContentAsync(box, messageContentItem, true);
                                }
                            }
                            else if (messageContentItem.Type == Message.MessageType.TaskRequestAccepted)
                            {
                                publicFolderBrowserLabel.Visible = false;
                                await TaskAcceptedPreview(box, messageContentItem, false, null);
                            }
                            else if ((messageContentItem.Type == Message.MessageType.Appointment))
                            {
                                publicFolderBrowserLabel.Visible = false;
                                await AppointmentItemPreviewAsync(messageContentItem);
                            }
                            else if ((messageContentItem.Type == Message.MessageType.Contact))
                            {
                                publicFolderBrowserLabel.Visible = false;
                                await ContactItemPreviewAsync(messageContentItem);
                            }
                            else if ((messageContentItem.Type == Message.MessageType.DistributionList))
                            {
                                publicFolderBrowserLabel.Visible = false;
                                await ContactGroupItemPreviewAsync(messageContentItem);
                            }
                            else
                            {
                                publicFolderBrowserLabel.Visible = false;
                                ClearPreviewPanel();
                                pictureBoxUnavailable.Visible = true;
                            }//handle other message tyle
                        }
                        else
                        {
                            publicFolderBrowserLabel.Visible = false;
                            ClearPreviewPanel();
                        }
                    }
                    else if (sourceTreeView.SelectedNode.Tag is IMRTreeMailbox)
                    {
                        string type = ((sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox as Mailbox).MailboxType;
                        if (string.Compare(type, "UserMailbox", true) == 0)
                        {
                            if (sourceDataGridView.SelectedRows.Count == 1)
                            {
                                DataGridViewRow row = sourceDataGridView.SelectedRows[0];
                                Message messageContentItem = row.DataBoundItem as Message;

                                // Under a user mailbox node, Calendar, MailMessageRead and
                                // MailMessageReplied are also rendered as mail, and the mailbox
                                // node's mailbox is passed with false instead of a folder's.
                                if (messageContentItem.Type == Message.MessageType.MailMessage ||
                                    messageContentItem.Type == Message.MessageType.Calendar ||
                                    messageContentItem.Type == Message.MessageType.MailMessageRead ||
                                    messageContentItem.Type == Message.MessageType.MailMessageReplied)
                                {
                                    if (messageContentItem.RawContent == null)
                                    {
                                        publicFolderBrowserLabel.Visible = false;
                                        ClearPreviewPanel();
                                        pictureBoxUnavailable.Visible = true;
                                    }
                                    else
                                    {
                                        publicFolderBrowserLabel.Visible = false;
                                        await DisplayMailMessageContentAsync((sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox, messageContentItem, false);
                                    }
                                }
                                else if (messageContentItem.Type == Message.MessageType.TaskRequestAccepted)
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await TaskAcceptedPreview((sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox, messageContentItem, false, null);
                                }
                                else if ((messageContentItem.Type == Message.MessageType.Appointment))
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await AppointmentItemPreviewAsync(messageContentItem);
                                }
                                else if ((messageContentItem.Type == Message.MessageType.Contact))
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await ContactItemPreviewAsync(messageContentItem);
                                }
                                else if ((messageContentItem.Type == Message.MessageType.DistributionList))
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await ContactGroupItemPreviewAsync(messageContentItem);
                                }
                                else
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    ClearPreviewPanel();
                                    pictureBoxUnavailable.Visible = true;
                                }//handle other message tyle
                            }
                            else
                            {
                                publicFolderBrowserLabel.Visible = false;
                                ClearPreviewPanel();
                            }
                        }
                        else if (string.Compare(type, "ArchiveMailbox", true) == 0)
                        {
                            if (sourceDataGridView.SelectedRows.Count == 1)
                            {
                                DataGridViewRow row = sourceDataGridView.SelectedRows[0];
                                Message messageContentItem = row.DataBoundItem as Message;

                                // Archive mailboxes preview only MailMessage; any other type
                                // leaves the current preview panel untouched, since this branch
                                // has no else.
                                if (messageContentItem.Type == Message.MessageType.MailMessage)
                                {
                                    if (messageContentItem.RawContent == null)
                                    {
                                        publicFolderBrowserLabel.Visible = false;
                                        ClearPreviewPanel();
                                        pictureBoxUnavailable.Visible = true;
                                    }
                                    else
                                    {
                                        publicFolderBrowserLabel.Visible = false;
                                        await DisplayMailMessageContentAsync((sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox, messageContentItem, false);
                                    }
                                }

                            }
                            else
                            {
                                publicFolderBrowserLabel.Visible = false;
                                ClearPreviewPanel();
                            }
                        }
                        else if (string.Compare(type, "RestoredIndividualMailbox", true) == 0)
                        {
                            if (sourceDataGridView.SelectedRows.Count == 1)
                            {
                                DataGridViewRow row = sourceDataGridView.SelectedRows[0];
                                Message messageContentItem = row.DataBoundItem as Message;

                                // Restored individual mailboxes also render receipt and
                                // tracking-status types as mail. Missing content here shows
                                // pictureBoxLoading rather than pictureBoxUnavailable.
                                if (messageContentItem.Type == Message.MessageType.MailMessage ||
                                    messageContentItem.Type == Message.MessageType.DeliveryReceipt ||
                                    messageContentItem.Type == Message.MessageType.ReadReceipt ||
                                    messageContentItem.Type == Message.MessageType.NonReadReceipt ||
                                    messageContentItem.Type == Message.MessageType.NonDeliveryReceipt ||
                                    messageContentItem.Type == Message.MessageType.TrackStatusFailed ||
                                    messageContentItem.Type == Message.MessageType.TrackStatusSucceeded)
                                {
                                    if (messageContentItem.RawContent == null)
                                    {
                                        publicFolderBrowserLabel.Visible = false;
                                        ClearPreviewPanel();
                                        pictureBoxLoading.Visible = true;
                                    }
                                    else
                                    {
                                        publicFolderBrowserLabel.Visible = false;
                                        await DisplayMailMessageContentAsync((sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox, messageContentItem, false);
                                    }
                                }
                                else if (messageContentItem.Type == Message.MessageType.TaskRequestAccepted)
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await TaskAcceptedPreview((sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox, messageContentItem, false, null);
                                }
                                else if ((messageContentItem.Type == Message.MessageType.Appointment))
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await AppointmentItemPreviewAsync(messageContentItem);
                                }
                                else if ((messageContentItem.Type == Message.MessageType.Contact))
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await ContactItemPreviewAsync(messageContentItem);
                                }
                                else if ((messageContentItem.Type == Message.MessageType.DistributionList))
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    await ContactGroupItemPreviewAsync(messageContentItem);
                                }
                                else
                                {
                                    publicFolderBrowserLabel.Visible = false;
                                    ClearPreviewPanel();
                                    pictureBoxLoading.Visible = true;

                                }//handle other message tyle
                            }
                            else
                            {
                                publicFolderBrowserLabel.Visible = false;
                                ClearPreviewPanel();
                            }
                        }
                        else if (string.Compare(type, "PublicFolderMailbox", true) == 0)
                        {
                        }
                        else
                        {
                            publicFolderBrowserLabel.Visible = false;
                            ClearPreviewPanel();
                        }
                    }
                    else
                    {
                        publicFolderBrowserLabel.Visible = false;
                        ClearPreviewPanel();
                    }
                }
                else
                {
                    publicFolderBrowserLabel.Visible = false;
                    ClearPreviewPanel();
                }

                HandleSelectionChanged();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns early, with its trace, unless exactly one row is selected, that row's message
        /// Index is zero or more, and the selected folder node's mailbox is non-null. When all
        /// three hold, it awaits DestroyCurrentMailMessageItem on that mailbox. The cast to
        /// IMRTreeFolder assumes the selected source node is a folder.
        /// </summary>
        private async Task SaveMailAttachmentAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
             
			Message messageContentItem; 
            String path;

            // Zero or several selected rows end the method without any action.
            if (sourceDataGridView.SelectedRows.Count != 1) 
			{
                Tm.TraceReturn(Tm.TraceFm);
                return;
			}
			
			DataGridViewRow selectedRow;

            selectedRow = sourceDataGridView.SelectedRows[0]; 
            messageContentItem = selectedRow.DataBoundItem as Message; 
            // A negative Index ends the method before the mailbox is looked up.
            if (messageContentItem.Index < 0) 
			{
                Tm.TraceReturn(Tm.TraceFm);
				return;
			}
			
			Mailbox pMailbox; 
            pMailbox = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder.Mailbox; 
            if (pMailbox == null) 
			{
                Tm.TraceReturn(Tm.TraceFm);
				return;
			}

            FileProperty prop = new FileProperty();
			await pMailbox.DestroyCurrentMailMessageItem();
			Tm.TraceReturn(Tm.TraceFm);
			return;
        }
        /// <summary>
        /// Runs PopulateDeletedMailbox synchronously between the entry and exit traces, despite the
        /// Async in its name.
        /// </summary>
        private void PopulateDeletedMailboxAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            PopulateDeletedMailbox();

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
