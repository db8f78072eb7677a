/*
 * Drives the restore browser's database actions: opening an EDB file, removing the recovery
 * database (RDB), populating a deleted mailbox, and keeping the source and destination trees in
 * step. Each long action follows one path. A UI method checks that the mail data interface is free
 * or that the selection fits, then builds an IExcContext prepared by SetDefaultContextValue and
 * wraps it in an ExcData. It submits that as a WorkloadTask whose BackgroundWork calls the
 * Exchange capability manager and records Context.Status.RC, where 0 means success. UpdateUI then
 * rebuilds a tree or refreshes actions. Tree helpers expect each view to hold one root at index 0,
 * set by SetTreeRoot.
 */
namespace Valmebex.Ux.Views

{
    using System;

    using System.Collections.Generic;

    using System.ComponentModel;



    using System.Drawing;

    using System.Linq;

    using System.Windows.Forms;

    using System.IO;


    using System.Threading;

    using System.Runtime.InteropServices;

    using Microsoft.ManagementConsole;

    using Microsoft.ManagementConsole.Advanced;

    using Valmebex.Model;

    using Valmebex.Tasks;

    using Valmebex.Ux;

    using Valmebex.Ux.BaseClasses;

    using Valmebex.Ux.Common;


    using Valmebex.Ux.Parts;


    using Valmebex.Ux.Parts.DataWorkloadSelectableItems;

    using Valmebex.Ux.Parts.FastbackImr;

    using Valmebex.Ux.Parts.Root;

    using Valmebex.Ux.Properties;

    using Valmebex.Ux.Workloads.Exchange;

    using Valmebex.Ux.FastBackImr;

    using Valmebex.Diagnostics.Tracing;

    using Valmebex.Resources.Messages;

    using Dp.Client;

    using Valmebex.Mapi;

    using Capability.Contracts.Exchange;

    using Capability.Implementations.Exchange;

    using Capability.Manager.Exchange;

    using System.Threading.Tasks;

    public partial class IndividualMailboxRestoreBrowserControl : UserControl

    {

        /// <summary>

        /// Create EDB file controls

        /// </summary>

        public void OpenEDBFile()

