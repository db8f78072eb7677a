/*
 * Copies mail data from the restore browser's source views to its destination views by drag and
 * drop, and fills both trees. A left-click on a source grid row, or a drag of a source mailbox or
 * folder node, starts a Copy drag. The drag-over handlers accept a drop only on destination
 * mailbox or folder nodes, or on the destination grid once destinationDataGridView.Tag holds a
 * folder node. Dropped rows go to RestoreMessages, and the destination's cached messages are then
 * cleared for a reload. Dropped nodes are cloned into the target folder model and merged into the
 * destination tree. The source tree is built by a WorkloadTask with a background callback and a
 * completion callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using Valmebex.Common;
using System.Windows.Forms;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Parts.FastbackImr;
using Valmebex.Ux.Workloads.Exchange;

using Valmebex.Mapi;
using Valmebex.Model;
using Valmebex.Wmi;
using Valmebex.Models;

using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;

using Valmebex.Tasks;
using Capability.Contracts.ManagedCapacity;

using Valmebex.Ux.FastBackImr;


using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;

using Message = Valmebex.Mapi.Message;

namespace Valmebex.Ux.Views
{
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        /// <summary>
        /// 刷新目标Folder的message list
        /// </summary>
        private void DestinationRefreshNode(TreeNode node)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // While a grid-row drag is running, _bDragging is true. It is set around
                // DoDragDrop in SourceDataGridViewMouseDown, and any call made during that time
                // leaves the grid and its Tag unchanged.
                if (!_bDragging)
                {
                    if (node.Tag is IMRTreeFolder)
                    {
                        // The node goes into the grid's Tag before the folder is checked for null.
                        // DataGridViewDragOver and both drop handlers read this Tag to decide
                        // whether the grid accepts rows and which folder receives them.
                        destinationDataGridView.Tag = node;

                        MailboxFolder mbf = (node.Tag as IMRTreeFolder).Folder;
                        if (mbf != null)
                        {
                            FormatColumnHeaders(destinationDataGridView, mbf);

                            // A null Messages list makes the grid unbind and the folder be
                            // populated again. The drop handlers set Messages to null after a
                            // restore so that this branch runs on the next refresh instead of
                            // showing the old list.
                            if (mbf.Messages == null)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "Populate folder: {0}", mbf.Path);

                                destinationDataGridView.DataSource = null;
                                PopulateDestinationMailboxFolderContent(node);
                            }
                            else
                            {
                                // A new binding wrapper is built over the same cached Messages
                                // list on each refresh, with sorting on and no search filter. The
                                // selection is cleared after binding, so no row starts out
                                // selected.
                                FmBindingList<Message> messageList = new FmBindingList<Message>(mbf.Messages);
                                messageList.SortingEnabled = true;
                                messageList.SearchFilter = String.Empty;

                                destinationDataGridView.DataSource = messageList;

                                destinationDataGridView.ClearSelection();
                            }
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
        /// Adds an editable placeholder child under the selected destination node. No folder model
        /// exists until TreeAfterLabelEdit accepts a name for it.
        /// </summary>
        private void NewFolder()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                TreeNode selectNode = destinationTreeView.SelectedNode;
                if (selectNode != null && selectNode.Tag != null)
                {
                    IMRTreedata pData = selectNode.Tag as IMRTreedata;
                    // The recoverable-items prefix check applies only to folders of mailboxes
                    // whose IsPST flag is false. Because IsFolder is tested first, a selected
                    // mailbox node skips the casts and always gets the placeholder.
                    if (pData.IsFolder() &&
                        !(pData as IMRTreeFolder).Folder.Mailbox.IsPST &&
                        (pData as IMRTreeFolder).Folder.Path.StartsWith(MailDataInterface.NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX))
                    {
                        _hostControl.ShowMessageBox(FmString.Error, FmString.NotSupportTargetFolder);
                        return;
                    }

                    TreeNode nodeNewFolder = new TreeNode(FmString.NewFolder,
                                                          ImageManager.GetFastBackImrImageIndex("MailboxFolder"),
                                                          ImageManager.GetFastBackImrImageIndex("MailboxFolder"));
                    selectNode.Nodes.Add(nodeNewFolder);
                    destinationTreeView.SelectedNode = nodeNewFolder;
                    // LabelEdit is switched on only for this edit. TreeAfterLabelEdit switches it
                    // off again once an accepted name has been committed.
                    destinationTreeView.LabelEdit = true;

                    if (!nodeNewFolder.IsEditing)
                    {
                        nodeNewFolder.BeginEdit();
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
        /// Validates the edited label and, once a name is accepted, builds a folder model for the
        /// node and hands the node to CreateNewDestinationFolder. A rejected name cancels the edit
        /// and reopens it, so no folder is created until a valid name is given.
        /// </summary>
        private void TreeAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            TreeNode node = e.Node;
            string name = string.Empty;
            try
            {
                // A null Label means the edit ended without a change. In that case the node's
                // current text, at first FmString.NewFolder from NewFolder, becomes the folder
                // name.
                if (e.Label != null)
                {
                    string label = e.Label.ToString();
                    if (label.Length > 0)
                    {
                        // Names containing '@', '.', ',' or '!' are refused. For example,
                        // "Projects 2" passes, while "Projects.2" cancels the edit and reopens it
                        // on the same node.
                        if (label.IndexOfAny(new char[] { '@', '.', ',', '!' }) == -1)
                        {
                            node.EndEdit(false);
                            destinationTreeView.LabelEdit = false;
                            name = label;
                        }
                        else
                        {
                            e.CancelEdit = true;
                            node.BeginEdit();
                        }
                    }
                    else
                    {
                        e.CancelEdit = true;
                        node.BeginEdit();
                    }
                }
                else
                {
                    name = node.Text;
                }

                // name stays empty after a refused label, so the folder creation below is skipped
                // for that attempt.
                if (name.Length > 0)
                {
                    IMRTreedata pData = node.Parent.Tag as IMRTreedata;
                    Mailbox mailbox;
                    if (pData.IsFolder())
                    {
                        name = (pData as IMRTreeFolder).Folder.Path + '\u0007' + name;
                        mailbox = (pData as IMRTreeFolder).Folder.Mailbox;
                    }
                    else
                    {
                        mailbox = (pData as IMRTreeMailbox).Mailbox;
                    }
                    // The new folder is typed FbUserCreation and given an empty, non-null message
                    // list. DestinationRefreshNode therefore binds an empty grid for it instead of
                    // trying to populate it.
                    IMRTreeFolder newfolder = new IMRTreeFolder()
                    {
                        Folder = new MailboxFolder
                        {
                            Mailbox = mailbox,
                            Type = MailboxFolder.FolderType.FbUserCreation,
                            Path = name,
                            Messages = new List<Message>()    // empty now
                        }
                    };

                    // The model is associated with the node before CreateNewDestinationFolder
                    // receives that node.
                    newfolder.AssociateNode(node);
                    CreateNewDestinationFolder(node);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public void SelectListAll()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                sourceDataGridView.SelectAll();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public void ClearListAll()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                sourceDataGridView.ClearSelection();
                HandleSelectionChanged();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// HandleSelectionChanged runs on a thread-pool thread through Task.Run, not on the UI
        /// thread. The async void handler returns to the message loop at once, and an exception
        /// thrown inside the task is rethrown at the await.
        /// </summary>
        private async void SourceDataGridSelectionChanged(object sender, EventArgs e)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                Tm.TraceEnter(Tm.TraceFm);
                HandleSelectionChanged();
                Tm.TraceReturn(Tm.TraceFm);
            });
        }

        private void DestinationSelectionChanged(object sender, EventArgs e)
        {
            // Deselect selected items so that the low-level cell ui logic can work based on single item
            destinationDataGridView.ClearSelection();
        }
        /// <summary>
        /// Applies per-cell styling to rows bound to a Message. Rows bound to anything else keep
        /// their default look, and any exception marks the cell's formatting as not applied.
        /// </summary>
        private void MessageCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // conditional formatting
            try
            {
                DataGridView dgv = sender as DataGridView;
                DataGridViewRow row = dgv.Rows[e.RowIndex];
                Message messageInfo = row.DataBoundItem as Message;

                if (messageInfo != null)
                {
                    // Set bold for unread item
                    if (!messageInfo.IsRead)
                    {
                        // Each cell of an unread row gets a new Font built from its current font
                        // with Bold added to the existing style flags, so italic or underline is
                        // kept.
                        e.CellStyle.Font = new System.Drawing.Font(e.CellStyle.Font, e.CellStyle.Font.Style | FontStyle.Bold);
                        e.FormattingApplied = true;
                    }

                    // Message class indicator
                    if (e.ColumnIndex == 0)
                    {
                        // Only column 0 gets an icon, and only for the four listed message types.
                        // Other types keep their bound value. A null or empty Attachments string
                        // selects the plain letter icon, and any other text selects the attachment
                        // icon.
                        if (messageInfo.Type == Message.MessageType.FbMail ||
                            messageInfo.Type == Message.MessageType.FbCalendar ||
                            messageInfo.Type == Message.MessageType.FbTask ||
                            messageInfo.Type == Message.MessageType.Unknown)
                        {
                            if (string.IsNullOrEmpty(messageInfo.Attachments))
                            {
                                e.Value = FmImage.FbLetter.ToBitmap();
                            }
                            else
                            {
                                e.Value = FmImage.FbLetterAttachment.ToBitmap();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                e.FormattingApplied = false;
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// DragEventArgs X and Y are screen coordinates, so they are converted to the tree's client
        /// coordinates before hit testing. The result is null when no node lies under the point or
        /// when the conversion throws.
        /// </summary>
        private TreeNode GetTreeNodeUnderCursor(Point point, TreeView tv)
        {
            Tm.TraceEnter(Tm.TraceFm);
            
            TreeNode node = null;
            try
            {
                Point cp = tv.PointToClient(point);
                TreeViewHitTestInfo hitTest = tv.HitTest(cp);
                node = hitTest.Node;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            
            Tm.TraceReturn(Tm.TraceFm);

            return node;
        }

        private void SourceDataGridViewMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DataGridView.HitTestInfo hit = sourceDataGridView.HitTest(e.X, e.Y);
                if (hit.RowIndex >= 0)
                {
                    // _bDragging stays true for the whole drag, because DoDragDrop does not return
                    // until the drop completes or is cancelled. Any DestinationRefreshNode call
                    // made in between therefore does nothing. The returned effect is not used.
                    _bDragging = true;
                    DataGridViewSelectedRowCollection selectedRow = this.sourceDataGridView.SelectedRows;
                    // The data object is the grid's SelectedRows collection. DestinationDragOver,
                    // DataGridViewDragOver and both drop handlers test for this type.
                    DragDropEffects dropEffect = sourceDataGridView.DoDragDrop(selectedRow, DragDropEffects.Copy);
                    _bDragging = false;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                try
                {
                    if (sourceDataGridView.SelectedRows.Count >= 0)
                    {
                        // A right-click on a row outside the current selection replaces the
                        // selection with that single row. A right-click inside the selection
                        // leaves it as it is.
                        DataGridView.HitTestInfo hit = sourceDataGridView.HitTest(e.X, e.Y);
                        if (!sourceDataGridView.Rows[hit.RowIndex].Selected)
                        {
                            sourceDataGridView.ClearSelection();
                            sourceDataGridView.Rows[hit.RowIndex].Selected = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Starts a Copy drag only for source nodes tagged as a mailbox or a folder; other nodes,
        /// such as the database root, cannot be dragged. The TreeNode itself is the payload that
        /// DestinationDragOver and DestinationDragDrop look for.
        /// </summary>
        private void SourceItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item is TreeNode)
            {
                if (((TreeNode)e.Item).Tag is IMRTreeMailbox || ((TreeNode)e.Item).Tag is IMRTreeFolder)
                {
                    DoDragDrop(e.Item, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Shows Copy over the destination tree only when the payload is a tree node or a grid row
        /// collection and the node under the cursor is a mailbox or a folder. Empty space and other
        /// nodes show None.
        /// </summary>
        private void DestinationDragOver(object sender, DragEventArgs e)
        {
            try
            {
                TreeView tv = sender as TreeView;
                if (e.Data.GetDataPresent(typeof(TreeNode)) || e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
                {
                    TreeNode newSelected = GetTreeNodeUnderCursor(new Point(e.X, e.Y), tv);
                    if (newSelected != null)
                    {
                        if (newSelected.Tag is IMRTreeMailbox || newSelected.Tag is IMRTreeFolder)
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void DataGridViewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // The grid accepts rows only after DestinationRefreshNode has stored a folder node
                // in its Tag. Before any folder is shown, every drop on the grid is refused.
                if (destinationDataGridView.Tag == null)
                {
                    e.Effect = DragDropEffects.None;
                }
                else if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Handles drops on the destination tree. A dropped source node is copied into the folder
        /// under the cursor: temp export directories are created, folder paths are trimmed, a
        /// TargetPath is resolved, folder models are cloned into the target, the target is attached
        /// to its parent, and the tree nodes are merged and refreshed. Dropped grid rows follow the
        /// same restore flow as DataGridViewDragDrop. The node drop does nothing when no folder
        /// node lies under the cursor.
        /// </summary>
        private async void DestinationDragDrop(object sender, DragEventArgs e)
        {
            // Get target Folder
            TreeNode dropNode = GetTreeNodeUnderCursor(new Point(e.X, e.Y), sender as TreeView);
            IMRTreeFolder imrTreeFolder = (dropNode == null) ? null : (dropNode.Tag as IMRTreeFolder);
            // The subfolder key joins the target mailbox's MailboxType, its GetHashCode value and
            // a backslash with the folder path. For example, type "UserMailbox", hash 4711 and
            // path "Inbox" give "UserMailbox4711\Inbox". The key is empty when no folder is under
            // the cursor.
            string targetsubfolderPath = (imrTreeFolder == null) ? string.Empty : imrTreeFolder.Folder.Mailbox.MailboxType + imrTreeFolder.Folder.Mailbox.GetHashCode() + string.Format(@"\{0}", imrTreeFolder.Folder.Path);

            // hasPath becomes true when any subfolder read from the source mailbox has exactly the
            // target folder's path (a case-sensitive match). It later decides whether the target's
            // messages are relabelled or marked with TempExport.
            bool hasPath = false;
            if (null != imrTreeFolder && null != _mailDataInterface && null != _mailDataInterface.SourceMailbox)
            {
                List<MailboxFolder> mbfs = MailboxFolder.ReadSubFolder(_mailDataInterface.SourceMailbox);
                foreach (var item in mbfs)
                {                   
                    if (item.Path.Equals(imrTreeFolder.Folder.Path))
                    {
                        hasPath = true;
                    }
                }
            }           
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode node = (e.Data.GetData(typeof(TreeNode)) as TreeNode);
                if (imrTreeFolder != null)
                {
                    // This first temppath, the base temp export directory joined with the
                    // subfolder key, is the value the later Contains checks compare with
                    // TargetPath.
                    string temppath = GlobalNames.TempExportSubDir;
                    temppath = System.IO.Path.Combine(temppath, targetsubfolderPath);
                    MailDataInterface.CreateTempFolder(temppath);
                    
                    // Trims the prefixed segments from every folder path in the dragged subtree.
                    // The loop below does the same for the target folder and its ancestors,
                    // walking up until a Root or FbPstRoot folder or a null parent is reached.
                    RemoveTempFolderPath(node);
                    MailboxFolder imrtemppath = imrTreeFolder.Folder;
                    for (; ; )
                    {
                        if (imrtemppath.Type == MailboxFolder.FolderType.Root || imrtemppath.Type == MailboxFolder.FolderType.FbPstRoot)
                        {
                            break;
                        }
                        RemoveTempFolderPath(imrtemppath);
                        RemoveTempFolderPath(imrtemppath);

                        imrtemppath = imrtemppath.ParentFolder as MailboxFolder;
                        if (null == imrtemppath)
                        {
                            break;
                        }
                    }
                    // A mailbox payload clones all of its folders into the target mailbox's
                    // Folders list. A folder payload first resolves the target folder's TargetPath
                    // and then clones its subfolders into the target folder. Any other payload
                    // ends the drop here.
                    if (node.Tag is IMRTreeMailbox)
                    {
                        Mailbox targetMailbox = imrTreeFolder.Folder.Mailbox;
                        // When TargetPath does not yet contain the base temp path, a directory is
                        // created for each entry of TempExportSubDirArray, as TargetPath plus the
                        // entry, joined with the subfolder key. TargetPath is then replaced by the
                        // last directory built.
                        if (!targetMailbox.TargetPath.Contains(temppath))
                        {
                            foreach (var item in GlobalNames.TempExportSubDirArray)
                            {
                                temppath = targetMailbox.TargetPath + item;
                                temppath = System.IO.Path.Combine(temppath, targetsubfolderPath);
                                MailDataInterface.CreateTempFolder(temppath);
                            }
                            targetMailbox.TargetPath = temppath;
                        }
                        CopySubFolders(node, ref targetMailbox.Folders);
                    }
                    else if (node.Tag is IMRTreeFolder)
                    {
                        // Index target paths are resolved only when the target mailbox's server
                        // supports them. If it does not, the TargetPath already on the folder is
                        // used as it is.
                        if (MailData.GetMailData().SupportIndexTargetPath(imrTreeFolder.Folder.Mailbox.Rdb.ServerName))
                        {
                            // When Iis_Check equals "true", ignoring case, a folder without a
                            // TargetPath falls back to a root value from GlobalCache. A folder
                            // that has a TargetPath keeps it.
                            if (GlobalCache.Iis_Check.Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                if (null != (imrTreeFolder.Folder as MailboxFolder).TargetPath)
                                {
                                    (imrTreeFolder.Folder as MailboxFolder).TargetPath = (imrTreeFolder.Folder as MailboxFolder).TargetPath;
                                }
                                else
                                {
                                    (imrTreeFolder.Folder as MailboxFolder).TargetPath = GlobalCache.MsExchangeSearch_Root;
                                }
                            }
                            else
                            {
                                MailboxFolder tempFolder = imrTreeFolder.Folder;
                                // Walks from the target folder up the ParentFolder chain. For each
                                // Search-type folder found, its TargetPath is copied to its
                                // IndexFolder and to the target folder. Since the walk goes up to
                                // the top, the highest Search ancestor is assigned last and wins.
                                for (; ; )
                                {
                                    if (tempFolder.Type == MailboxFolder.FolderType.Search)
                                    {
                                        (imrTreeFolder.Folder as MailboxFolder).TargetPath = (tempFolder.IndexFolder as MailboxFolder).TargetPath = (tempFolder as MailboxFolder).TargetPath;
                                    }
                                    if (null != tempFolder.ParentFolder)
                                    {
                                        tempFolder = (tempFolder.ParentFolder as MailboxFolder);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // Without a TargetPath, a dragged folder that has no child nodes stops the
                        // drop with a message box. A folder with children goes on to have them
                        // cloned.
                        if (!string.IsNullOrEmpty((imrTreeFolder.Folder as MailboxFolder).TargetPath))
                        {
                            if (!(imrTreeFolder.Folder as MailboxFolder).TargetPath.Contains(temppath))
                            {
                                // Same directory creation as the mailbox case: one directory per
                                // TempExportSubDirArray entry under the folder's TargetPath, with
                                // TargetPath ending as the last one built.
                                foreach (var item in GlobalNames.TempExportSubDirArray)
                                {
                                    temppath = (imrTreeFolder.Folder as MailboxFolder).TargetPath + item;
                                    temppath = System.IO.Path.Combine(temppath, targetsubfolderPath);
                                    MailDataInterface.CreateTempFolder(temppath);
                                }
                                (imrTreeFolder.Folder as MailboxFolder).TargetPath = temppath;
                            }
                            // The target folder gets Label 1. label2 starts at the dragged node's
                            // child count, drops by one when the target node shows the Mailbox
                            // image, and then adds 1 plus the child count of each ancestor.
                            // Example: 3 dragged children, a parent with 4 children and a root
                            // with 1 child give 3 + 5 + 2 = 10.
                            int label = 1;
                            imrTreeFolder.Folder.Label = label;
                            TreeNode temp = (e.Data.GetData(typeof(TreeNode)) as TreeNode);
                            int label2 = temp.Nodes.Count;
                            TreeNode parentNode = imrTreeFolder.TreeNode.Parent;
                            if (imrTreeFolder.TreeNode.ImageIndex == ImageManager.GetFastBackImrImageIndex("Mailbox") &&
                                        imrTreeFolder.TreeNode.SelectedImageIndex == ImageManager.GetFastBackImrImageIndex("Mailbox"))
                            {
                                label2 = label2 - 1;
                            }
                            while (null != parentNode)
                            {
                                label2 = label2 + 1 + parentNode.Nodes.Count;
                                parentNode = parentNode.Parent;
                            }
                            // When the target path exists in the source mailbox, every cached
                            // message of the target folder gets label2. Otherwise, and only when
                            // the dragged node has no children, each cached message's TempExport
                            // is set to the message itself.
                            if (hasPath)
                            {
                                if (imrTreeFolder.Folder.Messages != null)
                                {
                                    foreach (Message item in imrTreeFolder.Folder.Messages)
                                    {
                                        item.Label = label2;
                                    }
                                }
                            }
                            else
                            {
                                if (temp.Nodes.Count == 0)
                                {
                                    if (imrTreeFolder.Folder.Messages != null)
                                    {
                                        foreach (Message item in imrTreeFolder.Folder.Messages)
                                        {
                                            item.TempExport = item;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (node.Nodes.Count == 0)
                            {
                                MessageBox.Show("Restore Path is wrong");
                                return;

                            }
                        }
                        // Clones are appended to the target folder's own Folders list, and the
                        // dragged nodes' Tags are replaced by the clones.
                        CopySubFolders(node, ref (imrTreeFolder.Folder as MailboxFolder).Folders);
                    }
                    else
                    {
                        return;
                    }

                    // A target with a ParentFolder is added to that parent's Folders list. A
                    // top-level target is instead checked against the mailbox's Folders list
                    // below.
                    if (null != (imrTreeFolder.Folder as MailboxFolder).ParentFolder)
                    {
                        ((imrTreeFolder.Folder as MailboxFolder).ParentFolder as MailboxFolder).Folders.Add(imrTreeFolder.Folder as MailboxFolder);
                    }
                    else
                    {
                        if (null != imrTreeFolder.Folder.Mailbox.Folders)
                        {
                            // hasValue turns true for any non-Root folder whose node Tag is not
                            // the dragged node's Tag. The target is added to the mailbox's Folders
                            // only when no such folder is found.
                            bool hasValue = false;
                            foreach (MailboxFolder tempfolder in imrTreeFolder.Folder.Mailbox.Folders)
                            {
                                if (!object.ReferenceEquals(node.Tag, tempfolder.TreeNode.Tag))
                                {
                                    if (tempfolder.Type != MailboxFolder.FolderType.Root)
                                    {
                                        hasValue = true;
                                    }
                                }

                            }
                            if (!hasValue)
                            {
                                imrTreeFolder.Folder.Mailbox.Folders.Add(imrTreeFolder.Folder);
                            }
                        }
                        else
                        {
                            // A mailbox with no Folders list gets a new Root folder that takes the
                            // target's path and refers to the same Messages and Folders lists.
                            // This Root becomes the mailbox's only folder.
                            MailboxFolder folder = new MailboxFolder();
                            folder.Type = MailboxFolder.FolderType.Root;
                            folder.Path = imrTreeFolder.Folder.Path;
                            if (imrTreeFolder.Folder.Messages != null)
                            {
                                folder.Messages = imrTreeFolder.Folder.Messages;
                            }                           
                            if (imrTreeFolder.Folder.Folders != null)
                            {
                                folder.Folders = imrTreeFolder.Folder.Folders;
                            }
                            imrTreeFolder.Folder.Mailbox.Folders = new List<MailboxFolder> { folder };
                        }
                    }

                    // The dragged node is merged into the target node's children by
                    // case-insensitive name. The mailbox passed to Folders.AllFolders is taken
                    // from the node selected in the source tree, which must carry a folder tag.
                    AddSubFolders(imrTreeFolder.TreeNode, node);                    
                    Mailbox mailbox = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder.Mailbox;

                    Folders.AllFolders(mailbox.Folders, imrTreeFolder.Folder);



                    // For a mailbox payload, the target takes the source mailbox's Folders list
                    // only when it has none of its own.
                    if (node.Tag is IMRTreeMailbox)
                    {
                        if (null == (imrTreeFolder.Folder as MailboxFolder).Folders)
                        {
                            (imrTreeFolder.Folder as MailboxFolder).Folders = (node.Tag as IMRTreeMailbox).Mailbox.Folders;
                        }
                    }
                    if (node.Tag is IMRTreeFolder)
                    {
                        // A top-level target looks for its parent among the children of the source
                        // mailbox's first folder. When the target mailbox has no TargetPath, the
                        // match is by Guid; otherwise it is by path, ignoring case. The first
                        // match becomes ParentFolder. With no match, the target takes the dragged
                        // folder's Folders list.
                        if (null == imrTreeFolder.Folder.ParentFolder)
                        {
                            foreach (MailboxFolder item in mailbox.Folders[0].Folders)
                            {
                                if (null == imrTreeFolder.Folder.Mailbox.TargetPath)
                                {
                                    if (item.Guid == (node.Tag as IMRTreeFolder).Folder.Guid)
                                    {
                                        imrTreeFolder.Folder.ParentFolder = item;
                                        break;
                                    }
                                }
                                else if (item.Path.Equals((node.Tag as IMRTreeFolder).Folder.Path, StringComparison.OrdinalIgnoreCase))
                                {
                                    imrTreeFolder.Folder.ParentFolder = item;
                                    break;
                                }
                            }
                            if (null == imrTreeFolder.Folder.ParentFolder)
                            {
                                (imrTreeFolder.Folder as MailboxFolder).Folders = (node.Tag as IMRTreeFolder).Folder.Folders;
                            }
                        }
                    }


                    // The node under the drop point is found again and selected before the dragged
                    // node is detached and the grid is refreshed for the first node under the
                    // destination root.
                    TreeView ptv = sender as TreeView;
                    Point p = new Point(e.X, e.Y);
                    TreeNode targetNode;
                    targetNode = GetTreeNodeUnderCursor(p, ptv);
                    if (targetNode != null)
                    {
                        ptv.SelectedNode = targetNode;
                    }

                    node.Remove();


                    DestinationRefreshNode((ptv.Nodes[0].Nodes[0]));

                    node.Remove();

                    DestinationRefreshNode((ptv.Nodes[0].Nodes[0]));
                }
            }
            else if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
            {
                // Messages drag-drop between two data grid views is only allowed at folder(table list) level on destination
                // therefore drag-drop only happens when there is no searching filter enabled
                if (destinationDataGridView.Tag == null)
                {
                    // incorrect target node
                }
                else
                {
                    // This branch follows DataGridViewDragDrop. The receiving folder comes from
                    // destinationDataGridView.Tag, the node last shown by DestinationRefreshNode,
                    // not from the tree node under the cursor.
                    Tm.TraceEnter(Tm.TraceFm);

                    // Check if workload is busy
                    if (IsMailDataInterfaceBusy())
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                        Tm.TraceReturn(Tm.TraceFm);

                        // Even when busy, the actions are refreshed for the current selection.
                        RefreshSelectionActions();
                        return;
                    }

                    try
                    {
                        // Get target node
                        TreeNode destNodeTemp = destinationDataGridView.Tag as TreeNode;
                        if (destNodeTemp != null)
                        {
                            if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
                            {
                                MailboxFolder destMbFolder = (destNodeTemp.Tag as IMRTreeFolder).Folder;

                                // 检查无效migration任务目标文件夹
                                // Target must not be under %SystemRoot%\Non_IPM_Recoverable_Items folder for mailbox, and \Non_IPM_Recoverable_Items folder for PST
                                if (destMbFolder != null)
                                {
                                    if (!destMbFolder.Mailbox.IsPST && destMbFolder.Path.StartsWith(MailDataInterface.NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX))
                                    {
                                        // Pop-up warning message
                                        _hostControl.ShowMessageBox(FmString.Error, FmString.NotSupportTargetFolder);
                                        return;
                                    }
                                }

                                // Get selected source items
                                DataGridViewSelectedRowCollection dataGridViewSelectedRows = e.Data.GetData(typeof(DataGridViewSelectedRowCollection)) as DataGridViewSelectedRowCollection;
                                // A drop carrying no selected rows does nothing beyond the trace
                                // calls.
                                if (dataGridViewSelectedRows.Count > 0)
                                {
                                    List<Message> MessageList = new List<Message>();
                                    Message messageInfo = null;

                                    for (int i = 0; i < dataGridViewSelectedRows.Count; i++)
                                    {
                                        messageInfo = dataGridViewSelectedRows[i].DataBoundItem as Message;
                                        MessageList.Add(messageInfo);
                                    }

                                    // For drag and drop operation, the source folder is the one specified in the sourceTreeView, not by the selection in dataGridView
                                    // Because the selection cannot be cleared by program when there is folder search filter, the message folder info will not be accurate
                                    //     if selection was inverted to include a few other items by accident                                   
                                    if (destMbFolder != null)
                                    {
                                        MailboxFolder sourceMbFolder = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder;
                                        Mailbox sourceMailbox = sourceMbFolder.Mailbox;
                                        Mailbox destMailbox = destMbFolder.Mailbox;
                                        RestoreMessages(sourceMailbox, sourceMbFolder, destMailbox, destMbFolder, MessageList);

                                        // Clearing the cached list makes the next
                                        // DestinationRefreshNode repopulate the folder.
                                        // refreshTimer carries the destination node in its Tag
                                        // when it starts.
                                        if (destMbFolder.Messages != null)
                                        {
                                            destMbFolder.Messages = null;
                                        }
                                        refreshTimer.Enabled = true;
                                        refreshTimer.Tag = destNodeTemp;
                                        refreshTimer.Start();
                                    }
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
            }
        }

        /// <summary>
        /// Visits the node and all of its descendants depth-first. Nodes whose Tag is not a folder
        /// are left unchanged, but their children are still visited.
        /// </summary>
        private void RemoveTempFolderPath(TreeNode node)
        {
            if (node.Tag is IMRTreeFolder)
            {
                MailboxFolder mbf = (node.Tag as IMRTreeFolder).Folder;
                RemoveTempFolderPath(mbf);
            }
            foreach (TreeNode item in node.Nodes)
            {
                RemoveTempFolderPath(item);
            }
        }

        private static void RemoveTempFolderPath(MailboxFolder folder)
        {           
            if (folder.Path.StartsWith("TSMRSG") ||
                folder.Path.StartsWith("TSMRDB"))
            {
                int key = folder.Path.IndexOf('\u0007');
                key = folder.Path.IndexOf('\u0007', key + 1);
                if (key > 0)
                {
                    folder.Path = folder.Path.Substring(key + 1);
                }
            }
        }
        /// <summary>
        /// Merges a dragged folder node into target's children. A child whose upper-cased text
        /// equals the dragged node's text takes over the dragged node's Tag, and the dragged
        /// children are merged into that child recursively. With no match, the dragged node itself
        /// is added. Nodes that are not folders are ignored.
        /// </summary>
        private void AddSubFolders(TreeNode target, TreeNode node)
        {
            try
            {

                IMRTreedata imp = (node.Tag as IMRTreedata);
                if (imp.IsFolder())
                {
                    IMRTreeFolder mbfolder = (imp as IMRTreeFolder);
                    MailboxFolder xmlFolder = mbfolder.Folder;
                    // The dragged folder's cached message list is set to null, so the folder is
                    // populated again the next time DestinationRefreshNode shows it.
                    xmlFolder.Messages = null;

                    bool isExisting = false;
                    foreach (TreeNode subNode in target.Nodes)
                    {
                        // Example: when target already has "Inbox" and the dragged node is "INBOX"
                        // with a child "Old", the existing "Inbox" gets the dragged Tag and "Old"
                        // is merged beneath it.
                        if (subNode.Text.ToUpper().CompareTo(node.Text.ToUpper()) == 0)
                        {
                            isExisting = true;
                            subNode.Tag = node.Tag;
                            target = subNode;
                            break;
                        }
                    }

                    if (isExisting)
                    {
                        foreach (TreeNode subNode in node.Nodes)
                        {
                            AddSubFolders(target, subNode);
                        }
                    }
                    else
                    {
                        target.Nodes.Add(node);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Walks all descendants depth-first. Each folder node's model is cloned and appended to
        /// the single list passed in, whatever its depth, so nested folders are flattened into that
        /// list. Each node's Tag is replaced by a new IMRTreeFolder that wraps the clone and points
        /// back to the node.
        /// </summary>
        private void CopySubFolders(TreeNode node, ref List<MailboxFolder> folders)
        {
            try
            {
                foreach (TreeNode subnode in node.Nodes)
                {
                    IMRTreedata pData = subnode.Tag as IMRTreedata;
                    if (pData.IsFolder())
                    {
                        MailboxFolder mbf = (pData as IMRTreeFolder).Folder;
                        MailboxFolder newmbf = (MailboxFolder)mbf.Clone();
                        subnode.Tag = new IMRTreeFolder()
                        {
                            Folder = newmbf,
                            TreeNode = subnode
                        };
                        // Folders whose CanBeCopied returns false are kept as user-created
                        // folders, retyped FbUserCreation with the plain folder icon, rather than
                        // being left out.
                        if (!mbf.CanBeCopied())
                        {
                            newmbf.Type = MailboxFolder.FolderType.FbUserCreation;
                            subnode.ImageIndex = ImageManager.GetFastBackImrImageIndex("MailboxFolder");
                            subnode.SelectedImageIndex = ImageManager.GetFastBackImrImageIndex("MailboxFolder");
                        }
                        folders.Add(newmbf);
                    }

                    CopySubFolders(subnode, ref folders);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Restores rows dropped on the destination grid into the folder shown there. While the
        /// workload is busy the drop is ignored, but the selection actions are still refreshed. The
        /// recoverable-items target check and the source folder lookup match the row branch of
        /// DestinationDragDrop.
        /// </summary>
        private void DataGridViewDragDrop(object sender, DragEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Check if workload is busy
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);

                // Even when busy, the actions are refreshed for the current selection.
                RefreshSelectionActions();
                return;
            }

            try
            {
                // Get target node
                TreeNode destNodeTemp = destinationDataGridView.Tag as TreeNode;
                if (destNodeTemp != null)
                {
                    if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
                    {
                        // DestinationRefreshNode sets this Tag only for nodes whose Tag is an
                        // IMRTreeFolder, so this cast holds for nodes stored there.
                        MailboxFolder destMbFolder = (destNodeTemp.Tag as IMRTreeFolder).Folder;

                        // 检查无效migration任务目标文件夹
                        // Target must not be under %SystemRoot%\Non_IPM_Recoverable_Items folder for mailbox, and \Non_IPM_Recoverable_Items folder for PST
                        if (destMbFolder != null)
                        {
                            if (!destMbFolder.Mailbox.IsPST && destMbFolder.Path.StartsWith(MailDataInterface.NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX))
                            {
                                // Pop-up warning message
                                _hostControl.ShowMessageBox(FmString.Error, FmString.NotSupportTargetFolder);
                                return;
                            }
                        }

                        // Get selected source items
                        DataGridViewSelectedRowCollection dataGridViewSelectedRows = e.Data.GetData(typeof(DataGridViewSelectedRowCollection)) as DataGridViewSelectedRowCollection;
                        if (dataGridViewSelectedRows.Count > 0)
                        {
                            List<Message> MessageList = new List<Message>();
                            Message messageInfo = null;

                            for (int i = 0; i < dataGridViewSelectedRows.Count; i++)
                            {
                                // A row not bound to a Message adds a null entry to the list
                                // passed to RestoreMessages.
                                messageInfo = dataGridViewSelectedRows[i].DataBoundItem as Message;
                                MessageList.Add(messageInfo);
                            }

                            // For drag and drop operation, the source folder is the one specified in the sourceTreeView, not by the selection in dataGridView
                            // Because the selection cannot be cleared by program when there is folder search filter, the message folder info will not be accurate
                            //     if selection was inverted to include a few other items by accident                                   
                            if (destMbFolder != null)
                            {
                                MailboxFolder sourceMbFolder = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder;
                                Mailbox sourceMailbox = sourceMbFolder.Mailbox;
                                Mailbox destMailbox = destMbFolder.Mailbox;
                                RestoreMessages(sourceMailbox, sourceMbFolder, destMailbox, destMbFolder, MessageList);

                                // don't pupulate old message list
                                // Clear data (in memory) to force data re-populate
                                destMbFolder.Messages = null;
                                // The destination node travels in refreshTimer.Tag when the timer
                                // starts, after the cached list has been set to null.
                                refreshTimer.Enabled = true;
                                refreshTimer.Tag = destNodeTemp;
                                refreshTimer.Start();
                            }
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
        /// Background callback of the GetSourceMailboxes task. It resets the context's status and
        /// start time, gets the database name from the capability manager and, when that name is
        /// not blank, registers the database in _sourceData with a fresh mailbox list holding every
        /// mailbox returned by _mailDataInterface. EndTime is set even after an exception, and the
        /// same task is returned.
        /// </summary>
        public WorkloadTask PopulateSourceTreeBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcData excData = task.MyData as ExcData;
            IExcContext excContext = excData.Context;
            excContext.Status = new ExcStatus();
            excContext.StartTime = DateTime.Now;

            try
            {
                DisableRDBActions(true);

                ICapabilityManagerExc manager = CapabilityManagerExcFactory.Create(null);

                string rdbName = manager.getRDBName(excContext);

                if (!string.IsNullOrWhiteSpace(rdbName))
                {
                    // enumerate mailboxes
                    IMRTreeRDB indexRDB = _sourceData.AddRDB(rdbName);
                    indexRDB.ResetMailboxList();
                    List<Mailbox> mailboxList = _mailDataInterface.GetMailBoxes();

                    mailboxList.ForEach(mailbox =>
                    {
                        // Each mailbox is added with IsPopulated set to false, so its folders
                        // still have to be loaded after the tree is built.
                        mailbox.IsPopulated = false;
                        indexRDB.AddMailbox(mailbox);
                    });
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            excContext.EndTime = DateTime.Now;
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Completion callback that rebuilds sourceTreeView from the mounted database in
        /// _sourceData. With no mounted database, the database is removed through the capability
        /// manager. updateCursor(false) here ends the busy cursor that PopulateSourceTree turned
        /// on.
        /// </summary>
        public WorkloadTask PopulateSourceTreeBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcData excData = task.MyData as ExcData;
            IExcContext excContext = excData.Context;

            try
            {
                IMRTreeRDB indexRDB = _sourceData.MountedRDB();
                if (indexRDB != null)
                {
                    sourceTreeView.Nodes.Clear();

                    // A mounted database with zero mailboxes gets only a root showing
                    // FmString.NoMailboxesFound.
                    if (indexRDB.MailboxNumber == 0)
                    {
                        SetTreeRoot("Source", FmString.NoMailboxesFound);
                    }
                    else
                    {
                        // The root text is "Source(" plus the database name plus ")", for example
                        // "Source(RDB01)" for a database named RDB01.
                        TreeNode nodeData = new TreeNode(string.Format("{0}({1})", "Source", indexRDB.Name),
                                                         ImageManager.GetFastBackImrImageIndex("Database"),
                                                         ImageManager.GetFastBackImrImageIndex("Database"));
                        indexRDB.AssociateNode(nodeData);
                        sourceTreeView.Nodes.Add(nodeData);
                        foreach (IMRTreeMailbox item in indexRDB.MailboxList)
                        {
                            Mailbox mailbox = item.Mailbox;
                            TreeNode mailboxNode = new TreeNode(
                                            (String.IsNullOrEmpty(mailbox.Alias)) ? mailbox.DisplayName : mailbox.Alias);
                            mailboxNode.ToolTipText = string.Format(FmString.MailboxRestoreBrowserMBTooltip,
                                                                  (String.IsNullOrEmpty(mailbox.Guid)) ? FmString.NA : mailbox.Guid,
                                                                  mailbox.MailboxType);
                            // The icon is chosen by a case-sensitive comparison of MailboxType.
                            // Any type other than the two named here, including null, gets the
                            // plain Mailbox icon.
                            if (string.Compare(mailbox.MailboxType, "PublicFolderMailbox") == 0)
                            {
                                mailboxNode.ImageIndex = ImageManager.GetFastBackImrImageIndex("PublicFolderMailbox");
                                mailboxNode.SelectedImageIndex = ImageManager.GetFastBackImrImageIndex("PublicFolderMailbox");
                            }
                            else if (string.Compare(mailbox.MailboxType, "ArchiveMailbox") == 0)
                            {
                                mailboxNode.ImageIndex = ImageManager.GetFastBackImrImageIndex("ArchiveMailbox");
                                mailboxNode.SelectedImageIndex = ImageManager.GetFastBackImrImageIndex("ArchiveMailbox");
                            }
                            else
                            {
                                mailboxNode.ImageIndex = ImageManager.GetFastBackImrImageIndex("Mailbox");
                                mailboxNode.SelectedImageIndex = ImageManager.GetFastBackImrImageIndex("Mailbox");
                            }
                            nodeData.Nodes.Add(mailboxNode);
                            item.AssociateNode(mailboxNode);
                        }
                    }
                }
                else
                {
                    ICapabilityManagerExc manager = CapabilityManagerExcFactory.Create(null);
                    manager.removeRDB(true, excContext);
                }

                updateCursor(false);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Expansion happens after the try block, whichever branch ran. Mailbox nodes are also
            // expanded only when Filter is not null.
            sourceTreeView.Nodes[0].Expand();
            if (sourceTreeView.Nodes[0].Nodes != null && Filter != null)
            {
                foreach (TreeNode node in sourceTreeView.Nodes[0].Nodes)
                {
                    node.Expand();
                }
            }

            RefreshActions();
            UpdateTaskStatusFields(task);

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        public void PopulateSourceTreeUpdateUI(WorkloadTask task)
        {
            // Nothing to do as the caller already set the tree ui
        }

        /// <summary>
        /// Populate the source tree structure
        /// </summary>
        private void PopulateSourceTree(Mailbox focusedMailbox)
        {
            // Clears the source grid and preview, then submits the GetSourceMailboxes task, whose
            // callbacks fill the source tree. When the focused mailbox is a user mailbox, its
            // folders are listed straight away. Otherwise the mailbox history item is loaded,
            // unless _getHistoryFromDialog is set.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Clear and disable source mailbox folder list
                this.sourceDataGridView.Rows.Clear();
                publicFolderBrowserLabel.Visible = false;

                ClearPreviewPanel();

                // Launch workload task
                IExcContext context = new ExcContext();
                SetDefaultContextValue(ref context);

                ExcData excData = new ExcData
                {
                    Context = context,
                };

                IComputer iComp = ScopeNodeManager.GetIComputer(_hostControl.MyComputerScopeNode);
                if (excData != null && iComp != null)
                {
                    // NodeInstanceId is set only when the host's computer scope node resolves to
                    // an IComputer; otherwise it keeps its default value.
                    excData.NodeInstanceId = iComp.NodeInstanceId;
                }

                WorkloadTask task = new WorkloadTask
                    {
                        Name = "GetSourceMailboxes",
                        MyData = excData,
                        Description = FmString.ObtainSourceMailboxes,
                        BackgroundWork = PopulateSourceTreeBackgroundWork,
                        UpdateUI = PopulateSourceTreeUpdateUI,
                        BackgroundWorkComplete = PopulateSourceTreeBackgroundWorkComplete
                    };
                WorkloadTaskManager.SubmitTask(task);

                // The "UserMailbox" and "PublicFolderMailbox" comparisons ignore case.
                // _getHistoryFromDialog is reset after the check, so it suppresses the history
                // lookup for one call only.
                if (focusedMailbox != null && String.Compare(focusedMailbox.MailboxType, "UserMailbox", true) == 0)
                {
                    PopulateMailboxFoldersList("Source", focusedMailbox, null);
                }
                else if (!_getHistoryFromDialog)
                {
                    GetMailboxHistoryItem();
                }

                _getHistoryFromDialog = false;

                if (focusedMailbox != null && String.Compare(focusedMailbox.MailboxType, "PublicFolderMailbox", true) == 0)
                {
                    publicFolderBrowserLabel.Visible = true;
                }

                // Turns on the busy cursor. It stays on until
                // PopulateSourceTreeBackgroundWorkComplete calls updateCursor(false).
                updateCursor(true);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Populate the destination tree structure
        /// </summary>
        private void PopulateDestinationTree(Mailbox focusedMailbox, string focusedFolderPath = null)
        {
            // Rebuilds the destination tree as one "Destination" root holding a single node for
            // focusedMailbox, then lists that mailbox's folders with focusedFolderPath as the
            // folder to focus. The mailbox node shows the Alias, or the PstPath when the Alias is
            // null; an empty Alias is shown as it is. A null focusedMailbox throws at the Alias
            // read, and that exception is traced, leaving only the root node.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Clear and disable destination mailbox folder list
                // Init mailbox list
                destinationTreeView.Nodes.Clear();
                // The mailbox list in _destData is reset together with the tree, so the model
                // holds only the mailbox added below.
                _destData.ResetMailboxList();

                // Add RDB root node
                TreeNode nodeImrRoot = new TreeNode("Destination",
                                                    ImageManager.GetFastBackImrImageIndex("Database"),
                                                    ImageManager.GetFastBackImrImageIndex("Database"));
                destinationTreeView.Nodes.Add(nodeImrRoot);
                _destData.AssociateNode(nodeImrRoot);

                // Add target mailbox node
                TreeNode nodeMailbox = new TreeNode((focusedMailbox.Alias == null) ? focusedMailbox.PstPath : focusedMailbox.Alias,
                                                     ImageManager.GetFastBackImrImageIndex("Mailbox"),
                                                     ImageManager.GetFastBackImrImageIndex("Mailbox"));
                IMRTreeMailbox imrmbxTemp = _destData.AddMailbox(focusedMailbox);
                imrmbxTemp.AssociateNode(nodeMailbox);
                nodeImrRoot.Nodes.Add(nodeMailbox);

                // Populate mailbox folders 
                PopulateMailboxFoldersList("Destination", focusedMailbox, focusedFolderPath);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
