/*
 * Implements the restore actions of the mailbox restore browser: grid column setup per folder
 * type, a one-shot refresh of a destination node, source filtering, opening a PST as destination,
 * SMTP sends of messages or folder trees, export of selected messages to a PST, and restoring a
 * mailbox database into the RDB. Most public actions first check IsMailDataInterfaceBusy and, if
 * busy, only refresh the action lists and return. Copies and sends are carried out by a modal
 * MailCopyProgress dialog that gets the shared _mailDataInterface and the current Filter. The RDB
 * restore is submitted as a WorkloadTask whose background, UI-update and completion callbacks
 * share one ExcData holding the context and the selection dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Valmebex.Resources.Images;
using Capability.Contracts.Exchange;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.FastbackImr;
using Valmebex.Ux.Workloads.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Forms;

using Valmebex.Resources;
using Valmebex.Reporting;

using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.FastBackImr;
using Valmebex.Ux.Workloads.FileSystem;
using Valmebex.Tasks;

namespace Valmebex.Ux.Views
{
    using System.Threading.Tasks;

    using Capability.Contracts.Common;
    using Capability.Implementations.Exchange;

    using global::Valmebex.Mapi;
    using Task = System.Threading.Tasks.Task;

    public partial class IndividualMailboxRestoreBrowserControl : UserControl
    {
        #region Helper methods

        /// <summary>
        /// Sets the first column's icon and the header texts of columns 1 to 3 from the folder
        /// type; the grid needs an image column at index 0 and at least four columns. For example,
        /// a SentMail folder shows SentTo, Subject and SentAt, while any type not listed falls to
        /// the default of From, Subject and ReceivedAt.
        /// </summary>
        private void FormatColumnHeaders(DataGridView dgv, MailboxFolder folder)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The cast uses 'as', so a grid whose first column is not an image column gives null
            // here and the icon assignment below throws.
            var col = dgv.Columns[0] as DataGridViewImageColumn;

            switch (folder.Type)
            {
                case MailboxFolder.FolderType.Appointment:
                    col.Image = FmImage.FbCalendar.ToBitmap();
                    dgv.Columns[1].HeaderText = FmString.Subject;
                    dgv.Columns[2].HeaderText = FmString.OutlookAppointmentRecurrence;
                    dgv.Columns[3].HeaderText = FmString.OutlookAppointmentStartTime;
                    break;
                case MailboxFolder.FolderType.Contact:
                    col.Image = FmImage.FbContacts.ToBitmap();
                    dgv.Columns[1].HeaderText = FmString.OutlookContactName;
                    dgv.Columns[2].HeaderText = FmString.OutlookContactEmailAddress;
                    dgv.Columns[3].HeaderText = FmString.OutlookContactCompany;
                    break;
                case MailboxFolder.FolderType.Journal:
                    col.Image = FmImage.FbJournal.ToBitmap();
                    dgv.Columns[1].HeaderText = FmString.Subject;
                    dgv.Columns[2].HeaderText = FmString.OutlookActivityEntryType;
                    dgv.Columns[3].HeaderText = FmString.OutlookActivityEntryDate;
                    break;
                case MailboxFolder.FolderType.Task:
                    col.Image = FmImage.FbTasks.ToBitmap();
                    dgv.Columns[1].HeaderText = FmString.Subject;
                    dgv.Columns[2].HeaderText = FmString.OutlookTaskStatus;
                    dgv.Columns[3].HeaderText = FmString.OutlookTaskDueDate;
                    break;
                case MailboxFolder.FolderType.SentMail:
                    col.Image = FmImage.FbLetter.ToBitmap();
                    dgv.Columns[1].HeaderText = FmString.SentTo;
                    dgv.Columns[2].HeaderText = FmString.Subject;
                    dgv.Columns[3].HeaderText = FmString.SentAt;
                    break;
                default:
                    col.Image = FmImage.FbLetter.ToBitmap();
                    dgv.Columns[1].HeaderText = FmString.From;
                    dgv.Columns[2].HeaderText = FmString.Subject;
                    dgv.Columns[3].HeaderText = FmString.ReceivedAt;
                    break;
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Handles a timer tick by selecting and refreshing the tree node stored in the timer's
        /// Tag. Any exception is traced rather than raised, since it runs from a timer event.
        /// </summary>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // The node is read from Tag before anything else; whoever starts the timer must
                // have stored a TreeNode there, or the cast throws into the catch.
                var node = (TreeNode)refreshTimer.Tag;
                // Stopping and disabling first makes this a one-shot delay: the refresh below runs
                // once per start of the timer.
                refreshTimer.Stop();
                refreshTimer.Enabled = false;
                
                // Focus is given before selection so the selected node shows as the active
                // selection of the destination tree.
                destinationTreeView.Focus();
                destinationTreeView.SelectedNode = node;

                DestinationRefreshNode(node);
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion

        /// <summary>
        /// Sets or clears the source filter and reloads the source tree around the mailbox that was
        /// selected. A null filter resets the view to unfiltered; a non-null one is stored in
        /// Filter and used by later loads and folder copies.
        /// </summary>
        public void ApplyFilter(MapiFilter filter)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (!IsSourceTreeEmpty())
                {
                    // Remembers which mailbox the user was on: from a mailbox node directly, from
                    // a folder node through its folder's mailbox, and null for any other node or
                    // no selection.
                    Mailbox mailbox = null;
                    if (sourceTreeView.SelectedNode != null)
                    {
                        if (sourceTreeView.SelectedNode.Tag is IMRTreeMailbox)
                            mailbox = (sourceTreeView.SelectedNode.Tag as IMRTreeMailbox).Mailbox;
                        else if (sourceTreeView.SelectedNode.Tag is IMRTreeFolder)
                            mailbox = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder.Mailbox;
                    }

                    // The root label tells the user whether filtering or resetting is in progress
                    // while the tree reloads.
                    if (filter != null)
                    {
                        SetTreeRoot("Source", FmString.FilteringSource);
                        this.Filter = filter;
                    }
                    else
                    {
                        SetTreeRoot("Source", FmString.ResettingSource);
                        this.Filter = null;
                    }

                    // Update forces the new root label to paint before the reload below, which may
                    // take a while.
                    sourceTreeView.Update();
                    RefreshSourceView(mailbox);
                }
                // Runs whether or not the tree was reloaded; if the tree has no root node the
                // exception is caught and traced below.
                sourceTreeView.Nodes[0].Expand();

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Lets the user pick a PST file and opens it as the restore destination. CheckFileExists
        /// is false, so a name of a file that does not exist yet is accepted too.
        /// </summary>
        public void OpenPST()
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm,"Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSelectionActions();
                return;
            }

            try
            {
                OpenFileDialog pstDialog = new OpenFileDialog();
                pstDialog.AddExtension = true;
                pstDialog.CheckFileExists = false;
                pstDialog.DefaultExt = "pst";
                pstDialog.Filter = "PST Files (*.pst)|*.pst|All Files (*.*)|*.*||";

                // The dialog is shown through the MMC console so it is parented to the snap-in
                // window.
                if (_formView.ScopeNode.SnapIn.Console.ShowDialog(pstDialog) == DialogResult.OK)
                {
                    try
                    {
                        // The mail data interface is started before the destination tree is
                        // filled, as filling reads through it.
                        StartMailDataInterface();

                        // A PST destination is a Mailbox with only its PstPath set.
                        Mailbox pstMailbox          = new Mailbox();
                        pstMailbox.PstPath          = pstDialog.FileName;

                        PopulateDestinationTree(pstMailbox, null);
                        destinationTreeView.Nodes[0].Expand();

                        // Expands the root and, when the PST has at least one top node, that node
                        // as well, so the first folder level is visible at once.
                        if (destinationTreeView.Nodes[0].FirstNode != null)
                            destinationTreeView.Nodes[0].FirstNode.Expand();

                        RefreshActions();
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm,ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }


        /// <summary>
        /// Sends the messages selected in the source grid to an SMTP mailbox entered by the user.
        /// Nothing happens if the dialog is cancelled or no rows are selected.
        /// </summary>
        public void RestoreMailSMTP()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Like the other actions, this quits at once while the mail interface is busy,
            // refreshing only the selection actions.
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSelectionActions();
                return;
            }

            try
            {

                SMTPIMRForm smtpForm = new SMTPIMRForm();

                var r = _formView.ScopeNode.SnapIn.Console.ShowDialog(smtpForm);
                if (r == DialogResult.OK)
                {

                    string smtpMailbox = smtpForm.GetSMTPMailbox();

                    // The selected source node must be a folder node; for any other node the 'as'
                    // gives null, the dereference throws, and the outer catch traces it, so no
                    // progress dialog appears.
                    var folder  = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder;
                    var mailbox = folder.Mailbox;

                    if (sourceDataGridView.SelectedRows.Count > 0)
                    {

                        List<Message> selectedMessages = new List<Message>();

                        // Collects the Message bound to each selected row, in the order of the
                        // grid's SelectedRows collection.
                        for (int i = 0; i < sourceDataGridView.SelectedRows.Count; i++)
                        {

                            DataGridViewRow row     = sourceDataGridView.SelectedRows[i];
                            Message message         = row.DataBoundItem as Message;

                            selectedMessages.Add(message);

                        }

                        if (null != selectedMessages)
                        {
                            // The progress dialog does the send itself; Smtp set to true with
                            // SmtpMailbox makes it send rather than copy to a destination mailbox.
                            MailCopyProgress progressForm = new MailCopyProgress();

                            progressForm.MailInterface = _mailDataInterface;
                            progressForm.SourceFolder = folder;
                            progressForm.SourceMailbox = mailbox;
                            progressForm.Smtp = true;
                            progressForm.SmtpMailbox = smtpMailbox;
                            progressForm.MessageList = selectedMessages;

                            _formView.ScopeNode.SnapIn.Console.ShowDialog(progressForm);
                        }
                        else
                        {
                            _hostControl.ShowMessageBox("Empty Folder", "There are no messages in this folder to send.");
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
        /// Sends the selected source folder and all folders beneath it to an SMTP mailbox entered
        /// by the user, through the same progress dialog used for message sends.
        /// </summary>
        public void RestoreFolderSMTP()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSelectionActions();
                return;
            }

            try
            {

                SMTPIMRForm smtpForm = new SMTPIMRForm();

                var r = _formView.ScopeNode.SnapIn.Console.ShowDialog(smtpForm);
                if (r == DialogResult.OK)
                {
                    string smtpMailbox = smtpForm.GetSMTPMailbox();

                    List<MailboxFolder> folders = new List<MailboxFolder>();

                    var folder = (sourceTreeView.SelectedNode.Tag as IMRTreeFolder).Folder;

                    var mailbox = folder.Mailbox;

                    // The list starts with a clone of the selected folder, so the top folder comes
                    // first.
                    folders.Add(folder.Clone() as MailboxFolder);

                    // A cloned TreeNode copies its child nodes too, so the subfolder walk runs on
                    // a copy of the subtree rather than on the displayed one.
                    TreeNode node = sourceTreeView.SelectedNode.Clone() as TreeNode;
                    // Passed by ref so CopySubFolders can add to the same list that already holds
                    // the top folder.
                    CopySubFolders(node, ref folders);

                    MailCopyProgress progressForm = new MailCopyProgress();

                    progressForm.MailInterface = _mailDataInterface;
                    progressForm.SourceMailbox = mailbox;
                    progressForm.SourceFolder = folder;
                    progressForm.FolderList = folders;
                    progressForm.SmtpMailbox = smtpMailbox;
                    progressForm.Smtp = true;

                    _formView.ScopeNode.SnapIn.Console.ShowDialog(progressForm);
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Exports the messages selected in the source grid to a PST file on a background task,
        /// then writes the XML and HTML reports and shows the outcome. When called on the UI
        /// thread, the code after the await resumes there, so the message boxes below are shown on
        /// it.
        /// </summary>
        public async Task SaveMailMessage()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSelectionActions();
                return;
            }

            try
            {
                // With no rows selected the user is told to select messages and nothing is
                // written.
                if (sourceDataGridView.SelectedRows.Count > 0)
                {
                    SaveFileDialog dialog = new SaveFileDialog();

                    dialog.FileName = FmString.MailPST;
                    dialog.Title = FmString.RestorePSTDialog;
                    dialog.AddExtension = true;
                    dialog.DefaultExt = "pst";
                    dialog.Filter = "PST Files (*.pst)|*.pst|All Files (*.*)|*.*||";
                    // Overwrite prompting is off because an existing file is not overwritten as
                    // chosen: the branch below picks another target path for it.
                    dialog.OverwritePrompt = false;

                    if (_formView.ScopeNode.SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                    {

                        Mailbox mailbox = new Mailbox();

                        mailbox.PstPath = dialog.FileName;

                        string pstPath = String.Empty;

                        // A new file name is used as is; for an existing file a path is asked from
                        // MailCreationForm, and a null answer ends the method without writing
                        // anything.
                        if (File.Exists(dialog.FileName))
                        {
                            pstPath = MailCreationForm.GetPstBackupPath(mailbox, FmString.RestoreFromFastBackLCase);

                            if (pstPath != null)
                            {

                                // Keeps the folder of the returned path and replaces the file name
                                // with the alias plus the PST extension. For example, a path of
                                // C:\Data\out\x.pst gives the folder C:\Data\out\ and then that
                                // folder plus the alias and DotPst. With no backslash, i is -1 and
                                // Remove(0) leaves an empty string, so the result is just the
                                // alias plus the extension.
                                int i = pstPath.LastIndexOf("\\");

                                pstPath = pstPath.Remove(i + 1);

                                pstPath = pstPath + mailbox.Alias + FmString.DotPst;
                            }
                            else
                                return;
                        }
                        else
                            pstPath = dialog.FileName;

                        // rc and errMsg are filled by the background call through its out
                        // parameters and read only after the await has finished.
                        int rc          = 0;

                        string errMsg   = string.Empty;

                        await Task.Run(
                                () =>
                                {

                                    // The history list is created on demand, since the reports
                                    // below take it as input.
                                    if (mailboxHistoryItems == null)
                                        mailboxHistoryItems = new FmBindingList<IExcMailBoxInfoItem>();

                                    // Both the chosen dialog path and the derived pstPath are
                                    // passed, so the export can tell the user's file from the file
                                    // actually written.
                                    restoreMessages(
                                                    pstPath,
                                                    mailbox.Alias,
                                                    dialog.FileName,
                                                    mailbox.Alias,
                                                    sourceDataGridView.SelectedRows,
                                                    out rc,
                                                    out errMsg
                                                    );
                                });

                        // The mailbox is pointed at the path that was actually written, which
                        // differs from the dialog path when the chosen file already existed.
                        mailbox.PstPath = pstPath;

                        // Builds the status for the reports: rc 0 maps to Success, any other value
                        // to Failed, with the error text carried along.
                        TaskStatus status = new TaskStatus();

                        status.Result        = (rc == 0) ? FmString.Success : FmString.Failed;
                        status.RC            = rc;
                        status.ErrorMessages = errMsg;

                        if (mailboxHistoryItems == null)
                            mailboxHistoryItems = new FmBindingList<IExcMailBoxInfoItem>();

                        GenericToolReport reportGenerator = new GenericToolReport();
                        reportGenerator.UpdateXmlReports(status, mailboxHistoryItems);
                        reportGenerator.UpdateHtmlReport(status, mailboxHistoryItems);
                        
                        // Success is shown only when rc is 0 and a target path exists; any other
                        // outcome shows the error text returned by the export.
                        if (rc == 0 && pstPath.Length > 0)
                        {
                            string msg = string.Format(FmString.PstCreatedInLocation.EsbTemplatePstCreatedInLocation(),pstPath);
                            MessageHandler.DisplayInfo(FmString.PSTExportComplete, msg);
                        }
                        else
                        {
                            MessageHandler.DisplayError(errMsg, null);
                        }

                    }
                }
                else
                {
                    MessageHandler.DisplayInfo(FmString.SelectMessageTitle, FmString.SelectMessageBody);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Copies a folder list from a source mailbox into a destination folder through the modal
        /// progress dialog, passing the current Filter so folder copies keep to the filtered view.
        /// Exceptions are traced, and the rc variable set to 0 is returned.
        /// </summary>
        private int RestoreFolders(Mailbox source, MailboxFolder sourceFolder, Mailbox destination, MailboxFolder destinationFolder, List<MailboxFolder> folders)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = 0;


            try
            {

                MailCopyProgress progressForm   = new MailCopyProgress();

                progressForm.MailInterface      = _mailDataInterface;
                progressForm.SourceMailbox      = source;
                progressForm.SourceFolder       = sourceFolder;
                progressForm.DestinationMailbox = destination;
                progressForm.DestinationFolder  = destinationFolder;
                progressForm.FolderList         = folders;
                progressForm.Filter             = Filter;

                _formView.ScopeNode.SnapIn.Console.ShowDialog(progressForm);

                // Runs after the modal dialog closes; marking the destination as not populated
                // records that its contents have changed.
                destination.IsPopulated = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Copies an explicit message list into a destination folder through the modal progress
        /// dialog; unlike the folder copy, no filter is passed, since the messages are already
        /// chosen. Exceptions are traced, and the rc variable set to 0 is returned.
        /// </summary>
        private int RestoreMessages(Mailbox source, MailboxFolder sourceFolder, Mailbox destination, MailboxFolder destinationFolder, List<Message> messages)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int rc = 0;


            try
            {
                MailCopyProgress progressForm   = new MailCopyProgress();

                progressForm.MailInterface      = _mailDataInterface;
                progressForm.SourceMailbox      = source;
                progressForm.SourceFolder       = sourceFolder;
                progressForm.DestinationMailbox = destination;
                progressForm.DestinationFolder  = destinationFolder;
                progressForm.MessageList        = messages;

                _formView.ScopeNode.SnapIn.Console.ShowDialog(progressForm);

                // Set once the copy dialog has closed, as the destination now holds the copied
                // messages.
                destination.IsPopulated = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Closes the destination: resets the destination view, then stops the mail data interface,
        /// and refreshes the source actions. Refused while the interface is busy, so a running copy
        /// is not cut off.
        /// </summary>
        public void CloseDestination()
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm,"Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSourceActions();
                return;
            }
            InitializeDestinationView();
            StopMailDataInterface();

            RefreshSourceActions();
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Opens a live mailbox as the restore destination: the user picks an alias, and a Mailbox
        /// carrying only that alias is loaded into the destination view. Cancelling the alias
        /// dialog leaves the view unchanged.
        /// </summary>
        public void RestoreExchange()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSourceActions();
                return;
            }


            AliasSelectForm aliasForm = new AliasSelectForm();

            var r = _formView.ScopeNode.SnapIn.Console.ShowDialog(aliasForm);
            if (r == DialogResult.OK)
            {

                try
                {
                    IExcContext context = new ExcContext();

                    SetDefaultContextValue(ref context);

                    // The root label shows the opening text while the destination view loads.
                    SetTreeRoot("Destination", FmString.OpenDest);

                    Mailbox mailbox = new Mailbox();
                    mailbox.Alias   = aliasForm.GetSelectedAlias();

                    RefreshDestinationView(mailbox, null);

                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Lets the user choose a mailbox or database and a backup time, then restores it into the
        /// RDB as a background workload task. The chosen history replaces mailboxHistoryItems, and
        /// _getHistoryFromDialog is set, right after the task is submitted.
        /// </summary>
        public void RestoreMailboxDBintoRDB()
        {
            Tm.TraceEnter(Tm.TraceFm);
            
            if (IsMailDataInterfaceBusy())
            {
                Tm.TraceInformation(Tm.TraceFm,"Workload busy, silently exit");
                Tm.TraceReturn(Tm.TraceFm);
                RefreshSourceActions();
                return;
            }
            try
            {

                IExcContext context             = new ExcContext();
                
                SetDefaultContextValue(ref context);

                //
                // Pre-populate mailboxes from history
                //
                MailboxSelectionForm mboxSelectForm = new MailboxSelectionForm(_hostControl.MyComputerScopeNode.NodeInstanceId);

                // The dialog is filled from the mailbox history before it is shown, so earlier
                // backups can be picked.
                mboxSelectForm.populateMailboxesFromHistory(context);

                mboxSelectForm.SetSourceMode();

                var r = _formView.ScopeNode.SnapIn.Console.ShowDialog(mboxSelectForm);
                if (r == DialogResult.OK)
                {

                    try
                    {
                        // An RDB already loaded in the source tree is removed before a new restore
                        // starts.
                        if (!IsSourceTreeEmpty())
                        {
                            RemoveRDB();
                        }

                        SetTreeRoot("Source", FmString.RestoringIntoRSG); 

                        // The task gets three callbacks: the restore itself in the background, the
                        // source tree reload in UpdateUI, and status reporting on completion.
                        WorkloadTask wTask          = new WorkloadTask();
                        ExcData wData               = new ExcData();

                        wTask.Name                  = "RestoreExcMailboxRDB";
                        wTask.MyData                = wData;
                        wTask.Description           = FmString.RestoreMailboxDatabaseIntoRSG;
                        wTask.BackgroundWork        = new Func<WorkloadTask, WorkloadTask>(restoreMailboxDBintoRDBBackgroundWork);
                        wTask.UpdateUI              = new Action<WorkloadTask>(restoreMailboxDBintoRDBUpdateUI);
                        wTask.BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(restoreMailboxDBintoRDBBackgroundWorkComplete);

                        // The selection dialog itself is carried as task data, so the background
                        // work reads the user's choices from it after the dialog has closed.
                        wData.Context               = context;
                        wData.NodeInstanceId        = _hostControl.MyComputerScopeNode.NodeInstanceId;
                        wData.Data                  = mboxSelectForm;

                        WorkloadTaskManager.SubmitTask(wTask);

                        mailboxHistoryItems         = mboxSelectForm.GetHistoryFromDialog();
                        this._getHistoryFromDialog  = true;
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm,ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs the RDB restore off the UI thread. It resolves a mailbox GUID when a mailbox rather
        /// than a database was chosen, picks the database to restore, and calls the capability
        /// manager. Exceptions are traced, and the task is always returned so the completion
        /// callback still runs.
        /// </summary>
        public WorkloadTask restoreMailboxDBintoRDBBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                IExcRestoreItem rdb                 = null;

                ExcData wData                       = task.MyData as ExcData;

                IExcContext context                 = wData.Context;

                MailboxSelectionForm mboxSelectForm = wData.Data as MailboxSelectionForm;

                DateTime backupTime                 = mboxSelectForm.GetSelectedBackupTime();

                ICapabilityManagerExc capMngr       = CapabilityManagerExcFactory.Create(null);

                // Callbacks are wired into the context only where none are set, so values already
                // placed there by SetDefaultContextValue are kept.
                if (context.TsmPwdCallbackFunc == null)
                {
                    context.TsmPwdCallbackFunc      = task.CallbackTSMPwdCheck;
                }

                if(context.commonStatusDelegate == null)
                {
                    context.commonStatusDelegate    = task.CallbackFromUnmanaged;
                }

                if (context.TsmPwdCallbackFunc == null)
                {
                    context.TsmPwdCallbackFunc      = task.CallbackTSMPwdCheck;
                }

                DisableRDBActions(true);

                string guid                         = string.Empty;

                // The GUID is looked up only when a mailbox was chosen; when a database was chosen
                // it stays empty.
                if (!mboxSelectForm.DBSelected)
                {
                    Mailbox selectedMailbox         = mboxSelectForm.GetSelectedMailbox();

                    if (selectedMailbox != null)
                    {

                        // Without history the mailbox has no GUID, so getMailboxDN is called with
                        // the mailbox by ref to fill it in from the live server before the GUID is
                        // read.
                        if (selectedMailbox.Guid == null)
                        {
                            Tm.TraceInformation(Tm.TraceFm,
                                                "Input mailbox guid is null. This might happen when no mailbox history. Try to get live mailbox guid");
                            string inMailboxId  = null;

                            if (selectedMailbox.Alias != null)
                                inMailboxId     = selectedMailbox.Alias;
                            else
                                inMailboxId     = selectedMailbox.DisplayName;

                            capMngr.getMailboxDN(ref selectedMailbox, context);
                        }
                        guid                    = selectedMailbox.Guid;
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm,"Internal error. Input mailbox is null.");
                    }
                }

                // A GUID selects the database through the chosen mailbox; otherwise the database
                // picked in the dialog is used.
                if (!string.IsNullOrEmpty(guid))
                {
                    rdb                             = mboxSelectForm.GetDBFromSelectedMailbox(guid);
                }
                else
                {
                    rdb                             = mboxSelectForm.GetSelectedDatabase();
                }
                // Start and end times are stored on the context around the restore call, so the
                // recorded span covers only that call.
                context.StartTime                   = DateTime.Now;

                // With no usable database name the restore goes by mailbox GUID; otherwise by
                // database with a null GUID. For example, a chosen database named DB1 takes the
                // second call, while a mailbox whose database lookup returns null takes the first.
                if (rdb == null || string.IsNullOrEmpty(rdb.DatabaseName))
                {
                    capMngr.restoreMailboxDBintoRDB(context, guid, null, backupTime);
                }
                else
                {
                    capMngr.restoreMailboxDBintoRDB(context, null, rdb, backupTime);
                }
                context.EndTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            Tm.TraceReturn(Tm.TraceFm);


            return task;
        }

        /// <summary>
        /// Completion callback: copies the task's status into the shared fields and shows an error
        /// only when the result is Failed and there is message text to show.
        /// </summary>
        public WorkloadTask restoreMailboxDBintoRDBBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                UpdateTaskStatusFields(task);
                if (task.Result == FmString.Failed)
                {
                    if (!string.IsNullOrEmpty(task.Messages))
                    {
                        MessageHandler.DisplayError(task.Messages, null);
                    }
                }               
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Updates the source tree after the restore: it resets the root label, and on a status RC
        /// of 0 marks the chosen mailbox as being in the RDB and loads the source view on it. In
        /// every other case, including a missing context or status, the source view is loaded with
        /// no mailbox.
        /// </summary>
        public void restoreMailboxDBintoRDBUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                ExcData excData                 = task.MyData as ExcData;
                ExcContext context              = excData.Context as ExcContext;
                MailboxSelectionForm mboxSelectionForm  = excData.Data as MailboxSelectionForm;

                SetTreeRoot("Source", FmString.BrowseRestoreMailbox);

                if (context != null && context.Status != null && context.Status.RC == 0)
                {
                    Mailbox selectedMailbox     = mboxSelectionForm.GetSelectedMailbox();

                    // InRDB is set before the refresh so the source view loads this mailbox from
                    // the RDB.
                    if (selectedMailbox != null)
                        selectedMailbox.InRDB   = true;

                    RefreshSourceView(selectedMailbox);
                }
                else
                {
                    RefreshSourceView(null);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
