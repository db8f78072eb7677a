/*
 * Drives diagnostic mode from a properties page and manages the diagnostic files it produces.
 * Begin checks state and scripts, asks for confirmation, and takes the chosen mode from the
 * toolbar buttons. It then starts event logging, saves the core manager script parameters, runs
 * SQL-specific script and service steps, restarts the agent, and resets and sets trace flags. End
 * and Cancel share HandleEndAsync, which undoes the same steps in a fixed order. The file actions
 * (delete, copy, email, view, SQL database info) share the static file lists, FmProperties,
 * _isLocalNode and the file grid. Most handlers catch every exception, pass it to Tm, and do not
 * rethrow.
 */
namespace Valmebex.Ux.Parts.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Dp.Client;
    using Valmebex.Common;
    using static Valmebex.Common.Constants;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Resources.Messages;
    using Valmebex.Tasks;
    using Fm.PowerShell.Constants;
    using Valmebex.Ux.Diagnostics;
    using Valmebex.Ux.Local;
    using Valmebex.Ux.Local.Constants;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Models.Constants;
    using Valmebex.Ux.Workloads.Common.Constants;
    using Valmebex.Ux.Workloads.Common.Forms;
    using Microsoft.ManagementConsole;
    using Valmebex.Ux.Common;

    using FileSystemImplementation;

    using FileSystemContracts;
    using Valmebex.Ux.Workloads.Common.BE;
    using Valmebex.Ux.Properties;


    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        #region Private methods

        #region Action events

        /// <summary>
        /// Function that starts the diagnostic mode for a given workload
        /// </summary>
        private async void toolStripButtonBegin_Click(object sender, EventArgs e)
        {
            // Any exception from any step lands in the single catch below. Steps that already ran,
            // such as started event logging or saved script parameters, stay in effect, and the
            // mode buttons keep their previous state.
            try
            {
                // cancel, waitForSuccess and restart are never reassigned in this method. Begin
                // therefore always calls EnableDiagnosticMode with cancel false and waitForSuccess
                // true, and StartServicesSync with restart false.
                bool cancel = false;
                bool waitForSuccess = true;
                bool restart = false;
                bool bRet = false;
                LocalPowerShellParam localPowerShellParam;
                LocalExecutionResult localExecutionResult;

                // Begin is refused while ProblemDetermination reports diagnostic mode as active.
                // HandleEndAsync tests the same flag the other way round and returns without a
                // message when the mode is not active.
                if (ProblemDetermination.IsDiagnosticModeBegin)
                {
                    MessageHandler.DisplayInformation(FmString.DiagnosticModeAlreadyActive, FmString.MsgTitleDiagnosticMode);
                    return;
                }

                // Make sure the diagnostic scripts are present
                if (!FoundExpectedFiles(Valmebex.Common.Folders.FmSnapinDiagScriptsFolder, Valmebex.Ux.Local.Constants.Local.DiagnosticFiles, ".ps1"))
                {
                    // If the expected .ps1 files are missing, the user is asked a Yes/No question.
                    // Both answers end the handler here; Yes only adds an information message, and
                    // nothing is downloaded from this method.
                    DialogResult dialogResult = MessageHandler.MsgBox(FmString.RedownloadScriptsConfirm, FmString.MsgTitleDiagnosticMode, MessageBoxButtons.YesNo);
                    if (dialogResult == DialogResult.Yes)
                    {
                        MessageHandler.DisplayInformation(FmString.ClosePleaseWaitForScriptDownloads, FmString.MsgTitleDiagnosticMode);
                    }
                    return;
                }

                // Disable all changes to FM while diagnostic mode is on only if this is a local node and we are releasing from diagnostic mode.
                if (_isLocalNode && !FmContext.Mcp.EnableOperationMenus)
                {
                    // On a local node whose operation menus are disabled, begin stops with a
                    // message. HandleEndAsync makes the same check but shows a different message.
                    MessageHandler.DisplayInformation(FmString.AllFmOperationsDisabledBeginDiagnosticMode, FmString.MsgTitleDiagnosticMode);
                    return;
                }

                // Only this early exit resets the mode buttons to Unknown. The other exits before
                // it leave the buttons as they were.
                if (!ValidateParameters())
                {
                    SetModeButtons(FmDiagnosticMode.Unknown);
                    return;
                }

                // Ask the user if they are sure they want to do this.
                string sMessage = string.Format(FmString.DiagnosticModeBeginConfirm, Fw.DiagnosticModeStatusName);
                DialogResult dr = MessageHandler.MsgBox(sMessage, FmString.RepControl, MessageBoxButtons.YesNo);
                // Any result other than Yes, including closing the box, stops here. Nothing on the
                // server has been changed yet at this point.
                if (DialogResult.Yes != dr)
                {
                    return;
                }

                // Set mode buttons
                if (toolStripButtonNormal.Checked) FmProperties.FmDiagnosticMode = FmDiagnosticMode.Normal;
                // The three checks run in the order Normal, Complete, Custom, so if more than one
                // button is checked the last one wins. For example, Normal and Custom both checked
                // gives Custom. If no button is checked, FmDiagnosticMode keeps its earlier value.
                if (toolStripButtonComplete.Checked) FmProperties.FmDiagnosticMode = FmDiagnosticMode.Complete;
                if (toolStripButtonCustom.Checked) FmProperties.FmDiagnosticMode = FmDiagnosticMode.Custom;

                // The DP client is created on demand for DpServerName. The trace controller calls
                // and SetTraceFlags calls made later in this method and in ClearTraceFlagsAsync go
                // through this client.
                if (!DpClientProxy.IsAvailable)
                {
                    DpClientProxy.InitializeClient(FmProperties.DpServerName);
                }

                #region SQL workload

                // For a SQL workload, dp.db.sql is patched first, but only when the option file is
                // absent, so a repeated begin after a successful earlier run skips this step.
                if (FmPropertySheet.WorkloadType == DpCommon.WorkloadType.Sql)
                {
                    // The existence of dp.sql.opt indicates whether all service are already restarted. Only restart the service if it is missing.
                    string sqlDpOptFilePath = Files.DpSqlOptFile;
                    if (!System.IO.File.Exists(sqlDpOptFilePath))
                    {
                        #region RestartDBsqlService

                        // 1. Before beginning diagnostic mode, restart the dp.db.sql service 
                        // PowerShell: Setup-FM.vbs -mode PatchDBSqlDpConfig
                        localExecutionResult = Valmebex.Ux.Local.Scripts.SqlManagerScripts.PatchDbSqlDpConfigSync();
                        // A failed patch stops begin before event logging starts and before any
                        // script parameters are saved.
                        if (localExecutionResult.IsSuccess == false)
                        {
                            MessageHandler.DisplayWarning(FmString.RestartServiceFailed.FormatString(DpConstants.ServiceNameSql), FmString.MsgTitleDiagnosticMode);
                            return;
                        }

                        #endregion
                    }
                }

                #endregion

                #region Begin Diagnostic mode

                // Events are logged during diagnostic mode. This is to save collecting our eventlogs without having to run EventViewer.
                Valmebex.Diagnostics.Tracing.Eventlogs.StartEventlogging(FmProperties.DpServerName);

                // Begin asks for Screenshot event handling, while HandleEndAsync builds the same
                // parameters with None.
                localPowerShellParam = Valmebex.Ux.Local.Scripts.ScriptParams.CoreDiagnosticModeScriptParams(DiagnosticCommon.HandleEvents.Screenshot);
                localPowerShellParam.FunctionParam = new CoreManagerParamData
                {
                    CoreFunction = CoreFunctions.BeginDiagnosticMode,
                    DebugMode = false
                };
                localPowerShellParam.ScriptFullPath = Valmebex.Ux.Local.Constants.Local.CoreManagerScriptPath;

                // The parameters are saved while ScriptFullPath still holds the local path. The
                // remote rewrite below changes only the in-memory object, so EnableDiagnosticMode
                // receives the joined remote path while the saved copy keeps the local one.
                SaveCoreManagerParams(localPowerShellParam);

                #endregion

                // Begin chooses its SQL steps by FmPropertySheet.WorkloadType. HandleEndAsync uses
                // IsSqlWorkload for its agent call.
                if (FmPropertySheet.WorkloadType == DpCommon.WorkloadType.Sql)
                {
                    if (!_isLocalNode)
                    {
                        // For a remote node the script path is built from the server name,
                        // "FileMirrorManager" and the local core manager script path.
                        localPowerShellParam.ScriptFullPath = Fs.Point.Join(FmProperties.DpServerName, "FileMirrorManager", Valmebex.Ux.Local.Constants.Local.CoreManagerScriptPath);
                    }
                    // Tell the agent service that we are diagnosing. In this state, the agent uses different logic for creating snap shots.
                    Valmebex.Ux.Local.Scripts.SqlManagerScripts.EnableDiagnosticMode(cancel, waitForSuccess, localPowerShellParam);

                    #region Patch db.sql

                    // When we begin diagnostic mode for a local node, we overwrite the 1.0.0.0 public copy of dp.Sql.exe with the SQL analysis logic version.
                    // This method returns true if patching the SQL system is required.
                    if (!Valmebex.Ux.Local.Scripts.SqlManagerScripts.IsPatched(FmProperties.DpServerName))
                    {
                        // A failed patch check only shows a warning. Begin goes on to start the
                        // services.
                        MessageHandler.DisplayWarning(FmString.DiagnosticModeDbClientPatchFailed, FmString.MsgTitleDiagnosticMode);
                    }

                    #endregion

                    #region RestartDBsqlDpService

                    // 5. At the beginning of diagnostic mode, restart the dp.sql service
                    // PowerShell: Start-FciServices -Config . -NoOutput
                    localExecutionResult = Valmebex.Ux.Local.Scripts.SqlManagerScripts.StartServicesSync(restart);
                    // A failed service start ends begin at this point. By then the agent has
                    // already been told about diagnostic mode and event logging is running, and
                    // neither is undone here.
                    if (localExecutionResult.IsSuccess == false)
                    {
                        MessageHandler.DisplayWarning(FmString.RestartServiceFailed.FormatString(DpConstants.ServiceNameSql), FmString.MsgTitleDiagnosticMode);
                        return;
                    }

                    #endregion
                }

                #region RestartAgentService

                // Restart the CAD service, setting the diagnostic mode behavior flag
                // This restart throws off the FmsWmi connection, so we have to re-establish it.
                bRet = await RestartCadServiceAsync();
                // Set to zero after the agent restart whatever RestartCadServiceAsync returned.
                // HandleEndAsync does the same after its own restart.
                Fw.ConsecutiveWmiCall = 0;

                #endregion

                #region Turn on the trace flags

                // ClearTraceFlagsAsync switches on FmProperties.FmDiagnosticMode, which was just
                // set from the buttons. In Complete mode it first empties the flags of all three
                // workloads, and the flags are set again below.
                await ClearTraceFlagsAsync();
                TraceDiagnosticDetails();
                string sTemp;

                // Only Complete sets new flags here. Normal leaves the switch at once, and Custom
                // has no case, so for Custom only the clearing above applies.
                switch (FmProperties.FmDiagnosticMode)
                {
                    case FmDiagnosticMode.Normal:
                        break;

                    case FmDiagnosticMode.Complete:
                        // Both flag constants are concatenated into one string, which is then
                        // given to all three workloads.
                        sTemp = Valmebex.Common.Constants.TraceFlags.CadDefault + TraceFlags.CadApi;

                        // A local node turns on snap-in tracing to the file system snap-in trace
                        // file. A remote node instead restarts the trace controllers on the
                        // server.
                        if (_isLocalNode)
                        {
                            Valmebex.ProcessUtils.Processes.RestartServices();
                            FmProperties.ExcTraceFlags = FmProperties.SqlTraceFlags = FmProperties.FsTraceFlags = sTemp;
                            FmProperties.ExcTraceEnableDp = FmProperties.SqlTraceEnableDp = FmProperties.FsTraceEnableDp = true;
                            // Snap-in tracing is switched on only if at least one of the three
                            // workload flags is true. If none is, the flag properties are still
                            // set, but TracingEnabled is left unchanged.
                            if (IsSqlWorkload == true || IsExcWorkload == true || IsFsWorkload == true)
                            {
                                FmProperties.TracingEnabled = true;
                                ConfigHelper.SetTraceFilePath(Files.FileSystemSnapinTraceFile);
                                TraceEx.EnableTrace();
                            }
                        }
                        else
                        {
                            // First do the local services
                            Valmebex.ProcessUtils.Processes.RestartServices();
                            // Set the server property trace flags
                            FmProperties.ExcTraceFlags = FmProperties.SqlTraceFlags = FmProperties.FsTraceFlags = sTemp;
                            FmProperties.ExcTraceEnableDp = FmProperties.SqlTraceEnableDp = FmProperties.FsTraceEnableDp = true;

                            // Controllers are restarted only when CAD is installed and the server
                            // version is valid. Each workload whose flag is true restarts its own
                            // controller. A non-zero Win32 result throws into the outer catch,
                            // which skips SetModeButtons and the notification below.
                            if (FmProperties.CadInstalled)
                            {
                                if (FmProperties.DpServerVersion != DpCommon.InvalidProductVersion)
                                {
                                    TraceController controller = null;

                                    if (IsSqlWorkload == true)
                                    {
                                        controller = (TraceController)DpClientProxy.TraceSql().Controller;
                                        DpErrors.ThrowOnWin32Error(controller.Restart());
                                    }
                                    if (IsFsWorkload == true)
                                    {
                                        controller = (TraceController)DpClientProxy.TraceFileSystem().Controller;
                                        DpErrors.ThrowOnWin32Error(controller.Restart());
                                    }
                                    if (IsExcWorkload == true)
                                    {
                                        controller = (TraceController)DpClientProxy.TraceExchange().Controller;
                                        DpErrors.ThrowOnWin32Error(controller.Restart());
                                    }
                                }
                            }

                            if (IsSqlWorkload == true || IsExcWorkload == true || IsFsWorkload == true)
                            {
                                FmProperties.TracingEnabled = true;
                            }
                        }
                        break;
                }

                // The buttons show the new mode only when every step above finished without an
                // exception.
                SetModeButtons(FmProperties.FmDiagnosticMode);

                #endregion

                #region Update error messages

                // Update anything that displays the CAD trace flags
                FmContext.Events.OnNotifyErrorCtpFlagUpdate();

                #endregion

                // Begin ends by calling the add-screenshot handler directly with a null sender.
                // HandleEndAsync ends the same way.
                toolStripButtonAddScreenShot_Click(null, new EventArgs());
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns true unless the remote script reports failure or an exception occurs. The local
        /// branch does not check a result, so a local node gets false only from an exception.
        /// Exceptions are reduced to their message, passed to Tm, and turned into false instead of
        /// being rethrown.
        /// </summary>
        private async Task<bool> RestartCadServiceAsync()
        {
            bool bRet = true;
            LocalExecutionResult localExecutionResult;

            try
            {
                string strUpdate;
                // 9. Re-Start the name and volume specific agent service to set in diagnostic mode, remove the diagnostic mode stop flag. 
                // PowerShell: Core-Manager.ps1 -Action EnableAgentPostDiagStop
                if (_isLocalNode)
                {
                    Valmebex.Ux.Local.Scripts.CommonScripts.EnableAgentPostDiagStop();
                }
                else
                {
                    // The remote branch first posts a status line naming the operation. It then
                    // runs the script against _computerName, whereas the other remote steps in
                    // this class use FmProperties.DpServerName.
                    strUpdate = FmString.PowerShellOperation.FormatString("EnableAgentPostDiagStop");
                    StatusUpdate(strUpdate);
                    localExecutionResult = await Valmebex.Ux.Local.Scripts.CommonScripts.EnableAgentPostDiagStopAsync(_computerName);
                    if (localExecutionResult.IsSuccess == false)
                    {
                        bRet = false;
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                Tm.TraceError(Tm.TraceFm, ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Restore settings back to the way they were before diagnostic mode 
        /// </summary>
        private async void toolStripButtonEnd_Click(object sender, EventArgs e)
        {
            // End passes cancel false, so no confirmation is asked. The Cancel button calls the
            // same method with true.
            await HandleEndAsync(false);
        }

        /// <summary>
        /// Shared by End and Cancel. The cancel flag adds a Yes/No prompt and is passed on to the
        /// SQL end and service scripts. Order matters: trace flags are cleared while
        /// FmDiagnosticMode still holds the active mode, and the mode becomes Unknown only after
        /// the agent restart.
        /// </summary>
        private async Task HandleEndAsync(bool cancel)
        {
            try
            {
                bool bRet;
                bool waitForSuccess = true;
                bool restart = true;

                // When diagnostic mode is not active, both End and Cancel return without a
                // message.
                if (!ProblemDetermination.IsDiagnosticModeBegin)
                {
                    return;
                }

                if (!DpClientProxy.IsAvailable)
                {
                    DpClientProxy.InitializeClient(FmProperties.DpServerName);
                }

                if (cancel)
                {
                    string sMessage = string.Format(FmString.DiagnosticModeCancelConfirm, Fw.DiagnosticModeStatusName);
                    // - Get an interactive validation from the user
                    DialogResult dr = MessageHandler.MsgBox(sMessage, FmString.RepControl, MessageBoxButtons.YesNo);
                    // Only when cancelling; answering anything but Yes leaves diagnostic mode
                    // fully active.
                    if (DialogResult.Yes != dr)
                    {
                        return;
                    }
                }

                // Disable all changes to FM while diagnostic mode is on only if this is a local node and we are releasing from diagnostic mode.
                if (_isLocalNode && !FmContext.Mcp.EnableOperationMenus)
                {
                    MessageHandler.DisplayInformation(FmString.AllFmOperationsDisabledDiagnosticMode, FmString.MsgTitleDiagnosticMode);
                    return;
                }

                // The buttons are reset before any script runs. If a later step throws, the
                // buttons show Unknown while FmDiagnosticMode may still hold the earlier mode.
                SetModeButtons(FmDiagnosticMode.Unknown);

                // - CTP system functions
                Valmebex.Diagnostics.Tracing.Eventlogs.StopEventlogging();

                // The event with false is raised for every workload type except Fs.
                if (FmPropertySheet.WorkloadType != DpCommon.WorkloadType.Fs)
                {
                    // Disable the "Diagnose" tool strip menu items
                    FmContext.Events.OnDiagnosticMode(new DiagnosticModeEventArgs(false));
                }

                // 1.  Clear DP trace flags.
                await ClearTraceFlagsAsync();

                // 2. End Diagnostic mode
                LocalPowerShellParam localPowerShellParam;
                // PowerShell: Core-Manager.ps1 -Action EndDiagnosticMode
                localPowerShellParam = Valmebex.Ux.Local.Scripts.ScriptParams.CoreDiagnosticModeScriptParams(DiagnosticCommon.HandleEvents.None);
                // End asks for no event handling (None), while begin asked for Screenshot.
                localPowerShellParam.FunctionParam = new CoreManagerParamData
                {
                    CoreFunction = CoreFunctions.EndDiagnosticMode,
                    DebugMode = false
                };
                localPowerShellParam.ScriptFullPath = Valmebex.Ux.Local.Constants.Local.CoreManagerScriptPath;

                // Save the core manager params
                SaveCoreManagerParams(localPowerShellParam);

                // This branch tests IsSqlWorkload, while the service start further down tests
                // FmPropertySheet.WorkloadType.
                if (IsSqlWorkload == true)
                {
                    if (!_isLocalNode)
                    {
                        // The saved parameters keep the local path. Only the object passed to
                        // EndDiagnosticModeAsync gets the remote path.
                        localPowerShellParam.ScriptFullPath = Fs.Point.Join(FmProperties.DpServerName, "FileMirrorManager", Valmebex.Ux.Local.Constants.Local.CoreManagerScriptPath);
                    }

                    // 3. Tell The Agent Service Diagnostic Mode Has Ended
                    await Valmebex.Ux.Local.Scripts.SqlManagerScripts.EndDiagnosticModeAsync(cancel, 60, waitForSuccess, localPowerShellParam);
                }

                // 4. Restart the CAD service, setting the diagnostic mode behavior flag
                bRet = await RestartCadServiceAsync();

                // Regardless of success or failure, set diagnostic mode to UNKNOWN 
                Fw.ConsecutiveWmiCall = 0;
                FmProperties.FmDiagnosticMode = FmDiagnosticMode.Unknown;

                if (FmPropertySheet.WorkloadType == DpCommon.WorkloadType.Sql)
                {
                    // 5. At the end of diagnostic mode, restart the dp.sql service
                    Valmebex.Ux.Local.Scripts.SqlManagerScripts.StartServices(cancel, restart);
                }

                // Any view that shows the CAD trace flags is told to refresh after the flags were
                // cleared above.
                FmContext.Events.OnNotifyErrorCtpFlagUpdate();

                toolStripButtonAddScreenShot_Click(null, new EventArgs());
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        #region Diagnostic Logic

        /// <summary>
        /// Builds a named WorkloadTask and submits it to the property sheet. This method does no
        /// file work itself; the work and its completion step live in the two delegates assigned
        /// below.
        /// </summary>
        private async Task GenerateDiagnosticFilesAsync()
        {
            try
            {
                Tm.TraceEnter(Tm.TraceFm);

                if (!DpClientProxy.IsAvailable)
                {
                    DpClientProxy.InitializeClient(FmProperties.DpServerName);
                }

                // Don't copy audit folder files
                // 1. Generate log files for all the workloads & save dp log files
                WorkloadTask task = new WorkloadTask()
                {
                    Name = "GenerateDiagnosticFiles",
                    Description = FmString.ProcessingDiagnosticFiles,
                    BackgroundWork = GenerateDiagnosticFilesBackgroundWork,
                    BackgroundWorkComplete = GenerateDiagnosticFilesBackgroundWorkComplete
                };

                // Submission failures are caught below and passed to Tm, so the caller gets no
                // error from this method.
                FmPropertySheet.SubmitTask(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        #region Cancel Diagnostic Mode

        /// <summary>
        /// Cancel goes through the same end sequence as End, but with the confirmation prompt and
        /// with cancel passed to the SQL scripts.
        /// </summary>
        private async void toolStripButtonCancel_Click(object sender, EventArgs e)
        {
            await HandleEndAsync(true);
        }

        #endregion

        #region Clear Trace Flags

        /// <summary>
        /// Unloads any loaded trace drivers when the client reports compatibility with version
        /// 1.4.0.0. It then resets flags according to FmDiagnosticMode and finally updates the CAD
        /// trace files. An exception from an Unload skips both the reset and the update.
        /// </summary>
        private async Task ClearTraceFlagsAsync()
        {
            try
            {
                // Unload the driver so we don't have stale flags or filenames if the trace flags text has changed
                // This is important for SQL because the trace flags are set in the registry under the SQL key.
                if (DpClientProxy.IsVersionCompatible(1, 4, 0, 0))
                {
                    // Each workload is checked on its own, so several drivers can be unloaded in
                    // one call. A driver is unloaded only when its Loaded property is true.
                    if (IsSqlWorkload == true)
                    {
                        if (FmProperties.SqlTraceLoaded)
                        {
                            DpErrors.ThrowOnWin32Error(DpClientProxy.TraceSql().Controller.Unload());
                        }
                    }

                    if (IsFsWorkload == true)
                    {
                        if (FmProperties.FsTraceLoaded)
                        {
                            DpErrors.ThrowOnWin32Error(DpClientProxy.TraceFileSystem().Controller.Unload());
                        }
                    }

                    if (IsExcWorkload == true)
                    {
                        if (FmProperties.ExcTraceLoaded)
                        {
                            DpErrors.ThrowOnWin32Error(DpClientProxy.TraceExchange().Controller.Unload());
                        }
                    }
                }

                // Stop catching out TraceEvents because this function does not affect them and if the user's message total is exceeds
                // we could pop up a dialog notifying them of the problem.
                switch (FmProperties.FmDiagnosticMode)
                {
                    // Normal resets all three workloads to their default flags through the DP
                    // client, whatever workload this sheet shows.
                    case FmDiagnosticMode.Normal:
                        {
                            // - Ensure that the trace flag settings are at default
                            DpClientProxy.SetTraceFlags(DpCommon.WorkloadType.Exc, string.Empty, TraceFlags.ExcDefault);
                            DpClientProxy.SetTraceFlags(DpCommon.WorkloadType.Sql, string.Empty, TraceFlags.SqlDefault);
                            DpClientProxy.SetTraceFlags(DpCommon.WorkloadType.Fs, string.Empty, TraceFlags.FsDefault);
                        }
                        break;

                    // Complete passes empty strings as both flag arguments for all three
                    // workloads.
                    case FmDiagnosticMode.Complete:
                        {
                            // Set all API options to common file and missing, and same for DP flags:
                            DpClientProxy.SetTraceFlags(DpCommon.WorkloadType.Exc, string.Empty, string.Empty);
                            DpClientProxy.SetTraceFlags(DpCommon.WorkloadType.Fs, string.Empty, string.Empty);
                            DpClientProxy.SetTraceFlags(DpCommon.WorkloadType.Sql, string.Empty, string.Empty);

                            // Clear AgentPath
                            FmProperties.AgentTraceFilePath = Files.FileSystemSnapinTraceFile;
                        }
                        break;

                    // Custom changes only the workload this sheet shows, and does so through
                    // FmProperties instead of the DP client. Unknown matches no case, so only the
                    // unload and the trace file update run.
                    case FmDiagnosticMode.Custom:
                        {
                            switch (FmPropertySheet.WorkloadType)
                            {
                                case DpCommon.WorkloadType.Exc:
                                    FmProperties.ExcTraceFlags = TraceFlags.ExcDefault;
                                    FmProperties.ExcTraceFilePath = string.Empty;
                                    FmProperties.ExcTraceEnableDp = true;
                                    FmProperties.ExcTraceEnableApi = true;
                                    break;

                                case DpCommon.WorkloadType.Sql:
                                    FmProperties.SqlTraceFlags = TraceFlags.SqlDefault;
                                    FmProperties.SqlTraceFilePath = string.Empty;
                                    FmProperties.SqlTraceEnableDp = true;
                                    FmProperties.SqlTraceEnableApi = true;
                                    break;

                                case DpCommon.WorkloadType.Fs:
                                    FmProperties.FsTraceFlags = TraceFlags.FsDefault;
                                    FmProperties.FsTraceFilePath = string.Empty;
                                    FmProperties.FsTraceEnableDp = true;
                                    FmProperties.FsTraceEnableApi = true;
                                    break;
                            }

                            // Clear AgentPath
                            FmProperties.AgentTraceFilePath = Files.FileSystemSnapinTraceFile;
                        }
                        break;
                }

                // Runs for every mode, including Unknown.
                await FmPropertySheet.UpdateCadTraceFilesAsync();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        #region Delete Diagnostic Files

        /// <summary>
        /// Needs at least one selected row and an answer other than Cancel. It then deletes the
        /// selected files, clears the server log folder, and rebuilds the list. The finally block
        /// restores the cursor and re-enables the control even on the early returns.
        /// </summary>
        private async void toolStripButtonDeleteFiles_Click(object sender, EventArgs e)
        {
            try
            {
                bool bCancel;
                string sComputerName;
                Valmebex.Ux.Workloads.Common.Process.Process script = new Valmebex.Ux.Workloads.Common.Process.Process();
                string sScriptPath;

                if (dataGridViewFileInfo.SelectedRows.Count < 1)
                {
                    MessageHandler.DisplayInformation(FmString.NoFilesSelectedMessage, FmString.MsgTitleDeleteFiles);
                    return;
                }

                // Ask the user if they are sure they want to do this
                String message = string.Format(FmString.DeleteConfirm, FmString.DiagnosticFiles);
                DialogResult response;
                bCancel = false;
                sComputerName = FmProperties.DpServerName;
                response = MessageHandler.MsgBox(message, FmString.MsgTitleDeleteFiles, MessageBoxButtons.OKCancel);
                if (response == DialogResult.Cancel)
                {
                    return;
                }

                // Ensure that remote download files are not in use.
                RemoveTempFilesNotInUse();

                // Use a wait cursor. This is useful because deleting the files can take a state or two.
                DisableControl();
                Cursor.Current = Cursors.WaitCursor;

                // A local node clears logs through RemoveLogFiles. A remote node runs a process
                // with -ScriptPath and -Param1 removelog, and its result goes to the error dialog.
                if (_isLocalNode)
                {
                    Valmebex.Ux.Local.Scripts.SqlManagerScripts.RemoveLogFiles();
                }
                else
                {
                    // 1. Clear the contents of the Problem_Determination folder
                    // PowerShell: dp.sql.exe removelog
                    sScriptPath = Fs.Point.Join(Valmebex.Ux.Local.Constants.Local.DpSqlClientFullPath);
                    script.Command = Valmebex.Ux.Local.Scripts.CheckServersScripts.RestartNode();
                    script.Arguments.Add("-ScriptPath", sScriptPath);
                    script.Arguments.Add("-Param1", "removelog");
                    DpErrors.DisplayErrorDialog(script.ExecuteProcess());
                }

                // The list is reloaded with the user-removed status text, so the grid no longer
                // shows the deleted rows.
                await InitializeFileListAsync(FmString.UserRemovedFilesCurrentStatus);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                // Runs on every exit, including the early returns, before DisableControl was ever
                // called.
                Cursor.Current = Cursors.Default;
                EnableControl();
            }
        }

        #endregion

        #region Send Diagnostic Email

        /// <summary>
        /// Collects case details through a four-page wizard, then sends diagnostic files by mail. A
        /// standalone server mails directly after a copy. Other server types share, retrieve and
        /// unshare files first, and each of those steps ends the handler with an error message on
        /// failure.
        /// </summary>
        private async void buttonSendDiagnosticEmail_Click(object sender, EventArgs e)
        {
            try
            {
                // First, test send ...
                bool bRet;
                string sComputerName;
                bool bCancel;

                MyWizard wizard = new MyWizard();

                WizardPage[] Pages = new WizardPage[4];

                Pages[0] = new WizardPage(FmString.WizardIntroPage.FormatString(FmString.DiagnosticEmail), FmString.StepOneOfFourCaption, FmString.StepOneOfFourContent);
                Pages[1] = new WizardPage(FmString.WizardStep1of3.FormatString(FmString.MessageType), FmString.WizardSettings.FormatString(FmString.MessageType), FmString.MessageTypeDescription);
                Pages[2] = new WizardPage(FmString.WizardStep2of3.FormatString(FmString.CreateCase), FmString.WizardSettings.FormatString(FmString.CreateCase), "");
                Pages[3] = new WizardPage(FmString.WizardStep3of3.FormatString("Send Email"), FmString.WizardSettings.FormatString("Email Settings"), FmString.OnFinish);

                wizard.Build(Pages);
                // Only the first two pages get an explicit NextPage here. Page 2 hosts the case
                // control whose values are read after the dialog closes.
                wizard.Pages[0].NextPage = 1;
                wizard.Pages[1].NextPage = 2;
                CreateCaseUserControl createCaseUserControl = new CreateCaseUserControl();
                createCaseUserControl.AutoSize = true;
                wizard.Pages[2].Controls.Add(createCaseUserControl);
                DialogResult dialogResult = wizard.ShowDialog();
                // Cancel and No both end the handler. Any other dialog result goes on to send.
                if (dialogResult == DialogResult.Cancel)
                    return;
                else if (dialogResult == DialogResult.No)
                    return;

                CreateCaseBE createCaseBE = createCaseUserControl.CreateCaseBE;
                // The entered case values are stored as the last used ones through the static
                // SetLastUsedProperties.
                CreateCaseBE.SetLastUsedProperties(createCaseBE);

                SubjectInfoStruct subjectInfo = new SubjectInfoStruct();

                subjectInfo.companyName = createCaseBE.CompanyName;
                subjectInfo.caseSeverity = createCaseBE.Severity;
                subjectInfo.caseNumber = createCaseBE.CaseNumber;
                subjectInfo.documentNumber = createCaseBE.DocumentNumber;
                subjectInfo.ticket = createCaseBE.Ticket;

                // - "Generation and collection of diagnostic files"
                // - "Review diagnostic files before sending"

                // - "Report sent with diagnostic files to Tech Support"
                // - Do not share with 3rd party without authorization"

                UserPropertiesDiagnostics userPropertiesDiagnostics = new UserPropertiesDiagnostics();
                sComputerName = FmProperties.DpServerName;                        // computer to be diagnosed
                bCancel = false;

                // DpServerType is cast to SystemType. Only Standalone takes the direct path; every
                // other type goes through the share steps.
                if ((((DpCommon.SystemType)FmProperties.DpServerType) == DpCommon.SystemType.Standalone))
                {
                    userPropertiesDiagnostics.toolStripButtonCopyFiles_Click(sender, e);
                    bRet = MailUtil.SendMail(createCaseBE, "", "", FmProperties.EmailData);
                }
                else
                {
                    MessageHandler.DisplayInformation(FmString.AttachmentFilesTransferForEmail, FmString.MsgTitleDiagnosticEmail);
                    // Each of the three share steps returns false on failure. The first false
                    // shows UnableToSendEmail and stops, so the later steps never run.
                    bRet = await userPropertiesDiagnostics.createShare();
                    if (!bRet)
                    {
                        MessageHandler.DisplayError(FmString.UnableToSendEmail, FmString.MsgTitleDiagnosticEmail);
                        return;
                    }

                    bRet = await userPropertiesDiagnostics.retrieveFiles(UserPropertiesDiagnostics.FilesToTransfer, Files.DpFileCopyFolder);
                    if (!bRet)
                    {
                        MessageHandler.DisplayError(FmString.UnableToSendEmail, FmString.MsgTitleDiagnosticEmail);
                        return;
                    }

                    bRet = await userPropertiesDiagnostics.removeShare();
                    if (!bRet)
                    {
                        MessageHandler.DisplayError(FmString.UnableToSendEmail, FmString.MsgTitleDiagnosticEmail);
                        return;
                    }

                    // Send email
                    UserPropertiesDiagnostics.AttachmentFiles = UserPropertiesDiagnostics.FilesToAttach;

                    // This path passes the problem determination folder to SendMail, while the
                    // standalone path passes an empty string.
                    bRet = MailUtil.SendMail(createCaseBE, Valmebex.Common.Folders.FmSnapinProblemDeterminationFolder, "", FmProperties.EmailData);
                }

                // The final message depends only on SendMail's result.
                MessageHandler.DisplayInformation(bRet ? FmString.SendEmailComplete : FmString.UnableToSendEmail, FmString.MsgTitleDiagnosticEmail);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        #region Add Screen Shot

        #endregion

        #region Copy Diagnostic Files

        /// <summary>
        /// Acts only on a Standalone server; for any other type the handler does nothing. It asks
        /// for a folder for FilesToTransfer and, only if that copy succeeds, asks a second time for
        /// a folder for AttachmentFiles.
        /// </summary>
        private async void toolStripButtonCopyFiles_Click(object sender, EventArgs e)
        {
            try
            {
                bool bRet;
                string sComputerName;
                bool bCancel;

                bRet = false;
                sComputerName = FmProperties.DpServerName;
                bCancel = false;

                if (((DpCommon.SystemType)FmProperties.DpServerType) == DpCommon.SystemType.Standalone)
                {
                    string sDestFolder=null;
                    // prepare
                    string caption1 = FmString.ChooseSaveDirectory;

                    //show folder dialog
                    bRet = Fs.Folders.ShowFolderDialog(out sDestFolder, false);

                    // If the first folder dialog returns false, the handler ends without any
                    // message.
                    if (bRet)
                    {
                        Cursor.Current = Cursors.WaitCursor;

                        // File Copy
                        Active = true;
                        // Active is true only around the first copy.
                        bRet = await retrieveFiles(UserPropertiesDiagnostics.FilesToTransfer, sDestFolder);
                        Active = false;

                        Cursor.Current = Cursors.Default;

                        if (bRet && Fs.Folders.ShowFolderDialog(out sDestFolder, false))
                        {
                            bRet = retrieveFiles(AttachmentFiles, sDestFolder).ConfigureAwait(false).GetAwaiter().GetResult();
                        }

                        // bRet holds the result of the last step that ran. If the first copy
                        // succeeds and the user declines the second dialog, bRet stays true and
                        // CopyFileComplete is shown.
                        MessageHandler.DisplayInformation(bRet ? FmString.CopyFileComplete : FmString.UnableToCopyFiles, FmString.MsgTitleCopyFiles);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        #region Create Share

        /// <summary>
        /// Returns true at once if the network share already exists on the server. Otherwise it
        /// makes sure a tmp_remote folder exists under LocalInstallPath and, for a SQL server type,
        /// shares it if it is not already shared. It then shares the FmSnapins folder, and that
        /// result becomes the return value.
        /// </summary>
        private async Task<bool> createShare()
        {
            bool bRet = true;
            string sDestFolder = "";
            Point point;

            try
            {
                // The out value written to sDestFolder here is replaced below before it is used.
                if (Share.ShareExists(FmProperties.DpServerName, Share.NetworkShareName, out sDestFolder))
                {
                    return true;
                }

                //share folder
                string sSharePath = Files.DpFileCopyFolder;
                string sShareName = Share.NetworkShareName;
                // Copy files in temp remote client download folder in order to replicate this path to new media server.
                string sPathSplit;
                // PowerShell: Core-Manager.ps1
                sDestFolder = Files.PathCombine(Files.LocalInstallPath, "tmp_remote");
                if (!System.IO.Directory.Exists(sDestFolder))
                {
                    System.IO.Directory.CreateDirectory(sDestFolder);
                }

                // DpServerType is compared with the integer value of SystemType.Sql.
                if (FmProperties.DpServerType == (int)DpCommon.SystemType.Sql)
                {
                    string sqlDir = Fs.Point.Join(Files.LocalInstallPath, "tmp_remote");
                    if (!Share.IsSharedLocal(sqlDir))
                    {
                        // PowerShell: wmi share
                        point = Fs.Point.Parse(sDestFolder);
                        sPathSplit = point.ShareName;
                        int nType = 0;
                        int dwResult = Share.CreateShare(sPathSplit, "FMINTERNAL", nType, null, 10, sDestFolder);
                        // A CreateShare failure shows an error but leaves bRet unchanged. Only
                        // ShareFolder or an exception decides the return value.
                        if (dwResult != Fw.Success)
                        {
                            MessageHandler.DisplayError(null, dwResult);
                        }
                    }
                }

                // Copy files in temp remote client download folder in order to replicate this path to new media server.
                // PowerShell: Core-Manager.ps1 -Action WmiShare -Param1 . -Param2 ""FmSnapins$""
                bRet = Share.ShareFolder(Fs.Point.Join(".", Files.LocalInstallPath, "FmSnapins"), Share.FmSnapinsName);
            }
            catch (Exception ex)
            {
                bRet = false;
                Tm.TraceError(Tm.TraceFm, ex.Message);
            }

            return bRet;
        }

        #endregion

        #region Remove Share

        /// <summary>
        /// Removes both the network share and the FmSnapins share from the server. Success and
        /// ErrorInternalResourceUnavailable are both accepted without a message. Any other result
        /// is shown, but the method still returns true; false comes only from an exception.
        /// </summary>
        private async Task<bool> removeShare()
        {
            bool bRet = true;

            try
            {
                // Remove the share
                int dwResult = Share.RemoveNetworkShare(FmProperties.DpServerName, Share.NetworkShareName);
                if (Fw.Success != dwResult && Fw.ErrorInternalResourceUnavailable != dwResult)
                {
                    MessageHandler.DisplayError(null, dwResult);
                }

                // The second removal is attempted even if the first one reported an error.
                dwResult = Share.RemoveNetworkShare(FmProperties.DpServerName, Share.FmSnapinsName);
                if (Fw.Success != dwResult && Fw.ErrorInternalResourceUnavailable != dwResult)
                {
                    MessageHandler.DisplayError(null, dwResult);
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                Tm.TraceError(Tm.TraceFm, ex.Message);
            }

            return bRet;
        }

        #endregion

        #region Retrieve Files

        /// <summary>
        /// Returns false without copying when the destination is null or empty, or when the list is
        /// null or empty. For example, an empty FilesToTransfer makes the email path show
        /// UnableToSendEmail. Otherwise the result is true unless CopyFiles or the parameter setup
        /// throws.
        /// </summary>
        private async Task<bool> retrieveFiles(List<string> fileList, string destFolder)
        {
            bool bRet = true;
            Local.LocalEnvironmentalParam localEnvironmentalParam;

            try
            {
                if (string.IsNullOrEmpty(destFolder) || fileList == null || fileList.Count == 0)
                {
                    return false;
                }

                DiagnosticCommon.CopyFiles(fileList, destFolder);

                // Copy FmSnapin.zip (and all PE files) from the snapin main folder to FmSanpins folder we just created 
                // PowerShell: Core-Manager.ps1 -Action CopyFilesTo -Param1 . -Param2 "Problem_Determination"
                localEnvironmentalParam = Valmebex.Ux.Local.Scripts.ScriptParams.CoreManagerMainParams();
                // These core manager parameters are filled in but not run within this method.
                localEnvironmentalParam.ScriptParamData = new CoreManagerParamData
                {
                    CoreFunction = CoreFunctions.CopyFilesTo,
                    Param1 = ".",
                    Param2 = Files.DpFileCopyFolder
                };
                localEnvironmentalParam.ScriptFullPath = Valmebex.Ux.Local.Constants.Local.CoreManagerScriptPath;
            }
            catch (Exception ex)
            {
                bRet = false;
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return bRet;
        }

        #endregion

        #region Validate Parameters

        #endregion

        #region Custom Settings


        /// <summary>
        /// Acts only for a SQL workload; any other workload returns without a message. The instance
        /// and database names come from FmProperties.
        /// </summary>
        private async void toolStripButtonAddDbInfo_Click(object sender, EventArgs e)
        {
            if (FmPropertySheet.WorkloadType != DpCommon.WorkloadType.Sql)
            {
                return;
            }

            string sqlInstance = FmProperties.InstanceName;
            string sqlDb = FmProperties.DatabaseName;

            await GetAndSaveSqlDbInfoAsync(sqlInstance, sqlDb);
        }

        /// <summary>
        /// Retrieves database information for DpServerName with "c:\\" as the folder argument. A
        /// failure shows an error, but the view-file hint and the list refresh still follow.
        /// </summary>
        private async Task GetAndSaveSqlDbInfoAsync(string sqlInstance, string sqlDb)
        {
            try
            {
                // Asumptions:
                // 1. User has open an mmc widget that has an sql node and is in "diagnostic mode"

                bool bRet;
                string sComputerName;

                bRet = false;
                sComputerName = FmProperties.DpServerName;

                // test the server
                UserPropertiesDiagnostics userPropertiesDiagnostics = new UserPropertiesDiagnostics();

                // Don't expect this to take more than 3 min
                bRet = await DiagnosticCommon.RetrieveSqlDbInfo(sComputerName, "c:\\", sqlInstance, sqlDb);
                if (!bRet)
                {
                    MessageHandler.DisplayError(FmString.UnableToRetrieveDatabaseInfo, null);
                }

                // Instruct the user to display the text file
                MessageHandler.DisplayInformation(FmString.ViewDatabaseInfoFile, FmString.RepControl);

                // Update the file list
                InitializeFileList();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Passes waitForSucces as false. Only a return code equal to Fw.Success shows the finished
        /// message and refreshes the list; every other code shows UnableToProcessCustomDiagnostic.
        /// </summary>
        private async Task ProcessCustomDiagnosticScriptAsync()
        {
            try
            {
                bool waitForSucces = false;

                // Don't expect this to take more than 10 min

                int nReturnCode = (int)await ProblemDetermination.GenerateCustomDiagnosticFiles(waitForSucces);
                if (nReturnCode == Fw.Success)
                {
                    MessageHandler.DisplayInformation(FmString.CustomDiagnosticFinished, FmString.RepControl);
                    InitializeFileList();
                }
                else
                {
                    MessageHandler.DisplayError(FmString.UnableToProcessCustomDiagnostic, null);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async void toolStripButtonViewFiles_Click(object sender, EventArgs e)
        {
            try
            {
                // The View button and a double-click on the grid both go through ViewSelectedFile,
                // with the same catch.
                ViewSelectedFile();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async void dataGridViewFileInfo_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                ViewSelectedFile();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Deletes the files of the selected rows.
        /// </summary>
        private void RemoveTempFilesNotInUse()
        {
            // Rows whose bound item is not a DiagnosticFileInfo are skipped. For every other row,
            // the file at FullName is deleted. FileInfo.Delete does nothing for a file that does
            // not exist, but any other IO error stops the loop and reaches the caller.
            foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
            {
                DiagnosticFileInfo fileInfo = row.DataBoundItem as DiagnosticFileInfo;
                if (fileInfo == null)
                {
                    continue;
                }
                System.IO.FileInfo info =  new System.IO.FileInfo(fileInfo.FullName);
                if (info != null)
                {
                    info.Delete();
                }
            }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true and it is not null. The base
            // Dispose is called in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
