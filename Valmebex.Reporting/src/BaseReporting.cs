/*
 * Gathers activity and managed-capacity data from managed computers by running PowerShell
 * commands, and renders Microsoft ReportViewer local reports to PDF, Excel or Word files. The two
 * combined queries group the computer list by credential, run one script per group over the
 * requested time window, add any returned error records to Errors, and report progress as
 * processed/total counts. Subclasses override LoadReport, GetDataSource and Export. The protected
 * data-source helpers wrap the combined queries and return null after tracing an exception.
 * ExportReportToFile is separate from the data path and reports its outcome in a ReportStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Management.Automation;
using Microsoft.Reporting.WinForms;

using Dp.Client;

using fm.PowerShellSupport;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.ManagedCapacity;
using Valmebex.Model;

namespace Valmebex.Reporting
{
    public class BaseReporting
    {
        /// <summary>
        /// PowerShell helper that runs the scripts for both combined queries.
        /// </summary>
        private fm.PowerShellSupport.PoSh _ps = new fm.PowerShellSupport.PoSh();
        /// <summary>
        /// Backing list, filled lazily by GetIComputerList when read through IComputerList.
        /// </summary>
        private List<IComputer> _iComputerList;

        /// <summary>
        /// Holds only the PowerShell error records from the most recent combined query, because
        /// each query clears it before it starts.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }

        public List<IComputer> IComputerList
        {
            get
            {
                // Makes the list non-null before it is returned, so callers never need to check
                // for null.
                GetIComputerList();
                return _iComputerList;
            }
            set { _iComputerList = value; }
        }

        public BaseReporting()
        {
            Errors = new List<ErrorRecord>();
        }

        private void GetIComputerList()
        {
            if (_iComputerList == null)
            {
                // With nothing assigned, the list holds one null entry, so Count is 1 and a
                // progress total reads "x/1".
                _iComputerList = new List<IComputer> { null };
            }
        }

        /// <summary>
        /// Hook for subclasses; the base version does nothing with the report.
        /// </summary>
        public virtual void LoadReport(LocalReport report)
        {
        }

        /// <summary>
        /// The base version returns null rather than a Task, so each subclass has to supply its own
        /// data source.
        /// </summary>
        public virtual Task<object> GetDataSource(DateTime startTime, DateTime endTime, CancellationToken cancel, IProgress<string> progress)
        {
            return null;
        }

        public virtual async Task<ReportStatus> Export(FileType filetype, string filename, DateTime startTime, DateTime endTime)
        {
            await Task.Delay(1);    // until an async report is created, use a fake delay to use Async/Await.
            // Returns a status with every field at its default, since the base class renders
            // nothing.
            return new ReportStatus();
        }

        public List<string> GetReports()
        {
            // A new list is built on each call, so a caller can change it without affecting later
            // calls.
            List<string> reports = new List<string>()
            {
                "Activity",
                "ActivitySummary",
                "Licenses",
                "ManagedCapacity",
                "Software"
            };
            return reports;
        }
        
        /// <summary>
        /// Picks the render format in ExportReportToFile; any value other than Excel or Word is
        /// rendered as PDF.
        /// </summary>
        public enum FileType
        {
            PDF,
            Excel,
            Word
        }
        
        public ReportStatus ExportReportToFile(LocalReport report, FileType fileType, string filename)
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool result = true;
            
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;
            string strDeviceInfo = string.Empty;
            ReportStatus reportStatus = null;
            
            try
            {
                // The status is built before rendering so the catch block can attach the exception
                // while keeping FullPath; if Path.GetFullPath throws here, reportStatus stays
                // null.
                reportStatus = new ReportStatus()
                {
                    FullPath = Path.GetFullPath(filename),
                    Status = result.ToString(),
                    Warnings = new List<Warning>(),
                    Exception = null
                };
                
                switch (fileType)
                {
                    case FileType.Excel:
                        strDeviceInfo = "EXCEL";
                        break;
                    case FileType.Word:
                        strDeviceInfo = "WORD";
                        break;
                    default:
                        strDeviceInfo = "PDF";
                        break;
                }

                string[] streams;
                Warning[] warnings;
                // Passing null device info makes the renderer use its defaults; the whole document
                // comes back as one byte array along with its MIME type, encoding and extension.
                byte[] bytes = report.Render(
                    strDeviceInfo,
                    null,
                    out mimeType,
                    out encoding,
                    out extension,
                    out streams,
                    out warnings);
                
                // FileMode.Create overwrites any existing file at this path.
                using (FileStream stream = new FileStream(filename, FileMode.Create))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                
                // Status is stored as text, so it reads "True" or "False".
                result = File.Exists(filename);
                reportStatus.Status = result.ToString();
                reportStatus.Encoding = encoding;
                reportStatus.MimeType = mimeType;
                reportStatus.FilenameExtension = extension;
                // The warnings list starts empty and is filled only when the renderer reported
                // warnings.
                if (warnings.Length > 0)
                {
                    reportStatus.Warnings.AddRange(warnings.ToList());
                }

                // The message reads, for example, "Export to file a.pdf was Successful" or "was
                // Not Successful".
                Tm.TraceInformation(Tm.TraceFm, string.Format("Export to file {0} was {1}Successful", 
                    filename, result ? "" : "Not "));
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                // A new status is created when the exception came before the first one was
                // assigned.
                reportStatus = reportStatus ?? new ReportStatus();
                reportStatus.Status = false.ToString();
                reportStatus.Exception = ex;
            }
            Tm.TraceReturn(Tm.TraceFm);
            return reportStatus;
        }
        
        /// <summary>
        /// Any exception from the combined query is traced, and the task then yields null instead
        /// of a partial list.
        /// </summary>
        protected async Task<object> GetDataSourceCombinedActivityAsync(DateTime startTime, DateTime endTime, 
            CancellationToken cancel, IProgress<string> progress)
        {
            object combinedActivityList = null;
            try
            {
                combinedActivityList = await this.GetCombinedActivityListAsync(startTime, endTime, cancel, progress);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return combinedActivityList;
        }
        
        /// <summary>
        /// The local variable holds a ManagedCapacityList despite its name; on exception the task
        /// yields null.
        /// </summary>
        protected async Task<object> GetDataSourceCombinedManagedCapacityAsync(DateTime startTime, DateTime endTime, 
            CancellationToken cancel, IProgress<string> progress)
        {
            object combinedActivityList = null;
            try
            {
                combinedActivityList = await this.GetCombinedManagedCapacityListAsync(startTime, endTime, cancel, progress);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return combinedActivityList;
        }

        /// <summary>
        /// Runs one Get-FcmMmcActivity call per credential group and appends every returned
        /// activity to a single list.
        /// </summary>
        public async Task<List<IDpActivity>> GetCombinedActivityListAsync(DateTime startTime, DateTime endTime, CancellationToken cancel, IProgress<string> progress)
        {
            Dictionary<string, Tuple<PSCredential, List<IComputer>>> computersByCredential = 
                Computer.GetIComputersByCredential(this.IComputerList);
            
            PSCredential credential = null;
            List<IComputer> computers = null;
            List<IDpActivity> activityList = new List<IDpActivity>();
            PoSh poSh = new PoSh();
            
            
            // The progress total counts every entry in IComputerList, null entries included.
            int totalComputersCount = this.IComputerList.Count;
            int totalProcessed = 0;
            int count = 0;

            // Errors is cleared here, so it never mixes the results of two queries.
            this.Errors.Clear();
            
            try
            {
                foreach (string key in computersByCredential.Keys)
                {
                    // Cancellation is checked only between groups; the token is not passed to the
                    // PowerShell call, so a running call finishes first and the groups gathered so
                    // far are returned.
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // The "LocalComputer" group runs with no credential and no computer names, and
                    // counts as one computer in the progress total.
                    if (key.Equals("LocalComputer"))
                    {
                        credential = null;
                        computers = null;
                        count = 1;
                    }
                    else
                    {
                        credential = computersByCredential[key].Item1;
                        computers = computersByCredential[key].Item2;
                        count = computers.Count;
                    }
                    List<string> computerNames = null;
                    // Null entries are skipped, so a group can produce an empty name list;
                    // computerNames stays null only for the local group.
                    if (computers != null)
                    {
                        computerNames = new List<string>();
                        foreach (IComputer computer in computers)
                        {
                            if (computer != null)
                            {
                                computerNames.Add(computer.Name);
                            }
                        }
                    }

                    string paddedStart = I18N.GetPaddedShortDateTime(startTime);
                    string paddedEnd = I18N.GetPaddedShortDateTime(endTime);
                    // The padded dates are placed inside single quotes in the script text, for
                    // example "Get-FcmMmcActivity -StartTime '<start>' -EndTime '<end>'".
                    string script = string.Format("Get-FcmMmcActivity -StartTime '{0}' -EndTime '{1}'", 
                        paddedStart, paddedEnd);
                    
                    // Item1 holds the output objects and Item2 holds the error records, which may
                    // be null.
                    Tuple<List<PSObject>, List<ErrorRecord>> psResults = 
                        await this._ps.GetPowerShellResultsAsync(false, false, false, true, 
                            script, computerNames, credential);
                    
                    if (psResults.Item2 != null)
                    {
                        this.Errors.AddRange(psResults.Item2);
                    }

                    // Converts the PowerShell objects to DpSqlActivity objects before adding them.
                    List<DpSqlActivity> combinedList = _ps.GetBaseObjectList<DpSqlActivity>(psResults.Item1);
                    if (combinedList.Count > 0)
                    {
                        activityList.AddRange(combinedList);
                    }

                    // Example: a group of 3 followed by LocalComputer, with a total of 4, reports
                    // "3/4" and then "4/4".
                    totalProcessed += count;
                    progress.Report(string.Format("{0}/{1}", totalProcessed, totalComputersCount));
                }
            }
            catch (Exception ex)
            {
                // An exception in any group ends the loop, but the activities gathered before it
                // are still returned.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            
            return activityList;
        }
        
        /// <summary>
        /// Follows the same per-group flow as GetCombinedActivityListAsync, using
        /// Get-FcmMmcManagedCapacityHistory, and sorts the combined list before returning it.
        /// </summary>
        public async Task<ManagedCapacityList> GetCombinedManagedCapacityListAsync(DateTime startTime, DateTime endTime, CancellationToken cancel, IProgress<string> progress)
        {
            Dictionary<string, Tuple<PSCredential, List<IComputer>>> computersByCredential = 
                Computer.GetIComputersByCredential(this.IComputerList);
            PSCredential credential = null;
            List<IComputer> computers = null;
            ManagedCapacityList managedCapacityList = new ManagedCapacityList();
            PoSh poSh = new PoSh();
            
            int totalComputers = this.IComputerList.Count;
            int totalProcessed = 0;
            int count = 0;

            this.Errors.Clear();
            
            try
            {
                foreach (string key in computersByCredential.Keys)
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    if (key.Equals("LocalComputer"))
                    {
                        credential = null;
                        computers = null;
                        count = 1;
                    }
                    else
                    {
                        credential = computersByCredential[key].Item1;
                        computers = computersByCredential[key].Item2;
                        count = computers.Count;
                    }
                    List<string> computerNames = null;
                    if (computers != null)
                    {
                        computerNames = new List<string>();
                        foreach (IComputer computer in computers)
                        {
                            if (computer != null)
                            {
                                computerNames.Add(computer.Name);
                            }
                        }
                    }

                    string paddedStart = I18N.GetPaddedShortDateTime(startTime);
                    string paddedEnd = I18N.GetPaddedShortDateTime(endTime);
                    string script = string.Format(
                        "Get-FcmMmcManagedCapacityHistory -StartTime '{0}' -EndTime '{1}'", 
                        paddedStart, paddedEnd);
                    
                    Tuple<List<PSObject>, List<ErrorRecord>> psResults = 
                        await this._ps.GetPowerShellResultsAsync(false, false, false, true, 
                            script, computerNames, credential);
                    
                    if (psResults.Item2 != null)
                    {
                        this.Errors.AddRange(psResults.Item2);
                    }
                    
                    // Conversion here uses the local PoSh instance, not _ps, and the result is
                    // checked for null before it is added.
                    List<ManagedCapacity.ManagedCapacity> mcList = poSh.GetBaseObjectList<ManagedCapacity.ManagedCapacity>(psResults.Item1);
                    if (mcList != null && mcList.Count > 0)
                    {
                        managedCapacityList.AddRange(mcList);
                    }

                    totalProcessed += count;
                    progress.Report(string.Format("{0}/{1}", totalProcessed, totalComputers));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            
            // Sorting happens once, after the loop, and also runs when the loop stopped early
            // because of cancellation or an exception.
            managedCapacityList.Sort();
            return managedCapacityList;
        }
    }
}
