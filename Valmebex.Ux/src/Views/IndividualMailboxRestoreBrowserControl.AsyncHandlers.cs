/*
 * Wires the individual mailbox restore control's UI events to asynchronous restore, save and
 * drag-drop work. Most handlers are async void wrappers that trace entry, await one Task-returning
 * method and trace the return once that task completes. The main path is a drop onto the
 * destination tree. DragDropFromSourceToDestinationAsync first rejects unsupported sources and
 * targets. DestinationDragDropAsync then builds source and target folder descriptions, loading
 * mailbox folders on a background thread when needed, and calls RestoreFolders or RestoreMessages.
 * The work shares _mailDataInterface, _hostControl and the source and destination tree views.
 */
namespace Valmebex.Ux.Views
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Mapi;
    using Valmebex.Resources.Messages;
    using Valmebex.Ux.FastBackImr;
    using Valmebex.Ux.Parts.FastbackImr;

    using Message = Valmebex.Mapi.Message;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Class sets up the interface for the individual mailbox restore.
    /// </summary>
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        /// <summary>
        /// The handler must return void to match the event signature, so the return trace runs only
        /// after the awaited selection work has finished.
        /// </summary>
        private async void dataGridViewSourceFolder_SelectionChanged(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.SourceDataGridSelectionChangedAsync(sender, e);

            Tm.TraceReturn(Tm.TraceFm);
        }

        private async void DragDropFromSourceToDestinationAsync(object sender, DragEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // A drop made while the mail data interface is busy is ignored without a message box;
            // only the selection actions are refreshed.
            if (this.IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                this.RefreshSelectionActions();
                return;
            }

            // Null when the drop point is not over a destination node; the target check below is
            // then skipped and DestinationDragDropAsync returns on its own.
            TreeNode treeNode = GetTreeNodeUnderCursor(new Point(e.X, e.Y), this.destinationTreeView);

            // Only tree-node drags are validated here; message rows dragged from the grid go
            // straight on to DestinationDragDropAsync.
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode srcNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                IMRTreedata treeData = srcNode.Tag as IMRTreedata;
                if (treeData.IsMailbox())
                {
                    Mailbox source = (treeData as IMRTreeMailbox).Mailbox;
                    // The comparison is case-sensitive, so only the exact type names
                    // "PublicFolderMailbox" and "ArchiveMailbox" are refused as a source.
                    if (string.Compare(source.MailboxType, "PublicFolderMailbox") == 0 || string.Compare(source.MailboxType, "ArchiveMailbox") == 0)
                    {
                        this._hostControl.ShowMessageBox(FmString.Error, FmString.IMRRestoreUnsupportedMailboxError);
                        Tm.TraceReturn(Tm.TraceFm);
                        return;
                    }

                    // A deleted mailbox is refused only when it is not populated; a populated one
                    // continues, and its TempFolder later becomes the source path.
                    if (source.IsDeletedMailbox && !source.IsPopulated)
                    {
                        this._hostControl.ShowMessageBox(FmString.Error, FmString.IMRRestoreDeletedMailboxError);
                        Tm.TraceReturn(Tm.TraceFm);
                        return;
                    }
                }
            }

            if (treeNode != null)
            {
                IMRTreedata desTreeData = treeNode.Tag as IMRTreedata;
                if (desTreeData.IsFolder())
                {
                    Mailbox target = (treeNode.Tag as IMRTreeFolder).Folder.Mailbox;
                    MailboxFolder targetFolder = (MailboxFolder)(treeNode.Tag as IMRTreeFolder).Folder.Clone();
                    // Recoverable-items folders are refused as a target only for non-PST
                    // mailboxes; a PST target skips this check.
                    if (!target.IsPST && targetFolder.Path.StartsWith(MailDataInterface.NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX))
                    {
                        this._hostControl.ShowMessageBox(FmString.Error, FmString.NotSupportTargetFolder);
                        Tm.TraceReturn(Tm.TraceFm);
                        return;
                    }
                }
            }

            await this.DestinationDragDropAsync(sender, e);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Handles two drag payloads: a source tree node (mailbox or folder) or the selected rows
        /// of the message grid. Any exception is traced and swallowed, so the awaiting handler
        /// never sees a failure.
        /// </summary>
        private async Task DestinationDragDropAsync(object sender, DragEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                List<MailboxFolder> folders = new List<MailboxFolder>();
                Mailbox source, target;
                MailboxFolder sourceFolder, targetFolder;
                IMRTreedata treeData;

                TreeNode treeNode = GetTreeNodeUnderCursor(new Point(e.X, e.Y), this.destinationTreeView);
                if (treeNode == null)
                {
                    Tm.TraceReturn(Tm.TraceFm);
                    return;
                }

                if (e.Data.GetDataPresent(typeof(TreeNode)))
                {
                    TreeNode srcNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                    treeData = srcNode.Tag as IMRTreedata;
                    if (treeData.IsMailbox())
                    {
                        source = (treeData as IMRTreeMailbox).Mailbox;
                        // A whole-mailbox source is described by a synthetic folder with Type
                        // Mailbox and an empty path.
                        sourceFolder = new MailboxFolder();
                        sourceFolder.Mailbox = source;
                        sourceFolder.Type = MailboxFolder.FolderType.Mailbox;
                        sourceFolder.Path = string.Empty;
                        // Folders are loaded lazily, so the first drag of a mailbox that was never
                        // expanded fetches its folder list here.
                        if (source.Folders == null || source.Folders.Count == 0)
                        {
                            // The wait cursor and disabled view cover the fetch, and the finally
                            // block restores both even if GetMailboxFolders throws.
                            this.updateCursor(true);
                            this.enableAndDisableView(false);

                            List<MailboxFolder> filteredFolders;
                            try
                            {
                                // Task.Run moves the fetch off the UI thread; the await resumes on
                                // the UI context, so the tree redraw below runs on the UI thread.
                                filteredFolders = await Task.Run(() => this._mailDataInterface.GetMailboxFolders(source, Filter));
                            }
                            finally
                            {
                                this.enableAndDisableView(true);
                                this.updateCursor(false);
                            }

                            // The result is stored even when Failed reports an error; only
                            // redrawing the source node depends on success.
                            source.Folders = filteredFolders;
                            string errorMessage = string.Empty;
                            if (!this._mailDataInterface.Failed(out errorMessage))
                                this.DrawSourceFolderNode(this.sourceTreeView, srcNode, source);
                            else
                            {
                                Tm.TraceError(Tm.TraceFm, this._mailDataInterface.lastRC, errorMessage);
                            }
                        }

                        // The only case where a mailbox drag puts an entry in folders; for other
                        // mailbox sources the list passed to RestoreFolders stays empty.
                        if (source.IsDeletedMailbox)
                        {
                            sourceFolder.Path = source.TempFolder;
                            folders.Add((MailboxFolder)sourceFolder.Clone());
                        }

                        // With no folders after the fetch, the method returns before any restore
                        // or view refresh.
                        if (source.Folders == null || source.Folders.Count <= 0)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "source folder list is empty. quit current function.");
                            return;
                        }
                    }
                    else if (treeData.IsFolder())
                    {
                        sourceFolder = (treeData as IMRTreeFolder).Folder;
                        source = sourceFolder.Mailbox;
                        folders.Add((MailboxFolder)sourceFolder.Clone());
                    }
                    else
                    {
                        // Other node kinds get an empty mailbox and folder, and RestoreFolders is
                        // still called with an empty list.
                        source = new Mailbox();
                        sourceFolder = new MailboxFolder();
                    }

                    //get destination
                    IMRTreedata desTreeData = treeNode.Tag as IMRTreedata;
                    // Example: dropping source node "Sales" on mailbox node "Support" sets the
                    // target path to "Sales". Dropping it on a node whose text is also "Sales"
                    // leaves the path empty.
                    if (desTreeData.IsMailbox())
                    {
                        target = (desTreeData as IMRTreeMailbox).Mailbox;
                        targetFolder = new MailboxFolder();
                        targetFolder.Mailbox = target;
                        targetFolder.Type = MailboxFolder.FolderType.Mailbox;
                        targetFolder.Path = string.Empty;
                        if (treeData.IsMailbox() && srcNode.Text != treeNode.Text)
                        {
                            targetFolder.Path = srcNode.Text;
                        }
                    }
                    else
                    {
                        target = (treeNode.Tag as IMRTreeFolder).Folder.Mailbox;
                        targetFolder = (MailboxFolder)(treeNode.Tag as IMRTreeFolder).Folder.Clone();
                        if (treeData.IsMailbox())
                        {
                            // Appends the source node text to the folder path using the "\a"
                            // character as the join, and marks the target as a whole-mailbox
                            // restore. Example: "Inbox" becomes "Inbox" + "\a" + "Sales".
                            targetFolder.Path += "\a" + srcNode.Text;
                            targetFolder.Type = MailboxFolder.FolderType.Mailbox;
                        }
                    }

                    RestoreFolders(source, sourceFolder, target, targetFolder, folders);
                    // FullPath is built with the separator in force when it is read, so for PST
                    // targets the node path is joined with "||". The original separator is put
                    // back right after the refresh.
                    if (string.IsNullOrEmpty(target.PstPath))
                    {
                        this.RefreshDestinationView(target, treeNode.FullPath);
                    }
                    else
                    {
                        string seperator = this.destinationTreeView.PathSeparator;
                        this.destinationTreeView.PathSeparator = "||";
                        this.RefreshDestinationView(target, treeNode.FullPath);
                        this.destinationTreeView.PathSeparator = seperator;
                    }
                }
                else if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
                {
                    // A message drop assumes the node under the cursor is a folder node; its
                    // Messages list is created if needed and set back to null after the restore.
                    MailboxFolder destinationFolder = (treeNode.Tag as IMRTreeFolder).Folder;
                    if (destinationFolder.Messages == null)
                    {
                        destinationFolder.Messages = new List<Message>();
                    }

                    DataGridViewSelectedRowCollection selected = (DataGridViewSelectedRowCollection)e.Data.GetData(typeof(DataGridViewSelectedRowCollection));
                    List<Message> messages = new List<Message>();
                    Message message = null;
                    // Rows whose bound item is not a Message add a null entry.
                    for (int i = 0; i < selected.Count; i++)
                    {
                        message = selected[i].DataBoundItem as Message;
                        messages.Add(message);
                    }

                    // The source folder comes from the source tree's current selection, not from
                    // the drag data; if nothing is selected or the selection is a mailbox node,
                    // nothing is restored.
                    if (this.sourceTreeView.SelectedNode != null)
                    {
                        if (this.sourceTreeView.SelectedNode.Tag is IMRTreeFolder)
                        {
                            sourceFolder = (this.sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder;
                            source = sourceFolder.Mailbox;
                            target = destinationFolder.Mailbox;
                            RestoreMessages(source, sourceFolder, target, destinationFolder, messages);
                            destinationFolder.Messages = null;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// The menu item and buttonRestoreOriginalMail_Click share RestoreOriginalMailAsync.
        /// </summary>
        private async void toolStripMenuItemRestoreOriginalMail_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.RestoreOriginalMailAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Delegates the whole click to Handle_toolStripMenuItemRestoreOriginalMessage_ClickAsync.
        /// </summary>
        private async void toolStripMenuItemRestoreOriginalMessage_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.Handle_toolStripMenuItemRestoreOriginalMessage_ClickAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Adds tracing around RestoreOriginalMessagesAsync and returns a Task, so callers can
        /// await it, unlike the async void event handlers.
        /// </summary>
        private async Task RestoreSelectedMessagesAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.RestoreOriginalMessagesAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Awaits SaveMailMessage, so the return trace follows the save.
        /// </summary>
        private async void toolStripMenuItemSaveMessage_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.SaveMailMessage();

            Tm.TraceReturn(Tm.TraceFm);
        }

        private async void buttonRestoreOriginalMail_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.RestoreOriginalMailAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Awaits SaveMailAttachmentAsync; the return trace follows the attachment save.
        /// </summary>
        private async void toolStripMenuItemSaveAttachment_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            await this.SaveMailAttachmentAsync();

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
