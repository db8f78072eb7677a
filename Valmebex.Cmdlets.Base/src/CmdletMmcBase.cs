/*
 * Root of the cmdlet hierarchy: resolves path parameters through the PowerShell provider and
 * optionally traces each cmdlet run. With -TraceCmdlet, BeginProcessing starts a trace session in
 * a per-cmdlet folder under the snap-in folder, except inside the mmc host, where it writes one
 * trace line instead; EndProcessing closes the session only if this instance started it. Tracing
 * failures are swallowed so they do not stop the cmdlet.
 */
using Valmebex.Common;

using System;
using System.Diagnostics;
using System.Threading;
using System.Management.Automation;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletMmcBase : PSCmdlet
    {
        [Parameter(Mandatory = false)]
        public SwitchParameter Private;

        [Parameter(Mandatory = false)]
        public SwitchParameter TraceCmdlet;

        /// <summary>
        /// Set only after the trace session has begun, so EndProcessing calls TraceEnd only for a
        /// session this instance opened.
        /// </summary>
        private bool _tracingStarted = false;

        /// <summary>
        /// Resolve file path by powershell provider rule 
        /// </summary>
        /// <param name="filename">input path which has not been parsed by powershell provider</param>
        /// <returns>resolved path</returns>
        public string GetResolvedPathFromPS(string filename)
        {
            // Resolution follows provider rules, e.g. "~\a.txt" becomes the full path under the
            // home folder and a wildcard path takes its first match. A path that does not exist
            // yet, such as a new log file, raises ItemNotFoundException and falls back to the
            // unresolved provider path; null is returned as null, and other errors propagate.
            try
            {
                if (filename != null)
                {
                    ProviderInfo provider = null;

                    System.Collections.ObjectModel.Collection<string> filenames = GetResolvedProviderPathFromPSPath(filename, out provider);
                    if (filenames != null)
                    {
                        if (filenames.Count > 0)
                        {
                            filename = filenames[0];
                        }
                    }
                }
            }
            catch (ItemNotFoundException)
            {
                filename = GetUnresolvedProviderPathFromPSPath(filename);
            }
            catch (Exception)
            {
                throw;
            }
            return filename;
        }

        /// <summary>
        /// Do common processes for cmdlets in BeginProcessing()
        /// </summary>
        protected override void BeginProcessing()
        {
            base.BeginProcessing();
            try
            {
                // If TraceCmdlet parameter is present, start tracing
                if (TraceCmdlet.IsPresent)
                {
                    // set flags
                    bool toTrace = false;

                    // get invocation name
                    String invocationName = MyInvocation.InvocationName;
                    Process process = Process.GetCurrentProcess();
                    int ThreadId = Thread.CurrentThread.ManagedThreadId;

                    // Inside mmc only one identifying line goes to the trace and no session is
                    // begun; every other host, listed or not, starts its own trace.
                    switch (process.ProcessName.ToLowerInvariant())
                    {
                        case "mmc":
                            toTrace = false;
                            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(
                                Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                                string.Format("Cmdlet {0}, process id: {1}, process name: {2}, thread id: {3}",
                                            invocationName, process.Id, process.ProcessName, ThreadId));
                            break;
                        case "powershell":
                        case "powershell_ise":
                        case "wsmprovhost":
                            toTrace = true;
                            break;
                        default:
                            toTrace = true;
                            break;
                    }

                    // if trace flag
                    if (toTrace)
                    {
                        /*
                         * Trace FM powershell snapin commands
                         */
                        string strTraceFolder = string.Format(@"CmdletTrace\{0}", invocationName);
                        // The trace folder is <snap-in folder>\CmdletTrace\<invocation name>, so
                        // each name used to call the cmdlet, including an alias, gets its own
                        // folder.
                        string strFolderSpec = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinFolder,
                                                                                  strTraceFolder);

                        // CreateDirectory also creates any missing parent folders.
                        if (!System.IO.File.Exists(strFolderSpec))
                        {
                            System.IO.Directory.CreateDirectory(strFolderSpec);
                        }

                        Valmebex.Diagnostics.Tracing.Tm.TraceBegin(strFolderSpec, false);
                        // Level All records every trace event for the session.
                        Valmebex.Diagnostics.Tracing.Tm.SetTraceLevel(System.Diagnostics.SourceLevels.All);
                        Valmebex.Diagnostics.Tracing.Tm.TraceInformation(
                            Valmebex.Diagnostics.Tracing.Tm.TraceFm,
                            string.Format("Cmdlet {0}, process id: {1}, process name: {2}, thread id: {3}",
                                        invocationName, process.Id, process.ProcessName, ThreadId));
                        _tracingStarted = true;
                    }
                }
            }
            catch (Exception)
            {
                // ignore it
            }

        }

        /// <summary>
        /// Ends tracing after base processing; errors from TraceEnd are ignored like those at
        /// start.
        /// </summary>
        protected override void EndProcessing()
        {
            base.EndProcessing();

            try
            {
                if (_tracingStarted)
                {
                    Valmebex.Diagnostics.Tracing.Tm.TraceEnd();
                }
            }
            catch (Exception)
            {
                // ignore it
            }
        }

    }
}
