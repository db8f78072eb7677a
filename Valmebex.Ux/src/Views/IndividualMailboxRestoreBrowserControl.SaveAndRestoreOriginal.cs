/*
 * Handles the browser's actions for saving message content and attachments to files and for
 * restoring a backed-up mailbox, folder or messages to the original mailbox. Each action reads its
 * target from the selected tree node and the selected grid rows, and sends the slow mail data
 * interface calls through Task.Run and awaits them, so the UI thread stays responsive. The three
 * methods that begin with a busy check leave before doing any work when the data interface is
 * busy. Save dialogs are shown through the snap-in's MMC console, and the chosen path is passed to
 * the data interface. The two restore methods build a cloned destination mailbox with InRDB set to
 * false and pass it on to RestoreFolders or RestoreMessages.
 */
using Task = System.Threading.Tasks.Task;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using Microsoft.ManagementConsole;

using Valmebex.Diagnostics.Tracing;

using Valmebex.Common;
using Valmebex.Mapi;
using Valmebex.Xml;
using Valmebex.Models;
using Valmebex.Resources.Images;

using Valmebex.Ux.Common;
using Valmebex.Ux.Parts;
using Valmebex.Ux.Parts.FastbackImr;

namespace Valmebex.Ux.Views
{
    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        private void saveMessageContentMenuItem_Click(object sender, EventArgs e)
        {
#pragma warning disable 4014
            async_saveMessageContentMenuItem_Click();
#pragma warning restore 4014
        }

        /// <summary>
        /// Saves the content of one selected message to a file the user chooses. Nothing happens
        /// unless exactly one row is selected and its bound item is a Mail, Meeting or Documents
        /// message. If the user cancels the save dialog, the view and cursor are never changed, so
        /// nothing needs restoring.
        /// </summary>
        private async Task async_saveMessageContentMenuItem_Click()
        {
            Tm.TraceEnter(Tm.TraceFm);

            //
            // Refresh actions and exit quickly if workload may become busy
            // during this operation
            //
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm,
                                    "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                // The busy check comes before the try and before the view is disabled, so only the
                // selection actions need refreshing here.
                RefreshSelectionActions();
                return;
            }

