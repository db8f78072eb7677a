/*
 * Loads mailbox data for the restore browser in four kinds of job: a mailbox's folder tree, a
 * folder's message list in either the source or destination view, one message's body, and the
 * creation of a destination folder. Each job follows the same path. A private starter packs its
 * inputs into an ExcData with a fresh context and submits a WorkloadTask. The BackgroundWork
 * delegate calls _mailDataInterface and stores lastRC in Context.Status.RC. The
 * BackgroundWorkComplete and UpdateUI delegates then read that RC and the same payload to update
 * trees, grids and the viewers. The payload's shape (a tuple or a TreeNode) is agreed between a
 * starter and its stages, so a change must be made in all of them.
 */
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Valmebex.Common;
using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Mapi;
using Valmebex.Model;
using Valmebex.ProcessUtils;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Smtp;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.FastBackImr;
using Valmebex.Ux.Parts.FastbackImr;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Exchange;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace Valmebex.Ux.Views
{
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        /// <summary>
        /// Queues the "GetMailboxFolder" job for one mailbox. A tree of exactly "Source" selects
        /// the mounted recovery-database tree, and any other value selects the destination tree.
        /// focusedFolderPath is only used afterwards, to reselect a destination folder.
        /// </summary>
        private void PopulateMailboxFoldersList(string tree, Valmebex.Mapi.Mailbox mailbox, string focusedFolderPath = null)
        {
            Tm.TraceEnter(Tm.TraceFm);
            MailboxFolder description = new MailboxFolder()
            {
                Mailbox = mailbox,
                Path = focusedFolderPath
            };
            IExcContext excContext = new ExcContext();
            // The context is passed by ref, so the helper may fill in or replace it before it is
            // attached to the payload.
            SetDefaultContextValue(ref excContext);
            ExcData myData = new ExcData()
            {
                Context = excContext,
                Data = new Tuple<Valmebex.Mapi.Mailbox, string, string>(mailbox, focusedFolderPath, tree)
            };
            // NodeInstanceId is stamped only when the host's computer scope node resolves to a
            // computer. Otherwise it keeps its default.
            Valmebex.Model.IComputer iComputer = ScopeNodeManager.GetIComputer(this._hostControl.MyComputerScopeNode);
            if (myData != null && iComputer != null)
            {
                myData.NodeInstanceId = iComputer.NodeInstanceId;
            }
            WorkloadTask workloadTask = new WorkloadTask()
            {
                Name = "GetMailboxFolder",
                MyData = myData,
                Description = FmString.GetMailboxFolderDescription,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.PopulateMailboxFoldersListBackgroundWork),
                UpdateUI = new Action<WorkloadTask>(this.PopulateMailboxFoldersListUpdateUI),
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.CommonBackgroundWorkComplete)
            };
            WorkloadTaskManager.SubmitTask(workloadTask);
            // The busy cursor set here is cleared by updateCursor(false) in
            // PopulateMailboxFoldersListUpdateUI, which does this on every outcome.
            this.updateCursor(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Works out which Mailbox object to enumerate and sets num to 0 for success or -1 for
        /// failure, or to lastRC from the folder enumeration. For "Source", the mailbox is the copy
        /// held by the mounted RDB tree rather than the requested object. The result is then
        /// written to Context.Status.RC for the UI stage.
        /// </summary>
        public WorkloadTask PopulateMailboxFoldersListBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            this.DisableRDBActions(true);
            ExcData data = task.MyData as ExcData;
            Tuple<Valmebex.Mapi.Mailbox, string, string> variable = data.Data as Tuple<Valmebex.Mapi.Mailbox, string, string>;
            Valmebex.Mapi.Mailbox requestedMailbox = variable.Item1;
            string tree = variable.Item3;
            Valmebex.Mapi.Mailbox mailbox = null;
            MapiFilter filter = null;
            int num = 0;
            // string.Compare is case-sensitive here and returns nonzero for null, so "source" or a
            // null tree takes the destination branch.
            if (string.Compare(tree, "Source") == 0)
            {
                if (this._sourceData.MountedRDB() != null)
                {
                    // Only source enumeration applies this.Filter. The destination branch passes a
                    // null filter to GetMailboxFolders.
                    filter = this.Filter;
                    // Looks the mailbox up by Guid first and falls back to Alias, so a mailbox
                    // whose Guid differs in the RDB can still be matched by alias.
                    IMRTreeMailbox treeMailbox = this._sourceData.MountedRDB().FindMailbox(requestedMailbox.Guid);
                    if (treeMailbox == null)
                    {
                        treeMailbox = this._sourceData.MountedRDB().FindMailbox(requestedMailbox.Alias);
                    }
                    if (treeMailbox != null)
                    {
                        mailbox = treeMailbox.Mailbox;
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Error: cannot find mailbox in RDB tree");
                        num = -1;
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Error: RDB tree is null");
                    num = -1;
                }
            }
            else
            {
                mailbox = requestedMailbox;
                filter = null;
                // PST mailboxes skip PopulateMailbox because of the short-circuit, so only non-PST
                // mailboxes can fail here. The message names the mailbox by Alias, or by Guid when
                // Alias is null.
                if (!mailbox.IsPST && !this._mailDataInterface.PopulateMailbox(mailbox))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Error: cannot populate mailbox {0}", new object[] { mailbox.Alias });
                    num = -1;
                    task.DisplayMessage(string.Format(FmString.ExchangeMailboxNotFound, (mailbox.Alias == null ? mailbox.Guid : mailbox.Alias)), null, MessageBoxIcon.Asterisk);
                }
            }
            // Folders are fetched only while num is still 0. A mailbox already marked IsPopulated
            // keeps its existing Folders and leaves num at 0.
            if (num == 0)
            {
                if (mailbox == null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "Error: cannot find mailbox with GUID {0}", new object[] { requestedMailbox.Guid });
                    num = -1;
                }
                else if (!mailbox.IsPopulated)
                {
                    mailbox.Folders = this._mailDataInterface.GetMailboxFolders(mailbox, filter);
                    // num takes lastRC directly, so any nonzero code from GetMailboxFolders is
                    // treated as failure by UpdateUI.
                    num = this._mailDataInterface.lastRC;
                }
            }
            // This check reads lastRC from whichever interface call last set it. For any resolved
            // mailbox with a nonzero code, it shows the PST or mailbox enumeration message and
            // forces num to -1.
            if (mailbox != null && this._mailDataInterface.lastRC != 0)
            {
                string str = null;
                if (mailbox.IsPST)
                {
                    str = string.Format(FmString.EnumeratePSTFolderError, Environment.NewLine);
                    task.DisplayMessage(str, null, MessageBoxIcon.Asterisk);
                }
                else
                {
                    str = string.Format(FmString.EnumerateMailboxFolderError, mailbox.Alias);
                    task.DisplayMessage(str, null, MessageBoxIcon.Asterisk);
                }
                data.Context.Status.Messages.Add(str);
                num = -1;
            }
            // A new ExcStatus is created here, and UpdateUI reads only its RC.
            data.Context.Status = new ExcStatus();
            data.Context.Status.RC = num;
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Runs after PopulateMailboxFoldersListBackgroundWork and finds the tree entry again: by
        /// Guid then Alias in the RDB for "Source", or through _destData otherwise. A nonzero RC or
        /// a missing entry only writes a trace. When folders exist it draws them, marks the mailbox
        /// populated, expands the node, and sets the mailbox icon unless the type is
        /// "ArchiveMailbox" or "PublicFolderMailbox".
        /// </summary>
        public void PopulateMailboxFoldersListUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcData data = task.MyData as ExcData;
            IExcContext context = data.Context;
            Tuple<Valmebex.Mapi.Mailbox, string, string> variable = data.Data as Tuple<Valmebex.Mapi.Mailbox, string, string>;
            Valmebex.Mapi.Mailbox requestedMailbox = variable.Item1;
            string focusedFolderPath = variable.Item2;
            string tree = variable.Item3;
            IMRTreeMailbox treeMailbox = null;
            int rC = context.Status.RC;
            if (string.Compare(tree, "Source") == 0)
            {
                if (this._sourceData.MountedRDB() != null)
                {
                    treeMailbox = this._sourceData.MountedRDB().FindMailbox(requestedMailbox.Guid);
                    if (treeMailbox == null)
                    {
                        treeMailbox = this._sourceData.MountedRDB().FindMailbox(requestedMailbox.Alias);
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "RDB tree is null.");
                }
            }
            else
            {
                treeMailbox = this._destData.FindMailbox(requestedMailbox);
            }
            if (rC != 0 && string.Compare(tree, "Source") != 0)
            {
                // A failed destination load resets the destination view by calling
                // InitializeDestinationView. A failed source load leaves the source tree as it is.
                this.InitializeDestinationView();
            }
            if (rC != 0 || treeMailbox == null)
            {
                Tm.TraceInformation(Tm.TraceFm, "Error: Error populate mailbox folder or cannot find mailbox with GUID {0}", new object[] { requestedMailbox.Guid });
            }
            else
            {
                Valmebex.Mapi.Mailbox mailbox = treeMailbox.Mailbox;
                TreeNode treeNode = treeMailbox.TreeNode;
                // An empty or null folder list leaves IsPopulated unchanged, so a mailbox that was
                // not populated is enumerated again on the next request.
                if (mailbox.Folders == null || mailbox.Folders.Count <= 0)
                {
                    // The deleted-mailbox icon is applied only when the mailbox is both deleted
                    // and in the RDB, and never to archive or public folder mailboxes.
                    if (mailbox.IsDeletedMailbox && mailbox.InRDB)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Mailbox is deleted");
                        if (string.Compare(mailbox.MailboxType, "ArchiveMailbox") != 0 && string.Compare(mailbox.MailboxType, "PublicFolderMailbox") != 0)
                        {
                            treeNode.ImageIndex = ImageManager.GetFastBackImrImageIndex("Deleted Mailbox");
                            treeNode.SelectedImageIndex = ImageManager.GetFastBackImrImageIndex("Deleted Mailbox");
                        }
                    }
                }
                else
                {
                    if (string.Compare(tree, "Source") == 0)
                    {
                        this.DrawSourceFolderNode(this.sourceTreeView, treeNode, mailbox);
                        if (mailbox.Folders != null && mailbox.Folders.Count > 0)
                        {
                            mailbox.IsPopulated = true;
                        }
                        // Selecting and focusing the mailbox node moves keyboard focus to the
                        // source tree after the folders are drawn.
                        this.sourceTreeView.SelectedNode = treeNode;
                        this.sourceTreeView.Focus();
                        treeNode.Expand();
                    }
                    else
                    {
                        this.DrawSourceFolderNode(this.destinationTreeView, treeNode, mailbox);
                        mailbox.IsPopulated = true;
                        // Assumes the destination tree has at least one root node. The root and
                        // its first child are expanded only when that child exists.
                        if (this.destinationTreeView.Nodes[0].FirstNode != null)
                        {
                            this.destinationTreeView.Nodes[0].Expand();
                            this.destinationTreeView.Nodes[0].FirstNode.Expand();
                        }
                        if (focusedFolderPath != null)
                        {
                            // Reselects the folder named in the original request. The PST flag is
                            // passed along to SetFocusedNode.
                            this.SetFocusedNode(this.destinationTreeView, focusedFolderPath, mailbox.IsPST);
                        }
                    }
                    if (string.Compare(mailbox.MailboxType, "ArchiveMailbox") != 0 && string.Compare(mailbox.MailboxType, "PublicFolderMailbox") != 0)
                    {
                        treeNode.ImageIndex = ImageManager.GetFastBackImrImageIndex("Generic Mailbox");
                        treeNode.SelectedImageIndex = ImageManager.GetFastBackImrImageIndex("Generic Mailbox");
                    }
                }
            }
            this.updateCursor(false);
            this.RefreshActions();
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Queues the "GetMailboxFolderContent" job that loads the message list of a source folder.
        /// The node's Tag must be an IMRTreeFolder, because every stage casts it with "as" and
        /// reads .Folder straight away.
        /// </summary>
        private void PopulateSourceMailboxFolderContent(TreeNode node)
        {
            Tm.TraceEnter(Tm.TraceFm);
            IExcContext excContext = new ExcContext();
            SetDefaultContextValue(ref excContext);
            ExcData myData = new ExcData()
            {
                Context = excContext,
                Data = node
            };
            Valmebex.Model.IComputer iComputer = ScopeNodeManager.GetIComputer(this._hostControl.MyComputerScopeNode);
            if (myData != null && iComputer != null)
            {
                myData.NodeInstanceId = iComputer.NodeInstanceId;
            }
            WorkloadTask workloadTask = new WorkloadTask()
            {
                Name = "GetMailboxFolderContent",
                MyData = myData,
                Description = FmString.GetMailboxFolderContentDescription,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.PopulateSourceMailboxFolderContentBackgroundWork),
                UpdateUI = new Action<WorkloadTask>(this.PopulateSourceMailboxFolderContentUpdateUI),
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.PopulateSourceMailboxFolderContentBackgroundWorkComplete)
            };
            WorkloadTaskManager.SubmitTask(workloadTask);
            this.updateCursor(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Fetches the folder's messages with this.Filter and stores them on the shared
        /// MailboxFolder, so the completion stage reads them from folder.Messages rather than from
        /// the payload. RC holds lastRC, and Failed supplies the text written to the error trace.
        /// </summary>
        public WorkloadTask PopulateSourceMailboxFolderContentBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            this.DisableRDBActions(true);
            ExcData data = task.MyData as ExcData;
            TreeNode folderNode = data.Data as TreeNode;
            MailboxFolder folder = (folderNode.Tag as IMRTreeFolder).Folder;
            Valmebex.Mapi.Mailbox mailbox = folder.Mailbox;
            // Messages is replaced even on failure, with whatever GetMailboxMessages returned.
            folder.Messages = this._mailDataInterface.GetMailboxMessages(mailbox, folder, this.Filter);
            data.Context.Status = new ExcStatus();
            data.Context.Status.RC = this._mailDataInterface.lastRC;
            string str;
            if (this._mailDataInterface.Failed(out str))
            {
                Tm.TraceError(Tm.TraceFm, this._mailDataInterface.lastRC, str);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Binds folder.Messages to the source grid through a sortable FmBindingList with an empty
        /// search filter. When Messages is null the grid keeps its previous DataSource, but its
        /// selection is still cleared.
        /// </summary>
        public WorkloadTask PopulateSourceMailboxFolderContentBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcData data = task.MyData as ExcData;
            TreeNode folderNode = data.Data as TreeNode;
            MailboxFolder folder = (folderNode.Tag as IMRTreeFolder).Folder;
            IExcContext context = data.Context;
            string str = string.Empty;
            try
            {
                this.sourceDataGridView.ClearSelection();
                if (folder.Messages != null)
                {
                    Valmebex.Common.FmBindingList<Valmebex.Mapi.Message> fmBindingList = new Valmebex.Common.FmBindingList<Valmebex.Mapi.Message>(folder.Messages)
                    {
                        SortingEnabled = true,
                        SearchFilter = string.Empty
                    };
                    // disableMessageContentView is set true before the grid is rebound and its
                    // selection cleared.
                    this.disableMessageContentView = true;
                    this.sourceDataGridView.DataSource = fmBindingList;
                    // Clears the selection again after binding, because setting DataSource can
                    // select a row.
                    this.sourceDataGridView.ClearSelection();
                    // An IPC timeout code still binds whatever messages came back, and then shows
                    // the timeout dialog.
                    if (this._mailDataInterface.IsIPCTimeoutExceededRC(context.Status.RC))
                    {
                        MessageHandler.DisplayError(string.Format(FmString.IPCTimeoutExceeded, new object[0]), null);
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            this.RefreshActions();
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// For source content, RefreshActions runs in the completion stage, so this stage only
        /// updates the status fields and clears the busy cursor.
        /// </summary>
        public void PopulateSourceMailboxFolderContentUpdateUI(WorkloadTask task)
        {
            this.UpdateTaskStatusFields(task);
            this.updateCursor(false);
        }

        /// <summary>
        /// Destination counterpart of PopulateSourceMailboxFolderContent. It has the same payload,
        /// the same precondition on the node's Tag and the same task name.
        /// </summary>
        private void PopulateDestinationMailboxFolderContent(TreeNode node)
        {
            Tm.TraceEnter(Tm.TraceFm);
            IExcContext excContext = new ExcContext();
            SetDefaultContextValue(ref excContext);
            ExcData myData = new ExcData()
            {
                Context = excContext,
                Data = node
            };
            Valmebex.Model.IComputer iComputer = ScopeNodeManager.GetIComputer(this._hostControl.MyComputerScopeNode);
            if (myData != null && iComputer != null)
            {
                myData.NodeInstanceId = iComputer.NodeInstanceId;
            }
            WorkloadTask workloadTask = new WorkloadTask()
            {
                Name = "GetMailboxFolderContent",
                MyData = myData,
                Description = FmString.GetMailboxFolderContentDescription,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.PopulateDestinationMailboxFolderContentBackgroundWork),
                UpdateUI = new Action<WorkloadTask>(this.PopulateDestinationMailboxFolderContentUpdateUI),
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.PopulateDestinationMailboxFolderContentBackgroundWorkComplete)
            };
            WorkloadTaskManager.SubmitTask(workloadTask);
            this.updateCursor(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Identical to the source background work, including the use of this.Filter when listing
        /// destination messages.
        /// </summary>
        public WorkloadTask PopulateDestinationMailboxFolderContentBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            this.DisableRDBActions(true);
            ExcData data = task.MyData as ExcData;
            TreeNode folderNode = data.Data as TreeNode;
            MailboxFolder folder = (folderNode.Tag as IMRTreeFolder).Folder;
            Valmebex.Mapi.Mailbox mailbox = folder.Mailbox;
            folder.Messages = this._mailDataInterface.GetMailboxMessages(mailbox, folder, this.Filter);
            data.Context.Status = new ExcStatus();
            data.Context.Status.RC = this._mailDataInterface.lastRC;
            string str;
            if (this._mailDataInterface.Failed(out str))
            {
                Tm.TraceError(Tm.TraceFm, this._mailDataInterface.lastRC, str);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Binds the destination grid the same way as the source version, but without setting
        /// disableMessageContentView. Errors are traced and swallowed.
        /// </summary>
        public WorkloadTask PopulateDestinationMailboxFolderContentBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcData data = task.MyData as ExcData;
            TreeNode folderNode = data.Data as TreeNode;
            MailboxFolder folder = (folderNode.Tag as IMRTreeFolder).Folder;
            IExcContext context = data.Context;
            string str = string.Empty;
            try
            {
                this.destinationDataGridView.ClearSelection();
                if (folder.Messages != null)
                {
                    Valmebex.Common.FmBindingList<Valmebex.Mapi.Message> fmBindingList = new Valmebex.Common.FmBindingList<Valmebex.Mapi.Message>(folder.Messages)
                    {
                        SortingEnabled = true,
                        SearchFilter = string.Empty
                    };
                    this.destinationDataGridView.DataSource = fmBindingList;
                    this.destinationDataGridView.ClearSelection();
                    if (this._mailDataInterface.IsIPCTimeoutExceededRC(context.Status.RC))
                    {
                        MessageHandler.DisplayError(string.Format(FmString.IPCTimeoutExceeded, new object[0]), null);
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// For destination content, RefreshActions runs here rather than in the completion stage.
        /// </summary>
        public void PopulateDestinationMailboxFolderContentUpdateUI(WorkloadTask task)
        {
            this.UpdateTaskStatusFields(task);
            this.RefreshActions();
            this.updateCursor(false);
        }

        /// <summary>
        /// Queues the "GetMessageContent" job. The payload is a (mailbox, folder, message) tuple
        /// that both later stages read by position.
        /// </summary>
        private void GetMessageContent(Valmebex.Mapi.Mailbox mailbox, MailboxFolder folder, Valmebex.Mapi.Message message)
        {
            Tm.TraceEnter(Tm.TraceFm);
            IExcContext excContext = new ExcContext();
            SetDefaultContextValue(ref excContext);
            ExcData myData = new ExcData()
            {
                Context = excContext,
                Data = new Tuple<Valmebex.Mapi.Mailbox, MailboxFolder, Valmebex.Mapi.Message>(mailbox, folder, message)
            };
            Valmebex.Model.IComputer iComputer = ScopeNodeManager.GetIComputer(this._hostControl.MyComputerScopeNode);
            if (myData != null && iComputer != null)
            {
                myData.NodeInstanceId = iComputer.NodeInstanceId;
            }
            WorkloadTask workloadTask = new WorkloadTask()
            {
                Name = "GetMessageContent",
                MyData = myData,
                Description = FmString.GetMessageContentDescription,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.GetMessageContentBackgroundWork),
                UpdateUI = new Action<WorkloadTask>(this.GetMessageContentUpdateUI),
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.GetMessageContentBackgroundWorkComplete)
            };
            WorkloadTaskManager.SubmitTask(workloadTask);
            this.updateCursor(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Fetches one message body into the shared Message object. The completion stage decides
        /// how to show it from RawContent, Content and ContentType.
        /// </summary>
        public WorkloadTask GetMessageContentBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            this.DisableRDBActions(true);
            ExcData data = task.MyData as ExcData;
            Tuple<Valmebex.Mapi.Mailbox, MailboxFolder, Valmebex.Mapi.Message> variable = data.Data as Tuple<Valmebex.Mapi.Mailbox, MailboxFolder, Valmebex.Mapi.Message>;
            Valmebex.Mapi.Mailbox mailbox = variable.Item1;
            MailboxFolder folder = variable.Item2;
            Valmebex.Mapi.Message message = variable.Item3;
            // Clears any earlier body and resets ContentType to Native before the call. A fetch
            // that returns nothing then leaves RawContent null, and the viewer shows a blank text
            // box instead of the previous message.
            message.RawContent = null;
            message.Content = null;
            message.ContentType = Valmebex.Mapi.Message.BodyType.Native;
            this._mailDataInterface.GetMessageContent(mailbox, folder, message);
            data.Context.Status = new ExcStatus();
            data.Context.Status.RC = this._mailDataInterface.lastRC;
            string str;
            if (this._mailDataInterface.Failed(out str))
            {
                // On failure both buffers are cleared again, so partial content from a failed call
                // is never displayed.
                Tm.TraceError(Tm.TraceFm, this._mailDataInterface.lastRC, str);
                message.Content = null;
                message.RawContent = null;
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Picks the viewer from the fetched content. Null RawContent shows an empty rich text box.
        /// Rtf loads RawContent as rich text. Html writes RawContent into the web browser. Any
        /// other type shows Content as plain text. Exactly one of webBrowser and richTextBox is
        /// left visible.
        /// </summary>
        public WorkloadTask GetMessageContentBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcData data = task.MyData as ExcData;
            Tuple<Valmebex.Mapi.Mailbox, MailboxFolder, Valmebex.Mapi.Message> variable = data.Data as Tuple<Valmebex.Mapi.Mailbox, MailboxFolder, Valmebex.Mapi.Message>;
            Valmebex.Mapi.Mailbox mailbox = variable.Item1;
            MailboxFolder folder = variable.Item2;
            Valmebex.Mapi.Message message = variable.Item3;
            IExcContext context = data.Context;
            try
            {
                if (message.RawContent == null)
                {
                    this.richTextBox.Text = "";
                    if (this.webBrowser.Document != null)
                    {
                        // Writing an empty document clears the last HTML message, so it does not
                        // reappear when the browser is shown again.
                        this.webBrowser.Document.Write(string.Empty);
                    }
                    if (this.webBrowser.Visible)
                    {
                        this.webBrowser.Visible = false;
                    }
                    if (!this.richTextBox.Visible)
                    {
                        this.richTextBox.Visible = true;
                    }
                    Tm.TraceInformation(Tm.TraceFm, "returned content is null");
                }
                else if (message.ContentType != Valmebex.Mapi.Message.BodyType.Rtf)
                {
                    if (message.ContentType == Valmebex.Mapi.Message.BodyType.Html)
                    {
                        // Navigation is enabled only for this load. DocumentNavigating still
                        // cancels every URL except about:blank, and DocumentCompleted turns
                        // navigation off again.
                        this.webBrowser.AllowNavigation = true;
                        this.webBrowser.Navigate("about:blank");
                        if (this.webBrowser.Document != null)
                        {
                            this.webBrowser.Document.Write(string.Empty);
                        }
                        // The HTML bytes are handed to the browser as a stream over RawContent.
                        // Content is not used for HTML.
                        this.webBrowser.DocumentStream = new MemoryStream(message.RawContent);
                        if (this.richTextBox.Visible)
                        {
                            this.richTextBox.Visible = false;
                        }
                        if (!this.webBrowser.Visible)
                        {
                            this.webBrowser.Visible = true;
                        }
                    }
                    else
                    {
                        // The plain-text branch is entered because RawContent is non-null, but it
                        // displays Content.
                        this.richTextBox.Text = new string(message.Content);
                        if (this.webBrowser.Visible)
                        {
                            this.webBrowser.Visible = false;
                        }
                        if (!this.richTextBox.Visible)
                        {
                            this.richTextBox.Visible = true;
                        }
                    }
                }
                else
                {
                    MemoryStream memoryStream = new MemoryStream(message.RawContent);
                    // LoadFile throws ArgumentException when the bytes are not valid RTF. The
                    // catch below traces it, and the viewers keep their previous state.
                    this.richTextBox.LoadFile(memoryStream, RichTextBoxStreamType.RichText);
                    if (this.webBrowser.Visible)
                    {
                        this.webBrowser.Visible = false;
                    }
                    if (!this.richTextBox.Visible)
                    {
                        this.richTextBox.Visible = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        public void GetMessageContentUpdateUI(WorkloadTask task)
        {
            this.UpdateTaskStatusFields(task);
            this.RefreshActions();
            this.updateCursor(false);
        }

        /// <summary>
        /// Queues the "CreateNewDestinationFolder" job for the folder in node.Tag, which must be an
        /// IMRTreeFolder. The folder's own Mailbox is used as the target.
        /// </summary>
        private void CreateNewDestinationFolder(TreeNode node)
        {
            Tm.TraceEnter(Tm.TraceFm);
            IExcContext excContext = new ExcContext();
            SetDefaultContextValue(ref excContext);
            ExcData myData = new ExcData()
            {
                Context = excContext,
                Data = node
            };
            Valmebex.Model.IComputer iComputer = ScopeNodeManager.GetIComputer(this._hostControl.MyComputerScopeNode);
            if (myData != null && iComputer != null)
            {
                myData.NodeInstanceId = iComputer.NodeInstanceId;
            }
            WorkloadTask workloadTask = new WorkloadTask()
            {
                Name = "CreateNewDestinationFolder",
                MyData = myData,
                Description = FmString.CreateNewDestinationFolderDescription,
                BackgroundWork = new Func<WorkloadTask, WorkloadTask>(this.CreateNewDestinationFolderBackgroundWork),
                UpdateUI = new Action<WorkloadTask>(this.CreateNewDestinationFolderUpdateUI),
                BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(this.CommonBackgroundWorkComplete)
            };
            WorkloadTaskManager.SubmitTask(workloadTask);
            this.updateCursor(true);
            Tm.TraceReturn(Tm.TraceFm);
        }

        public WorkloadTask CreateNewDestinationFolderBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            this.DisableRDBActions(true);
            ExcData data = task.MyData as ExcData;
            TreeNode folderNode = data.Data as TreeNode;
            MailboxFolder folder = (folderNode.Tag as IMRTreeFolder).Folder;
            Valmebex.Mapi.Mailbox mailbox = folder.Mailbox;
            // The result is read only through lastRC and Failed, and any failure is written to the
            // error trace.
            this._mailDataInterface.CreateNewMailboxFolder(mailbox, folder);
            data.Context.Status = new ExcStatus();
            data.Context.Status.RC = this._mailDataInterface.lastRC;
            string str;
            if (this._mailDataInterface.Failed(out str))
            {
                Tm.TraceError(Tm.TraceFm, this._mailDataInterface.lastRC, str);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// After the job, the status fields and actions are refreshed, and the destination grid is
        /// unbound so it no longer shows messages bound earlier.
        /// </summary>
        public void CreateNewDestinationFolderUpdateUI(WorkloadTask task)
        {
            this.UpdateTaskStatusFields(task);
            this.RefreshActions();
            this.destinationDataGridView.DataSource = null;
            this.updateCursor(false);
        }

        /// <summary>
        /// Turns navigation off once a document has loaded, so later clicks inside the message
        /// cannot navigate the browser.
        /// </summary>
        private void DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.webBrowser.AllowNavigation = false;
        }

        /// <summary>
        /// Cancels every navigation whose URL text is not exactly "about:blank", so links in an
        /// HTML message never open inside the viewer.
        /// </summary>
        private void DocumentNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.ToString() != "about:blank")
            {
                e.Cancel = true;
            }
        }
    }
}
