/*
 * Edits the SQL logging settings on a property page: the log file name and whether, and after how
 * many days, log entries are pruned. SetActive marks the page initialized and loads both values
 * from the SQL config file through DpCommon.GetOption. IsOkayToContinue validates the controls
 * against the ErrorProvider and, only if the page was initialized, writes the values back. The
 * prune-now button packs the log path and retention days into an SqlContext inside a WorkloadTask
 * and submits it to the property sheet; PruneBackgroundWork calls the capability manager's
 * PruneLogFile, and the completion callback shows the outcome. A second path,
 * QuerySqlOptionBackgroundWork then PopulateDisplayUpdateUI, fills the controls from config items
 * held in _cfgItemList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Dp.Client;

using Valmebex.Common;

using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.SQL.Objects;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesSqlLogging : FcmPropertiesUserControl
    {
        /// <summary>
        /// Together with HighDays, this bounds the stored prune days that SavePageCfgData and
        /// LoadPageCfgData accept (0 to 9999 inclusive). ValidateParameters checks against the
        /// SqlSettingConstants bounds instead.
        /// </summary>
        static private int LowDays = 0;
        static private int HighDays = 9999;

        #region Members

        /// <summary>
        /// Written by QuerySqlOptionBackgroundWork and read by PopulateDisplayUpdateUI. It stays
        /// null until a query succeeds, and PopulateDisplayUpdateUI does nothing while it is null.
        /// </summary>
        private List<ISqlCfgItem> _cfgItemList;

        #endregion Members

        #region Constructor/Dispose

        /// <summary>
        /// Disposes the designer's component container, which owns errorProvider1, before the base
        /// control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public UserPropertiesSqlLogging(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it changes properties of controls that only
            // exist once the designer code has created them.
            NlsAdjustments();

            // Always none
            this.textBoxMessage.BorderStyle = BorderStyle.None;
        }

        #endregion Constructor/Dispose

        #region Initialize

        /// <summary>
        /// Lets the prune-now button grow to fit its localized text instead of keeping the
        /// designer's fixed size.
        /// </summary>
        private void NlsAdjustments()
        {
            // Pruneall button adjusting
            this.buttonPruneFilesNow.AutoSize = true;
        }

        #endregion Initialize

        #region IFmPropertyPage

        public override void SetActive()
        {
            // Set before loading so that a later IsOkayToContinue knows the page was shown and
            // runs validation and save. A page never activated is left untouched on OK.
            FmPropertyPage.IsInitialized = true;
            // Reloads from the config file on every activation, so unsaved edits in the controls
            // are replaced by the stored values.
            LoadPageCfgData();
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Validates, then saves only if validation passes. A false return keeps the sheet open,
        /// with the ErrorProvider marks on the offending boxes. If an exception escapes, it is
        /// traced, result keeps its incoming value, and the current continueOk is returned.
        /// </summary>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool continueOk = true;
            try
            {
                // An uninitialized page skips both validation and saving but still reports OK.
                if (FmPropertyPage.IsInitialized)
                {
                    continueOk = this.ValidateParameters();
                    if (continueOk)
                    {
                        this.SavePageCfgData();
                    }
                }
                result = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return continueOk;
        }

        #endregion IFmPropertyPage

        #region UX Validation

        /// <summary>
        /// Checks both text boxes, sets or clears an ErrorProvider message on each, and returns
        /// true only when both pass. Each box is checked independently, so both can show errors at
        /// once.
        /// </summary>
        private bool ValidateParameters()
        {
            ErrorHandler eh = new ErrorHandler();
            bool rc1 = true;

            bool rc0 = eh.ValidateNotNullOrEmpty(this.errorProvider1, this.textBoxFileName);
            if (rc0)
            {
                // Make sure the log file name's directory exist
                string path = Path.GetDirectoryName(this.textBoxFileName.Text);
                // The directory part of the name must exist if there is one. "dir\sql.log" needs
                // an existing "dir", while a bare "sql.log" has an empty directory part and
                // passes. The prune-now button resolves such a bare name under the SQL folder.
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    // invalid filename
                    string msg = String.Format(FmString.InvalidFilename, textBoxFileName.Text);
                    this.errorProvider1.SetError(this.textBoxFileName, msg);
                    rc0 = false;
                }
                else
                {
                    this.errorProvider1.SetError(this.textBoxFileName, string.Empty);
                }
            }

            bool rc3 = false;
            // The days box is checked even when pruning is unchecked, so an empty or bad value
            // blocks OK even though SavePageCfgData would then write the NO value.
            bool rcA = eh.ValidateNotNullOrEmpty(this.errorProvider1, this.textBoxDaysKeep);
            if (rcA)
            {
                // Validate Days
                int daysToKeep;
                // Accepts only an integer within the SqlSettingConstants low and high bounds,
                // inclusive. Text such as "abc" or "1.5" fails TryParse and gets the same
                // out-of-range message as a number that is too large.
                if (!int.TryParse(this.textBoxDaysKeep.Text, out daysToKeep)
                    || daysToKeep < SqlSettingConstants.LOWPRUNEDAYS
                    || daysToKeep > SqlSettingConstants.HIGHPRUNEDAYS)
                {
                    // out of range
                    this.errorProvider1.SetError(
                        this.textBoxDaysKeep, string.Format(
                            FmString.OutOfRangeError, (SqlSettingConstants.LOWPRUNEDAYS).ToString(), (SqlSettingConstants.HIGHPRUNEDAYS).ToString()));
                    rc1 = false;
                }
                else
                {
                    this.errorProvider1.SetError(this.textBoxDaysKeep, string.Empty);
                }
            }
            else
            {
                // An empty days box gets the range message rather than only the empty-field
                // result, so the user sees which numbers are allowed.
                this.errorProvider1.SetError(
                    this.textBoxDaysKeep, string.Format(
                        FmString.OutOfRangeError, (SqlSettingConstants.LOWPRUNEDAYS).ToString(), (SqlSettingConstants.HIGHPRUNEDAYS).ToString()));
                rc1 = false;
            }

            if (rc0 && rc1)
            {
                rc3 = true;
            }
            else
            {
                rc3 = false;
            }
            return rc3;
        }

        #endregion UX Validation

        #region UX Persistence

        /// <summary>
        /// Save the PAGE data 
        /// </summary>
        private void SavePageCfgData()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // A whitespace-only or empty name is replaced by the default log file name before
                // it is written.
                string tmp = this.ValidateParm(this.textBoxFileName.Text) ?
                    this.textBoxFileName.Text : SqlSettingConstants.DEFAULTLOGFILENAME;

                string logFileName = tmp;
                DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOGFILE, logFileName, true);

                // Unchecked pruning is stored as the NO constant instead of a day count.
                // LoadPageCfgData and PopulateDisplayUpdateUI recognize that value.
                string logPruneDays = SqlSettingConstants.NO;
                if (this.checkBoxPruneFiles.Checked)
                {
                    logPruneDays = this.textBoxDaysKeep.Text;
                    // Validate
                    try
                    {
                        // For example, "30" is stored as is, while "-5" or "10000" falls outside
                        // LowDays..HighDays and becomes the default. "abc" throws in int.Parse, is
                        // traced, and also becomes the default.
                        int itmp = int.Parse(logPruneDays);
                        if (itmp < UserPropertiesSqlLogging.LowDays || itmp > HighDays)
                        {
                            logPruneDays = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                        logPruneDays = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                    }
                }
                // Each option is written with its own SetOption call, so if the first call throws,
                // the second option is not written.
                DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOGPRUNE, logPruneDays, true);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Load the PAGE data 
        /// </summary>
        private void LoadPageCfgData()
        {
            // Empty, null or whitespace values in the config file fall back to defaults. A missing
            // prune setting means pruning is on with the default number of days.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Read from Disk
                string logFileName = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOGFILE);
                string logPruneDays = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOGPRUNE);

                if (!this.ValidateParm(logFileName))
                {
                    this.textBoxFileName.Text = SqlSettingConstants.DEFAULTLOGFILENAME;
                }
                else
                {
                    this.textBoxFileName.Text = logFileName;
                }

                if (!this.ValidateParm(logPruneDays))
                {
                    // Setting Checked raises CheckedChanged when the state changes, and
                    // HandleControls then enables or disables the related controls. This branch
                    // relies on that rather than setting Enabled itself.
                    this.checkBoxPruneFiles.Checked = true;
                    this.textBoxDaysKeep.Text = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                }
                else if (SqlSettingConstants.IsSameValue(SqlSettingConstants.NO, logPruneDays))
                {
                    // NO means pruning is off. The days box still gets the default, so turning
                    // pruning back on shows a usable number.
                    this.checkBoxPruneFiles.Checked = false;
                    this.textBoxDaysKeep.Text = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                    this.textBoxDaysKeep.Enabled = false;
                    this.buttonPruneFilesNow.Enabled = false;
                }
                else
                {
                    try
                    {
                        // A stored number outside LowDays..HighDays shows the default but still
                        // leaves pruning on. A non-numeric value makes int.Parse throw, and the
                        // catch below turns pruning off.
                        int itmp = int.Parse(logPruneDays);
                        if (itmp < UserPropertiesSqlLogging.LowDays || itmp > HighDays)
                        {
                            this.textBoxDaysKeep.Text = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                        }
                        else
                        {
                            this.textBoxDaysKeep.Text = logPruneDays;
                        }
                        this.checkBoxPruneFiles.Checked = true;
                        this.textBoxDaysKeep.Enabled = true;
                        this.buttonPruneFilesNow.Enabled = true;
                    }
                    catch (Exception)
                    {
                        this.checkBoxPruneFiles.Checked = false;
                        this.textBoxDaysKeep.Text = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                        this.textBoxDaysKeep.Enabled = false;
                        this.buttonPruneFilesNow.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion UX Persistence

        #region Event Handeling

        /// <summary>
        /// Lets the user pick or type a log file. The chosen full path replaces the text box, and a
        /// cancelled dialog leaves it unchanged.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = Folders.DpSqlFolder;
            ofd.Title = FmString.BrowseLogEntry;
            ofd.DefaultExt = "log";
            ofd.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
            ofd.FilterIndex = 0;
            ofd.RestoreDirectory = true;
            // Both existence checks are off, so a new log file name that does not yet exist can be
            // entered.
            ofd.CheckFileExists = false;
            ofd.CheckPathExists = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                this.textBoxFileName.Text = ofd.FileName;
            }

        }

        #endregion Event Handeling

        #region Utility

        /// <summary>
        /// Returns false for null, empty or whitespace-only text, since IsNullOrWhiteSpace already
        /// covers the first two cases. For example, "  " is rejected.
        /// </summary>
        private bool ValidateParm(string value)
        {
            bool rc = true;

            if (string.IsNullOrEmpty(value) || (string.IsNullOrWhiteSpace(value)))
            {
                rc = false;
            }
            return rc;
        }

        #endregion Utility

        /// <summary>
        /// Returns a list of the cfgItem if they changed
        /// </summary>
        /// <returns>list of changed items</returns>
        private List<ISqlCfgItem> GetChangedCfgData()
        {
            List<ISqlCfgItem> changedItems = new List<ISqlCfgItem>();
            try
            {
                // Get page data
                List<ISqlCfgItem> pageCfgItemList = this.GetPageCfgData();

                // Find similar item
                bool found = false;
                foreach (ISqlCfgItem pageCfgItem in pageCfgItemList)
                {
                    found = false;
                    foreach (ISqlCfgItem cfgItem in this._cfgItemList)
                    {
                        if (string.Equals(pageCfgItem.ConfigName, cfgItem.ConfigName, StringComparison.OrdinalIgnoreCase))
                        {
                            // found
                            if (!string.Equals(pageCfgItem.ConfigValue, cfgItem.ConfigValue, StringComparison.OrdinalIgnoreCase))
                            {
                                // changed
                                changedItems.Add(pageCfgItem);
                            }
                            found = true;
                        }
                        if (found) break;
                    }
                    if (!found)
                    {
                        // This is a new cfg option
                        changedItems.Add(pageCfgItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return changedItems;
        }

        /// <summary>
        /// Returns a list from the Page.
        /// It does not check if the items have changed
        /// </summary>
        /// <returns>cfgitems list</returns>
        private List<ISqlCfgItem> GetPageCfgData()
        {
            List<ISqlCfgItem> cfgList = new List<ISqlCfgItem>();

            ISqlCfgItem item = new SqlCfgItem();

            string rsTmp1 = string.IsNullOrEmpty(this.textBoxFileName.Text) ?
                SqlSettingConstants.DEFAULTLOGFILENAME : this.textBoxFileName.Text;
            string logFile = rsTmp1;

            item.ConfigName = SqlSettingConstants.LOGFILE;
            item.ConfigValue = logFile;
            cfgList.Add(item);

            string rsTmp2 = SqlSettingConstants.NO;
            if (this.checkBoxPruneFiles.Checked)
            {
                rsTmp2 = this.textBoxDaysKeep.Text;
            }

            item = new SqlCfgItem();
            item.ConfigName = SqlSettingConstants.LOGPRUNE;
            item.ConfigValue = rsTmp2;
            cfgList.Add(item); return cfgList;
        }

        /// <summary>
        /// This is done on a background thread
        /// </summary>
        /// <param name="task">The workload task</param>
        /// <returns>The WorkloadTask</returns>
        #region Background task for query sql option
        public WorkloadTask QuerySqlOptionBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The task's MyData is expected to be an SqlData carrying the ISqlContext for the
            // query.
            SqlData sqlTask = task.MyData as SqlData;
            ISqlContext context = sqlTask.Context;

            try
            {
                ICapabilityManagerSql capMgr = CapabilityManagerSqlFactory.Create();

                // Replaces the whole cached list. If the call throws, the exception is traced and
                // the previous list, or null, is kept.
                this._cfgItemList = capMgr.GetSqlCfgDataFromCfgFile(context);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        /// <summary>
        /// Applies the cached config items to the controls. Only the LOGPRUNE and LOGFILE names are
        /// acted on, and items are processed in list order, so a later item with the same name
        /// wins.
        /// </summary>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            if (this._cfgItemList != null)
            {
                string logFileName;
                foreach (ISqlCfgItem cfgItem in _cfgItemList)
                {
                    // Each item has its own try block, so a failure on one item is traced and the
                    // remaining items are still applied.
                    try
                    {
                        if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.LOGPRUNE))
                        {
                            if (SqlSettingConstants.IsSameValue(SqlSettingConstants.NO, cfgItem.ConfigValue))
                            {
                                this.checkBoxPruneFiles.Checked = false;
                                this.textBoxDaysKeep.Text = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                                this.textBoxDaysKeep.Enabled = false;
                                this.buttonPruneFilesNow.Enabled = false;
                            }
                            else
                            {
                                try
                                {
                                    // Only checks that the value parses. Unlike LoadPageCfgData,
                                    // any integer is shown as is, without the LowDays..HighDays
                                    // check. A non-numeric value falls to the catch and turns
                                    // pruning off.
                                    int itmp = int.Parse(cfgItem.ConfigValue);
                                    this.checkBoxPruneFiles.Checked = true;
                                    this.textBoxDaysKeep.Text = cfgItem.ConfigValue;
                                    this.textBoxDaysKeep.Enabled = true;
                                    this.buttonPruneFilesNow.Enabled = true;
                                }
                                catch (Exception)
                                {
                                    this.checkBoxPruneFiles.Checked = false;
                                    this.textBoxDaysKeep.Text = SqlSettingConstants.DEFAULTNUMPRUNEDAYS;
                                    this.textBoxDaysKeep.Enabled = false;
                                    this.buttonPruneFilesNow.Enabled = false;
                                }
                            }
                        }
                        else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.LOGFILE))
                        {
                            // An empty or null stored name shows the default name. A
                            // whitespace-only name is shown as is here, unlike in LoadPageCfgData.
                            logFileName = cfgItem.ConfigValue;
                            if (string.IsNullOrEmpty(logFileName))
                            {
                                this.textBoxFileName.Text = SqlSettingConstants.DEFAULTLOGFILENAME;
                            }
                            else
                            {
                                this.textBoxFileName.Text = logFileName;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
        }

        #endregion Background task for query sql option

        /// <summary>
        /// Prunes using the name currently in the text box, not the saved setting, so unsaved edits
        /// take effect immediately.
        /// </summary>
        private void buttonPruneFilesNow_Click(object sender, EventArgs e)
        {
            string logFile = this.textBoxFileName.Text;
            // For example, "sql.log" has an empty directory part and becomes that file name inside
            // Folders.DpSqlFolder, while "dir\sql.log" is used unchanged.
            var fileName = Path.GetFileName(logFile);
            var directory = Path.GetDirectoryName(logFile);

            // so a file name only is OK
            if (string.IsNullOrEmpty(directory) && !string.IsNullOrEmpty(fileName))
            {
                logFile = Files.PathCombine(Folders.DpSqlFolder, fileName);
            }

            // An empty text box resolves to an empty path, and nothing is submitted.
            if (!string.IsNullOrEmpty(logFile))
            {
                try
                {
                    this.PruneSqlLogEntries(logFile);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        ///  Remove the sql log files.
        /// </summary>
        /// <param name="pruneFileChecked"></param>
        /// <param name="purgeDays"></param>
        /// <returns></returns>
        private int deleteSqlLogfiles(bool pruneFileChecked, int purgeDays)
        {
            int filesDeleted = 0;
            if (pruneFileChecked)
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(Folders.DpSqlFolder);
                    FileInfo[] files = dir.GetFiles("*tdpsql*.log");

                    foreach (FileInfo file in files)
                    {
                        if ((file.LastWriteTime) < DateTime.Now.AddDays(-(purgeDays)))
                        {
                            file.Delete();
                            filesDeleted++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                    return filesDeleted;
                }
            }
            return filesDeleted;
        }

        /// <summary>
        /// Keeps the label, days box and prune-now button enabled only while pruning is checked.
        /// </summary>
        private void checkBoxPruneFiles_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleControls();
        }

        private void HandleControls()
        {
            this.labelNumberDaysKeep.Enabled = this.checkBoxPruneFiles.Checked;
            this.textBoxDaysKeep.Enabled = this.checkBoxPruneFiles.Checked;
            this.buttonPruneFilesNow.Enabled = this.checkBoxPruneFiles.Checked;
        }

        /// <summary>
        /// Prune the log entry file
        /// </summary>
        /// <param name="logFile">The log file to prune</param>
        private void PruneSqlLogEntries(string logFile)
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (string.IsNullOrEmpty(logFile))
            {
                return;
            }

            try
            {
                int daysToKeep;
                // A days value that does not parse falls back to the default constant. No range
                // check is applied on this path, so a value such as "-3" that parses is passed
                // through.
                if (!int.TryParse(this.textBoxDaysKeep.Text.ToString(), out daysToKeep))
                {
                    int.TryParse(SqlSettingConstants.DEFAULTNUMPRUNEDAYS, out daysToKeep);
                }

                // The trace file and flags are filled in only when SQL tracing is enabled in the
                // user settings. Otherwise both stay null. The trace file name is passed quoted.
                ISqlContext context = new SqlContext()
                {
                    LogFile = logFile,
                    LogRetentionDays = daysToKeep,
                    TraceFile = Settings.Default.SqlTraceEnableDp ? StringUtils.Quoted(Files.TraceFileSql) : null,
                    TraceFlags = Settings.Default.SqlTraceEnableDp ? Settings.Default.SqlTraceFlags : null
                };

                // UpdateUI is null, so the only UI work for this task is done by
                // PruneBackgroundWorkComplete.
                WorkloadTask task = new WorkloadTask()
                {
                    Name = "WriteSqlPrunedLogEntries",
                    MyData = new SqlData() { Context = context },
                    Description = FmString.PruneLogEntries,
                    BackgroundWork = this.PruneBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = this.PruneBackgroundWorkComplete,
                };

                // Hands the task to the property sheet, which decides when BackgroundWork and
                // BackgroundWorkComplete run.
                FmPropertySheet.SubmitTask(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Creates a capability manager and asks it to prune the log named in the task's context.
        /// The outcome is expected back in context.Status, which UpdateTaskStatusFields reads.
        /// </summary>
        private WorkloadTask PruneBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                ICapabilityManagerSql capMgr = CapabilityManagerSqlFactory.Create();

                SqlData sqlTask = task.MyData as SqlData;
                ISqlContext context = sqlTask.Context;

                capMgr.PruneLogFile(context);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            // Returns the same task object whether or not pruning threw, so the completion
            // callback always receives the context that was submitted.
            return task;
        }

        /// <summary>
        /// Passes the finished task to UpdateTaskStatusFields. Any exception while updating the
        /// display is traced and not rethrown.
        /// </summary>
        private WorkloadTask PruneBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                this.UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Turns the context status into task.Result, task.Messages and the message box and icon.
        /// With a null context or null Status, nothing changes.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceReturn(Tm.TraceFm);
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                SqlData sqlTask = task.MyData as SqlData;
                ISqlContext context = sqlTask.Context;

                if (context != null && context.Status != null)
                {
                    ISqlStatus status = context.Status;
                    int rc = status.RC;

                    // An RC of 0 counts as success. Every other code, positive or negative, is
                    // treated as failure.
                    if (rc == 0)
                    {
                        task.Result = FmString.Succeeded;
                        textBoxMessage.Text = FmString.LogEntriesHaveBeenPruned;
                        pictureBoxMessage.Image = FmImage.Info.ToBitmap();
                    }
                    else
                    {
                        task.Result = FmString.Failed;
                        textBoxMessage.Text = FmString.UnableToPruneLogFile;
                        pictureBoxMessage.Image = FmImage.Error.ToBitmap();
                    }

                    // With no status messages, task.Messages is set to empty and the message box
                    // keeps only the success or failure text.
                    if (status.Messages == null || status.Messages.Count == 0)
                    {
                        task.Messages = string.Empty;
                    }
                    else
                    {
                        // For example, the messages ["a", "b\nc"] become "a, b c": they are joined
                        // with commas, trimmed at both ends, and newlines are flattened to spaces.
                        // The result is appended after the status text.
                        task.Messages = string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                        textBoxMessage.Text = textBoxMessage.Text + " " + task.Messages;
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
        /// Reruns the whole page validation whenever the days box loses focus, which refreshes the
        /// error marks on both boxes. The return value is ignored here.
        /// </summary>
        private void textBoxes_Validated(object sender, EventArgs e)
        {
            this.ValidateParameters();
        }
    }
}