            try
            {
                if (sourceDataGridView.SelectedRows.Count == 1)
                {
                    DataGridViewRow gridViewRow = sourceDataGridView.SelectedRows[0];
                    Mapi.Message    message     = gridViewRow.DataBoundItem as Mapi.Message;

                    if (message != null &&
                        ((message.Type == Mapi.Message.MessageType.Mail) ||
                         (message.Type == Mapi.Message.MessageType.Meeting) ||
                         (message.Type == Mapi.Message.MessageType.Documents)))
                    {
                        // Worked cases: an Html body gives "htm", an Rtf body gives "rtf" and any
                        // other body type keeps "txt". If the message has attachments and the user
                        // answers Yes, the result becomes "eml" whatever the body type.
                        string extension = "txt";
                        bool deleteFile = false;

                        if (message.ContentType == Mapi.Message.BodyType.Html)
                        {
                            extension = "htm";
                        }
                        else if (message.ContentType == Mapi.Message.BodyType.Rtf)
                        {
                            extension = "rtf";
                        }

                        // Attachments is a string here, and any non-empty value counts as having
                        // attachments. The question is shown with no owner window.
                        if (!string.IsNullOrEmpty(message.Attachments))
                        {
                            DialogResult result = MessageHandler.DisplayQuestionYesNo(Resources.Messages.FmString.SaveAttachmentsQuestion, (IWin32Window)null);

                            if (result == DialogResult.Yes)
                            {
                                extension = "eml";
                                // In this method, deleteFile only selects the branch below that
                                // loads the body from the mailbox before saving. No file is
                                // deleted here.
                                deleteFile = true;
                            }
                        }

                        //
                        // Use a SaveFileDialog span the dialog where you can choose 
                        // a file filter, the directory to which to save the content and
                        // finally the file name and extension
                        //
                        SaveFileDialog saveFileDialog = new SaveFileDialog();

                        saveFileDialog.FileName = "message." + extension;
                        // For "htm" this gives the default name "message.htm" and the filter "htm
                        // files (*.htm)|*.htm|All files (*.*)|*.*".
                        saveFileDialog.Filter = extension + " files (*." + extension + ")|*." + extension + "|" + "All files (*.*)|*.*";
                        saveFileDialog.FilterIndex = 0;
                        saveFileDialog.RestoreDirectory = true;

                        // The dialog is shown through the snap-in's console, not directly, so the
                        // console owns it as a modal dialog.
                        DialogResult dialogResult = ((ExtensibleComputerSnapIn)this._formView.ScopeNode.SnapIn).Console.ShowDialog(saveFileDialog);

                        if (dialogResult == DialogResult.OK)
                        {
                            string filePath = saveFileDialog.FileName;

                            updateCursor(true);
                            // The view is disabled while the background save runs so that no other
                            // action can start on the same data interface; it is enabled again
                            // after both awaits finish, or when the save fails.
                            enableAndDisableView(false);

                            // For the eml choice, the two background calls run one after the
                            // other. The save starts only after PopulateMessageBodyValue has
                            // finished for this mailbox, folder and message.
                            if (deleteFile)
                            {
                                //
                                // Encapsulate the access to the mailbox which is first
                                // read from the backup database into the statements
                                //
                                Mapi.Mailbox mailbox = null;
                                Mapi.MailboxFolder folder = null;

                                {
                                    TreeNode node;

                                    // The mailbox and folder come from the selected tree node, not
                                    // from the message row.
                                    node = this.sourceTreeView.SelectedNode;

                                    // Assumes the selected tree node is a folder, because messages
                                    // are listed only under folders; a null here throws and ends
                                    // in the trace handler, which enables the view again.
                                    IMRTreeFolder folderTreeData = node.Tag as IMRTreeFolder;

                                    folder = folderTreeData.Folder;
                                    mailbox = folder.Mailbox;
                                }

                                await Task.Run(() => this._mailDataInterface.PopulateMessageBodyValue(mailbox, folder, message));
                                bool status = await Task.Run(() => this._mailDataInterface.SaveMessageContent(message, filePath));

                                // A false status is reported in a message box. The view and cursor
                                // are still restored below.
                                if (!status)
                                {
                                    this._hostControl.ShowMessageBox("Save Message Content Failed", "Saving message content failed.");
                                }
                            }
                            else if (message.Content != null)
                            {
                                // Without the eml choice, the save runs only when Content is
                                // already loaded. A message whose Content is null is skipped with
                                // no notice to the user.
                                bool status = await Task.Run(() => this._mailDataInterface.SaveMessageContent(message, filePath));

                                if (!status)
                                {
                                    this._hostControl.ShowMessageBox("Save Message Content Failed", "Saving message content failed.");
                                }
                            }

                            // Reached after either branch, or when neither branch applies, so
                            // every path that passed the dialog's OK without throwing restores the
                            // view and cursor.
                            enableAndDisableView(true);
                            updateCursor(false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the tree lookup or from the awaited tasks land here. The view
                // and cursor are restored even when the exception came before they were changed.
                Tm.TraceException(Tm.TraceFm, exception);
                enableAndDisableView(true);
                updateCursor(false);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return;
        }

        /// <summary>
        /// Restores the selected mailbox or folder to the original mailbox. For a mailbox node, a
        /// new MailFolder is built for that mailbox. For a deleted mailbox, its path is the
        /// mailbox's TempFolder and a clone of it becomes the only entry in the restore list.
        /// Otherwise its path is empty and the list stays empty. For a folder node, that folder is
        /// the source and a clone of it is the only list entry.
        /// </summary>
        private async Task RestoreOriginalMail()
        {
            Tm.TraceEnter(Tm.TraceFm);

            //
            // Refresh actions and exit quickly if workload may become busy
            // during this operation
            //
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm,
                                    "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSelectionActions();
                return;
            }

            try
            {
                Mapi.Mailbox mailbox = null;
                Mapi.MailboxFolder folder = null;
                List<Mapi.MailboxFolder> foldersToRestore = new List<Mapi.MailboxFolder>();

                TreeNode node = this.sourceTreeView.SelectedNode;
                IMRTreedata selectedNodeData = node.Tag as IMRTreedata;

                if (selectedNodeData.IsMailbox())
                {
                    mailbox = (selectedNodeData as IMRTreeMailbox).Mailbox;

                    // The refusal needs all three conditions: deleted, InRDB and not populated. A
                    // deleted mailbox that is already populated goes on to the restore.
                    if (mailbox.IsDeletedMailbox && mailbox.InRDB && !mailbox.IsPopulated)
                    {
                        MessageHandler.DisplayError(Resources.Messages.FmString.IMRRestoreDeletedMailboxError, null);
                        // A return inside the try skips the TraceReturn after the catch, so each
                        // early exit calls TraceReturn itself.
                        Tm.TraceReturn(Tm.TraceFm);
                        return;
                    }

                    folder = new Mapi.MailboxFolder();
                    folder.Mailbox = mailbox;
                    folder.Type = Mapi.MailboxFolder.FolderType.MailFolder;

                    if (mailbox.IsDeletedMailbox)
                    {
                        folder.Path = mailbox.TempFolder;
                        foldersToRestore.Add((Mapi.MailboxFolder)folder.Clone());
                    }
                    else
                    {
                        // For a live mailbox, RestoreFolders receives an empty foldersToRestore
                        // list together with a folder whose path is empty.
                        folder.Path = String.Empty;
                    }
                }
                else if (selectedNodeData.IsFolder())
                {
                    folder = (selectedNodeData as IMRTreeFolder).Folder;
                    mailbox = folder.Mailbox;
                    foldersToRestore.Add((Mapi.MailboxFolder)folder.Clone());
                }
                else
                {
                    // A node that is neither a mailbox nor a folder is only traced. The user is
                    // shown nothing.
                    Tm.TraceInformation(Tm.TraceFm, "RestoreOriginalMail(): Internal error: Invalid selected node");
                    Tm.TraceReturn(Tm.TraceFm);
                    return;
                }

                // The destination is a clone of the source mailbox with InRDB cleared. Its folder
                // is a clone of the source folder with the path emptied, whatever path the source
                // folder had.
                Mapi.Mailbox destination = (Mapi.Mailbox)mailbox.Clone();
                destination.InRDB = false;

                Mapi.MailboxFolder destinationFolder = (Mapi.MailboxFolder)folder.Clone();
                destinationFolder.Path = String.Empty;

                if (mailbox.IsDeletedMailbox)
                {
                    // For a deleted mailbox, the destination takes the display name as its alias
                    // and has its Guid cleared before PopulateMailbox runs on a worker thread. A
                    // false result reports that no mailbox with that alias exists and ends the
                    // restore.
                    destination.Alias = mailbox.DisplayName;
                    destination.Guid = null;

                    bool populated = await Task.Run(() => this._mailDataInterface.PopulateMailbox(destination));

                    if (!populated)
                    {
                        MessageHandler.DisplayError(String.Format(Resources.Messages.FmString.TheMailboxDoesNotExist, destination.Alias), null);
                        Tm.TraceReturn(Tm.TraceFm);
                        return;
                    }
                }

                // Reached only after every check has passed. RestoreFolders receives the source
                // pair, the destination pair and the list built above.
                RestoreFolders(mailbox, folder, destination, destinationFolder, foldersToRestore);
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Restores messages from the selected folder to the original mailbox. If grid rows are
        /// selected, exactly those messages are restored. Otherwise every message of the folder is
        /// restored, loaded once with the current Filter and kept on sourceFolder.Messages. Unlike
        /// RestoreOriginalMail, the destination folder keeps the source folder's path. A tree node
        /// that is not a folder gets a message box instead.
        /// </summary>
        private async Task RestoreOriginalMessages()
        {
            Tm.TraceEnter(Tm.TraceFm);

            //
            // Refresh actions and exit quickly if workload may become busy
            // during this operation
            //
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm,
                                    "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSelectionActions();
                return;
            }

            try
            {
                TreeNode node = this.sourceTreeView.SelectedNode;
                IMRTreedata selectedNodeData = node.Tag as IMRTreedata;

                if (selectedNodeData.IsFolder())
                {
                    Mapi.MailboxFolder sourceFolder = (selectedNodeData as IMRTreeFolder).Folder;
                    Mapi.Mailbox mailbox = sourceFolder.Mailbox;

                    Mapi.Mailbox destination = (Mapi.Mailbox)mailbox.Clone();
                    destination.InRDB = false;

                    Mapi.MailboxFolder destinationFolder = (Mapi.MailboxFolder)sourceFolder.Clone();

                    List<Mapi.Message> messagesToRestore = null;

                    if (this.sourceDataGridView.SelectedRows.Count > 0)
                    {
                        messagesToRestore = new List<Mapi.Message>();

                        // The bound Message of each selected row is added as it stands, in
                        // SelectedRows order.
                        for (int idx = 0; idx < this.sourceDataGridView.SelectedRows.Count; ++idx)
                        {
                            DataGridViewRow gridViewRow = this.sourceDataGridView.SelectedRows[idx];
                            Mapi.Message message = gridViewRow.DataBoundItem as Mapi.Message;

                            messagesToRestore.Add(message);
                        }
                    }
                    else
                    {
                        // The list is fetched only while Messages is null, so a list loaded
                        // earlier is reused as it stands.
                        if (sourceFolder.Messages == null)
                        {
                            sourceFolder.Messages = await Task.Run(() => this._mailDataInterface.GetMailboxMessages(mailbox, sourceFolder, this.Filter));
                        }

                        // A null result and an empty list both leave messagesToRestore null, which
                        // leads to the "Empty Folder" message below.
                        if (sourceFolder.Messages != null && sourceFolder.Messages.Count > 0)
                        {
                            messagesToRestore = sourceFolder.Messages;
                        }
                    }

                    if (mailbox.IsDeletedMailbox)
                    {
                        // This reads the same Folder.Mailbox as mailbox above, so the alias is the
                        // source mailbox's display name.
                        Mapi.Mailbox deletedMailbox = (selectedNodeData as IMRTreeFolder).Folder.Mailbox;

                        destination.Alias = deletedMailbox.DisplayName;
                        destination.Guid = null;

                        Tm.TraceInformation(Tm.TraceFm, "Deleted mailbox Alias: {0}", new object[] { destination.Alias });

                        bool populated = await Task.Run(() => this._mailDataInterface.PopulateMailbox(destination));

                        if (!populated)
                        {
                            MessageHandler.DisplayError(String.Format(Resources.Messages.FmString.TheMailboxDoesNotExist, destination.Alias), null);
                            Tm.TraceReturn(Tm.TraceFm);
                            return;
                        }

                        // RemoveTempFolderPath runs only for deleted mailboxes, and only after
                        // PopulateMailbox has reported success.
                        RemoveTempFolderPath(destinationFolder);
                    }

                    if (messagesToRestore != null)
                    {
                        // A non-empty grid selection always yields a non-null list. So the
                        // empty-folder message appears only when no rows were selected and the
                        // folder had no messages.
                        RestoreMessages(mailbox, sourceFolder, destination, destinationFolder, messagesToRestore);
                    }
                    else
                    {
                        this._hostControl.ShowMessageBox("Empty Folder", "There are no messages in this folder to restore.");
                    }
                }
                else
                {
                    this._hostControl.ShowMessageBox("Mailbox Tree Node", "Restore to Original Mailbox not supported for mailboxes in this driver.");
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        //
        // Save the messages attachment list
        //
        private async void saveAttachmentsFilesToFolderMenuItem_Click(object sender, EventArgs e)
        {
            // Only the first selected row is used. The user picks attachments in AttachmentsForm
            // and one operation for all of them: Open writes each attachment to the temp directory
            // and starts it, while Save asks for a path for each attachment. No busy check is made
            // here, and the whole body is covered by the try.
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (this.sourceDataGridView.SelectedRows.Count > 0)
                {
                    DataGridViewRow gridViewRow = this.sourceDataGridView.SelectedRows[0];
                    Mapi.Message message = gridViewRow.DataBoundItem as Mapi.Message;

                    if (message != null)
                    {
                        TreeNode node;

                        node = this.sourceTreeView.SelectedNode;

                        // The selected tree node is expected to be a folder. Otherwise
                        // folderTreeData is null, the next line throws, and the exception is
                        // traced.
                        IMRTreeFolder folderTreeData = node.Tag as IMRTreeFolder;

                        Mapi.MailboxFolder folder = folderTreeData.Folder;
                        Mapi.Mailbox       mailbox = folder.Mailbox;

                        AttachmentsForm attachmentListDlg = new AttachmentsForm();
                        attachmentListDlg.SetAttachments(message.Attachments);

                        DialogResult result = ((ExtensibleComputerSnapIn)this._formView.ScopeNode.SnapIn).Console.ShowDialog((Form)attachmentListDlg);

                        if (result == DialogResult.OK)
                        {
                            List<string>    selectedAttachments = attachmentListDlg.GetSelectedAttachments();

                            foreach (string attachment in selectedAttachments)
                            {
                                string filePath = null;

                                // GetOperation is read again for each attachment, but it always
                                // comes from the same closed dialog.
                                if (attachmentListDlg.GetOperation() == AttachmentsForm.Operation.Open)
                                {
                                    //
                                    // This operation actually calls the external
                                    // application with a TMP subdirectory in the path
                                    //
                                    byte[]  chUnicode = Encoding.Unicode.GetBytes(attachment);
                                    // Round-tripping the name through Encoding.Default converts it
                                    // to the system code page. Characters that code page cannot
                                    // hold may come back replaced before the invalid-character
                                    // pass runs.
                                    byte[] chDefault = Encoding.Convert(Encoding.Unicode, Encoding.Default, chUnicode);
                                    string decoded = Encoding.Default.GetString(chDefault);
                                    string replaced = ReplaceInvalidFileNameChars(decoded);

                                    // If sanitizing changed the name, a local-time prefix down to
                                    // ten-thousandths of a second is added, so "a?b.txt" becomes
                                    // "<time>_a_b.txt" in the temp directory. An unchanged name is
                                    // used as is.
                                    if (String.Compare(replaced, decoded) != 0)
                                    {
                                        replaced = DateTime.Now.ToString("yyyyMMddhhmmssffff_") + replaced;
                                    }

                                    filePath = Path.GetTempPath();
                                    filePath = Files.PathCombine(filePath, replaced);
                                }
                                else
                                {
                                    //
                                    // This is SAVE operation
                                    //
                                    string extension = Path.GetExtension(attachment);

                                    SaveFileDialog saveFileDialog = new SaveFileDialog();

                                    saveFileDialog.FileName = attachment;
                                    saveFileDialog.Filter = extension + " files (*." + extension + ")|*." + extension + "|" + "All files (*.*)|*.*";
                                    saveFileDialog.FilterIndex = 0;
                                    saveFileDialog.RestoreDirectory = true;

                                    result = ((ExtensibleComputerSnapIn)this._formView.ScopeNode.SnapIn).Console.ShowDialog(saveFileDialog);

                                    // Cancelling the dialog for one attachment leaves filePath
                                    // null, so only that attachment is skipped and the loop moves
                                    // on to the next.
                                    if (result == DialogResult.OK)
                                    {
                                        filePath = saveFileDialog.FileName;
                                    }
                                }

                                if (filePath != null)
                                {
                                    // Each attachment is written and awaited before the loop
                                    // continues, so the cursor switches for every attachment in
                                    // turn.
                                    this.updateCursor(true);

                                    {
                                        await Task.Run(() => this._mailDataInterface.SaveMessageAttachments(mailbox, folder, message, filePath, attachment));
                                    }

                                    this.updateCursor(false);

                                    if (attachmentListDlg.GetOperation() == AttachmentsForm.Operation.Open)
                                    {
                                        // Process.Start opens the written temp file with the
                                        // program associated with its extension. The file is not
                                        // removed here.
                                        System.Diagnostics.Process.Start(filePath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Replaces every character from Path.GetInvalidFileNameChars with '_', so "re: x?.txt"
        /// becomes "re_ x_.txt". A name made only of dots, such as "..", becomes "__" so it cannot
        /// refer to the current or parent directory. An empty name is returned empty.
        /// </summary>
        private static string ReplaceInvalidFileNameChars(string name)
        {
            StringBuilder builder = new StringBuilder(name);

            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                builder.Replace(invalid, '_');
            }

            string result = builder.ToString();

            if (result.Length > 0 && result.Trim('.').Length == 0)
            {
                result = result.Replace('.', '_');
            }

            return result;
        }
    }
}
