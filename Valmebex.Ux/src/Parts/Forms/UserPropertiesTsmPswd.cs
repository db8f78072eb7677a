/*
 * Implements a property page that shows which node the TSM connection uses and lets the user
 * change its password for the file system, Exchange or SQL workload chosen by the property sheet.
 * When the page is activated it queues a task whose background step asks that workload's
 * capability manager for connection information and stores the node name; the UI step then puts
 * that name in the heading. A password change validates the three masked boxes, builds a
 * workload-specific context holding the old and new password, and queues a second task whose
 * background step calls SetTsmPswd and records its return code. Both tasks finish in
 * UpdateTaskStatusFields, which turns the context's Status into the task result and, for the
 * password task only, into the message box and icon. The background and UI steps share state
 * through the _nodeName, _statusRc and _refreshIsInProgress fields rather than through the task
 * object.
 */
using System;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Parts.Root;
using Dp.Client;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Exchange;
using Capability.Contracts.Sql;
using Capability.Manager.FileSystem;
using Capability.Manager.Exchange;
using Capability.Manager.Sql;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Exchange;
using Capability.Implementations.Sql;
using Valmebex.Ux.Workloads.Common.Objects;
using WorkloadType = Dp.Client.DpCommon.WorkloadType;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    ///     This UserPropertiesTsmPswd class represents the property page for the dp pswd and allows an user
    ///     to change the pswd.
    /// </summary>
    public partial class UserPropertiesTsmPswd : FcmPropertiesUserControl
    {
        /// <summary>
        /// Node name shown in the heading; it keeps the not-available text until a connection query
        /// returns RC 0.
        /// </summary>
        private string _nodeName = FmString.NotAvailable;
        /// <summary>
        /// Return code of the last SetTsmPswd call, written by UpdatePwdBackgroundWork and read by
        /// UpdatePwdUI; it starts at -1, so anything other than a completed call returning 0 is
        /// shown as a failure.
        /// </summary>
        private int _statusRc = -1;
        /// <summary>
        /// True from submitting the connection query until its completion handler runs; SetActive
        /// checks it so that reactivating the page does not queue a second query.
        /// </summary>
        private bool _refreshIsInProgress;

        /// <summary>
        ///     Default class constructor for the pswd property page.
        /// </summary>
        public UserPropertiesTsmPswd(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
            // The resource text is a format string; its placeholder gets "TSM" until
            // PopulateDisplayUpdateUI replaces the whole text with the node-specific heading.
            labelChangePwd.Text = string.Format(labelChangePwd.Text, "TSM");
            // Overrides the FixedSingle border set in InitializeComponent, so the read-only
            // message box reads as plain text.
            textBoxMessage.BorderStyle = BorderStyle.None;
        }

        #region GENERAL
        /// <summary>
        /// Wired to Load by the designer but empty; the page's data is loaded from SetActive
        /// through InitializePage instead.
        /// </summary>
        private void UserPropertiesTsmPwd_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        ///     "textBoxTextChanged" Event Handler to Clear the Errors 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxTextChanged(object sender, EventArgs e)
        {
            // Wired to TextChanged of all three password boxes, so any edit removes the error
            // icons and the result message left by an earlier attempt.
            ClearErrorIndicators();
        }

        /// <summary>
        ///     "SetActive" Event Handler
        ///     Called when the page is set as active,
        ///     which is also called when the property page is first displayed 
        ///     Sets the focus to the line edit control for the prop page. 
        /// </summary>
        public override void SetActive()
        {
            // Skips a new connection query while the previous one is still pending, so quick
            // reactivation does not stack duplicate tasks.
            if (_refreshIsInProgress == false)
            {
                InitializePage();
            }
            // Apply is enabled on every activation, because applying is what runs IsOkayToContinue
            // and with it the password update.
            FmPropertySheet.ApplyButtonEnabled = true;
            maskedTextBoxOldPwd.Focus();
        }

        /// <summary>
        ///     Called when the page should be initialized.  Tasks are submitted to a queue which
        ///     are all processed serially.  This task retrieves the current Tsm Node Information for the display page
        /// </summary>
        private void InitializePage()
        {
            TsmData tsmData = new TsmData
            {
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId,
            };
            // The query only needs an empty context of the matching type; credentials or file
            // paths are filled in later by LoadPageCfgData. For any other workload type no context
            // is set.
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    IFsContext myFsContext = new FsContext();
                    tsmData.Context = myFsContext;
                    break;
                case WorkloadType.Exchange:
                    IExcContext myExcContext = new ExcContext();
                    tsmData.Context = myExcContext;
                    break;
                case WorkloadType.SQL:
                    ISqlContext mySqlContext = new SqlContext();
                    tsmData.Context = mySqlContext;
                    break;
            }
            // The three callbacks split the work: PopulateDisplayBackgroundWork fills _nodeName,
            // PopulateDisplayUpdateUI shows it, and PopulateDisplayBackgroundWorkComplete records
            // the status and clears the refresh flag.
            WorkloadTask task = new WorkloadTask
            {
                Name = "GetTsmConnectionInformation",
                MyData = tsmData,
                Description = FmString.GetTsmConnectionInformation,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = PopulateDisplayUpdateUI,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // Set before submitting so that an activation arriving while the query is queued
            // already sees the refresh as pending.
            _refreshIsInProgress = true;
            FmPropertySheet.SubmitTask(task);
            // Marked initialized as soon as the task is queued, not when the query finishes.
            FmPropertyPage.IsInitialized = true;
        }

        /// <summary>
        ///     This function runs in a different thread.  You should only use it to get configuration data.  Do
        ///     not reference the UI controls`
        /// </summary>
        /// <param name="task">The current WorkLoad task</param>
        /// <returns>The WorkLoad task</returns>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                // A failing query is only traced and the task is returned either way; _nodeName
                // then keeps its earlier value.
                LoadPageCfgData(tsmData, task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }

        /// <summary>
        ///     This function runs in the main thread, and you should use it to update the
        ///     UI controls with the retrieved data.
        /// </summary>
        /// <param name="task">The current WorkLoad task</param>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            try
            {
                // The node name is uppercased before formatting, e.g. "node1" appears as "NODE1";
                // after a failed query the not-available text is shown uppercased instead.
                labelChangePwd.Text = string.Format(FmString.ChangePwdForNode, _nodeName.ToUpper());
                // Hiding the Update button leaves IsOkayToContinue as the remaining caller of
                // UpdatePwd in this class.
                buttonUpdate.Visible = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        ///     This function is called when the background work of getting the connection information is complete. Any
        ///     GUI update related to the task status can be performed here.
        /// </summary>
        /// <param name="task">The current WorkLoad task</param>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Sets the task's Result and Messages; its description does not match the password
                // task's, so the message box is left alone.
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // Cleared outside the try block, so even a failed status update allows SetActive to
            // run a fresh query next time.
            _refreshIsInProgress = false;

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion

        #region BUTTON_CALLBACKS
        /// <summary>
        ///     Called when the user clicks the "Update" button. 
        /// </summary>
        /// <param name="sender">Caller of this function</param>
        /// <param name="e">        Additional arguments to the actual click</param>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Old messages and icons are cleared first so that only the errors from this
            // validation pass remain visible.
            ClearErrorIndicators();
            UpdatePwd();
        }
        /// <summary>
        ///     Called when the user select the update Button 
        ///     Check for UI Error Indicators and Clear them before proceeding UpdatePwd POP UP.
        /// </summary>
        private void ClearErrorIndicators()
        {
            // Resets every indicator this page sets: per-box error icons, the result text and the
            // result image.
            errorProvider1.Clear();
            textBoxMessage.Text = string.Empty;
            pictureBoxMessage.Image = null;
        }

        #endregion

        #region APPLY_BUTTON_PROCESSING
        /// <summary>
        ///     This function is used whenever you need the property sheet to not apply the values and close
        ///     the form.
        /// </summary>
        /// <returns>
        ///     True if it is okay to continue and close
        ///     False if update fails and it is not okay to continue
        /// </returns>
        public override bool IsOkayToContinue()
        {
            // Starts as true, so an exception escaping UpdatePwd lets the sheet continue;
            // UpdatePwd normally catches its own exceptions.
            bool rc = true;
            try
            {
                ClearErrorIndicators();
                // The result reflects validation only: true means the update task was queued, not
                // that the password changed, and false keeps the sheet open with error icons on
                // the boxes.
                rc = UpdatePwd();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return rc;
        }

        #endregion

        #region HELPER_FUNCTIONS
        private bool ValidateParameters()
        {
            // Clears old icons before the checks, because each failing check only adds an error
            // and never removes one.
            bool parametersAreValid = false;
            errorProvider1.Clear();
            // The && chain stops at the first failure, so only one box is flagged at a time; with
            // both the old and new boxes empty, only the old-password box gets an icon.
            if (ValidateOldPwd() &&
                ValidateNewPwd() &&
                ValidateConfirmPwd() &&
                ValidatePwdMatch())
            {
                parametersAreValid = true;
            }
            return parametersAreValid;
        }

        private bool ValidateOldPwd()
        {
            // Only null or empty is rejected; text made of spaces passes this check.
            bool valid = !string.IsNullOrEmpty(maskedTextBoxOldPwd.Text);

            if (!valid)
                errorProvider1.SetError(maskedTextBoxOldPwd, string.Format(FmString.EnterTheOldTsmPwd, "TSM"));

            return valid;
        }

        private bool ValidateNewPwd()
        {
            // Same emptiness rule as the old password; no length or content rules are applied
            // here.
            bool valid = !string.IsNullOrEmpty(maskedTextBoxNewPwd.Text);

            if (!valid)
                errorProvider1.SetError(maskedTextBoxNewPwd, string.Format(FmString.EnterTheNewTsmPwd, "TSM"));

            return valid;
        }

        private bool ValidateConfirmPwd()
        {
            // The confirm box must be filled before the match is checked, so an empty confirm box
            // gets the "confirm" error rather than the mismatch error.
            bool valid = !string.IsNullOrEmpty(maskedTextBoxConfirmPwd.Text);

            if (!valid)
                errorProvider1.SetError(maskedTextBoxConfirmPwd, string.Format(FmString.ConfirmTheTsmPwd, "TSM"));

            return valid;
        }

        private bool ValidatePwdMatch()
        {
            // string.Equals is ordinal and case-sensitive, so "Secret1" and "secret1" count as a
            // mismatch.
            bool valid = maskedTextBoxNewPwd.Text.Equals(maskedTextBoxConfirmPwd.Text);

            if (!valid)
                errorProvider1.SetError(maskedTextBoxConfirmPwd, string.Format(FmString.TsmChangePwdConfirmationFailed, "TSM"));

            return valid;
        }

        private bool UpdatePwd()
        {
            bool rc = false;
            try
            {
                // rc carries the validation result straight through to the caller; a later failure
                // of the queued update does not change it.
                rc = ValidateParameters();
                if (rc)
                {
                    // Copies the old and new passwords out of the boxes on the UI thread, before
                    // the background step runs.
                    TsmData tsmData = InitializeContextAndTsmData();
                    if (tsmData != null)
                    {
                        WorkloadTask task = new WorkloadTask
                        {
                            Name = "SetTsmPwd",
                            MyData = tsmData,
                            Description = string.Format(FmString.UpdateTsmPwdDescription, "TSM"),
                            BackgroundWork = UpdatePwdBackgroundWork,
                            UpdateUI = UpdatePwdUI,
                            BackgroundWorkComplete = UpdatePwdBackgroundWorkComplete
                        };
                        // The update runs through the sheet's serial task queue; its outcome
                        // arrives later in UpdatePwdUI and UpdatePwdBackgroundWorkComplete.
                        FmPropertySheet.SubmitTask(task);
                        errorProvider1.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return rc;
        }

        private TsmData InitializeContextAndTsmData()
        {
            // Builds a new context for each attempt so that the password fields and status from an
            // earlier attempt are not reused.
            TsmData tsmData = new TsmData
            {
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId,
            };
            // The old password goes into TsmPassword and the new one into newTsmPwd; the confirm
            // text is not passed on, since it only had to match. For any other workload type the
            // context is left unset.
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    FsContext myFsContext = new FsContext
                    {
                        TsmPassword = maskedTextBoxOldPwd.Text,
                        newTsmPwd = maskedTextBoxNewPwd.Text
                    };
                    tsmData.Context = myFsContext;
                    break;
                case WorkloadType.Exchange:
                    ExcContext myExcContext = new ExcContext
                    {
                        TsmPassword = maskedTextBoxOldPwd.Text,
                        newTsmPwd = maskedTextBoxNewPwd.Text
                    };
                    tsmData.Context = myExcContext;
                    break;
                case WorkloadType.SQL:
                    SqlContext mySqlContext = new SqlContext
                    {
                        TsmPassword = maskedTextBoxOldPwd.Text,
                        newTsmPwd = maskedTextBoxNewPwd.Text
                    };
                    tsmData.Context = mySqlContext;
                    break;
            }
            return tsmData;
        }

        private WorkloadTask UpdatePwdBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                // This local is never used below.
                TsmDataHelper TsmDataHelper = new TsmDataHelper();
                switch (FmPropertySheet.WorkloadType)
                {
                    case WorkloadType.FileSystem:
                        // A fresh manager is created for each call; TraceMMC routes its trace
                        // messages through TraceCallback into Tm.
                        ICapabilityManagerFileSystem myCapabilityManagerFileSystem = CapabilityManagerFileSystemFactory.Create(null);
                        IFsContext fsFcmData = tsmData.Context as IFsContext;
                        myCapabilityManagerFileSystem.TraceMMC = TraceCallback;
                        // The status and password-check delegates are assigned only when empty, so
                        // delegates already on the context are kept.
                        if (fsFcmData.CommonStatusDelegate == null)
                            fsFcmData.CommonStatusDelegate = task.CallbackFromUnmanaged;
                        if (fsFcmData.TsmPwdCallbackFunc == null)
                            fsFcmData.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        // A remote node uses the credential and computer name stored under its
                        // instance id; a local node, or no node at all, uses the workload's local
                        // config and option files instead.
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            fsFcmData.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            fsFcmData.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            fsFcmData.ConfigFile = Files.DpFileSystemCfgFile;
                            fsFcmData.TsmOptFile = Files.DpFileSystemOptFile;
                        }
                        IFsStatus TsmloginStatus = myCapabilityManagerFileSystem.SetTsmPswd(fsFcmData);
                        // Recorded in a field because UpdatePwdUI reads the return code from
                        // _statusRc, not from the task.
                        _statusRc = TsmloginStatus.RC;
                        break;
                    // Same steps as the file-system case, using the Exchange manager, context type
                    // and Exchange config and option files.
                    case WorkloadType.Exchange:
                        ICapabilityManagerExc myCapabilityManagerExc = CapabilityManagerExcFactory.Create(null);
                        IExcContext excFcmData = tsmData.Context as IExcContext;
                        myCapabilityManagerExc.TraceMMC = TraceCallback;
                        if (excFcmData.commonStatusDelegate == null)
                            excFcmData.commonStatusDelegate = task.CallbackFromUnmanaged;
                        if (excFcmData.TsmPwdCallbackFunc == null)
                            excFcmData.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            excFcmData.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            excFcmData.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            excFcmData.ConfigFile = Files.DpExchangeCfgFile;
                            excFcmData.TsmOptFile = Files.DpExchangeOptFile;
                        }
                        IExcStatus tsmlStatus = myCapabilityManagerExc.SetTsmPswd(excFcmData);
                        _statusRc = tsmlStatus.RC;
                        break;
                    // Same steps again, using the SQL manager, context type and SQL config and
                    // option files.
                    case WorkloadType.SQL:
                        ICapabilityManagerSql myCapabilityManagerSql = CapabilityManagerSqlFactory.Create(null);
                        ISqlContext sqlFcmData = tsmData.Context as ISqlContext;
                        myCapabilityManagerSql.TraceMMC = TraceCallback;
                        if (sqlFcmData.commonStatusDelegate == null)
                            sqlFcmData.commonStatusDelegate = task.CallbackFromUnmanaged;
                        if (sqlFcmData.TsmPwdCallbackFunc == null)
                            sqlFcmData.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            sqlFcmData.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            sqlFcmData.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            sqlFcmData.ConfigFile = Files.DpSqlCfgFile;
                            sqlFcmData.TsmOptFile = Files.DpSqlOptFile;
                        }
                        ISqlStatus tsmlStatusSql = myCapabilityManagerSql.SetTsmPswd(sqlFcmData);
                        _statusRc = tsmlStatusSql.RC;
                        break;
                }
                // Puts the context back on the task, where UpdateTaskStatusFields reads its
                // Status.
                task.MyData = tsmData;
            }
            catch (Exception ex)
            {
                // An exception here leaves _statusRc at its last value, which is -1 if no update
                // has run yet.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }

        private WorkloadTask UpdatePwdBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // For this task the description matches, so the result text, icon and any messages
                // go into the message box.
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        private void UpdatePwdUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // On success the boxes are emptied; each box that held text raises TextChanged and
                // so runs ClearErrorIndicators, which empties the message box and icon.
                if (_statusRc == 0)
                {
                    maskedTextBoxOldPwd.Clear();
                    maskedTextBoxNewPwd.Clear();
                    maskedTextBoxConfirmPwd.Clear();
                }
                else
                {
                    // Any nonzero code, including the initial -1, shows the failure text with the
                    // error icon.
                    textBoxMessage.Text = string.Format(FmString.TheTsmPwdCouldNotBeUpdated, "TSM");
                    pictureBoxMessage.Image = FmImage.Error.ToBitmap();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                // messages stays null and RC stays -1 when the context or its Status is missing,
                // which is then reported as a failure with no messages.
                System.Collections.Generic.List<string> messages = null;
                int RC = -1;

                // Each case reads RC and Messages from the workload-specific Status type; the
                // three interfaces share no common type here.
                switch (FmPropertySheet.WorkloadType)
                {
                    case WorkloadType.FileSystem:
                        IFsContext fsData = tsmData.Context as IFsContext;
                        if (fsData != null && fsData.Status != null)
                        {
                            IFsStatus status = fsData.Status;
                            RC = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    case WorkloadType.Exchange:
                        IExcContext excData = tsmData.Context as IExcContext;
                        if (excData != null && excData.Status != null)
                        {
                            IExcStatus status = excData.Status;
                            RC = status.RC;
                            messages = status.Messages;
                        }
                        break;
                    case WorkloadType.SQL:
                        ISqlContext sqlData = tsmData.Context as ISqlContext;
                        if (sqlData != null && sqlData.Status != null)
                        {
                            ISqlStatus status = sqlData.Status;
                            RC = status.RC;
                            messages = status.Messages;
                        }
                        break;
                }


                // Both branches set task.Result for every task, but change the message box only
                // when the description matches the password task's description, compared
                // case-insensitively.
                switch (RC)
                {
                    // 0 indicates SUCCESS
                    case 0:
                        task.Result = FmString.Succeeded;
                        if (string.Compare(task.Description, string.Format(FmString.UpdateTsmPwdDescription, "TSM"), true) == 0)
                        {
                            textBoxMessage.Text = string.Format(FmString.TheTsmPwdHasBeenUpdated, "TSM");
                            pictureBoxMessage.Image = FmImage.Info.ToBitmap();
                        }
                        break;

                    // Non 0 indicates Failure
                    default:
                        task.Result = FmString.Failed;
                        if (string.Compare(task.Description, string.Format(FmString.UpdateTsmPwdDescription, "TSM"), true) == 0)
                        {
                            textBoxMessage.Text = string.Format(FmString.TheTsmPwdCouldNotBeUpdated, "TSM");
                            pictureBoxMessage.Image = FmImage.Error.ToBitmap();
                        }
                        break;
                }
                // An empty list and a null list both give empty Messages, so nothing is appended
                // to the box.
                if (messages == null || messages.Count == 0)
                {
                    task.Messages = string.Empty;

                }
                else
                {
                    // Messages are joined, trimmed, then newlines are turned into spaces; for
                    // example {"first\nline", "second"} becomes "first line, second". Trim runs
                    // first, so a trailing "\n" is removed rather than turned into a space.
                    task.Messages = string.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                    //updat only for Tsm Pwd
                    if (string.Compare(task.Description, string.Format(FmString.UpdateTsmPwdDescription, "TSM"), true) == 0)
                    {
                        // Appended on a new line under the success or failure text that the switch
                        // above just set.
                        textBoxMessage.Text += Environment.NewLine + task.Messages;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private void LoadPageCfgData(TsmData tsmData, WorkloadTask task)
        {
            try
            {
                // Connects with the same per-workload context setup as UpdatePwdBackgroundWork,
                // but calls GetFcmTsmConnectionInformation instead of SetTsmPswd.
                switch (FmPropertySheet.WorkloadType)
                {
                    case WorkloadType.FileSystem:
                        ICapabilityManagerFileSystem myCapabilityManagerFileSystem = CapabilityManagerFileSystemFactory.Create(null);
                        myCapabilityManagerFileSystem.TraceMMC = TraceCallback;
                        IFsContext myFsContext = tsmData.Context as IFsContext;
                        if (myFsContext.CommonStatusDelegate == null) myFsContext.CommonStatusDelegate = task.CallbackFromUnmanaged;
                        if (myFsContext.TsmPwdCallbackFunc == null) myFsContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            myFsContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            myFsContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            myFsContext.ConfigFile = Files.DpFileSystemCfgFile;
                            myFsContext.TsmOptFile = Files.DpFileSystemOptFile;
                        }
                        ITsmConnectionInfo myTsmConnectionInfo = myCapabilityManagerFileSystem.GetFcmTsmConnectionInformation(myFsContext);
                        // The node name is taken only when the context's Status reports RC 0;
                        // otherwise _nodeName keeps its previous value. A null Status throws here,
                        // and the exception is traced below.
                        if (myFsContext.Status.RC == 0)
                        {
                            _nodeName = myTsmConnectionInfo.Nodename;
                        }
                        break;
                    // Same steps as the file-system case, using the Exchange manager, context type
                    // and Exchange config and option files.
                    case WorkloadType.Exchange:
                        ICapabilityManagerExc myCapabilityManagerExc = CapabilityManagerExcFactory.Create(null);
                        myCapabilityManagerExc.TraceMMC = TraceCallback;
                        IExcContext myExcContext = tsmData.Context as IExcContext;
                        if (myExcContext.commonStatusDelegate == null) myExcContext.commonStatusDelegate = task.CallbackFromUnmanaged;
                        if (myExcContext.TsmPwdCallbackFunc == null) myExcContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            myExcContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            myExcContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            myExcContext.ConfigFile = Files.DpExchangeCfgFile;
                            myExcContext.TsmOptFile = Files.DpExchangeOptFile;
                        }
                        ITsmConnectionInfo myTsmConnectionInfo2 = myCapabilityManagerExc.GetFcmTsmConnectionInformation(myExcContext);
                        if (myExcContext.Status.RC == 0)
                        {
                            _nodeName = myTsmConnectionInfo2.Nodename;
                        }
                        break;
                    // Same steps again, using the SQL manager, context type and SQL config and
                    // option files.
                    case WorkloadType.SQL:
                        ICapabilityManagerSql myCapabilityManagerSql = CapabilityManagerSqlFactory.Create(null);
                        myCapabilityManagerSql.TraceMMC = TraceCallback;
                        ISqlContext mySqlContext = tsmData.Context as ISqlContext;
                        if (mySqlContext.commonStatusDelegate == null) mySqlContext.commonStatusDelegate = task.CallbackFromUnmanaged;
                        if (mySqlContext.TsmPwdCallbackFunc == null) mySqlContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            mySqlContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            mySqlContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            mySqlContext.ConfigFile = Files.DpSqlCfgFile;
                            mySqlContext.TsmOptFile = Files.DpSqlOptFile;
                        }
                        ITsmConnectionInfo myTsmConnectionInfoSql = myCapabilityManagerSql.GetFcmTsmConnectionInformation(mySqlContext);
                        if (mySqlContext.Status.RC == 0)
                        {
                            _nodeName = myTsmConnectionInfoSql.Nodename;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Assigned to each manager's TraceMMC; any message that is not a string is passed on as
        /// null.
        /// </summary>
        public void TraceCallback(Object message)
        {
            Tm.TraceInformation(Tm.TraceFm, (message as string));
        }
        #endregion
    }
}
