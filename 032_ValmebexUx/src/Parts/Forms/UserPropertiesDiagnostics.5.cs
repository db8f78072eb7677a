using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Model;
using Valmebex.Tasks;
using Valmebex.Ux.Diagnostics;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        /// <summary>
        /// Applies the selected tracing mode: may ask to restart the agent service, then clears old
        /// diagnostic files and refreshes controls. Exceptions are traced and not shown, since an
        /// async void handler has no caller to catch them.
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

                // No toolbar button checked means tracing is disabled.
                if (toolStripButtonNormal.Checked) { mode = FmDiagnosticMode.Normal; }
                else if (toolStripButtonComplete.Checked) { mode = FmDiagnosticMode.Complete; }
                else if (toolStripButtonCustom.Checked) { mode = FmDiagnosticMode.Custom; }
                else
                    mode = FmDiagnosticMode.Disable;

                bool continueProcessing = false;

                // For Custom mode with no option chosen, the flags dialog is opened once. If the
                // user still leaves every option clear, result stays false and nothing is applied.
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
                // A restart is needed only for Complete mode when the VSS requestor is installed,
                // or for Custom mode when agent tracing is selected. Answering No cancels the
                // whole change, not just the restart.
                if ((vrm.IsInstalled && FmDiagnosticMode.Complete == mode) || (FmDiagnosticMode.Custom == mode && _formTraceFlags.AgentTracingSelected))
                {
                    restart = true;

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
                    // The mode is written before the restart so the restarted service starts with
                    // the new tracing settings.
                    await SetDiagnosticModeAsync(mode, true);

                    if (restart)
                        await RestartCadServiceAsync();

                    //===================
                    //Remove Diag Files
                    //===================

                    try
                    {
                        // Local nodes delete files from the snap-in folder directly. Remote nodes
                        // go through _dppd, whose errors come back in _dppd.Errors instead of as
                        // exceptions.
                        if (_isLocalNode)
                        {
                            string[] files = Directory.GetFiles(Valmebex.Common.Folders.FmSnapinProblemDeterminationFolder, "*.*");
                            ProblemDetermination.RemoveFiles(files);
                        }
                        else
                        {
                            await _dppd.RemoveFilesAsync(new string[] { "*.*" });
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
                        // A failure to remove files is only traced, so the mode change still goes
                        // on below.
                        Tm.TraceException(Tm.TraceFm, ex);
                    }

                    // Trace details are written only for the local node.
                    if (_isLocalNode)
                    {
                        TraceDiagnosticDetails();
                    }

                    // DiagnosticMode is updated only after the change was applied, so a declined
                    // restart leaves the old mode shown.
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
        /// Restarts the client acceptor (CAD) service and reports the outcome to the user. Returns
        /// false only when the restart reports failure. A remote exception is traced and leaves the
        /// result true.
        /// </summary>
        public async Task<bool> RestartCadServiceAsync()
        {
            bool operationResult = false;
            bool restartResult = true;

            if (_isLocalNode)
            {
                ServiceManagerCAD serviceManager = new ServiceManagerCAD(null);
                // The local restart runs synchronously on the UI thread, and no progress bar is
                // shown for it.
                restartResult = serviceManager.ReStart(operationResult);
            }
            else
            {
                try
                {
                    this.toolStripProgressBar1.Visible = true;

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
                    // The async operation is ended and the progress bar hidden in finally, so the
                    // sheet never stays busy after a remote error.
                    this.FmPropertySheet.EndAsyncOperation();

                    this.toolStripProgressBar1.Visible = false;
                }
            }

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
        /// Stops tracing by setting mode Disable. The restart check still uses the toolbar
        /// selection, because the service was tracing in that mode. When cancel is true, no
        /// diagnostic files are gathered.
        /// </summary>
        private async Task HandleEndAsync(bool cancel)
        {
            try
            {
                bool result = true;
                bool restart = false;
                DialogResult dlgResult;

                FmDiagnosticMode mode = FmDiagnosticMode.Disable;

                if (toolStripButtonNormal.Checked) { mode = FmDiagnosticMode.Normal; }
                else if (toolStripButtonComplete.Checked) { mode = FmDiagnosticMode.Complete; }
                else if (toolStripButtonCustom.Checked) { mode = FmDiagnosticMode.Custom; }

                VssRequestorManager vrm = new VssRequestorManager();
                if ((vrm.IsInstalled && FmDiagnosticMode.Complete == mode) || (FmDiagnosticMode.Custom == mode && _formTraceFlags.AgentTracingSelected))
                {
                    restart = true;

                    dlgResult = MessageHandler.DisplayQuestionYesNo(Valmebex.Resources.Messages.FmString.ClientAcceptorServiceRestartRequired, Valmebex.Resources.Messages.FmString.Diagnostics);
                    result = dlgResult == DialogResult.Yes;
                }

                if (result)
                {
                    // The mode is switched to Disable before the files are gathered, so collection
                    // does not run while tracing is active.
                    this.DiagnosticMode = FmDiagnosticMode.Disable;
                    await SetDiagnosticModeAsync(this.DiagnosticMode, true);

                    if (restart)
                        await RestartCadServiceAsync();

                    if (!cancel)
                    {
                        await GenerateDiagnosticFilesAsync();
                        await ProcessCustomDiagnosticScriptAsync();

                        // The remote file list is reloaded after gathering. The local node's list
                        // is filled by the background task completion instead.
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
        /// Gathers diagnostic files: remotely through _dppd with a progress bar, locally as a
        /// workload task submitted to the property sheet.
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
                        // The cached list is replaced only when generation reported no errors, so
                        // a failed run keeps the previous list.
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
                    task.BackgroundWork = GenerateDiagnosticFilesBackgroundWork;
                    task.BackgroundWorkComplete = GenerateDiagnosticFilesBackgroundWorkComplete;
                    // SubmitTask returns without waiting, so the local files may still be in
                    // progress when the caller goes on to the custom script.
                    this.FmPropertySheet.SubmitTask(task);
                }
            }
        }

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
        /// Turns tracing off without a restart prompt and without gathering files.
        /// </summary>
        private async Task DisableDiagnosticModeAsync()
        {
            this.DiagnosticMode = FmDiagnosticMode.Disable;
            await SetDiagnosticModeAsync(this.DiagnosticMode, true);
            HandleControls();
        }
    }
}
