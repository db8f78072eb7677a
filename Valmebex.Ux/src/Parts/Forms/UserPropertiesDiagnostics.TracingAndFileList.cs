/*
 * Applies a chosen diagnostic mode to the selected node and loads the list of diagnostic files for
 * a diagnostics properties page. SetTracingLevelAsync takes one of two paths. For a local node it
 * writes per-workload trace flag strings into the application settings, sets the console's own
 * trace level and calls static helpers that push the mode to the workload. For a remote node it
 * sends the flags through CapabilityManagerMmcPS while the progress bar is shown. RefreshPageAsync
 * uses the shared _refreshIsInProgress flag and FmPropertyPage.IsInitialized so that page setup,
 * file list loading and the file watcher run once, in that order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.ManagementConsole;

// Valmebex namespaces
using Valmebex.Diagnostics.Tracing;
using Valmebex.Scheduler;
using Valmebex.Mapi;
using Task = System.Threading.Tasks.Task;
using Valmebex.Ux;
using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Resources.Messages;

using Dp.Client;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Capability.Manager.Mmc;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        /// <summary>
        /// Failures are traced and swallowed, so callers are never told that the mode was not
        /// applied. On the remote path a non-zero return code is also shown to the user. The
        /// saveCustomSettings argument matters only when diagnosticsMode is Custom.
        /// </summary>
        private async Task SetTracingLevelAsync(FmDiagnosticMode diagnosticsMode, bool saveCustomSettings)
        {
            Tm.TraceEnter(Tm.TraceFm);
            Tm.TraceInformation(Tm.TraceFm, string.Format("Setting workload {0} diagnostic mode to {1}", FmPropertySheet.WorkloadType, diagnosticsMode));
            // A local node is configured in-process through the application settings and static
            // helpers. Any other node is configured remotely through CapabilityManagerMmcPS.
            if (_isLocalNode == true)
            {
                try
                {
                    switch (FmPropertySheet.WorkloadType)
                    {
                        // SetTraceFlags is given the stored setting and a default string, and its
                        // result is written back before the mode switch. The settings store
                        // therefore holds the same strings that Normal and Complete send.
                        case DpCommon.WorkloadType.Service:

                            // Set service trace flags in case user switches between modes.
                            var ExcTraceFlagsDpTemp = UserPropertiesDiagnostics.SetTraceFlags(Properties.Settings.Default.ExcTraceFlags, "service");
                            Properties.Settings.Default.ExcTraceFlags = ExcTraceFlagsDpTemp;
                            var ExcTraceFlagsApiTemp = UserPropertiesDiagnostics.SetTraceFlags(Properties.Settings.Default.ExcTraceFlagsAPI, "service,api_detail");
                            Properties.Settings.Default.ExcTraceFlagsAPI = ExcTraceFlagsApiTemp;

                            // Set local trace level
                            string ExcTraceFlagsAgentTemp = "service";
                            // None turns console tracing off, while Normal and Complete turn it
                            // on. Complete is the only mode that also passes agent flags. A mode
                            // with no case here leaves the trace level unchanged.
                            switch (diagnosticsMode)
                            {
                                case FmDiagnosticMode.None:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.Off);

                                        // Send message to exchange server to change tracing level
                                        UserPropertiesDiagnostics.ExcSetDiagnosticsNone();

                                        break;
                                    }
                                case FmDiagnosticMode.Normal:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        // Send message to exchange server to change tracing level
                                        UserPropertiesDiagnostics.ExcSetDiagnosticsNormal(ExcTraceFlagsDpTemp, ExcTraceFlagsApiTemp);

                                        break;
                                    }
                                case FmDiagnosticMode.Complete:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        // Send message to exchange server to change tracing level
                                        UserPropertiesDiagnostics.ExcSetDiagnosticsComplete(ExcTraceFlagsDpTemp, ExcTraceFlagsApiTemp, ExcTraceFlagsAgentTemp);

                                        break;
                                    }
                                // When saveCustomSettings is false, Custom changes neither the
                                // trace level nor the form's flags. Settings.Save at the end still
                                // runs.
                                case FmDiagnosticMode.Custom:
                                    {
                                        if (saveCustomSettings == true)
                                        {
                                            // Turn on UX tracing if the user enabled it in configure tracing. Otherwise, turn it off.
                                            if (_formTraceFlags.MmcTracingSelected == true)
                                            {
                                                Tm.SetTraceLevel(SourceLevels.All);
                                            }
                                            else
                                            {
                                                Tm.SetTraceLevel(SourceLevels.Off);
                                            }

                                            // Runs only after the console trace level has been
                                            // chosen from the form's MMC tracing checkbox.
                                            _formTraceFlags.SaveChanges();
                                        }

                                        break;
                                    }
                            }
                            break;

                        // Same sequence as the Service branch, but it reads and writes the SQL
                        // settings and calls the SQL helpers.
                        case DpCommon.WorkloadType.SQL:

                            // Set sql trace flags in case user switches between modes.
                            var SqlTraceFlagsDpTemp = UserPropertiesDiagnostics.SetTraceFlags(Properties.Settings.Default.SqlTraceFlags, "service");
                            Properties.Settings.Default.SqlTraceFlags = SqlTraceFlagsDpTemp;
                            var SqlTraceFlagsApiTemp = UserPropertiesDiagnostics.SetTraceFlags(Properties.Settings.Default.SqlTraceFlagsAPI, "service,api_detail");
                            Properties.Settings.Default.SqlTraceFlagsAPI = SqlTraceFlagsApiTemp;

                            // Set local trace level
                            string SqlTraceFlagsAgentTemp = "service";
                            switch (diagnosticsMode)
                            {
                                case FmDiagnosticMode.None:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.Off);

                                        // Send message to sql server to change tracing level
                                        UserPropertiesDiagnostics.SqlSetDiagnosticsNone();

                                        break;
                                    }
                                case FmDiagnosticMode.Normal:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        // Send message to sql server to change tracing level
                                        UserPropertiesDiagnostics.SqlSetDiagnosticsNormal(SqlTraceFlagsDpTemp, SqlTraceFlagsApiTemp);

                                        break;
                                    }
                                case FmDiagnosticMode.Complete:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        UserPropertiesDiagnostics.SqlSetDiagnosticsComplete(SqlTraceFlagsDpTemp, SqlTraceFlagsApiTemp, SqlTraceFlagsAgentTemp);

                                        break;
                                    }
                                case FmDiagnosticMode.Custom:
                                    {
                                        if (saveCustomSettings == true)
                                        {
                                            // Turn on UX tracing if the user enabled it in configure tracing. Otherwise, turn it off.
                                            if (_formTraceFlags.MmcTracingSelected == true)
                                            {
                                                Tm.SetTraceLevel(SourceLevels.All);
                                            }
                                            else
                                            {
                                                Tm.SetTraceLevel(SourceLevels.Off);
                                            }

                                            _formTraceFlags.SaveChanges();
                                        }

                                        break;
                                    }
                            }
                            break;

                        // Same sequence as the Service branch, using the file system settings. The
                        // one difference is that None sends the helper call before turning console
                        // tracing off, not after.
                        case DpCommon.WorkloadType.FileSystem:

                            // Set file system trace flags in case user switches between modes.
                            var FsTraceFlagsDpTemp = UserPropertiesDiagnostics.SetTraceFlags(Properties.Settings.Default.FsTraceFlags, "service");
                            Properties.Settings.Default.FsTraceFlags = FsTraceFlagsDpTemp;
                            var FsTraceFlagsApiTemp = UserPropertiesDiagnostics.SetTraceFlags(Properties.Settings.Default.FsTraceFlagsAPI, "service,api_detail");
                            Properties.Settings.Default.FsTraceFlagsAPI = FsTraceFlagsApiTemp;

                            // Set local trace level
                            string FsTraceFlagsAgentTemp = "service";
                            switch (diagnosticsMode)
                            {
                                case FmDiagnosticMode.None:
                                    {
                                        // Send message to file system server to change tracing level
                                        UserPropertiesDiagnostics.FsSetDiagnosticsNone();

                                        Tm.SetTraceLevel(SourceLevels.Off);
                                        break;
                                    }
                                case FmDiagnosticMode.Normal:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        // Send message to file system server to change tracing level
                                        UserPropertiesDiagnostics.FsSetDiagnosticsNormal(FsTraceFlagsDpTemp, FsTraceFlagsApiTemp);

                                        break;
                                    }
                                case FmDiagnosticMode.Complete:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        UserPropertiesDiagnostics.FsSetDiagnosticsComplete(FsTraceFlagsDpTemp, FsTraceFlagsApiTemp, FsTraceFlagsAgentTemp);

                                        break;
                                    }
                                case FmDiagnosticMode.Custom:
                                    {
                                        if (saveCustomSettings == true)
                                        {
                                            // Turn on UX tracing if the user enabled it in configure tracing. Otherwise, turn it off.
                                            if (_formTraceFlags.MmcTracingSelected == true)
                                            {
                                                Tm.SetTraceLevel(SourceLevels.All);
                                            }
                                            else
                                            {
                                                Tm.SetTraceLevel(SourceLevels.Off);
                                            }

                                            _formTraceFlags.SaveChanges();
                                        }

                                        break;
                                    }
                            }
                            break;

                        // Managed capacity keeps no flag strings, only the TracingEnabled boolean.
                        // Only None and Normal are handled, so Complete or Custom leave both the
                        // trace level and TracingEnabled as they were.
                        case DpCommon.WorkloadType.ManagedCapacity:
                            switch (diagnosticsMode)
                            {
                                case FmDiagnosticMode.None:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.Off);

                                        Properties.Settings.Default.TracingEnabled = false;

                                        break;
                                    }
                                case FmDiagnosticMode.Normal:
                                    {
                                        Tm.SetTraceLevel(SourceLevels.All);

                                        Properties.Settings.Default.TracingEnabled = true;

                                        break;
                                    }
                            }
                            break;

                        // Unlisted workload types change nothing, although the settings are still
                        // saved below.
                        default:
                            break;
                    }

                    // Persists whatever the chosen branch changed. An exception thrown earlier
                    // skips this, so partly assigned values are not saved.
                    Properties.Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    // Exceptions are only traced. The user sees no message on the local path.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            else
            {
                try
                {
                    // Set defaults in case properties are null.
                    string dpTraceFlags = "service";
                    string apiTraceFlags = "service,api_detail";
                    string agentTraceFlags = "service";

                    // Both conditions are needed. Custom without saveCustomSettings still sends
                    // the defaults above.
                    if (diagnosticsMode == FmDiagnosticMode.Custom && saveCustomSettings == true)
                    {
                        // Custom diagnostic settings come from the property sheet.
                        dpTraceFlags = _formTraceFlags.DpTraceFlags;
                        apiTraceFlags = _formTraceFlags.ApiTraceFlags;
                        agentTraceFlags = _formTraceFlags.AgentTraceFlags;
                    }

                    // Set agent tracing level on remote node
                    CapabilityManagerMmcPS capabilityManagerMmcPS = new CapabilityManagerMmcPS();
                    // Routes the manager's trace output back through this page's TraceCallback.
                    capabilityManagerMmcPS.TraceMMC = TraceCallback;

                    // The progress bar and the async-operation state are undone in the finally
                    // block. They are reset whether the remote call succeeds, returns an error
                    // code or throws.
                    toolStripProgressBar1.Visible = true;
                    FmPropertySheet.StartAsyncOperation(FmString.SavingTracingConfigInfo);
                    var status = await capabilityManagerMmcPS.SetTracingConfigAsync(_computerName, _psCredential, FmPropertySheet.WorkloadType, diagnosticsMode, dpTraceFlags, apiTraceFlags, agentTraceFlags);
                    // Any non-zero RC counts as failure. The messages are joined with newlines, so
                    // "a" and "b" become "a\nb", then traced together with the code and shown in
                    // an error dialog.
                    if (status.RC != 0)
                    {
                        var msg = string.Join("\n", status.Messages);
                        Tm.TraceError(Tm.TraceFm, status.RC, "SetTracingConfigAsync failed RC={0}: {1}", status.RC, msg);
                        MessageHandler.DisplayError(msg, FmString.Error);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the remote call is traced but not shown. The finally block
                    // still restores the UI.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    FmPropertySheet.EndAsyncOperation();
                    toolStripProgressBar1.Visible = false;
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// The Apply button is disabled on every call, even when the refresh is skipped. The body
        /// runs only when no refresh is underway and the page is not yet initialized. Because
        /// _refreshIsInProgress is set before the first await, a second call made during the awaits
        /// returns at once. If InitializePageAsync returns false, IsInitialized stays false and a
        /// later call runs the whole sequence again.
        /// </summary>
        private async Task RefreshPageAsync()
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            if (_refreshIsInProgress == false && FmPropertyPage.IsInitialized == false)
            {
                _refreshIsInProgress = true;
                FmPropertyPage.IsInitialized = await InitializePageAsync();

                // A local node loads the file list directly on the calling thread. A remote node
                // goes through InitializeFileListAsync.
                toolStripProgressBar1.Visible = true;
                if (_isLocalNode == true)
                {
                    InitializeFileList();
                }
                else
                {
                    await InitializeFileListAsync();
                }
                toolStripProgressBar1.Visible = false;

                // The watcher is enabled only after the file list has been filled.
                await EnableFileSystemWatcher();
                _refreshIsInProgress = false;
            }
        }

        /// <summary>
        /// Returns true only when every step completes. An exception from reading the mode or
        /// updating controls is traced and gives false. IsInitialized is set before HandleControls
        /// runs, so the control logic sees an initialized page.
        /// </summary>
        private async Task<bool> SetDiagnosticsButtonsAsync()
        {
            var result = false;

            try
            {
                DiagnosticMode = await GetDiagnosticModeAsync();
                SetModeButtons(DiagnosticMode);
                FmPropertyPage.IsInitialized = true;
                HandleControls();
                result = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return result;
        }

        /// <summary>
        /// Fetches the files through _dppd and checks _dppd.Errors afterwards, not an exception. A
        /// non-empty error message is traced with a fixed code of -1 and displayed, and
        /// _diagnosticFileList keeps its previous contents. Otherwise the existing collection is
        /// cleared and refilled in place, not replaced.
        /// </summary>
        private async Task GetStatusFileListAsync()
        {
            var diagnosticFileList = await _dppd.GetFilesAsync(true);

            var errorMessage = ComputerManager.GetErrorMessage(_dppd.Errors);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                Tm.TraceError(Tm.TraceFm, -1, "GetFilesAsync failed RC={0}: {1}", -1, errorMessage);
                MessageHandler.DisplayError(errorMessage, FmString.Error);
            }
            else
            {
                _diagnosticFileList.Clear();
                foreach (var s in diagnosticFileList)
                {
                    _diagnosticFileList.Add(s);
                }
            }
        }

        /// <summary>
        /// The work is queued on a pool thread. When the control's handle exists,
        /// InitializeFileList is marshalled back to the UI thread through Invoke, and the pool
        /// thread waits for it there. Without a handle, InitializeFileList runs directly on the
        /// pool thread.
        /// </summary>
        private async Task InitializeFileListAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // This runs in the background because looping through log files can take a long time.
            await Task.Run(() =>
            {
                // Invoke needs a created window handle, so this check chooses between marshalling
                // and a direct call.
                if (IsHandleCreated == true)
                {
                    dataGridViewFileInfo.Invoke(new MethodInvoker(InitializeFileList));
                }
                else
                {
                    InitializeFileList();
                }
            });

            // Reached only after InitializeFileList has finished on whichever thread ran it.
            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
