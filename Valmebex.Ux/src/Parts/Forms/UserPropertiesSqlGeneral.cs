/*
 * Shows and edits a set of SQL backup settings on a property page, loading them from and saving
 * them to a configuration store through the SQL capability manager. On activation a load task is
 * submitted: LoadPageCfgData fills the cached string fields in the background work,
 * PopulateDisplayUpdateUI copies those caches into the controls, and
 * PopulateDisplayBackgroundWorkComplete shows the status and re-enables Apply. When the sheet asks
 * to continue, the difference estimate is validated, and IndentifyChange compares each control
 * with its cached value to build set and remove lists. ExitPage submits a save task only if either
 * list is non-empty, and a save that returns 0 copies the written values back into the caches
 * through ApplyChange.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Root;
using Microsoft.ManagementConsole;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Tasks;
using Valmebex.Common;
using Valmebex.Ux.Workloads.SQL.Objects;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesSqlGeneral : FcmPropertiesUserControl
    {
        /// <summary>
        /// Fallback shown in textBoxChange when the loaded difference estimate is missing, not a
        /// whole number, or outside LowLimit..HighLimit inclusive; these three bounds apply only to
        /// display, while ValidateParameters checks against the SqlSettingConstants bounds.
        /// </summary>
        private static int DefaultValue = 20;
        private static int LowLimit = 0;
        private static int HighLimit = 99;
        /// <summary>
        /// Cached values last read from or written to the configuration, one per setting;
        /// IndentifyChange compares the controls against them ignoring case, and an empty string
        /// means the setting was absent or has been removed.
        /// </summary>
        private string _sqlServer = string.Empty;
        private string _fromSqlServer = string.Empty;
        private string _mountWait = string.Empty;
        private string _backupMethod = string.Empty;
        private string _diffEstimate = string.Empty;
        /// <summary>
        /// True from the moment a load is submitted until PopulateDisplayBackgroundWorkComplete
        /// runs; while it is set, SetActive starts no reload and leaves Apply off.
        /// </summary>
        private bool _refreshIsInProgress = false;
        /// <summary>
        /// Set once by the constructor and applied to checkBoxSQLCompress.Enabled each time the
        /// page loads.
        /// </summary>
        private bool _isSupportSqlCompress = false;
        private string _sqlCompress = string.Empty;
        private string _sqlChecksum = string.Empty;
        /// <summary>
        /// Rebuilt by IndentifyChange on each exit. The save context takes copies of these lists,
        /// and ApplyChange reads the copies after a successful write to update the cached
        /// values.
        /// </summary>
        private List<ISqlCfgItem> _setOptList = new List<ISqlCfgItem>();
        /// <summary>
        /// Names of settings whose text was cleared, so the save removes them instead of writing an
        /// empty value.
        /// </summary>
        private List<string> _removeOptList = new List<string>();

        /// <summary>
        /// The flag is stored before InitializeComponent, and the message box border is set to none
        /// afterwards so it overrides whatever border InitializeComponent applied.
        /// </summary>
        public UserPropertiesSqlGeneral(FormProperties sheet, bool isSupportSqlCompress)
            : base(sheet)
        {
            _isSupportSqlCompress = isSupportSqlCompress;
            InitializeComponent();
            textBoxMessage.BorderStyle = BorderStyle.None;
        }

        public override void SetActive()
        {
            // A reload is skipped while an earlier one is pending, so switching quickly between
            // pages submits one load rather than several.
            if (!_refreshIsInProgress)
                InitializePage();
            // Apply is enabled on every activation, whether or not anything changed, once the page
            // is loaded: before that the unloaded boxes would be saved over the real settings.
            FmPropertySheet.ApplyButtonEnabled = !_refreshIsInProgress;
        }

        private void InitializePage()
        {
            // A load needs no option lists; the command list and argument list are created empty
            // so none of them is null.
            ISqlContext context = new SqlContext() { CommandList = new List<string[]>() };

            SqlData SqlData = new SqlData()
            {
                Context = context,
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId,
                ArgsList = new List<string>()
            };

            WorkloadTask workloadTask = new WorkloadTask()
            {
                Name = "LoadPageCfgData",
                MyData = SqlData,
                Description = FmString.LoadPageCfgData,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = PopulateDisplayUpdateUI,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // Setting the flag after SubmitTask could leave it stuck at true if the task completed
            // before SubmitTask returned, which would block every later reload and keep Apply off.
            _refreshIsInProgress = true;
            FmPropertySheet.SubmitTask(workloadTask);

            // Disabling only stops the user from toggling the box; IndentifyChange still reads its
            // Checked state, so if the cached compress value is empty, the next save writes the
            // value matching the box's current state.
            if (_isSupportSqlCompress)
            {                
                checkBoxSQLCompress.Enabled = true;
            }
            else
            {
                checkBoxSQLCompress.Enabled = false;
            }
           
            // The page is marked initialized as soon as the load is submitted, not when it
            // completes; IsOkayToContinue validates and saves only pages with this flag set.
            FmPropertyPage.IsInitialized = true;
        }

        /// <summary>
        /// Runs only after ValidateParameters has passed. If no control differs from its cached
        /// value, nothing is submitted and the configuration is not touched.
        /// </summary>
        private void ExitPage()
        {
            IndentifyChange();
            if ((_setOptList.Count > 0) || (_removeOptList.Count > 0))
            {
                // The context takes copies of the field lists.
                ISqlContext context = new SqlContext() { CfgOptionList = new List<ISqlCfgItem>(_setOptList), CfgOptionNameList = new List<string>(_removeOptList), CommandList = new List<string[]>() };
                SqlData SqlData = new SqlData()
                {
                    Context = context,
                    NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId,
                    ArgsList = new List<string>()
                };

                // The save reuses the load's completion handler to show its status and clear the
                // refresh flag; UpdateUI is null because the controls already show the values
                // being saved.
                WorkloadTask workloadTask = new WorkloadTask()
                {
                    Name = "SavePageCfgData",
                    MyData = SqlData,
                    Description = FmString.SavePageCfgData,
                    BackgroundWork = SaveConfigBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                };

                FmPropertySheet.SubmitTask(workloadTask);
            }
        }

        #region WorkloadTask Action Delegates

        /// <summary>
        /// Exceptions are traced instead of rethrown, so the task is always returned to the caller
        /// even when loading fails.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                SqlData SqlData = task.MyData as SqlData;

                LoadPageCfgData(SqlData, task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return task;
        }

        /// <summary>
        /// Background part of the save. It writes both lists through the capability manager, and
        /// only when the write returns 0 does it update the caches from the context's copies; a
        /// failed write leaves the caches alone, so the same differences are found again on the
        /// next exit.
        /// </summary>
        public WorkloadTask SaveConfigBackgroundWork(WorkloadTask task)
        {
            try
            {
                SqlData sqlData = task.MyData as SqlData;
                ISqlContext context = sqlData.Context;
                // Trace output from the manager is routed through TraceCallback into the form's
                // trace channel.
                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.Create(null);
                mgr.TraceMMC = TraceCallback;

                // The status and password-check callbacks are attached only when the context does
                // not already carry them, and both forward to the submitting task.
                if (context.commonStatusDelegate == null)
                {
                    context.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                }

                if (context.TsmPwdCallbackFunc == null)
                {
                    context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }

                // A remote computer node is reached with the credential and computer name stored
                // for its scope node; a local node, or no node at all, uses the local
                // configuration file path instead.
                if ((FmPropertySheet.MyComputerScopeNode != null) &&
                    (!FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode))
                {
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Files.DpSqlCfgFile;
                }

                // The status shown to the user afterwards comes from context.Status, not from this
                // return code.
                int rc = mgr.SetSqlCfgDataToCfgFile(context);
                if (rc == 0)
                    ApplyChange(context.CfgOptionList, context.CfgOptionNameList);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return task;
        }

        /// <summary>
        /// Shared by the load and save tasks. Because the status update's exceptions are caught
        /// first, the refresh flag is cleared and Apply re-enabled even when that update fails.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            _refreshIsInProgress = false;
            FmPropertySheet.ApplyButtonEnabled = true;
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// rc starts at -1, so a missing context or status is reported as Failed with the error
        /// icon; only 0 counts as success.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int rc = -1;
                List<string> msgList = null;                
                SqlData sqlData = task.MyData as SqlData;
                ISqlContext context = sqlData.Context;

                if ((context != null) && (context.Status != null))
                {
                    ISqlStatus status = context.Status;
                    rc = status.RC;
                    msgList = status.Messages;
                }

                switch (rc)
                {
                    case 0:
                        task.Result = FmString.Succeeded;
                        break;

                    default:
                        task.Result = FmString.Failed;
                        pictureBoxMessage.Image = (Image)FmImage.Error.ToBitmap();
                        break;
                }

                // With no messages the text box keeps whatever it held; IsOkayToContinue clears it
                // before each exit.
                if ((msgList == null) || (msgList.Count == 0))
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // Newlines become spaces only after joining and trimming: the messages "a"
                    // followed by a newline and "b" join to "a", newline, ", b", Trim leaves the
                    // inner newline in place, and the result is "a , b".
                    task.Messages = string.Join(", ", msgList.ToArray()).Trim().Replace("\n", " ");
                    textBoxMessage.Text = task.Messages;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Empty server values leave their text boxes as they are rather than clearing them.
        /// </summary>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            try
            {
                if (ValidateNotNullOrEmpty(_sqlServer))
                {
                    textBoxSqlServer.Text = _sqlServer;
                }

                if (ValidateNotNullOrEmpty(_fromSqlServer))
                {
                    textBoxFromServer.Text = _fromSqlServer;
                }

                // A missing mount-wait setting is shown checked while the cache stays empty, so on
                // exit IndentifyChange compares the empty cache with YES and records a change.
                if (ValidateNotNullOrEmpty(_mountWait))
                {
                    if (SqlSettingConstants.IsSameValue(_mountWait, SqlSettingConstants.YES))
                    {
                        checkBoxTapeMount.Checked = true;
                    }
                    else
                    {
                        checkBoxTapeMount.Checked = false;
                    }
                }
                else
                {
                    checkBoxTapeMount.Checked = true;
                }

                // A missing backup method leaves checkBoxVssBackup in whatever state it already
                // has.
                if (ValidateNotNullOrEmpty(_backupMethod))
                {
                    if (SqlSettingConstants.IsSameValue(_backupMethod, SqlSettingConstants.VSS))
                    {
                        checkBoxVssBackup.Checked = true;
                    }
                    else
                    {
                        checkBoxVssBackup.Checked = false;
                    }
                }

                // The loaded estimate is shown only if it parses to an integer from LowLimit to
                // HighLimit. For example, "150" parses but exceeds 99 and is replaced by 20, and
                // "abc" makes int.Parse throw and also shows 20; the cache keeps the original
                // text, so the next exit writes 20 as a change.
                if (ValidateNotNullOrEmpty(_diffEstimate))
                {
                    textBoxChange.Text = _diffEstimate;
                    try
                    {
                        int flag = int.Parse(_diffEstimate);
                        if ((flag < LowLimit) || (flag > HighLimit))
                        {
                            textBoxChange.Text = DefaultValue.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                        textBoxChange.Text = DefaultValue.ToString();
                    }
                }
                else
                {
                    textBoxChange.Text = DefaultValue.ToString();
                }

                if (ValidateNotNullOrEmpty(_sqlCompress))
                {
                    if (SqlSettingConstants.IsSameValue(_sqlCompress, SqlSettingConstants.YES))
                    {
                        checkBoxSQLCompress.Checked = true;
                    }
                    else
                    {
                        checkBoxSQLCompress.Checked = false;
                    }
                }

                // One comparison sets the box either way; a missing value leaves it unchanged.
                if (ValidateNotNullOrEmpty(_sqlChecksum))
                {
                    checkBoxSQLCheckSum.Checked = SqlSettingConstants.IsSameValue(_sqlChecksum, SqlSettingConstants.YES);
                }

                // The change lists are emptied because the controls now match the caches, which
                // drops any lists left from an earlier exit.
                _setOptList.Clear();
                _removeOptList.Clear();
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        #endregion

        /// <summary>
        /// Error indicators are cleared first, and an uninitialized page returns true without
        /// validating or saving. An exception is traced and the current value of valid is returned,
        /// so a failure after validation has passed still reports true.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            bool valid = true;
            try
            {
                ClearErrorIndicators();
                
                if (FmPropertyPage.IsInitialized)
                {
                    valid = ValidateParameters();
                    if (valid)
                        ExitPage();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return valid;
        }

        /// <summary>
        /// Removes the error icon on textBoxChange and the status text and image left by an earlier
        /// task.
        /// </summary>
        private void ClearErrorIndicators()
        {
            errorProvider1.Clear();
            textBoxMessage.Text = string.Empty;
            pictureBoxMessage.Image = null;
        }

        /// <summary>
        /// Checks the difference estimate against
        /// SqlSettingConstants.LOWDIFFESTIMATE..HIGHDIFFESTIMATE inclusive. Blank text, non-integer
        /// text and out-of-range numbers all show the same range message; a passing value clears
        /// the icon by setting an empty error.
        /// </summary>
        private bool ValidateParameters()
        {
            bool valid = true;
            if (ValidateNotNullOrEmpty(textBoxChange.Text))
            {
                int flag;
                if (!int.TryParse(textBoxChange.Text, out flag) || (flag < SqlSettingConstants.LOWDIFFESTIMATE) || (flag > SqlSettingConstants.HIGHDIFFESTIMATE))
                {
                    errorProvider1.SetError(textBoxChange, string.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWDIFFESTIMATE, SqlSettingConstants.HIGHDIFFESTIMATE));
                    valid = false;
                }
                else
                {
                    errorProvider1.SetError(textBoxChange, string.Empty);
                }
            }
            else
            {
                errorProvider1.SetError(textBoxChange, string.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWDIFFESTIMATE, SqlSettingConstants.HIGHDIFFESTIMATE));
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Returns false for null, empty or whitespace-only text; a server box holding only spaces
        /// is therefore treated as cleared and its setting is removed.
        /// </summary>
        private bool ValidateNotNullOrEmpty(string value)
        {
            bool valid = true;
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
                valid = false;

            return valid;
        }

        /// <summary>
        /// Wired to textBoxChange.Validated by InitializeComponent, so the error icon updates as
        /// soon as focus leaves the box, not only when the page is left.
        /// </summary>
        private void textBoxChange_Validated(object sender, EventArgs e)
        {
            ValidateParameters();
        }

        /// <summary>
        /// Reads all settings for the node and stores the recognized names in the cache fields,
        /// ignoring any others. The fields are not reset first, so a setting missing from the
        /// result keeps its previous cached value; a nonzero return code caches nothing and writes
        /// only a trace line.
        /// </summary>
        private void LoadPageCfgData(SqlData sqlData, WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.Create(null);
                mgr.TraceMMC = TraceCallback;

                ISqlContext context = sqlData.Context;
                if (context.commonStatusDelegate == null)
                {
                    context.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                }

                if (context.TsmPwdCallbackFunc == null)
                {
                    context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }

                if ((FmPropertySheet.MyComputerScopeNode != null) &&
                    (!FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode))
                {
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    context.ConfigFile = Files.DpSqlCfgFile;
                }
                
                List<ISqlCfgItem> cfgList = mgr.GetSqlCfgDataFromCfgFile(context);
                if (context.Status.RC == 0)
                {
                    foreach (ISqlCfgItem item in cfgList)
                    {
                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLSERVER))
                        {
                            _sqlServer = item.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.FROMSERVER))
                        {
                            _fromSqlServer = item.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.MOUNTWAITFORDATA))
                        {
                            _mountWait = item.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BACKUPMETHOD))
                        {
                            _backupMethod = item.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.DIFFESTIMATE))
                        {
                            _diffEstimate = item.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCOMPRESS))
                        {
                            _sqlCompress = item.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCHECKSUM))
                        {
                            _sqlChecksum = item.ConfigValue;
                        }
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetSqlCfgDataFromCfgFile failed RC={0}", context.Status.RC);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Rebuilds the set and remove lists from scratch. Text settings that become blank go to
        /// the remove list, while each checkbox always maps to one of two constants.
        /// </summary>
        private void IndentifyChange()
        {
            Tm.TraceEnter(Tm.TraceFm);
            
            try
            {
                if ((_setOptList != null) && (_removeOptList != null))
                {
                    _setOptList.Clear();
                    _removeOptList.Clear();
                    SqlCfgItem item = null;
                    string newValue = string.Empty;
                    newValue = textBoxSqlServer.Text;
                    // For example, a cached "SRV1" and a box holding "srv1" compare equal, so a
                    // change of case alone is not saved; a box holding "  " differs, fails
                    // ValidateNotNullOrEmpty and queues SQLSERVER for removal.
                    if (string.Compare(_sqlServer, newValue, true) != 0)
                    {
                        if (ValidateNotNullOrEmpty(newValue))
                        {
                            item = new SqlCfgItem() { ConfigName = SqlSettingConstants.SQLSERVER, ConfigValue = newValue };
                            _setOptList.Add(item);
                        }
                        else
                        {
                            _removeOptList.Add(SqlSettingConstants.SQLSERVER);
                        }
                    }

                    newValue = textBoxFromServer.Text;
                    if (string.Compare(_fromSqlServer, newValue, true) != 0)
                    {
                        if (ValidateNotNullOrEmpty(newValue))
                        {
                            item = new SqlCfgItem() { ConfigName = SqlSettingConstants.FROMSERVER, ConfigValue = newValue };
                            _setOptList.Add(item);
                        }
                        else
                        {
                            _removeOptList.Add(SqlSettingConstants.FROMSERVER);
                        }
                    }

                    newValue = SqlSettingConstants.NO;
                    if (checkBoxTapeMount.Checked)
                    {
                        newValue = SqlSettingConstants.YES;
                    }
                    if (string.Compare(_mountWait, newValue, true) != 0)
                    {
                        if (ValidateNotNullOrEmpty(newValue))
                        {
                            item = new SqlCfgItem() { ConfigName = SqlSettingConstants.MOUNTWAITFORDATA, ConfigValue = newValue };
                            _setOptList.Add(item);
                        }
                        else
                        {
                            _removeOptList.Add(SqlSettingConstants.MOUNTWAITFORDATA);
                        }
                    }

                    newValue = SqlSettingConstants.LEGACY;
                    if (checkBoxVssBackup.Checked)
                    {
                        newValue = SqlSettingConstants.VSS;
                    }
                    if (string.Compare(_backupMethod, newValue, true) != 0)
                    {
                        if (ValidateNotNullOrEmpty(newValue))
                        {
                            item = new SqlCfgItem() { ConfigName = SqlSettingConstants.BACKUPMETHOD, ConfigValue = newValue };
                            _setOptList.Add(item);
                        }
                        else
                        {
                            _removeOptList.Add(SqlSettingConstants.BACKUPMETHOD);
                        }
                    }

                    // The estimate is stored exactly as typed. ValidateParameters has already
                    // confirmed it is an in-range integer, but text such as "020" still differs
                    // from a cached "20" and is written.
                    newValue = textBoxChange.Text.ToString();
                    if (string.Compare(_diffEstimate, newValue, true) != 0)
                    {
                        if (ValidateNotNullOrEmpty(newValue))
                        {
                            item = new SqlCfgItem() { ConfigName = SqlSettingConstants.DIFFESTIMATE, ConfigValue = newValue };
                            _setOptList.Add(item);
                        }
                        else
                        {
                            _removeOptList.Add(SqlSettingConstants.DIFFESTIMATE);
                        }
                    }

                    newValue = SqlSettingConstants.NO;
                    if (checkBoxSQLCompress.Checked)
                    {
                        newValue = SqlSettingConstants.YES;
                    }
                    if (string.Compare(_sqlCompress, newValue, true) != 0)
                    {
                        if (ValidateNotNullOrEmpty(newValue))
                        {
                            item = new SqlCfgItem() { ConfigName = SqlSettingConstants.SQLCOMPRESS, ConfigValue = newValue };
                            _setOptList.Add(item);
                        }
                        else
                        {
                            _removeOptList.Add(SqlSettingConstants.SQLCOMPRESS);
                        }
                    }

                    // Unlike the other settings, checksum has no removal path: any difference
                    // writes YES or NO.
                    newValue = (checkBoxSQLCheckSum.Checked == true) ? SqlSettingConstants.YES : SqlSettingConstants.NO;
                    if (string.Compare(_sqlChecksum, newValue, true) != 0)
                    {
                        item = new SqlCfgItem() { ConfigName = SqlSettingConstants.SQLCHECKSUM, ConfigValue = newValue };
                        _setOptList.Add(item);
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
        /// Runs inside the save's background work after a successful write. Written items take
        /// their new values and removed names reset their fields to empty, so the next
        /// IndentifyChange compares against what is now stored.
        /// </summary>
        private void ApplyChange(IEnumerable<ISqlCfgItem> setOptList, IEnumerable<string> removeOptList)
        {
            foreach (ISqlCfgItem item in setOptList)
            {
                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLSERVER))
                {
                    _sqlServer = item.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.FROMSERVER))
                {
                    _fromSqlServer = item.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.MOUNTWAITFORDATA))
                {
                    _mountWait = item.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BACKUPMETHOD))
                {
                    _backupMethod = item.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.DIFFESTIMATE))
                {
                    _diffEstimate = item.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCOMPRESS))
                {
                    _sqlCompress = item.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCHECKSUM))
                {
                    _sqlChecksum = item.ConfigValue;
                }
            }

            foreach (string item in removeOptList)
            {
                if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.SQLSERVER))
                {
                    _sqlServer = string.Empty;
                }
                else if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.FROMSERVER))
                {
                    _fromSqlServer = string.Empty;
                }
                else if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.MOUNTWAITFORDATA))
                {
                    _mountWait = string.Empty;
                }
                else if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.BACKUPMETHOD))
                {
                    _backupMethod = string.Empty;
                }
                else if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.DIFFESTIMATE))
                {
                    _diffEstimate = string.Empty;
                }
                else if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.SQLCOMPRESS))
                {
                    _sqlCompress = string.Empty;
                }
                else if (SqlSettingConstants.IsSameValue(item, SqlSettingConstants.SQLCHECKSUM))
                {
                    _sqlChecksum = string.Empty;
                }
            }
        }

        /// <summary>
        /// Receives trace output from the capability manager; a message that is not a string is
        /// passed on as null.
        /// </summary>
        public void TraceCallback(Object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }
    }
}
