/*
 * A property page loads five numeric settings from a SQL configuration file, on the local machine
 * or on a remote node, lets the user edit them in text boxes, and writes back only the values that
 * differ from what was loaded. SetActive starts a load task, whose background work
 * (LoadPageCfgData) fills five cached string fields; PopulateDisplayUpdateUI then moves them into
 * the boxes, using defaults where a value is blank, non-numeric or out of range. Leaving the page
 * runs IsOkayToContinue, which validates the boxes and calls ExitPage. ExitPage compares boxes
 * with the cached fields, submits a save task with the differences, and on success ApplyChange
 * moves the saved values into the cache. Both tasks end in PopulateDisplayBackgroundWorkComplete,
 * which records the task result and clears the refresh flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Valmebex.Ux.Parts.Root;

using Capability.Manager.Sql;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Workloads.SQL.Objects;


namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesSqlPerformance : FcmPropertiesUserControl
    {
        /// <summary>
        /// Cached text of each setting, as last read from the file, last written by a save, or last
        /// shown after a failed load. IndentifyChange compares box text against these fields to
        /// decide what to write. They are filled by background work and read by the display and
        /// exit code.
        /// </summary>
        private string _buffers = String.Empty;
        private string _bufferSize = String.Empty;
        private string _sqlBuffers = String.Empty;
        private string _sqlBufferSize = String.Empty;
        private string _stripes = String.Empty;

        /// <summary>
        /// Cleared and refilled on every exit. The save takes a copy, which ApplyChange reads after
        /// a successful write.
        /// </summary>
        private List<ISqlCfgItem> _setOptList = new List<ISqlCfgItem>();

        /// <summary>
        /// Set just before a load task is submitted and cleared by the completion callback of
        /// either task; while it is true SetActive skips starting another load.
        /// </summary>
        private bool _refreshIsInProgress = false;

        /// <summary>
        /// The sheet is handed to the base class; InitializeComponent then builds the controls and
        /// wires every text box's Validated event to textBoxes_Validated.
        /// </summary>
        public UserPropertiesSqlPerformance(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
        }


        /// <summary>
        /// Each activation reloads the values from the file unless a load is still pending. The
        /// Apply button is enabled whether or not a load starts.
        /// </summary>
        public override void SetActive()
        {
            if (!_refreshIsInProgress)
            {
                InitializePage();
            }

            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Builds the load request and hands it to the property sheet; the work itself runs later
        /// through the three task callbacks.
        /// </summary>
        private void InitializePage()
        {
            // Command and argument lists start empty; the node id picks the computer whose
            // settings are read.
            ISqlContext sqlContext = new SqlContext { CommandList = new List<string[]>() };
            var sqlData = new SqlData { Context = sqlContext, NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId, ArgsList = new List<string>()};

            var task = new WorkloadTask
            {
                Name = "LoadPerformancePageCfgData",
                MyData = sqlData,
                Description = FmString.LoadPageCfgData,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = PopulateDisplayUpdateUI,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // The flag must be set before submitting so a second SetActive arriving before
            // completion does not queue a duplicate load.
            _refreshIsInProgress = true;
            FmPropertySheet.SubmitTask(task);
            // The page counts as initialized as soon as the load is queued, not when it finishes,
            // so IsOkayToContinue may validate boxes that have not been filled yet.
            FmPropertyPage.IsInitialized = true;
        }

        /// <summary>
        /// Submits a save only when IndentifyChange found at least one changed value; with no
        /// changes nothing is written and no task runs.
        /// </summary>
        private void ExitPage()
        {
            IndentifyChange();

            if (_setOptList.Count > 0)
            {
                // CfgOptionList holds a copy of _setOptList. ApplyChange later walks that copy
                // to learn what was written.
                ISqlContext sqlContext = new SqlContext { CfgOptionList = new List<ISqlCfgItem>(_setOptList), CommandList = new List<string[]>() };
                // Same node id as the load, so the save goes to the computer the values came from.
                var sqlData = new SqlData { Context = sqlContext, NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId, ArgsList = new List<string>() };
                // There is no UI step; the completion callback is shared with the load task, which
                // also clears the refresh flag.
                var task = new WorkloadTask
                {
                    Name = "SavePageCfgData",
                    MyData = sqlData,
                    Description = FmString.SavePageCfgData,
                    BackgroundWork = SaveConfigBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                };

                FmPropertySheet.SubmitTask(task);
            }
        }

        /// <summary>
        /// Background step of the load task. Exceptions are traced and swallowed, and the same task
        /// object is always returned so the sheet can continue with the UI and completion steps.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                SqlData sqlData = task.MyData as SqlData;
                // A null MyData or context makes this throw, and the catch below reduces that to a
                // trace entry.
                LoadPageCfgData(sqlData, task);
            }
			catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
            return task;
        }

        /// <summary>
        /// Completion step shared by the load and save tasks. It sets the task's result text and
        /// then clears the refresh flag, even if building the status throws.
        /// </summary>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                UpdateTaskStatusFields(task);
            }
			catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
            // Cleared after the status update and outside the try, so a failed status update
            // cannot leave SetActive blocked from reloading.
            _refreshIsInProgress = false;
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        
        /// <summary>
        /// Updates the Task Status fields
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // -1 is the starting value, so a missing status falls into the default branch
                // below and reports Failed.
                int rc = -1;
                List<string> messages = null;
                SqlData sqlData = task.MyData as SqlData;

                ISqlContext context = sqlData.Context;
                if (context != null && context.Status != null)
                {
                    ISqlStatus status = context.Status;
                    rc = status.RC;
                    messages = status.Messages;
                }

                switch (rc)
                {
                    case 0:
                        task.Result = FmString.Succeeded;
                        break;

                    default:
                        task.Result = FmString.Failed;
                        break;
                }

                // A null or empty message list gives an empty string rather than null.
                if (messages == null || messages.Count == 0)
                {
                    task.Messages = String.Empty;
                }
                else
                {
                    // Messages are joined with ", ", trimmed at both ends, and inner newlines
                    // become spaces; for example "Done\n" and "ok" join to "Done\n, ok" and end as
                    // "Done , ok".
                    task.Messages = String.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");  // replace newlines;
                }
            }
			catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
            Tm.TraceReturn(Tm.TraceFm);
    }
        /// <summary>
        /// Runs after the load work. Each box shows the loaded text only if it parses as an int
        /// within its range, and otherwise shows the default. A defaulted box then differs from its
        /// cached field, so the next exit writes the default. If the load failed, the cached fields
        /// take the shown values, so only boxes the user changes are written.
        /// </summary>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {

            if (ValidateNotNullOrEmpty(_buffers))
            {
                try
                {
                    // Convert.ToInt32 throws on non-numeric text such as "12k" or on values beyond
                    // the int range; the catch below then shows the default.
                    int number = System.Convert.ToInt32(_buffers);
                    if (InRange(number, SqlSettingConstants.LOWBUFFERNUM, SqlSettingConstants.HIGHBUFFERNUM))
                    {
                        textBoxDpBuffers.Text = _buffers;
                    }
                    else
                    {
                        textBoxDpBuffers.Text = SqlSettingConstants.DEFAULTBUFFERNUM.ToString();
                    }
                }
				catch (Exception e)
				{
                    Tm.TraceException(Tm.TraceFm, e);
                    textBoxDpBuffers.Text = SqlSettingConstants.DEFAULTBUFFERNUM.ToString();
				}

            }
            else
            {
                textBoxDpBuffers.Text = SqlSettingConstants.DEFAULTBUFFERNUM.ToString();
            }

            // The same parse, range check and default rule as above, applied to the buffer-size
            // value and its own limits.
            if (ValidateNotNullOrEmpty(_bufferSize))
            {
                try
                {
                    int number = System.Convert.ToInt32(_bufferSize);
                    if (InRange(number, SqlSettingConstants.LOWBUFFERSIZE, SqlSettingConstants.HIGHBUFFERSIZE))
                    {
                        textBoxDpBufferSize.Text = _bufferSize;
                    }
                    else
                    {
                        textBoxDpBufferSize.Text = SqlSettingConstants.DEFAULTBUFFERSIZE.ToString();
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                    textBoxDpBufferSize.Text = SqlSettingConstants.DEFAULTBUFFERSIZE.ToString();
                }
            }
            else
            {
                textBoxDpBufferSize.Text = SqlSettingConstants.DEFAULTBUFFERSIZE.ToString();
            }

            // The same rule for the SQL buffer count with its own limits.
            if (ValidateNotNullOrEmpty(_sqlBuffers))
            {
                try{
                    int number = System.Convert.ToInt32(_sqlBuffers);
                    if (InRange(number, SqlSettingConstants.LOWSQLBUFFERNUM, SqlSettingConstants.HIGHSQLBUFFERNUM))
                    {
                        textBoxSqlBuffers.Text = _sqlBuffers;
                    }
                    else
                    {
                        textBoxSqlBuffers.Text = SqlSettingConstants.DEFAULTSQLBUFFERNUM.ToString();
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                    textBoxSqlBuffers.Text = SqlSettingConstants.DEFAULTSQLBUFFERNUM.ToString();
                }
            }
            else
            {
                textBoxSqlBuffers.Text = SqlSettingConstants.DEFAULTSQLBUFFERNUM.ToString();
            }

            // The same rule for the SQL buffer size with its own limits.
            if (ValidateNotNullOrEmpty(_sqlBufferSize))
            {
                try
                {
                    int number = System.Convert.ToInt32(_sqlBufferSize);
                    if (InRange(number, SqlSettingConstants.LOWSQLBUFFERSIZE, SqlSettingConstants.HIGHSQLBUFFERSIZE))
                    {
                        textBoxSqlBufferSize.Text = _sqlBufferSize;
                    }
                    else
                    {
                        textBoxSqlBufferSize.Text = SqlSettingConstants.DEFAULTSQLBUFFERSIZE.ToString();
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                    textBoxSqlBufferSize.Text = SqlSettingConstants.DEFAULTSQLBUFFERSIZE.ToString();
                }
            }
            else
            {
                textBoxSqlBufferSize.Text = SqlSettingConstants.DEFAULTSQLBUFFERSIZE.ToString();
            }

            // The same rule for the stripe count with its own limits.
            if (ValidateNotNullOrEmpty(_stripes))
            {
                try
                {
                    int number = System.Convert.ToInt32(_stripes);
                    if (InRange(number, SqlSettingConstants.LOWSTRIPENUM, SqlSettingConstants.HIGHSTRIPENUM))
                    {
                        textBoxStripes.Text = _stripes;
                    }
                    else
                    {
                        textBoxStripes.Text = SqlSettingConstants.DEFAULTSTRIPENUM.ToString();
                    }
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                    textBoxStripes.Text = SqlSettingConstants.DEFAULTSTRIPENUM.ToString();
                }
            }
            else
            {
                textBoxStripes.Text = SqlSettingConstants.DEFAULTSTRIPENUM.ToString();
            }

            // This runs after all five boxes are filled, because on a failed load the cached
            // fields are copied from the box text; a null or non-zero status counts as failed.
            ISqlContext loadCtx = (task.MyData as SqlData).Context;
            if (loadCtx.Status == null || loadCtx.Status.RC != 0)
            {
                _buffers = textBoxDpBuffers.Text;
                _bufferSize = textBoxDpBufferSize.Text;
                _sqlBuffers = textBoxSqlBuffers.Text;
                _sqlBufferSize = textBoxSqlBufferSize.Text;
                _stripes = textBoxStripes.Text;
            }
        }

        /// <summary>
        /// Background step of the save task. It prepares the same connection details as the load
        /// and writes the changed items. Only when the write returns 0 are those items copied into
        /// the cache, so a failed write leaves them marked as changed for the next exit.
        /// </summary>
        public WorkloadTask SaveConfigBackgroundWork(WorkloadTask task)
        {
            try
            {
                SqlData sqlData = task.MyData as SqlData;
                ISqlContext ctx = sqlData.Context;
                var capMgr = CapabilityManagerSqlFactory.Create(null);
                capMgr.TraceMMC = TraceCallback;

                // Callbacks already on the context are kept; the task's own callbacks are used
                // only when none are set.
                if (ctx.commonStatusDelegate == null)
                {
                    ctx.commonStatusDelegate = task.CallbackFromUnmanaged;
                }

                if (ctx.TsmPwdCallbackFunc == null)
                {
                    ctx.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                }
                // A remote node supplies a credential and computer name; a local node, or no node
                // at all, uses the local configuration file path instead.
                if(FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    ctx.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    ctx.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    ctx.ConfigFile = Files.DpSqlCfgFile;
                }

                int rc = capMgr.SetSqlCfgDataToCfgFile(ctx);
                if (rc == 0)
                {
                    // CfgOptionList is the copy made in ExitPage, so it still holds what was
                    // written even if _setOptList has been cleared and refilled since.
                    ApplyChange(ctx.CfgOptionList);
                }
            }
            catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
            return task;
        }

        /// <summary>
        /// Returns whether the sheet may leave this page. A page that was never initialized is let
        /// go without validation or saving. Invalid input returns false and saves nothing. An
        /// exception thrown by ExitPage is traced and the result stays true.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            var result = true;
            try
            {
                if (FmPropertyPage.IsInitialized)
                {
                    result = ValidateParameters();
                    if (result)
                    {
                        ExitPage();                    
                    }
                }
            }
			catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
            return result;
        }

        /// <summary>
        /// Checks all five boxes on every call, with no early exit, so each bad box gets its own
        /// error icon and each good box has its icon cleared. Blank text, non-numeric text and
        /// out-of-range values all give the range message with that box's limits.
        /// </summary>
        private bool ValidateParameters()
        {
            bool param_valid = true;
            Tm.TraceEnter(Tm.TraceFm);
            try
            {

                string tmp = textBoxDpBuffers.Text;
                if (ValidateNotNullOrEmpty(tmp))
                {
                    int number;
                    // int.TryParse does not throw, so text like "abc" simply fails here and shows
                    // the range error.
                    if (!int.TryParse(tmp, out number) ||
                        !InRange(number, SqlSettingConstants.LOWBUFFERNUM, SqlSettingConstants.HIGHBUFFERNUM))
                    {
                        errorProvider1.SetError(this.textBoxDpBuffers, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWBUFFERNUM, SqlSettingConstants.HIGHBUFFERNUM));
                        param_valid = false;
                    }
                    else
                    {
                        errorProvider1.SetError(this.textBoxDpBuffers, String.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(this.textBoxDpBuffers, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWBUFFERNUM, SqlSettingConstants.HIGHBUFFERNUM));
                    param_valid = false;
                }


                tmp = textBoxDpBufferSize.Text;
                if (ValidateNotNullOrEmpty(tmp))
                {
                    int number;
                    if (!int.TryParse(tmp, out number) ||
                        !InRange(number, SqlSettingConstants.LOWBUFFERSIZE, SqlSettingConstants.HIGHBUFFERSIZE))
                    {
						errorProvider1.SetError(this.textBoxDpBufferSize, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWBUFFERSIZE, SqlSettingConstants.HIGHBUFFERSIZE));
                        param_valid = false;
                    }
                    else if( (number % 8) != 0)
                      {
						errorProvider1.SetError(this.textBoxDpBufferSize, FmString.BufferMultipleError);
                        param_valid = false;
                      }
                    else
                    {
                        errorProvider1.SetError(this.textBoxDpBufferSize, String.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(this.textBoxDpBufferSize, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWBUFFERSIZE, SqlSettingConstants.HIGHBUFFERSIZE));
                    param_valid = false;
                }

                tmp = textBoxSqlBuffers.Text;
                if (ValidateNotNullOrEmpty(tmp))
                {
                    int number;
                    if (!int.TryParse(tmp, out number) ||
                        !InRange(number, SqlSettingConstants.LOWSQLBUFFERNUM, SqlSettingConstants.HIGHSQLBUFFERNUM))
                    {
                        errorProvider1.SetError(this.textBoxSqlBuffers, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWSQLBUFFERNUM, SqlSettingConstants.HIGHSQLBUFFERNUM));
                        param_valid = false;
                    }
                    else
                    {
                        errorProvider1.SetError(this.textBoxSqlBuffers, String.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(this.textBoxSqlBuffers, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWSQLBUFFERNUM, SqlSettingConstants.HIGHSQLBUFFERNUM));
                    param_valid = false;
                }


                tmp = textBoxSqlBufferSize.Text;
                if (ValidateNotNullOrEmpty(tmp))
                {
                    int number;
                    if (!int.TryParse(tmp, out number) ||
                        !InRange(number, SqlSettingConstants.LOWSQLBUFFERSIZE, SqlSettingConstants.HIGHSQLBUFFERSIZE))
                    {
                        errorProvider1.SetError(this.textBoxSqlBufferSize, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWSQLBUFFERSIZE, SqlSettingConstants.HIGHSQLBUFFERSIZE));
                        param_valid = false;
                    }
                    else
                    {
                        errorProvider1.SetError(this.textBoxSqlBufferSize, String.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(this.textBoxSqlBufferSize, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWSQLBUFFERSIZE, SqlSettingConstants.HIGHSQLBUFFERSIZE));
                    param_valid = false;
                }

                tmp = textBoxStripes.Text;
                if (ValidateNotNullOrEmpty(tmp))
                {
                    int number;
                    if (!int.TryParse(tmp, out number) ||
                        !InRange(number, SqlSettingConstants.LOWSTRIPENUM, SqlSettingConstants.HIGHSTRIPENUM))
                    {
                        errorProvider1.SetError(this.textBoxStripes, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWSTRIPENUM, SqlSettingConstants.HIGHSTRIPENUM));
                        param_valid = false;
                    }
                    else
                    {
                        errorProvider1.SetError(this.textBoxStripes, String.Empty);
                    }
                }
                else
                {
                    errorProvider1.SetError(this.textBoxStripes, String.Format(FmString.OutOfRangeError, SqlSettingConstants.LOWSTRIPENUM, SqlSettingConstants.HIGHSTRIPENUM));
                    param_valid = false;
                }

            }
			catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
			Tm.TraceReturn(Tm.TraceFm);
            return param_valid;
        }

        /// <summary>
        /// Returns false for null, empty or whitespace-only text such as "  ", and true for
        /// anything else.
        /// </summary>
        private bool ValidateNotNullOrEmpty(string value)
        {
            bool result = true;
            if (String.IsNullOrEmpty(value) || String.IsNullOrWhiteSpace(value))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Both limits are inclusive: with low 1 and high 10, the values 1 and 10 pass while 0 and
        /// 11 fail.
        /// </summary>
        private bool InRange(int data, int low, int high)
        {
            bool result = true;
            if (data < low || data > high)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reads the option list from the file and stores the values of the five known options in
        /// the cached fields. Fields are not reset first, so an option missing from the file keeps
        /// whatever value the field already held. On a non-zero status nothing is stored and only a
        /// trace entry is written.
        /// </summary>
        private void LoadPageCfgData(SqlData sqlData, WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
			try
			{
                var capMgr = CapabilityManagerSqlFactory.Create(null);
                capMgr.TraceMMC = TraceCallback;
                ISqlContext ctx = sqlData.Context;

                if (ctx.commonStatusDelegate == null)
                {
                    ctx.commonStatusDelegate = task.CallbackFromUnmanaged;
                }

                if (ctx.TsmPwdCallbackFunc == null)
                {
                    ctx.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                }

                if(FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    ctx.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    ctx.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    ctx.ConfigFile = Files.DpSqlCfgFile;
                }
                List<ISqlCfgItem> sqlOptionList = capMgr.GetSqlCfgDataFromCfgFile(ctx);

                // Status is read after the call that fills it; a null status throws here and the
                // catch below traces it.
                if (ctx.Status.RC == 0)
                {
                    // Names are matched with IsSameValue; unknown options are ignored, and if a
                    // name repeats, the last entry in the list wins.
                    foreach (var opt in sqlOptionList)
                    {
                        if(SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.BUFFERS))
                        {
                            _buffers = opt.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.BUFFERSIZE))
                        {
                            _bufferSize = opt.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.SQLBUFFERS))
                        {
                            _sqlBuffers = opt.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.SQLBUFFERSIZE))
                        {
                            _sqlBufferSize = opt.ConfigValue;
                        }
                        else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.STRIPES))
                        {
                            _stripes = opt.ConfigValue;
                        }
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetSqlCfgDataFromCfgFile failed RC={0}", ctx.Status.RC);
                }
			}
			catch (Exception ex)
			{
                Tm.TraceException(Tm.TraceFm, ex);
			}
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Rebuilds _setOptList from scratch with one item for each box whose value differs from
        /// its cached field. Blank boxes add nothing. Out-of-range numbers are replaced by the
        /// default before comparing. Through IsOkayToContinue this runs only after
        /// ValidateParameters has passed, so the text parses.
        /// </summary>
        private void IndentifyChange()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (_setOptList != null)
                {
                    _setOptList.Clear();
                    string tmp = textBoxDpBuffers.Text;
                    if (ValidateNotNullOrEmpty(tmp))
                    {
                        // A parse failure throws to the outer catch, which stops the scan, leaving
                        // only the items found before it.
                        int number = System.Convert.ToInt32(tmp);
                        if (!InRange(number, SqlSettingConstants.LOWBUFFERNUM, SqlSettingConstants.HIGHBUFFERNUM))
                        {
                            tmp = SqlSettingConstants.DEFAULTBUFFERNUM.ToString();
                        }
                        // The comparison is on text, ignoring case, not on numbers: cached "16"
                        // with box "16" adds nothing, box "32" adds BUFFERS=32, and box "016" also
                        // counts as a change and is written as "016".
                        if (String.Compare(_buffers, tmp, true) != 0)
                        {
                            _setOptList.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.BUFFERS, ConfigValue = tmp });
                        }
                    }

                    // Same rule for the buffer size.
                    tmp = textBoxDpBufferSize.Text;
                    if (ValidateNotNullOrEmpty(tmp))
                    {
                        int number = System.Convert.ToInt32(tmp);
                        if (!InRange(number, SqlSettingConstants.LOWBUFFERSIZE, SqlSettingConstants.HIGHBUFFERSIZE))
                        {
                            tmp = SqlSettingConstants.DEFAULTBUFFERSIZE.ToString();
                        }
                        if (String.Compare(_bufferSize, tmp, true) != 0)
                        {
                            _setOptList.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.BUFFERSIZE, ConfigValue = tmp });
                        }
                    }

                    // Same rule for the SQL buffer count.
                    tmp = textBoxSqlBuffers.Text;
                    if (ValidateNotNullOrEmpty(tmp))
                    {
                        int number = System.Convert.ToInt32(tmp);
                        if (!InRange(number, SqlSettingConstants.LOWSQLBUFFERNUM, SqlSettingConstants.HIGHSQLBUFFERNUM))
                        {
                            tmp = SqlSettingConstants.DEFAULTSQLBUFFERNUM.ToString();
                        }
                        if (String.Compare(_sqlBuffers, tmp, true) != 0)
                        {
                            _setOptList.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.SQLBUFFERS, ConfigValue = tmp });
                        }
                    }

                    // Same rule for the SQL buffer size.
                    tmp = textBoxSqlBufferSize.Text;
                    if (ValidateNotNullOrEmpty(tmp))
                    {
                        int number = System.Convert.ToInt32(tmp);
                        if (!InRange(number, SqlSettingConstants.LOWSQLBUFFERSIZE, SqlSettingConstants.HIGHSQLBUFFERSIZE))
                        {
                            tmp = SqlSettingConstants.DEFAULTSQLBUFFERSIZE.ToString();
                        }
                        if (String.Compare(_sqlBufferSize, tmp, true) != 0)
                        {
                            _setOptList.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.SQLBUFFERSIZE, ConfigValue = tmp });
                        }
                    }

                    // Same rule for the stripe count.
                    tmp = textBoxStripes.Text;
                    if (ValidateNotNullOrEmpty(tmp))
                    {
                        int number = System.Convert.ToInt32(tmp);
                        if (!InRange(number, SqlSettingConstants.LOWSTRIPENUM, SqlSettingConstants.HIGHSTRIPENUM))
                        {
                            tmp = SqlSettingConstants.DEFAULTSTRIPENUM.ToString();
                        }
                        if (String.Compare(_stripes, tmp, true) != 0)
                        {
                            _setOptList.Add(new SqlCfgItem { ConfigName = SqlSettingConstants.STRIPES, ConfigValue = tmp });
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
        /// Copies written values into the cached fields, so the next exit compares against what is
        /// now in the file and does not write the same values again. Unknown names are ignored.
        /// </summary>
        private void ApplyChange(IEnumerable<ISqlCfgItem> items)
        {
            foreach (var opt in items)
            {
                if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.BUFFERS))
                {
                    _buffers = opt.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.BUFFERSIZE))
                {
                    _bufferSize = opt.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.SQLBUFFERS))
                {
                    _sqlBuffers = opt.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.SQLBUFFERSIZE))
                {
                    _sqlBufferSize = opt.ConfigValue;
                }
                else if (SqlSettingConstants.IsSameValue(opt.ConfigName, SqlSettingConstants.STRIPES))
                {
                    _stripes = opt.ConfigValue;
                }
            }
        }

        /// <summary>
        /// Passed to the capability manager as its trace sink; a message that is not a string
        /// reaches the trace as null.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Wired to the Validated event of all five boxes, so leaving any box refreshes the error
        /// icons on every box; the boolean result is not used here.
        /// </summary>
        private void textBoxes_Validated(object sender, EventArgs e)
        {
            ValidateParameters();
        }
    }
}
