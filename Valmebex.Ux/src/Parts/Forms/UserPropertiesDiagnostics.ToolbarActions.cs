/*
 * Handles the toolbar and grid events of the diagnostics property page. It picks a diagnostic mode
 * from three toggle buttons, applies or ends that mode, clears and regenerates diagnostic files,
 * and opens a selected file for viewing. Most paths branch on _isLocalNode: the local branch works
 * on the problem-determination folder through ProblemDetermination directly, while the remote
 * branch goes through _dppd and reads failures from _dppd.Errors via
 * ComputerManager.GetErrorMessage, where a non-empty message means failure. Slow local work is
 * wrapped in a WorkloadTask handed to FmPropertySheet.SubmitTask, whose BackgroundWork and
 * BackgroundWorkComplete callbacks share a DiagnosticData object through MyData. Complete and
 * Custom modes can need a service restart that the user must accept first, and most changes end
 * with HandleControls so the toolbar matches the new state.
 */
using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Diagnostics;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        /// <summary>
        /// Applies the mode chosen on the toolbar. It derives the mode, makes sure Custom has
        /// options, asks about a restart, sets the mode, restarts if needed, removes old diagnostic
        /// files and only then stores DiagnosticMode. Being async void, it catches every exception
        /// itself, because one escaping an awaited call here would not reach any caller.
        /// </summary>
        private async void HandleAsyncButtonClicked(bool cancel)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                bool result;
                DialogResult dlgResult;

                result = true;
                bool restart = false;

                FmDiagnosticMode mode;

                // The checks run in a fixed order, so Normal wins over Complete and Complete wins
                // over Custom. If no button is checked the mode falls back to Disable.
                if (toolStripButtonNormal.Checked) { mode = FmDiagnosticMode.Normal; }
                else if (toolStripButtonComplete.Checked) { mode = FmDiagnosticMode.Complete; }
                else if (toolStripButtonCustom.Checked) { mode = FmDiagnosticMode.Custom; }
                else
                    mode = FmDiagnosticMode.Disable;

                bool continueProcessing = false;

                // Custom mode needs at least one trace option. If none is set, the modal flags
                // dialog opens, and the check runs again after it closes; if still none is set,
                // result becomes false and nothing is applied.
                if (FmDiagnosticMode.Custom == mode)
                {
                    continueProcessing = AtLeastOneCustomTracingOptionIsSet();

                    if (!continueProcessing)
                        ShowTraceFlagsDialog();

                    result = AtLeastOneCustomTracingOptionIsSet();
                }

                //===================
                //GetRestartRequired
                //===================

                VssRequestorManager vrm = new VssRequestorManager();
                // A restart is required for Complete when VssRequestorManager reports IsInstalled,
                // or for Custom when agent tracing is selected in the flags dialog. Normal and
                // Disable never set restart.
                if ((vrm.IsInstalled && FmDiagnosticMode.Complete == mode) || (FmDiagnosticMode.Custom == mode && _formTraceFlags.AgentTracingSelected))
                {
                    restart = true;

                    // The Yes/No answer decides result here, replacing the value left by the
                    // custom-option check; answering No skips every step below, so the mode, files
                    // and DiagnosticMode stay as they were.
                    dlgResult = MessageHandler.DisplayQuestionYesNo(Valmebex.Resources.Messages.FmString.ClientAcceptorServiceRestartRequired, Valmebex.Resources.Messages.FmString.Diagnostics);
                    if (dlgResult == DialogResult.Yes)
                        result = true;
                    else
                        result = false;
                }

                //===================
                //SetDiagnosticMode
                //===================
                if (result)
                {
                    // The new mode is written before the restart runs. The bool returned by
                    // RestartCadServiceAsync is not used, because that method shows its own error
                    // dialog on failure.
                    await SetDiagnosticModeAsync(mode, true);

                    if (restart)
                        await RestartCadServiceAsync();

                    //===================
                    //Remove Diag Files
                    //===================

                    try
                    {
                        // This inner try keeps a failed file removal from stopping the rest:
                        // DiagnosticMode is still stored and the controls refreshed. Locally,
                        // Directory.GetFiles with "*.*" lists only the top level of the folder,
                        // not its subfolders; remotely, the same pattern goes to _dppd.
                        if (_isLocalNode)
                        {
                            string[] files = Directory.GetFiles(Valmebex.Common.Folders.FmSnapinProblemDeterminationFolder, "*.*");
                            ProblemDetermination.RemoveFiles(files);
                        }
                        else
                        {
                            await _dppd.RemoveFilesAsync(new string[] { "*.*" });
                            // An empty message from GetErrorMessage means the remote removal
                            // succeeded; a non-empty one is traced and shown to the user, but
                            // processing continues.
                            string errorMessage = ComputerManager.GetErrorMessage(_dppd.Errors);
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                Tm.TraceError(Tm.TraceFm, -1, "RemoveFilesAsync failed RC={0}: {1}", -1, errorMessage);
                                MessageHandler.DisplayError(errorMessage, Valmebex.Resources.Messages.FmString.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    // The settings traced here come from this machine's settings and option files,
                    // so they are only written for the local node.
                    if (_isLocalNode)
                    {
                        TraceDiagnosticDetails();
                    }

                    // DiagnosticMode is set only after the mode has been applied, so a declined
                    // restart or missing custom options leave the stored mode unchanged.
                    this.DiagnosticMode = mode;
                    HandleControls();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }


        /// <summary>
        /// Restarts the service and returns true on success. Locally it runs
        /// ServiceManagerCAD.ReStart synchronously, with no computer and a false argument. Remotely
        /// it builds a ServiceManagerCAD for _icomputer, refreshes it, then runs the "Restart"
        /// operation while the progress bar is shown. Either way the outcome is reported to the
        /// user and traced.
        /// </summary>
        public async Task<bool> RestartCadServiceAsync()
        {
            bool operationResult = false;
            // restartResult starts at true, so in the remote branch an exception caught below
            // leaves it at that value.
            bool restartResult = true;

            if (_isLocalNode)
            {
                ServiceManagerCAD serviceManager = new ServiceManagerCAD(null);
                restartResult = serviceManager.ReStart(operationResult);
            }
            else
            {
                try
                {
                    this.toolStripProgressBar1.Visible = true;

                    // StartAsyncOperation is paired with EndAsyncOperation in the finally block,
                    // so the sheet and the progress bar are restored even when the refresh or the
                    // restart throws.
                    this.FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.ServiceRestart);

                    ServiceManagerCAD serviceManager = new ServiceManagerCAD(_icomputer);
                    await serviceManager.RefreshAsync();
                    restartResult = await serviceManager.RunOperationAsync("Restart");
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    this.FmPropertySheet.EndAsyncOperation();

                    this.toolStripProgressBar1.Visible = false;
                }
            }

            // A false result shows an error dialog and is traced, and the same value is returned
            // to the caller.
            if (!restartResult)
            {
                MessageHandler.DisplayError(Valmebex.Resources.Messages.FmString.UnableToRestartCad, Valmebex.Resources.Messages.FmString.ServiceRestart);
                Tm.TraceError(Tm.TraceFm, -1, "CAD service failed to restart.");
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "CAD service was successfully restarted.");
            }

            return restartResult;
        }

        /// <summary>
        /// Ends diagnostics and collects the files (cancel is false), then closes the screenshot
        /// dialog. The catch is needed because this handler is async void.
        /// </summary>
        private async void BtnEndClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                await HandleEndAsync(false);
                ScopeNodeManager.CloseScreenshotModelessDialog();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Switches diagnostics off. The selected mode is read only to decide whether a restart is
        /// needed, with the same rule as when the mode is applied; the mode actually written is
        /// always Disable. With cancel true, file generation, the custom script and the remote
        /// file-list reload are skipped.
        /// </summary>
        private async Task HandleEndAsync(bool cancel)
        {
            try
            {
                bool result = true;
                bool restart = false;
                DialogResult dlgResult;

                // Starts at Disable, so with no button checked no restart is asked for.
                FmDiagnosticMode mode = FmDiagnosticMode.Disable;

                if (toolStripButtonNormal.Checked) { mode = FmDiagnosticMode.Normal; }
                else if (toolStripButtonComplete.Checked) { mode = FmDiagnosticMode.Complete; }
                else if (toolStripButtonCustom.Checked) { mode = FmDiagnosticMode.Custom; }

                VssRequestorManager vrm = new VssRequestorManager();
                if ((vrm.IsInstalled && FmDiagnosticMode.Complete == mode) || (FmDiagnosticMode.Custom == mode && _formTraceFlags.AgentTracingSelected))
                {
                    restart = true;

                    dlgResult = MessageHandler.DisplayQuestionYesNo(Valmebex.Resources.Messages.FmString.ClientAcceptorServiceRestartRequired, Valmebex.Resources.Messages.FmString.Diagnostics);
                    // Answering No leaves everything as it was, including the current diagnostic
                    // mode.
                    result = dlgResult == DialogResult.Yes;
                }

                if (result)
                {
                    // DiagnosticMode is set before the call and passed to it, so the stored mode
                    // and the mode applied are the same value.
                    this.DiagnosticMode = FmDiagnosticMode.Disable;
                    await SetDiagnosticModeAsync(this.DiagnosticMode, true);

                    if (restart)
                        await RestartCadServiceAsync();

                    if (!cancel)
                    {
                        // Files are generated first, then the custom diagnostic script runs
                        // through _dppd in both local and remote cases. Locally,
                        // GenerateDiagnosticFilesAsync returns once the task is submitted, and the
                        // file list is refreshed later by that task's completion callback.
                        await GenerateDiagnosticFilesAsync();
                        await _dppd.ProcessCustomDiagnosticScriptAsync();

                        // Only the remote branch reloads the list here; the local list is reloaded
                        // in GenerateDiagnosticFilesBackgroundWorkComplete.
                        if (!_isLocalNode)
                            await InitializeFileListAsync();
                    }

                    HandleControls();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Produces the diagnostic files. Remotely it awaits _dppd.GenerateFilesAsync with the
        /// progress bar shown and copies the returned file infos into _diagnosticFileList. Locally
        /// it submits a WorkloadTask whose background callback does the work, and the completion
        /// callback refreshes the list.
        /// </summary>
        async Task GenerateDiagnosticFilesAsync()
        {
            string errorMessage;

            if (false == _isLocalNode)
            {
                try
                {
                    this.toolStripProgressBar1.Visible = true;
                    this.FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.GeneratingDiagnosticFiles);

                    await _dppd.GenerateFilesAsync(true);
                    errorMessage = ComputerManager.GetErrorMessage(_dppd.Errors);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Tm.TraceError(Tm.TraceFm, -1, "GenerateFilesAsync failed RC={0}: {1}", -1, errorMessage);
                        MessageHandler.DisplayError(errorMessage, Valmebex.Resources.Messages.FmString.Error);
                    }
                    else
                    {
                        // The list is cleared and refilled rather than replaced, so the same
                        // _diagnosticFileList object keeps its identity. On an error the previous
                        // contents are kept.
                        _diagnosticFileList.Clear();
                        foreach (DiagnosticFileInfo dfi in _dppd.DiagnosticFileInfoList)
                        {
                            _diagnosticFileList.Add(dfi);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    this.FmPropertySheet.EndAsyncOperation();

                    this.toolStripProgressBar1.Visible = false;
                }
            }
            else
            {
                DiagnosticData dd = new DiagnosticData();
                if (dd != null)
                {
                    WorkloadTask task = new WorkloadTask();
                    task.Name = "GenerateDiagnosticFiles";
                    task.MyData = dd;
                    task.Description = Valmebex.Resources.Messages.FmString.GeneratingDiagnosticFiles;
                    // BackgroundWork does the slow generation and BackgroundWorkComplete reloads
                    // the file list and controls once it finishes.
                    task.BackgroundWork = GenerateDiagnosticFilesBackgroundWork;
                    task.BackgroundWorkComplete = GenerateDiagnosticFilesBackgroundWorkComplete;
                    this.FmPropertySheet.SubmitTask(task);
                }
            }
        }

        /// <summary>
        /// Cancel also switches diagnostics off and may restart the service, but passes cancel
        /// true, so no files are generated and the script does not run.
        /// </summary>
        private async void BtnCancelClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                await HandleEndAsync(true);
                ScopeNodeManager.CloseScreenshotModelessDialog();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Switches diagnostics off without the restart question or file generation that
        /// HandleEndAsync performs.
        /// </summary>
        private async Task DisableDiagnosticModeAsync()
        {
            this.DiagnosticMode = FmDiagnosticMode.Disable;
            await SetDiagnosticModeAsync(this.DiagnosticMode, true);
            HandleControls();
        }
    

        /// <summary>
        /// Writes the current trace configuration for Exchange, SQL and file system, then the
        /// console's own tracing. For each workload it traces two groups: the enable flag and flags
        /// from the application settings with the quoted trace file path, and the "TRACEFIle" and
        /// "TRACEFLags" values read from that workload's option file.
        /// </summary>
        private void TraceDiagnosticDetails()
        {
            Tm.TraceInformation(Tm.TraceFm, "Start Diagnostic Settings ================================");

            // Trace Exchange settings
            bool excDpTraceEnabled = Valmebex.Ux.Properties.Settings.Default.ExcTraceEnableDp;
            string excDpTraceFile = StringUtils.Quoted(Files.TraceFileExc);
            string excDpTraceFlags = Valmebex.Ux.Properties.Settings.Default.ExcTraceFlags;

            string excTraceFile = DpCommon.GetOption(Files.DpExchangeOptFile, "TRACEFIle");
            string excTraceFlags = DpCommon.GetOption(Files.DpExchangeOptFile, "TRACEFLags");
            // The API trace counts as enabled only when the option file names a trace file; a
            // missing, empty or blank value gives false.
            bool excApiTraceEnabled = !string.IsNullOrWhiteSpace(excTraceFile);

            Tm.TraceInformation(Tm.TraceFm, string.Format("excDpTraceEnabled:  {0}", excDpTraceEnabled));
            Tm.TraceInformation(Tm.TraceFm, string.Format("excDpTraceFile:     {0}", excDpTraceFile));
            Tm.TraceInformation(Tm.TraceFm, string.Format("excDpTraceFlags:    {0}", excDpTraceFlags));

            Tm.TraceInformation(Tm.TraceFm, string.Format("excApiTraceEnabled: {0}", excApiTraceEnabled));
            Tm.TraceInformation(Tm.TraceFm, string.Format("excApiTraceFile:    {0}", excTraceFile));
            Tm.TraceInformation(Tm.TraceFm, string.Format("excApiTraceFlags:   {0}", excTraceFlags));

            // Trace SQL settings
            bool sqlDpTraceEnabled = Valmebex.Ux.Properties.Settings.Default.SqlTraceEnableDp;
            string sqlDpTraceFile = StringUtils.Quoted(Files.TraceFileSql);
            string sqlDpTraceFlags = Valmebex.Ux.Properties.Settings.Default.SqlTraceFlags;

            string sqlTraceFile = DpCommon.GetOption(Files.DpSqlOptFile, "TRACEFIle");
            string sqlTraceFlags = DpCommon.GetOption(Files.DpSqlOptFile, "TRACEFLags");
            bool sqlApiTraceEnabled = !string.IsNullOrWhiteSpace(sqlTraceFile);

            Tm.TraceInformation(Tm.TraceFm, string.Format("sqlDpTraceEnabled:  {0}", sqlDpTraceEnabled));
            Tm.TraceInformation(Tm.TraceFm, string.Format("sqlDpTraceFile:     {0}", sqlDpTraceFile));
            Tm.TraceInformation(Tm.TraceFm, string.Format("sqlDpTraceFlags:    {0}", sqlDpTraceFlags));

            Tm.TraceInformation(Tm.TraceFm, string.Format("sqlApiTraceEnabled: {0}", sqlApiTraceEnabled));
            Tm.TraceInformation(Tm.TraceFm, string.Format("sqlApiTraceFile:    {0}", sqlTraceFile));
            Tm.TraceInformation(Tm.TraceFm, string.Format("sqlApiTraceFlags:   {0}", sqlTraceFlags));

            // Trace FS settings
            bool fsDpTraceEnabled = Valmebex.Ux.Properties.Settings.Default.FsTraceEnableDp;
            string fsDpTraceFile = StringUtils.Quoted(Files.TraceFileFs);
            string fsDpTraceFlags = Valmebex.Ux.Properties.Settings.Default.FsTraceFlags;

            // Both values are only read and traced, so reading the flags before the file has no
            // effect on the result.
            string fsTraceFlags = DpCommon.GetOption(Files.DpFileSystemOptFile, "TRACEFLags");
            string fsTraceFile = DpCommon.GetOption(Files.DpFileSystemOptFile, "TRACEFIle");
            bool fsApiTraceEnabled = !string.IsNullOrWhiteSpace(fsTraceFile);

            Tm.TraceInformation(Tm.TraceFm, string.Format("fsDpTraceEnabled:  {0}", fsDpTraceEnabled));
            Tm.TraceInformation(Tm.TraceFm, string.Format("fsDpTraceFile:     {0}", fsDpTraceFile));
            Tm.TraceInformation(Tm.TraceFm, string.Format("fsDpTraceFlags:    {0}", fsDpTraceFlags));

            Tm.TraceInformation(Tm.TraceFm, string.Format("fsApiTraceEnabled: {0}", fsApiTraceEnabled));
            Tm.TraceInformation(Tm.TraceFm, string.Format("fsApiTraceFile:    {0}", fsTraceFile));
            Tm.TraceInformation(Tm.TraceFm, string.Format("fsApiTraceFlags:   {0}", fsTraceFlags));

            // Need mmc tracing which comes from FmSnapin.trc file
            bool mmcTraceEnabled = Valmebex.Ux.Properties.Settings.Default.TracingEnabled;
            Tm.TraceInformation(Tm.TraceFm, string.Format("mmcTraceEnabled: {0}", mmcTraceEnabled));
            // The file path traced here is built by combining the folder with "TraceFm.trc"; it is
            // not read from any settings value.
            Tm.TraceInformation(Tm.TraceFm, string.Format("mmcTraceFile:    {0}", Files.PathCombine(Valmebex.Common.Folders.FmSnapinFolder, "TraceFm.trc")));

            Tm.TraceInformation(Tm.TraceFm, "End Diagnostic Settings ================================");
        }

        /// <summary>
        /// Runs as the task's background work. It generates the problem-determination files with
        /// waitForSuccess false, then saves the event logs that match FmPropertySheet.WorkloadType.
        /// The two steps sit in separate try blocks, so a failed generation still lets the event
        /// logs be saved. The same task object is returned for the completion callback.
        /// </summary>
        private WorkloadTask GenerateDiagnosticFilesBackgroundWork(WorkloadTask task)
        {
            try
            {
                try
                {
                    bool waitForSuccess = false;

                    // This takes ~60 sec to finish and causes the console to hang.
                    ProblemDetermination.GenerateFiles(waitForSuccess);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }

                // 2. Save ALL event log messages from source DP.SQL
                try
                {
                    // Only Exchange, SQL and FileSystem have a case; any other workload type saves
                    // no event log. SQL also saves the SQL error log for the sheet's InstanceName.
                    switch (FmPropertySheet.WorkloadType)
                    {
                        case DpCommon.WorkloadType.Exchange:
                            ProblemDetermination.SaveEventlogExc();
                            break;

                        case DpCommon.WorkloadType.SQL:
                            ProblemDetermination.SaveEventlogSql();

                            // Get the SQL Errorlog
                            ProblemDetermination.SaveSqlLogFile(FmPropertySheet.InstanceName);
                            break;

                        case DpCommon.WorkloadType.FileSystem:
                            ProblemDetermination.SaveEventlogFs();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            catch (Exception ex)
            { Tm.TraceException(Tm.TraceFm, ex); }

            return task;
        }

        /// <summary>
        /// Completion callback for local file generation: it reloads the file list synchronously,
        /// then refreshes the controls. Any exception is caught, and the task is returned
        /// unchanged.
        /// </summary>
        private WorkloadTask GenerateDiagnosticFilesBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                InitializeFileList();
                HandleControls();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        private void toolStripButtonAddScreenShot_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // The modeless screenshot dialog stays open while the page is used; the End and
                // Cancel handlers close it via CloseScreenshotModelessDialog.
                ScopeNodeManager.ShowScreenshotModelessDialog(this);
                HandleControls();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private bool ValidateParameters()
        {
            bool isValid = true;

            return isValid;
        }

        /// <summary>
        /// Opens the same trace-flags dialog that Custom mode opens when no option is set.
        /// </summary>
        private void toolStripButtonCustomSettings_Click(object sender, EventArgs e)
        {
            ShowTraceFlagsDialog();
        }

        /// <summary>
        /// Shows _formTraceFlags modally. The form is kept in a field and ShowDialog hides rather
        /// than disposes it on close, so the choices made here persist and are read later through
        /// AgentTracingSelected.
        /// </summary>
        private void ShowTraceFlagsDialog()
        {
            try
            {
                _formTraceFlags.ShowDialog();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void toolStripButtonSelectAll_Click(
            object sender,
            EventArgs e)
        {
            // Marks every row in the grid selected, one row at a time.
            for (int i = 0; i < dataGridViewFileInfo.Rows.Count; i++)
            {
                dataGridViewFileInfo.Rows[i].Selected = true;
            }
        }

        /// <summary>
        /// Opens the selected grid file through a submitted task: the background callback works out
        /// which file to open and stores it in DiagnosticData.ViewFilename, and the completion
        /// callback opens it.
        /// </summary>
        private void ViewSelectedFile()
        {
            DiagnosticData data = new DiagnosticData();

            // - Submit as a task
            if (data != null)
            {
                WorkloadTask task = new WorkloadTask
                {
                    Name = "ViewDiagnosticFile",
                    MyData = data,
                    Description = FmString.ViewDiagnosticFile,
                    BackgroundWork = ViewDiagnosticFileBackgroundWork,
                    BackgroundWorkComplete = ViewDiagnosticFileBackgroundWorkComplete
                };

                FmPropertySheet.SubmitTask(task);
            }
        }

        /// <summary>
        /// Fills data.ViewFilename only when exactly one row is selected and it is bound to a
        /// DiagnosticFileInfo; with zero or several rows it is not set here. Locally the file is
        /// opened in place, or first uncompressed into the tmp folder. Remotely the file's path is
        /// taken under the local tmp folder.
        /// </summary>
        private WorkloadTask ViewDiagnosticFileBackgroundWork(WorkloadTask task)
        {
            try
            {
                if (1 == dataGridViewFileInfo.SelectedRows.Count)
                {
                    DiagnosticData data = task.MyData as DiagnosticData;

                    DataGridViewRow row = dataGridViewFileInfo.SelectedRows[0];

                    DiagnosticFileInfo fileInfo = row.DataBoundItem as DiagnosticFileInfo;
                    if (fileInfo != null)
                    {
                        // Use the tmp folder, uncompressing gzip files there.
                        string sTempPath = GetTempPath();
                        // A null temp path means the folder could not be made, so ViewFilename is
                        // left unset.
                        if (sTempPath != null)
                        {
                            // Remove the old temporary files
                            try
                            {
                                // Deletes only files prefixed "tmp_", the uncompressed copies made
                                // by earlier views; a failure here is traced and the view goes on.
                                string[] existingFiles = Directory.GetFiles(sTempPath, "tmp_*.*");
                                ProblemDetermination.RemoveFiles(existingFiles);
                            }
                            catch (Exception ex)
                            {
                                Tm.TraceException(Tm.TraceFm, ex);
                            }

                            string sDestinationFullPath = string.Empty;
                            // For a remote node the file is read from its name under the local tmp
                            // folder; for a local node this stays empty and fileInfo.FullName is
                            // used instead.
                            if (!_isLocalNode)
                            {
                                // Path of the file in the local tmp folder
                                sDestinationFullPath = Files.PathCombine(sTempPath, fileInfo.Name);
                            }

                            // Append any needed extensions to view
                            if (Path.GetExtension(fileInfo.Name).Equals(".gz", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Now create the destination for copying
                                data.ViewFilename = Path.Combine(sTempPath, "tmp_" + Path.GetFileNameWithoutExtension(fileInfo.Name));

                                // Uncompress the gzip file.
                                if (_isLocalNode)
                                {
                                    // Example: a file named trace.log.gz has extension ".gz", so
                                    // it is uncompressed to tmp\tmp_trace.log. The match ignores
                                    // case, so ".GZ" is handled the same way, and the ".log" left
                                    // over later sends it to Notepad.
                                    Valmebex.Compression.GZip.UnCompressFile(fileInfo.FullName, data.ViewFilename);
                                }
                                else
                                {
                                    Valmebex.Compression.GZip.UnCompressFile(sDestinationFullPath, data.ViewFilename);
                                }
                            }
                            else
                            {
                                // Files that are not gzip are viewed directly, with no copy made.
                                if (_isLocalNode)
                                {
                                    data.ViewFilename = fileInfo.FullName;
                                }
                                else
                                {
                                    data.ViewFilename = sDestinationFullPath;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return task;
        }

        /// <summary>
        /// Opens the file chosen by the background step. A missing file, or an unset ViewFilename,
        /// shows an error containing the path. Otherwise known text extensions go to Notepad and
        /// the rest are handed to Process.Start.
        /// </summary>
        private WorkloadTask ViewDiagnosticFileBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {

                DiagnosticData data = task.MyData as DiagnosticData;

                if (!File.Exists(data.ViewFilename))
                {
                    string message = string.Format(FmString.UnableToOpenFile, data.ViewFilename);
                    MessageHandler.DisplayError(message, null);
                }
                else
                {
                    // Open the file with Text Notepad
                    List<string> txtExtensions = new List<string>()
                    {
                        ".trc",
                        ".opt",
                        ".cfg",
                        ".log",
                        ".config",
                        ".xml",
                        ".cmd",
                        ".bat",
                        ".ps1",
                        ".txt",
                        ".installlog",
                        ".installstate"
                    };

                    // The extension is lowercased so ".LOG" matches. Path.GetExtension returns
                    // only the last extension, so setup.installlog gives ".installlog".
                    string fileExt = Path.GetExtension(data.ViewFilename).ToLower();
                    if (txtExtensions.Contains(fileExt))
                    {
                        DisplayInNotepad(data.ViewFilename);
                    }
                    else
                    {
                        // Open with the associated application
                        System.Diagnostics.Process.Start(data.ViewFilename);
                    }
                }

                // Runs whether or not the file was found, so the toolbar is refreshed in both
                // cases.
                HandleControls();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Opens a file in Notepad after checking it. A null or empty path, or one that does not
        /// exist, shows an information message and returns without starting Notepad.
        /// </summary>
        private void DisplayInNotepad(string fullPath)
        {
            try
            {
                string sMsg = null;
                if (string.IsNullOrEmpty(fullPath))
                {
                    sMsg = FmString.FilenameSpecifiedInvalid;
                }
                else if (!File.Exists(fullPath))
                {
                    sMsg = string.Format(FmString.FilenameSpecifiedDoesNotExist, fullPath);
                }

                if (!string.IsNullOrEmpty(sMsg))
                {
                    MessageHandler.DisplayInformation(sMsg, FmString.MsgTitleReviewFile);
                    return;
                }

                // Now kick off notepad on the file
                System.Diagnostics.Process.Start("notepad.exe", fullPath);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns the tmp folder below the problem determination folder, if any and otherwise null.
        /// </summary>
        private string GetTempPath()
        {
            string tempPath = null;
            try
            {
                // Locally the base is the problem-determination folder; for a remote node "_" and
                // _computerName are appended, so computer NODE1 gives <folder>_NODE1 and then
                // <folder>_NODE1\tmp.
                string path = string.Empty;

                // 2. Create correct destination folder
                if (_isLocalNode)
                {
                    path = Valmebex.Common.Folders.FmSnapinProblemDeterminationFolder;
                }
                else
                {
                    path = Valmebex.Common.Folders.FmSnapinProblemDeterminationFolder + "_" + _computerName;
                }

                // Create destination if it doesn't exist
                if (!Directory.Exists(path))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(path);
                }

                // Use the tmp subfolder
                tempPath = Files.PathCombine(path, "tmp");
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                // Check if exist before continuing.
                if (!Directory.Exists(tempPath))
                {
                    tempPath = null;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                tempPath = null;
            }
            return tempPath;
        }

        /// <summary>
        /// Selecting rows changes which file actions are allowed, so the controls are refreshed.
        /// </summary>
        private void dataGridViewFileInfo_SelectionChanged(object sender, EventArgs e)
        {
            HandleControls();
        }

        private void toolStripTextBoxDbName_TextChanged(object sender, EventArgs e)
        {
            HandleControls();
        }

        /// <summary>
        /// The three mode buttons act as one radio group through SetModeButtons; nothing is applied
        /// until the apply button is pressed.
        /// </summary>
        private void toolStripButtonNormal_Click(object sender, EventArgs e)
        {
            SetModeButtons(FmDiagnosticMode.Normal);
            HandleControls();
        }

        private void toolStripButtonComplete_Click(object sender, EventArgs e)
        {
            SetModeButtons(FmDiagnosticMode.Complete);
            HandleControls();
        }

        private void toolStripButtonCustom_Click(object sender, EventArgs e)
        {
            SetModeButtons(FmDiagnosticMode.Custom);
            HandleControls();
        }

        /// <summary>
        /// Checks exactly one mode button and clears the others. Debug is shown as Complete.
        /// Disable, or any mode without a case, leaves all three buttons as they were.
        /// </summary>
        private void SetModeButtons(FmDiagnosticMode diagnosticMode)
        {
            switch (diagnosticMode)
            {
                case FmDiagnosticMode.Normal:
                    // Radio button
                    toolStripButtonNormal.Checked = true;
                    toolStripButtonComplete.Checked = false;
                    toolStripButtonCustom.Checked = false;
                    break;

                case FmDiagnosticMode.Debug:
                case FmDiagnosticMode.Complete:
                    // Radio button
                    toolStripButtonNormal.Checked = false;
                    toolStripButtonComplete.Checked = true;
                    toolStripButtonCustom.Checked = false;
                    break;

                case FmDiagnosticMode.Custom:
                    // Radio button
                    toolStripButtonNormal.Checked = false;
                    toolStripButtonComplete.Checked = false;
                    toolStripButtonCustom.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Reformats only the column named "lengthDataGridViewTextBoxColumn". A null cell value
        /// makes o.ToString() throw before that step, so such cells are traced and left
        /// unformatted.
        /// </summary>
        private void dataGridViewFileInfo_CellFormatting(
            object sender,
            DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                object o = dataGridViewFileInfo[e.ColumnIndex, e.RowIndex].Value;
                string value = o.ToString();

                // Adjust the format of the display columns
                if (dataGridViewFileInfo.Columns[e.ColumnIndex].Name == "lengthDataGridViewTextBoxColumn")
                    AdjustDoubleFormat(e);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Reformats a numeric cell to two decimals. The text is parsed with the current culture
        /// and written with CurrentUICulture, so 1536 shows as "1536.00" under an English culture.
        /// Setting FormattingApplied tells the grid to use the value as given. Text that does not
        /// parse is left untouched.
        /// </summary>
        private static void AdjustDoubleFormat(DataGridViewCellFormattingEventArgs formatting)
        {
            if (formatting.Value != null)
            {
                try
                {
                    double doubleValue = 0;

                    if (double.TryParse(formatting.Value.ToString(), out doubleValue))
                    {
                        formatting.Value = doubleValue.ToString("F2", System.Globalization.CultureInfo.CurrentUICulture);
                        formatting.FormattingApplied = true;
                    }
                }
                catch (FormatException ex)
                {
                    formatting.FormattingApplied = false;
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }
    }
}