        {

            // Shows the open-EDB dialog and, on OK, queues a background task that recovers,
            // optionally repairs, and opens the chosen file. Nothing is queued if the mail data
            // interface is busy or the dialog is not confirmed with OK. Exceptions here are only
            // traced.
            Tm.TraceEnter(Tm.TraceFm);



            // cannot open EDB file while Mail API is busy

            if (IsMailDataInterfaceBusy())

            {

                // Returning early still refreshes the source actions so their enabled state
                // matches the busy interface.
                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");

                Tm.TraceReturn(Tm.TraceFm);

                RefreshSourceActions();

                return;

            }



            try

            {

                IComputer icomputer = ScopeNodeManager.GetIComputer(_hostControl.MyComputerScopeNode);

                OpenEDBFileForm openEDBFileForm = new OpenEDBFileForm(icomputer);



                if (((ExtensibleComputerSnapIn)this._formView.ScopeNode.SnapIn).Console.ShowDialog(openEDBFileForm) == DialogResult.OK)

                {

                    //Remove the end "\" character if it's directory for mailbox pre-fetch...

                    if (!string.IsNullOrEmpty(openEDBFileForm.LogPath))

                    {

                        // Only one trailing backslash is trimmed: D:\Logs\ becomes D:\Logs, and a
                        // root such as D:\ becomes D:.
                        if (openEDBFileForm.LogPath.Last().CompareTo('\\') == 0)

                        {

                            openEDBFileForm.LogPath = openEDBFileForm.LogPath.Remove(openEDBFileForm.LogPath.Length - 1);

                        }

                    }



                    try

                    {

                        // The context carries the chosen database and log paths;
                        // SetDefaultContextValue applies its defaults before the context is shared
                        // with the task and its callbacks.
                        IExcContext context = new Capability.Implementations.Exchange.ExcContext

                                                  {

                                                      EDBFilePath = openEDBFileForm.EDBPath,

                                                      EDBLogFilePath = openEDBFileForm.LogPath

                                                  };



                        SetDefaultContextValue(ref context);



                        // Need to remove RDB before opening the EDB file

                        if (!IsSourceTreeEmpty())

                        {

                            // RemoveRDB shows its own Yes/No/Cancel dialog and queues a separate
                            // removal task; it returns at once when the interface is busy.
                            RemoveRDB();

                        }



                        // cleanup the panel

                        SetTreeRoot("Source", FmString.OpeningEDBFile);



                        // Background

                        ExcData excData = new ExcData { Context = context, NodeInstanceId = this._hostControl.MyComputerScopeNode.NodeInstanceId };

                        // All three callbacks read the same ExcData passed as MyData:
                        // BackgroundWork runs the recover and open steps, UpdateUI reads the
                        // result into the source tree, and BackgroundWorkComplete updates the task
                        // status fields.
                        WorkloadTask backgroundTask = new WorkloadTask

                        {

                            Name = "OpenMailboxEDBFile",

                            MyData = excData,

                            Description = FmString.OpeningEDBFile,

                            BackgroundWork = openEDBFileBackgroundWork,

                            UpdateUI = openEDBFileUpdateUI,

                            BackgroundWorkComplete = openEDBFileBackgroundWorkComplete

                        };



                        WorkloadTaskManager.SubmitTask(backgroundTask);

                    }

                    catch (Exception ex)

                    {

                        Tm.TraceException(Tm.TraceFm, ex);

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
        /// Runs the EDB steps in order and reports through context.Status.RC. Example: recoverEDB
        /// leaves RC 5 and the user accepts repair, so the status is reset and repairEDB runs; the
        /// file is opened only if that ends with RC 0. If the user declines, RC is forced to -1, so
        /// the open step is skipped and openEDBFileUpdateUI takes its failure branch.
        /// </summary>
        public WorkloadTask openEDBFileBackgroundWork(WorkloadTask task)

        {

            Tm.TraceEnter(Tm.TraceFm);



            try

            {

                DisableRDBActions(true);



                ExcData excData = task.MyData as ExcData;

                IExcContext context = excData.Context;



                // An existing status callback is kept; otherwise the task's own
                // CallbackFromUnmanaged is wired in, so calls from the capability manager reach
                // this task.
                if (context.commonStatusDelegate == null)

                {

                    context.commonStatusDelegate = task.CallbackFromUnmanaged;

                }



                context.StartTime = DateTime.Now;

                // A fresh status with RC 0 and an empty message list is needed because the trace
                // below joins Status.Messages and the checks that follow read Status.RC.
                context.Status = new ExcStatus

                                     {

                                         Messages = new List<string>(),

                                         RC = 0

                                     };



                ICapabilityManagerExc capabilityMgr = CapabilityManagerExcFactory.Create();



                // Step 1, repair EDB

                capabilityMgr.recoverEDB(context);



                Tm.TraceInformation(Tm.TraceFm, "Completed RecoverEDB. Context.Status.RC => {0}" +

                    "Messages => {1}", context.Status.RC, string.Join(",", context.Status.Messages.ToArray()));



                if (context.Status.RC != 0)

                {

                    // ask question - do you need repair?

                    bool isRepairNeeded = task.GetConfirmation(FmString.CannotRepairEDB);

                    if (isRepairNeeded)

                    {

                        // The status is reset before repair so RC and messages reflect only the
                        // repair call, not the failed recovery.
                        context.Status = new ExcStatus

                        {

                            Messages = new List<string>(),

                            RC = 0

                        };

                        capabilityMgr.repairEDB(context);

                    }

                    else

                    {

                        context.Status.RC = -1;

                    }

                }



                // Reached with RC 0 either after a clean recovery or after a successful repair.
                if (context.Status.RC == 0)

                {

                    // Step 2, open the EDB file

                    capabilityMgr.openMailEDBFile(context);

                    Tm.TraceInformation(Tm.TraceFm, "Completed openMailEDBFile. Context.Status.RC => {0} " +

                    "Messages => {1}", context.Status.RC, string.Join(",", context.Status.Messages.ToArray()));

                }



                // EndTime is set only when no exception occurs; after an exception the task is
                // still returned with whatever status was reached.
                context.EndTime = DateTime.Now;



            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }



            Tm.TraceReturn(Tm.TraceFm);

            return task;

        }



        public WorkloadTask openEDBFileBackgroundWorkComplete(WorkloadTask task)

        {

            Tm.TraceEnter(Tm.TraceFm);



            try

            {

                // Any failure while updating the status fields is only traced, and the task is
                // still returned.
                UpdateTaskStatusFields(task);



            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;

        }



        public void openEDBFileUpdateUI(WorkloadTask task)

        {

            Tm.TraceEnter(Tm.TraceFm);



            try

            {

                // The source root label is switched from the opening text to the browse text
                // before the result is examined, whether or not opening succeeded.
                SetTreeRoot("Source", FmString.BrowseRestoreMailbox);



                ExcData excData = task.MyData as ExcData;

                // The cast is to the concrete ExcContext; a context of any other IExcContext type
                // becomes null and is handled like a failure.
                ExcContext context = excData.Context as ExcContext;

                if (context == null)

                {

                    Tm.TraceInformation(Tm.TraceFm, "Context is null. do nothing");

                }

                else

                {

                    Tm.TraceInformation(Tm.TraceFm, "Context.Status.RC => {0}", context.Status.RC);

                }



                // On success the source view is rebuilt from the opened database. On failure or a
                // missing status, only the actions are refreshed, leaving the bare browse root.
                if (context != null && context.Status != null && context.Status.RC == 0)

                {

                    //Populate source view TreePanel

                    this.RefreshSourceView();

                }

                else

                {

                    RefreshActions();

                }



            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }



            Tm.TraceReturn(Tm.TraceFm);

        }



        /// <summary>

        ///  Remove the RDB files.

        /// </summary>

        public void RemoveRDB()

        {

            // Asks whether to delete the RDB files, then queues a background removal. Yes removes
            // the RDB and deletes its files, No removes without deleting, and Cancel queues
            // nothing.
            Tm.TraceEnter(Tm.TraceFm);



            // cannot remove rdb file while Mail API is busy

            if (IsMailDataInterfaceBusy())

            {

                Tm.TraceInformation(Tm.TraceFm, "Workload busy, silently exit");

                Tm.TraceReturn(Tm.TraceFm);

                RefreshSourceActions();

                return;

            }



            try

            {

                DialogResult result = DialogResult.Cancel;

                bool deleteRDBFiles = false;

                string rdbFilePath = string.Empty;

                string confirmMessage = string.Empty;



                ICapabilityManagerExc capabilityMgr = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create();

                IExcContext context = new ExcContext();

                SetDefaultContextValue(ref context);



                // The RDB path is read from a fresh default context before the interface is
                // stopped; when it is empty the confirmation shows an empty folder.
                rdbFilePath = capabilityMgr.getRDBPath(context);



                // if the RDB file is locked, we need to stop the Mail API connection in order to delete it.

                StopMailDataInterface();

                // Only the containing folder is shown to the user; for example C:\Rdb\db.edb
                // becomes C:\Rdb.
                if (!string.IsNullOrEmpty(rdbFilePath))

                {

                    rdbFilePath = Path.GetDirectoryName(rdbFilePath);

                }



                confirmMessage = string.Format(FmString.DeleteRDBFilesConfirm, rdbFilePath,

                                               Environment.NewLine,

                                               "Taltavel Storage Manager");



                // show confirmation to Delete the RDB Files

                MessageBoxParameters msgParam = new MessageBoxParameters

                                                    {

                                                        Caption = FmString.RemoveRDB,

                                                        Text = confirmMessage,

                                                        Buttons = MessageBoxButtons.YesNoCancel,

                                                        Icon = MessageBoxIcon.Question,

                                                        DefaultButton = MessageBoxDefaultButton.Button3

                                                    };



                // Button3 (Cancel) is the default, so pressing Enter dismisses without removal.
                // The mail data interface stays stopped even when the user cancels.
                result = ((ExtensibleComputerSnapIn)this._formView.ScopeNode.SnapIn).Console.ShowDialog(msgParam);

                if (result != DialogResult.Cancel)

                {

                    if (result == DialogResult.Yes)

                    {

                        deleteRDBFiles = true;

                    }



                    // Set Context fields

                    context.DeleteRDBFiles = deleteRDBFiles;



                    // Background

                    ExcData excData = new ExcData { Context = context, NodeInstanceId = this._hostControl.MyComputerScopeNode.NodeInstanceId };

                    // The user's choice travels to RemoveRDBBackgroundWork through the context's
                    // DeleteRDBFiles flag.
                    WorkloadTask backgroundTask = new WorkloadTask

                    {

                        Name = "RemoveRDB",

                        MyData = excData,

                        Description = FmString.RemoveRDB,

                        BackgroundWork = this.RemoveRDBBackgroundWork,

                        UpdateUI = this.removeRDBUpdateUI,

                        BackgroundWorkComplete = this.CommonBackgroundWorkComplete

                    };



                    WorkloadTaskManager.SubmitTask(backgroundTask);

                }

            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }



            Tm.TraceReturn(Tm.TraceFm);

        }



        /// <summary>
        /// Calls removeRDB with the flag chosen in RemoveRDB, then stops the mail data interface.
        /// Exceptions are traced and the task is returned unchanged.
        /// </summary>
        public WorkloadTask RemoveRDBBackgroundWork(WorkloadTask task)

        {

            Tm.TraceEnter(Tm.TraceFm);

            try

            {

                DisableRDBActions(true);



                ICapabilityManagerExc capabilityMgr = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create();

                ExcData excData = task.MyData as ExcData;

                IExcContext context = excData.Context;



                bool deleteRDBFiles = context.DeleteRDBFiles;



                // To remove RDBFiles

                capabilityMgr.removeRDB(deleteRDBFiles, context);



                StopMailDataInterface();

            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;



        }



        /// <summary>
        /// Resets the source tree and deletes the temporary attachment folder without reading the
        /// removal result, so the view is cleared whatever removeRDB reported.
        /// </summary>
        public void removeRDBUpdateUI(WorkloadTask task)

        {

            Tm.TraceEnter(Tm.TraceFm);

            try

            {

                ExcData excData = task.MyData as ExcData;

                IExcContext context = excData.Context;



                // clear mailbox source tree view

                InitializeSourceView();



                // delete the temporary folder where the mailbox attachment was saved in

                DeleteTempFolder();



                RefreshSourceActions();

            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }



            Tm.TraceReturn(Tm.TraceFm);

        }



        private bool IsMailDataInterfaceBusy()

        {

            // Only the BUSY process status blocks new actions; every other status counts as free.
            return this._mailDataInterface.ProcessStatus == MailDataInterface.MAPIProcessStatus.MAPI_PROCESS_BUSY;

        }



        private void IMRRestorePublicFolder()

        {

            Tm.TraceEnter(Tm.TraceFm);



            Tm.TraceReturn(Tm.TraceFm);

        }



        private void IMRRestoreArchiveMailbox()

        {

            Tm.TraceEnter(Tm.TraceFm);



            Tm.TraceReturn(Tm.TraceFm);

        }





        public async void SaveMailAttachment()

        {

            await Task.Run(() =>

            {

                Thread.Sleep(0);

            });



        }



        /// <summary>
        /// Queues population of a deleted mailbox selected in the source tree. It returns without
        /// work unless the node's tag is a mailbox whose Mailbox is set, marked deleted and not yet
        /// populated. Repeating the action on an already populated mailbox does nothing.
        /// </summary>
        public void PopulateDeletedMailbox()

        {

            Tm.TraceEnter(Tm.TraceFm);



            TreeNode selectedNode = this.sourceTreeView.SelectedNode;

            IMRTreedata treeData = selectedNode.Tag as IMRTreedata;



            if (!treeData.IsMailbox()) //Enable this action only for a mailbox.

            {

                Tm.TraceReturn(Tm.TraceFm);

                return;

            }



            Mailbox mailbox = (treeData as IMRTreeMailbox).Mailbox;

            if (mailbox == null || !mailbox.IsDeletedMailbox || mailbox.IsPopulated)

            {

                Tm.TraceReturn(Tm.TraceFm);

                return;

            }



            // Set the context fields

            IExcContext excContext = new ExcContext();

            SetDefaultContextValue(ref excContext);



            // Background task

            ExcData excData = new ExcData { Context = excContext, Data = treeData };



            IComputer icomp = ScopeNodeManager.GetIComputer(this._hostControl.MyComputerScopeNode);



            if (excData != null && icomp != null)

            {

                excData.NodeInstanceId = icomp.NodeInstanceId;

            }



            // The tree data travels as ExcData.Data, so the background work can reach both the
            // Mailbox and its TreeNode.
            WorkloadTask backgroundTask = new WorkloadTask

            {

                Name = "PopulateDeletedMailbox",

                MyData = excData,

                Description = FmString.PopulateDeletedMailbox,

                BackgroundWork = this.PopulateDeletedMailboxBackgroundWork,

                UpdateUI = this.PopulateDeletedMailboxUpdateUI,

                BackgroundWorkComplete = this.CommonBackgroundWorkComplete

            };



            WorkloadTaskManager.SubmitTask(backgroundTask);



            Tm.TraceReturn(Tm.TraceFm);

        }



        /// <summary>
        /// Restores a deleted mailbox held in the RDB into a temporary mailbox folder, then swaps
        /// that temporary mailbox into the tree node's tag. The local status is never changed, so
        /// Context.Status.RC is 0 on every path, including guard exits, declined prompts, failed
        /// restores and exceptions.
        /// </summary>
        public WorkloadTask PopulateDeletedMailboxBackgroundWork(WorkloadTask task)

        {

            Tm.TraceEnter(Tm.TraceFm);



            DisableRDBActions(true);



            ExcData excData = task.MyData as ExcData;

            IMRTreeMailbox treeMailbox = excData.Data as IMRTreeMailbox;



            Mailbox mailbox = treeMailbox.Mailbox;

            TreeNode mailnNode = treeMailbox.TreeNode;

            IExcContext context = excData.Context;

            int status = 0;



            // Rechecked when the task runs: a mailbox that is missing or already populated is
            // skipped with RC 0.
            if (mailbox == null || mailbox.IsPopulated)

            {

                // 2040541

                // complete the update status, or else, the action will remain disabled &

                // the wait to finish control will not stop.

                excData.Context.Status = new ExcStatus();

                excData.Context.Status.RC = status;



                Tm.TraceReturn(Tm.TraceFm);

                return task;

            }



            try

            {

                Mailbox tempMailbox = null; //Mailbox to populate



                // FR 1.3 Start

                // The following logic is from code review for FR 1.3



                if (mailbox != null && mailbox.IsDeletedMailbox && mailbox.InRDB)

                {

                    // Only deleted mailboxes that are in the RDB reach this prompt. Answering No
                    // leaves tempMailbox null, so the tree is not changed.
                    DialogResult result = MessageHandler.DisplayQuestionYesNo(FmString.DeletedOrMoved);

                    if (result == DialogResult.Yes)

                    {

                        string tempFolder = string.Empty;

                        ICapabilityManagerExc capabilityMgr = CapabilityManagerExcFactory.Create();



                        // Set the context fields

                        IExcContext excContext = new ExcContext();

                        SetDefaultContextValue(ref excContext);



                        // The temp mailbox alias is resolved in this order: the value already
                        // cached on the interface, then the config file, then the MAPI connection
                        // info looked up through the CAS server. The result is cached on
                        // _mailDataInterface for later restores.
                        if (string.IsNullOrEmpty(_mailDataInterface.TempMailboxAlias))

                        {

                            _mailDataInterface.TempMailboxAlias = this._exchangeManager.ExcConfigFile.TempMailboxAlias;



                            if (String.IsNullOrEmpty(_mailDataInterface.TempMailboxAlias))

                            {

                                IExcVersion excVersion = new ExcVersion();

                                string casServer = string.Empty;

                                string exchangeOrganizationName = string.Empty;

                                string tempMailboxAlias = string.Empty;



                                casServer = this._exchangeManager.GetCASServer();

                                capabilityMgr.getMAPIConnectionInfo(ref excVersion, ref casServer, ref exchangeOrganizationName, ref tempMailboxAlias, context);

                                _mailDataInterface.TempMailboxAlias = tempMailboxAlias;

                            }

                        }

                        // The bad item limit defaults to -1. A config value of 50 gives 50. An
                        // empty, blank or non-numeric value such as abc gives -1; the reset is
                        // needed because TryParse leaves 0 in the out variable on failure.
                        int mailboxBadItemLimit = -1;

                        string mbBadItemLimitStr = this._exchangeManager.ExcConfigFile.MailboxBadItemLimit;

                        if (!string.IsNullOrEmpty(mbBadItemLimitStr) && !string.IsNullOrWhiteSpace(mbBadItemLimitStr) && !Int32.TryParse(mbBadItemLimitStr, out mailboxBadItemLimit))

                        {

                            mailboxBadItemLimit = -1;

                        }



                        int rc;

                        // tempFolder is still empty when traced; restoreMailboxToFolder fills it
                        // through the ref parameter.
                        Tm.TraceInformation(Tm.TraceFm, "Calling RestoreMailboxToFolder targetAlias:{0} sourceDisplayName:{1} targetFolder:{2} mailboxBadItemLimit:{3}", this._mailDataInterface.TempMailboxAlias, mailbox.Guid, tempFolder, mailboxBadItemLimit);



                        // restore to tempMailbox & return the restored folder in tempFolder

                        rc = capabilityMgr.restoreMailboxToFolder(_mailDataInterface.TempMailboxAlias, mailbox.Guid, ref tempFolder, mailboxBadItemLimit, context);



                        // A non-zero rc clears the cached alias and the in-use flag, so the next
                        // restore resolves the alias again. The populate step below depends only
                        // on tempFolder being filled, not on rc.
                        if (rc != 0)

                        {

                            _mailDataInterface.TempMailboxAlias = string.Empty;

                            Settings.Default.ExcTempMailboxInUsed = false;

                        }



                        // populate the tempMailbox

                        if (!string.IsNullOrEmpty(tempFolder))

                        {

                            // The temporary mailbox is addressed by the temp alias and marked in
                            // use before PopulateMailbox loads it.
                            tempMailbox = new Mailbox { Alias = _mailDataInterface.TempMailboxAlias };

                            Settings.Default.ExcTempMailboxInUsed = true;



                            _mailDataInterface.PopulateMailbox(tempMailbox);



                            // These flags are set after PopulateMailbox, so they override whatever
                            // it left in IsDeletedMailbox and MailboxTypeRaw.
                            tempMailbox.IsDeletedMailbox = true;

                            tempMailbox.MailboxTypeRaw = "UserMailbox";



                            //Until client datastore recovery access is not fully work, reset the InRDB to false to allow all actions are enabled after restored execution.

                            tempMailbox.InRDB = false;



                            // A leading character with code 7 is stripped before the folder is
                            // stored. tempFolder is non-empty here, so index 0 exists.
                            if (tempFolder[0] == 7) //Control-G

                            {

                                tempFolder = tempFolder.Remove(0, 1);

                            }



                            // TempFolder becomes the prefix PopulateDeletedMailboxUpdateUI uses to
                            // select folders; DisplayName is copied from the original deleted
                            // mailbox.
                            tempMailbox.TempFolder = tempFolder;

                            tempMailbox.DisplayName = mailbox.DisplayName;

                            tempMailbox.IsPopulated = true;

                        }

                    }



                    // If temp Mailbox has been populated, repopulate folders

                    if (tempMailbox != null)

                    {

                        // update the mailboxNode's tag, not the new tempNode's tag

                        mailnNode.Tag = new IMRTreeMailbox { Mailbox = tempMailbox, TreeNode = mailnNode };



                        // Folders are loaded with the current Filter after the tag swap; these are
                        // the folders the UI step turns into child nodes.
                        tempMailbox.Folders = this._mailDataInterface.GetMailboxFolders(tempMailbox, this.Filter);

                    }

                }

                // FR 1.3 Ends

            }

            catch (Exception ex)

            {

                // Exceptions fall through to the status reset below, so the task still completes
                // with RC 0.
                Tm.TraceException(Tm.TraceFm, ex);

            }



            // 2040541

            // complete the update status, or else, the action will remain disabled &

            // the wait to finish control will not stop.

            excData.Context.Status = new ExcStatus();

            excData.Context.Status.RC = status;



            Tm.TraceReturn(Tm.TraceFm);

            return task;

        }



        /// <summary>
        /// Builds child nodes under the mailbox node from the temporary mailbox. orgMailbox comes
        /// from mailboxNode.Tag, which the background step replaced, so it is the temporary
        /// mailbox, not the one in excData.Data. This method has no try/catch, so its exceptions
        /// reach the caller.
        /// </summary>
        public void PopulateDeletedMailboxUpdateUI(WorkloadTask task)

        {

            ExcData excData = task.MyData as ExcData;

            IMRTreeMailbox treeMailbox = excData.Data as IMRTreeMailbox;

            TreeNode mailboxNode = treeMailbox.TreeNode;



            // Populate TreeNodes with populated mailbox folder data

            Mailbox orgMailbox = (mailboxNode.Tag as IMRTreeMailbox).Mailbox;



            // Nothing is added when the background step left the mailbox without folders.
            if (orgMailbox != null && orgMailbox.Folders != null && orgMailbox.Folders.Count > 0)

            {

                // Remove mailbox folders that are not in the restored set from the master list



                // osf rc2 - put temp folder path in temp storage in the mailbox object

                orgMailbox.Folders.RemoveAll(x => (x.Path.StartsWith(orgMailbox.TempFolder) && !x.Path.Equals(orgMailbox.TempFolder)) == false);



                // The RemoveAll above keeps only folders strictly below TempFolder. With
                // TempFolder \T, \T\Inbox stays, while \T itself and \Other are removed. The same
                // test inside this loop therefore holds for every remaining folder.
                foreach (MailboxFolder folder in orgMailbox.Folders)

                {

                    string[] folders = folder.GetFolders();



                    if (folder.Path.StartsWith(orgMailbox.TempFolder) && !folder.Path.Equals(orgMailbox.TempFolder))

                    {

                        List<string> folderList = new List<string>(folders);

                        // The first two segments returned by GetFolders are dropped before
                        // building nodes; for example [a, b, Inbox, Sub] becomes [Inbox, Sub], so
                        // the leaf text is Sub.
                        folderList.RemoveRange(0, 2);

                        folders = folderList.ToArray();





                        int lastIndexInPath = folders.Length - 1;

                        string leafNameInPath = folders[lastIndexInPath];

                        // An explicit TypeName wins; otherwise the name is looked up in
                        // FolderTypeString by the numeric value of Type, and that name picks the
                        // image.
                        string typeName = folder.TypeName != null ? folder.TypeName : folder.FolderTypeString[(int)folder.Type];

                        int imageIndex = ImageManager.GetFastBackImrImageIndex(typeName);

                        TreeNode node = new TreeNode(leafNameInPath, imageIndex, imageIndex);



                        // Associate data with node

                        node.Tag = new IMRTreeFolder { Folder = folder, TreeNode = node };



                        // A single remaining segment is a direct child of the mailbox node and is
                        // added without searching.
                        if (folders.Length == 1)

                        {

                            mailboxNode.Nodes.Add(node);

                        }

                        else

                        {

                            // finding the correct node to add it in the tree.

                            TreeNode parentNode = mailboxNode;

                            bool foundPath = false;



                            // Walks from the mailbox node one segment at a time, matching children
                            // by text from the last child back. Example: for [Inbox, Sub], finding
                            // Inbox descends into it; Sub is not found, so the node is added under
                            // Inbox. If every segment, leaf included, already exists, the loop
                            // ends without adding the node.
                            for (int i = 0; i < folders.Length; i++)

                            {

                                foundPath = false;



                                for (int j = parentNode.Nodes.Count - 1; j >= 0; j--)

                                {

                                    TreeNode _node = parentNode.Nodes[j];

                                    // CompareTo is culture-sensitive and case-sensitive, so inbox
                                    // does not match Inbox.
                                    if (_node.Text.CompareTo(folders[i]) == 0)

                                    {

                                        parentNode = _node;

                                        foundPath = true;

                                        break;

                                    }

                                }



                                // The not-found branch adds the node once and then ends the walk,
                                // since adding the same node to a second parent makes
                                // TreeNodeCollection.Add throw, and this method has no catch.
                                if (!foundPath)

                                {

                                    // bad!!, cannot found the correct path for a folder!..

                                    parentNode.Nodes.Add(node);

                                    break;

                                }

                            }

                        }

                    }

                }

            }

        }



        /// <summary>
        /// Stops and restarts the mail data interface, then fills the source tree, passing the
        /// optional mailbox on to PopulateSourceTree. RefreshActions sits outside the try, so
        /// actions are refreshed even when a step throws.
        /// </summary>
        public void RefreshSourceView(Mailbox mailbox = null)

        {

            Tm.TraceEnter(Tm.TraceFm);

            try

            {

                StopMailDataInterface();

                StartMailDataInterface();



                // Populate Mailboxes to root of tree

                PopulateSourceTree(mailbox);

            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }



            RefreshActions();



            Tm.TraceReturn(Tm.TraceFm);

        }



        /// <summary>
        /// Uses the same restart sequence as RefreshSourceView for the destination tree, passing
        /// focusedNodePath on to PopulateDestinationTree; actions are refreshed even after an
        /// exception.
        /// </summary>
        public void RefreshDestinationView(Mailbox mailbox, string focusedNodePath = null)

        {

            Tm.TraceEnter(Tm.TraceFm);

            try

            {

                StopMailDataInterface();

                StartMailDataInterface();

                PopulateDestinationTree(mailbox, focusedNodePath);

            }

            catch (Exception ex)

            {

                Tm.TraceException(Tm.TraceFm, ex);

            }



            RefreshActions();



            Tm.TraceReturn(Tm.TraceFm);

        }



        public bool IsSourceTreeEmpty()

        {

            // Counts the children of the root at index 0, so a tree holding only the root from
            // SetTreeRoot is empty. Calling this before any root exists throws
            // ArgumentOutOfRangeException.
            return this.sourceTreeView.Nodes[0].Nodes.Count == 0;

        }



        public Mailbox GetSourceSelectedMailboxInfo()

        {

            // Returns the selected node's mailbox, or null when the selection is a folder or other
            // non-mailbox item.
            IMRTreedata imrTreedata = this.sourceTreeView.SelectedNode.Tag as IMRTreedata;

            if (imrTreedata.IsMailbox())

            {

                return (imrTreedata as IMRTreeMailbox).Mailbox;

            }

            return null;

        }



        public void SetTreeRoot(string view, string rootNodeText)

        {

            Tm.TraceEnter(Tm.TraceFm);



            try

            {

                // Any view name other than exactly Source (case-sensitive comparison) selects the
                // destination tree.
                TreeView tree = string.Compare(view, "Source") == 0 ? this.sourceTreeView : this.destinationTreeView;



                tree.Nodes.Clear();

                // The same image index serves as both the normal and the selected image of the
                // root.
                TreeNode rootNode = new TreeNode(rootNodeText, 10, 10);

                tree.Nodes.Add(rootNode);



                // The new root is handed to the matching data object, _sourceData or _destData,
                // through AssociateNode.
                if (string.Compare(view, "Source") == 0)

                    _sourceData.AssociateNode(rootNode);

                else

                    _destData.AssociateNode(rootNode);

            }

            catch(Exception ex)

            {

                 Tm.TraceException(Tm.TraceFm, ex);       

            }

            

            Tm.TraceReturn(Tm.TraceFm);

        }



        /// <summary>
        /// Selects and expands the node whose path matches pathOfFocusedNode, walking down from the
        /// root at index 0. PST paths use || between segments, others use the tree's own
        /// PathSeparator. Example with separator \: Root||Inbox||Sub splits into three parts, and
        /// the walk compares FullPath against Root\Inbox, then Root\Inbox\Sub.
        /// </summary>
        private void SetFocusedNode(TreeView tree, string pathOfFocusedNode, bool isPST)

        {

            Tm.TraceEnter(Tm.TraceFm);



            if (tree != null && !String.IsNullOrEmpty(pathOfFocusedNode))

            {

                try

                {

                    string pathSeparator = isPST ? "||" : tree.PathSeparator;

                    string[] nodePath = pathOfFocusedNode.Split(new string[] { pathSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    TreeNode currentNode = tree.Nodes[0];

                    // The first segment is never compared on its own, but it must equal the root's
                    // text, because every FullPath below starts with the root text.
                    string currentFullPath = nodePath[0];

                    for (int i = 1; i < nodePath.Length; i++)

                    {

                        bool found = false;

                        currentFullPath += tree.PathSeparator + nodePath[i];

                        foreach (TreeNode node in currentNode.Nodes)

                        {

                            if (node.FullPath == currentFullPath)

                            {

                                currentNode = node;

                                found = true;

                                break;

                            }

                        }

                        // A missing segment stops the walk at the deepest match; that partial node
                        // then fails the full-path check below, so nothing is selected.
                        if (!found)

                            break;

                    }



                    // The final check rebuilds the full path with the tree's separator. Empty
                    // segments dropped by the split are kept here, so a path such as Root||||Inbox
                    // never matches.
                    string fullPath = isPST ? pathOfFocusedNode.Replace("||", tree.PathSeparator) : pathOfFocusedNode;

                    if (currentNode.FullPath == fullPath)

                    {

                        tree.SelectedNode = currentNode;

                        tree.SelectedNode.Expand();

                    }

                }

                catch(Exception ex)

                {

                    Tm.TraceException(Tm.TraceFm, ex);

                }

            }



            Tm.TraceReturn(Tm.TraceFm);

        }



        /// <summary>
        /// Right-clicking selects the node under the pointer first, so context-menu handlers see
        /// the clicked node as SelectedNode.
        /// </summary>
        private void treeView_MouseDown(object sender, MouseEventArgs e)

        {

            Tm.TraceEnter(Tm.TraceFm);



            /*

                Whenever the user clicks on an unselected node with the mouse, 

                the BeforeSelect and AfterSelect events are raised before the 

                MouseUp event has a chance to fire. This is a problem if the 

                right mouse button is used to select the node because no event 

                exists that fires after the node is selected but before the 

                ContextMenuStrip is shown.



                Written as a normal event to imitating left button selection on a node. But to support right selection.

            */



            if (e.Button == MouseButtons.Right)

            {

                TreeView tree = sender as TreeView;

                try

                {

                    TreeViewHitTestInfo hit = tree.HitTest(e.X, e.Y);

                    if (!hit.Node.IsSelected)

                    {

                        tree.SelectedNode = hit.Node;

                    }

                }

                catch (Exception ex)

                {

                    Tm.TraceException(Tm.TraceFm, ex);

                }

            }



            Tm.TraceReturn(Tm.TraceFm);

        }





        private void DestinationAfterSelect(object sender, TreeViewEventArgs e)

        {

            Tm.TraceEnter(Tm.TraceFm);



            // Nodes whose labels are being edited are not refreshed, so DestinationRefreshNode
            // does not disturb a rename in progress.
            if (!e.Node.IsEditing)

            {

                DestinationRefreshNode(e.Node);

            }



            Tm.TraceReturn(Tm.TraceFm);

        }

    }

}
