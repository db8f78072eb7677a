/*
 * Property page that edits the file system log settings kept in the DP file system configuration
 * file and can prune that log on demand. SetActive loads the log name and pruning days into the
 * controls; before Apply, IsOkayToContinue validates them and writes them back, refusing Apply on
 * any failure. The Prune Now button checks that the log exists, builds an FsContext and submits a
 * WorkloadTask whose background step calls the file system capability manager and whose completion
 * step shows the outcome on the page. Pruning is stored either as a day count or as the word "No".
 */
namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using Capability.Contracts.FileSystem;
    using Capability.Implementations.FileSystem;
    using Capability.Manager.FileSystem;
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Tasks;
    using Valmebex.Ux.Common;
    using Valmebex.Ux.Parts.Forms;
    using Valmebex.Ux.Properties;
    using Valmebex.Ux.Workloads.FileSystem.Objects;
    using Capability.Contracts.Common;
    using Dp.Client;
    using Valmebex.Resources.Messages;

    public class UserPropertiesFileSystemLogging : FcmPropertiesUserControl
    {
        #region DisposeControls
        /// <summary>
        /// Disposes the designer's component container, which owns errorProvider1, before the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        private System.ComponentModel.IContainer components = null;
       private System.Windows.Forms.Button buttonPruneFilesNow;
        private System.Windows.Forms.Label labelNumberDaysKeep;
        private System.Windows.Forms.CheckBox checkBoxPruneFiles;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.Label labelLogName;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox textBoxMessage;
        private PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxDaysKeep;

        /// <summary>
        /// Layout comes from the resource file; the prune check box starts checked, and the days
        /// box runs page validation after it is validated on losing focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesFileSystemLogging));
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.buttonPruneFilesNow = new System.Windows.Forms.Button();
            this.labelNumberDaysKeep = new System.Windows.Forms.Label();
            this.checkBoxPruneFiles = new System.Windows.Forms.CheckBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.labelLogName = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.textBoxDaysKeep = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;

            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;

            resources.ApplyResources(this.buttonPruneFilesNow, "buttonPruneFilesNow");
            this.buttonPruneFilesNow.Name = "buttonPruneFilesNow";
            this.buttonPruneFilesNow.UseVisualStyleBackColor = true;
            this.buttonPruneFilesNow.Click += new System.EventHandler(this.buttonPruneFilesNow_Click);

            resources.ApplyResources(this.labelNumberDaysKeep, "labelNumberDaysKeep");
            this.labelNumberDaysKeep.Name = "labelNumberDaysKeep";

            resources.ApplyResources(this.checkBoxPruneFiles, "checkBoxPruneFiles");
            this.checkBoxPruneFiles.Checked = true;
            this.checkBoxPruneFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPruneFiles.Name = "checkBoxPruneFiles";
            this.checkBoxPruneFiles.UseVisualStyleBackColor = true;
            this.checkBoxPruneFiles.CheckedChanged += new System.EventHandler(this.checkBoxPruneFiles_CheckedChanged);

            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);

            resources.ApplyResources(this.textBoxFileName, "textBoxFileName");
            this.textBoxFileName.Name = "textBoxFileName";

            resources.ApplyResources(this.labelLogName, "labelLogName");
            this.labelLogName.Name = "labelLogName";

            this.errorProvider1.ContainerControl = this;

            resources.ApplyResources(this.textBoxDaysKeep, "textBoxDaysKeep");
            this.textBoxDaysKeep.Name = "textBoxDaysKeep";
            this.textBoxDaysKeep.Validated += new System.EventHandler(this.textBoxes_Validated);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxDaysKeep);
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.buttonPruneFilesNow);
            this.Controls.Add(this.labelNumberDaysKeep);
            this.Controls.Add(this.checkBoxPruneFiles);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelLogName);
            this.Name = "UserPropertiesFileSystemLogging";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
                #endregion

        /// <summary>
        /// Initialize the object.
        /// </summary>
        public UserPropertiesFileSystemLogging(FormProperties sheet) : base(sheet)
        {
            this.InitializeComponent();
            // Overrides the FixedSingle border set in InitializeComponent, so the message box is
            // shown without a border.
            this.textBoxMessage.BorderStyle = BorderStyle.None;
        }

        #region SetActive
        /// <summary>
        /// Set page into init state.
        /// </summary>
        public override void SetActive()
        {
            // Marking the page initialized lets IsOkayToContinue validate and save it; a page
            // never activated is skipped there.
            FmPropertyPage.IsInitialized = true;
            LoadPageCfgData();
            // Apply is enabled as soon as the page is activated, without waiting for an edit.
            FmPropertySheet.ApplyButtonEnabled = true;
        }
        #endregion

        #region IsOkayToContinue ()
        /// <summary>
        /// Will be called before OnApply is called; an exception or a failed save returns false.
        /// </summary>
        public override bool IsOkayToContinue ()
        {
            // Stays true for a page never shown; an exception refuses Apply, as a failed save does.
            bool isOk = true;
            try
            {
                if (FmPropertyPage.IsInitialized)
                {
                    // Saving happens only after validation passes, so input that fails validation
                    // is not written to the configuration file.
                    isOk = ValidateParameters();
                    if (isOk)
                    {
                        isOk = SavePageCfgData();
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                isOk = false;
            }
            return isOk;
        }
        #endregion
        #region ValidateParameters
        /// <summary>
        /// Validate input parameters.
        /// </summary>
        private bool ValidateParameters()
        {
            // Both the file name check and the days check always run, so error icons can show on
            // both boxes at once; isOk1 tracks the name and isOk the days.
            ErrorHandler errorHandler = new ErrorHandler();
            bool isOk = true;

            // Validation #1: check that there are no null/empty parameters
            bool isOk1 = errorHandler.ValidateNotNullOrEmpty(this.errorProvider1, this.textBoxFileName);
            if (isOk1)
            {
                // Only the folder part is checked: a bare name such as fcm.log has an empty folder
                // and passes, while C:\missing\fcm.log fails when C:\missing does not exist. The
                // file itself need not exist.
                string folder = Path.GetDirectoryName(this.textBoxFileName.Text);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    string message = string.Format(Valmebex.Resources.Messages.FmString.InvalidFilename, this.textBoxFileName.Text);
                    errorProvider1.SetError(this.textBoxFileName, message);
                    isOk1 = false;
                }
                else
                {
                    this.errorProvider1.SetError(this.textBoxFileName, string.Empty);
                }
            }
            // The days field is validated only when pruning is checked.
            if (!this.checkBoxPruneFiles.Checked)
            {
                this.errorProvider1.SetError(this.textBoxDaysKeep, string.Empty);
            }
            else if (errorHandler.ValidateNotNullOrEmpty(this.errorProvider1, this.textBoxDaysKeep))
            {
                int number;
                // Only parseability as an Int32 is checked, so any whole number passes; text such
                // as "sixty" gets the OutOfRange error.
                if (!int.TryParse(textBoxDaysKeep.Text, out number))
                {
                    errorProvider1.SetError(this.textBoxDaysKeep, FmString.OutOfRange);
                    isOk = false;
                }
                else
                {
                    this.errorProvider1.SetError(this.textBoxDaysKeep, string.Empty);
                }
            }
            else
            {
                // An empty days box while pruning is checked gets the same OutOfRange error.
                errorProvider1.SetError(this.textBoxDaysKeep, FmString.OutOfRange);
                isOk = false;
            }

            if (!isOk1 || !isOk)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region SavePageCfgData
        /// <summary>
        /// Save the data; false when the file could not be loaded or written.
        /// </summary>
        private bool SavePageCfgData()
        {
            try
            {
                FsConfigFileUtils fsConfigFileUtils = new FsConfigFileUtils();
                // Only LogFile and LogPrune are changed on the loaded object before it is saved
                // back to the same file.
                FsConfigFile fsConfigFile= fsConfigFileUtils.Load(Files.DpFileSystemCfgFile);
                fsConfigFile.LogFile = this.textBoxFileName.Text;
                if (this.checkBoxPruneFiles.Checked)
                {
                    // The days text is stored as typed, for example "30", and LoadPageCfgData
                    // reads it back into the days box.
                    fsConfigFile.LogPrune = this.textBoxDaysKeep.Text.ToString();
                }
                else
                {
                    fsConfigFile.LogPrune = "No";
                }
                return fsConfigFileUtils.Save(Files.DpFileSystemCfgFile, fsConfigFile);

            }
            catch (Exception e)
            {
                // A file that could not be loaded (null) ends here too, and Apply is refused.
                Tm.TraceException(Tm.TraceFm, e);
                return false;
            }
        }
        #endregion
        #region LoadPageCfgData
        /// <summary>
        /// Load the page data from a saved configuration file.
        /// </summary>
        private void LoadPageCfgData()
        {
            try
            {
                FsConfigFileUtils fsConfigFileUtils = new FsConfigFileUtils();
                FsConfigFile fsConfigFile= fsConfigFileUtils.Load(Files.DpFileSystemCfgFile);
                // A null result leaves the controls at their designer values.
                if (fsConfigFile != null)
                {
                    // An empty stored name shows as fcm.log, which ValidateParameters accepts
                    // because it has no folder part.
                    this.textBoxFileName.Text = string.IsNullOrEmpty(fsConfigFile.LogFile) ? "fcm.log" : fsConfigFile.LogFile;
                    // Empty or "No" in any letter case means pruning is off; unchecking raises
                    // CheckedChanged, which disables the days controls through HandleControls.
                    if (string.IsNullOrEmpty(fsConfigFile.LogPrune) ||
                        fsConfigFile.LogPrune.Equals("No", StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.checkBoxPruneFiles.Checked = false;
                    }
                    else
                    {
                        this.checkBoxPruneFiles.Checked = true;
                        int number;
                        // A non-numeric stored value other than "No", such as "Yes", still turns
                        // pruning on but shows 60 days.
                        if (Int32.TryParse(fsConfigFile.LogPrune, out number))
                        {
                            this.textBoxDaysKeep.Text = fsConfigFile.LogPrune;
                        }
                        else
                        {
                            this.textBoxDaysKeep.Text = "60";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A load failure is only traced; the page still opens with whatever the controls
                // held.
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        #endregion

        #region OnBrowseClick
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Folders.DpFileSystemFolder;
            openFileDialog.Title = Valmebex.Resources.Messages.FmString.BrowseLogEntry;
            openFileDialog.DefaultExt = "log";
            openFileDialog.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.RestoreDirectory = true;
            // Neither existence check is made, so a log file that does not exist yet can be
            // chosen.
            openFileDialog.CheckFileExists = false;
            openFileDialog.CheckPathExists = false;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxFileName.Text = openFileDialog.FileName;
            }
        }
        #endregion
        #region buttonPruneFilesNow_Click
        private void buttonPruneFilesNow_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Pruning is submitted only when the named log file exists; exceptions from either
                // step are traced and not shown to the user.
                bool isOk = ValidatePruneNowParameters();
                if (isOk)
                {
                    this.PruneFsLogEntries();
                }
            }
            catch (System.Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion
        #region ValidatePruneNowParameters
        /// <summary>
        /// Validate input parameters.
        /// </summary>
        private bool ValidatePruneNowParameters()
        {
            ErrorHandler errorHandler = new ErrorHandler();

            // Validation #1: check that there are no null/empty parameters
            bool isOk = errorHandler.ValidateNotNullOrEmpty(this.errorProvider1, this.textBoxFileName);
            // ValidateFileExists is given the snap-in folder, the same folder PruneFsLogEntries
            // uses as the base for a bare file name.
            if (isOk)
            {
                // Validation #2: Ensure that the parameters exist
                isOk = errorHandler.ValidateFileExists(this.errorProvider1, this.textBoxFileName, Valmebex.Common.Folders.FmSnapinFolder);
                }
            return isOk;
        }
        #endregion

        #region OnCheckBoxCheckedChanged
        private void checkBoxPruneFiles_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleControls();
        }
        #endregion
        #region HandleControls
        /// <summary>
        /// Enable or disable the pruning controls.
        /// </summary>
        private void HandleControls()
        {
            // Enables the days label, days box and Prune Now button exactly when pruning is
            // checked. It runs from CheckedChanged, so it follows Checked changes made in code as
            // well as by the user, but only when the value actually changes.
            this.labelNumberDaysKeep.Enabled = this.checkBoxPruneFiles.Checked;
            this.textBoxDaysKeep.Enabled = this.checkBoxPruneFiles.Checked;
            this.buttonPruneFilesNow.Enabled = this.checkBoxPruneFiles.Checked;
        }
        #endregion

        #region PruneFsLogEntries
        /// <summary>
        /// Prune File/System log entries.
        /// </summary>
        private void PruneFsLogEntries()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // A name with no folder part is taken as relative to the snap-in folder: fcm.log
                // becomes that folder combined with fcm.log, while D:\logs\fcm.log is used
                // unchanged.
                bool relativePath = string.IsNullOrEmpty(Path.GetDirectoryName(this.textBoxFileName.Text)) ? true : false;
                string logFile = (relativePath) ?
                    Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinFolder, this.textBoxFileName.Text) :
                    this.textBoxFileName.Text;

                int LogRetentionDays;
                // Prune Now does not validate the days box, so text that does not parse falls back
                // to 60, the same default LoadPageCfgData shows.
                if (!int.TryParse(textBoxDaysKeep.Text.ToString(), out LogRetentionDays))
                {
                    LogRetentionDays = 60;
                }
                // Trace file and trace flags are passed only when the FsTraceEnableDp setting is
                // on, the file path quoted; otherwise both stay null.
                IFsContext fsContext = new FsContext
                {
                    LogFile = logFile,
                    LogRetentionDays = LogRetentionDays,
                    TraceFile = Settings.Default.FsTraceEnableDp ? StringUtils.Quoted(Files.TraceFileFs) : null,
                    TraceFlags = Settings.Default.FsTraceEnableDp ? Settings.Default.FsTraceFlags : null,
                };

           
                // The context travels inside the task's FsData: PruneBackgroundWork reads it to
                // prune, and UpdateTaskStatusFields reads its Status afterwards. No UI update
                // callback is given.
                WorkloadTask task = new WorkloadTask()
                {
                    Name = "WriteFsPrunedLogEntries",
                    MyData = new FsData { Context = fsContext },
                    Description = FmString.PruneLogEntries,
                    BackgroundWork = this.PruneBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = this.PruneBackgroundWorkComplete
                };

                FmPropertySheet.SubmitTask(task);
           }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        #region PruneBackgroundWork
        /// <summary>
        /// Do the background work for the prune file/system log entries task.
        /// </summary>
        private WorkloadTask PruneBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                ICapabilityManagerFileSystem capMgr = CapabilityManagerFileSystemFactory.Create();
                // Get the data and prune the log file.
                FsData fsData = task.MyData as FsData;
                IFsContext fsContext = fsData.Context;
                // A context without a TSM password callback gets one bound to this task's
                // CallbackTSMPwdCheck before the prune call; one already set is kept.
                if (fsContext.TsmPwdCallbackFunc == null)
                {
                    fsContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }
                // The outcome is not returned here; UpdateTaskStatusFields reads it later from
                // fsContext.Status.
                capMgr.PruneLogFile(fsContext);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion

        #region PruneBackgroundWorkComplete
        /// <summary>
        /// Do the work to complete the prune FS/System log entries process, most likely updates to the GUI.
        /// </summary>
        private WorkloadTask PruneBackgroundWorkComplete(WorkloadTask task)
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
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }
        #endregion
        #region UpdateTaskStatusFields
        /// <summary>
        /// Update the task status fields task.
        /// </summary>
        private void UpdateTaskStatusFields(Valmebex.Tasks.WorkloadTask task)
        {
            Tm.TraceReturn(Tm.TraceFm);
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                FsData fsData = task.MyData as FsData;
                IFsContext fsContext = fsData.Context;
                // With no context or no Status, the task result and the page message are left as
                // they were.
                if ((fsContext != null) && (fsContext.Status != null))
                {
                    IFsStatus status = fsContext.Status;
                    int rc = status.RC;
                    // A return code of 0 counts as success; any other value is reported as a
                    // failure, with the matching text and icon.
                    if (rc == 0)
                    {
                        task.Result = FmString.Succeeded;
                        this.textBoxMessage.Text = FmString.LogEntriesHaveBeenPruned;
                        this.pictureBoxMessage.Image = Valmebex.Resources.Images.FmImage.Info.ToBitmap();
                    }
                    else
                    {
                        task.Result = FmString.Failed;
                        this.textBoxMessage.Text = FmString.UnableToPruneLogFile;
                        this.pictureBoxMessage.Image = Valmebex.Resources.Images.FmImage.Error.ToBitmap();
                    }

                    if ((status.Messages == null) || status.Messages.Count == 0)
                    {
                        task.Messages = string.Empty;
                    }
                    else
                    {
                        // Messages are joined with ", ", trimmed at both ends and have inner
                        // newlines turned into spaces, so "Line one\nLine two" becomes "Line one
                        // Line two" and a trailing newline is dropped. The same text is appended
                        // to the page message after a space.
                        task.Messages = string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                        this.textBoxMessage.Text += " " + task.Messages;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        #region textBoxes_Validated
        /// <summary>
        /// Catch tab event and force a validation.
        /// </summary>
        private void textBoxes_Validated(object sender, EventArgs e)
        {
            // Only the days box is wired to this handler; it re-checks both the file name and the
            // days, and the result is ignored, so only the error icons change.
            this.ValidateParameters();
        }
        #endregion
    }
}
