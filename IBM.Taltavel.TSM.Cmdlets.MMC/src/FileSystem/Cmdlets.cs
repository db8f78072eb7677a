/*
 * Exposes PowerShell cmdlets that export reports to files, list activity records, list managed
 * capacity history and describe the local computer, all built on a base class that adds path
 * resolution. The report cmdlet resolves its target folder through that base and creates the
 * folder if needed. Then, for each requested report type, it builds a file name and a report
 * object and exports the report once per output format, blocking on each asynchronous export in
 * turn. The other cmdlets each gather data from one helper and write it to the pipeline. Each
 * cmdlet's ProcessRecord catches every exception and reports it with WriteError, so a failure is
 * non-terminating.
 */
namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    using Valmebex.Cmdlets.Base;
    using Valmebex.Diagnostics.Tracing;

    using Valmebex.Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Management.Automation;

    /// <summary>
    /// Shared base for the cmdlets below; it adds only the helper that maps a PowerShell path to a
    /// provider path.
    /// </summary>
    public class MMCBaseCmdlet : CmdletMmcBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MMCBaseCmdlet" /> class.
        /// </summary>
        public MMCBaseCmdlet()
        {
        }
        /// <summary>
        /// Maps a PowerShell path, which may be relative to the current location or contain
        /// wildcards, to a provider path such as a file system path. A null input is returned as
        /// null, and an empty result leaves the input unchanged. A path that does not exist yet
        /// gets its unresolved form instead of an error. For example, ".\out" with the location at
        /// C:\work gives C:\work\out.
        /// </summary>
        public string GetResolvedPathFromPS(string filename)
        {
            try
            {
                if (filename != null)
                {
                    ProviderInfo provider = null;

                    Collection<string> resolvedFilenames = GetResolvedProviderPathFromPSPath(filename, out provider);

                    if ((resolvedFilenames != null) && (resolvedFilenames.Count > 0))
                    {
                        // When a wildcard matches several items, only the first match is used.
                        filename = resolvedFilenames[0];
                    }
                }
            }
            catch (ItemNotFoundException)
            {
                //This exception should typically be ignored,
                //It is possible that the file you want to be saved (with -passthru) does not exist yet.
                //In this situation, you get a ItemNotFoundException if you want to call GetResolvedPath!!!
                //We therefore call GetUnresolvedPath which does NOT throw in this situation
                filename = GetUnresolvedProviderPathFromPSPath(filename);
            }
            catch (Exception ex)
            {
                // Other failures are traced and then rethrown with their stack intact, so the
                // calling cmdlet reports them.
                Tm.TraceException(Tm.TraceFm, ex);
                throw;
            }

            return filename;
        }
    }
}

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    using Dp.Client;
    using Valmebex.Common;
    using Valmebex.ManagedCapacity;
    using Valmebex.Model;
    using Valmebex.Reporting;
    using Valmebex.Resources.Messages;
    using Valmebex.Vss;
    using Valmebex.Wmi;
    using Capability.Implementations.Mmc;
    using IBM.Taltavel.TSM.Cmdlets.FileSystem;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Management.Automation;


    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;


    [Cmdlet(VerbsCommon.Get, "FcmMmcReport")]
    public class GetFcmMmcReport : MMCBaseCmdlet
    {
        /// <summary>
        /// Empty by default, which makes each report get a timestamped name instead of a prefixed
        /// one.
        /// </summary>
        private string _baseReportName = "";
        /// <summary>
        /// "." is the current PowerShell location, so reports go there unless a path is given.
        /// </summary>
        private string _literalPath = ".";
        /// <summary>
        /// Passed unchanged to every export as the start of the reporting window.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;
        /// <summary>
        /// Read once, when the cmdlet instance is constructed, not when the export runs.
        /// </summary>
        private DateTime _endTime = DateTime.Now;

        /// <summary>
        /// ValidateSet ignores case by default, so the values are lowercased later before they
        /// reach ReportFactory.Create; none given means "activity".
        /// </summary>
        [Parameter]
        [ValidateSet("Activity", "ActivitySummary", "Licenses", "ManagedCapacity", "Software")]

        public string[] ReportType
        {
            get;
            set;
        }

        /// <summary>
        /// Each value, lowercased, becomes the file suffix and selects the export format; none
        /// given means "doc".
        /// </summary>
        [Parameter]
        [ValidateSet("XLS", "DOC", "PDF")]
        public string[] OutputType
        {
            get;
            set;
        }

        /// <summary>
        /// Used as a prefix with the report type appended directly, without a separator: "Weekly"
        /// with "licenses" gives "Weeklylicenses".
        /// </summary>
        [Parameter]
        public string BaseReportName
        {
            get
            {
                return _baseReportName;
            }
            set
            {
                _baseReportName = value;
            }
        }

        [Parameter]
        public string LiteralPath
        {
            get
            {
                return _literalPath;
            }
            set
            {
                _literalPath = value;
            }
        }

        [Parameter]
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        [Parameter]
        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        /// <summary>
        /// When set, the full path of each successfully exported file is written to the pipeline.
        /// </summary>
        [Parameter]
        public SwitchParameter Passthru
        {
            get;
            set;
        }
        /// <summary>
        /// Each name becomes one computer entry, and every entry shares the same Credential.
        /// </summary>
        [Parameter]
        public string[] ComputerName
        {
            get;
            set;
        }
        [Parameter]
        public PSCredential Credential
        {
            get;
            set;
        }

        /// <summary>
        /// Runs the whole export. One report object is created per report type and exported once
        /// per output format. Errors inside a single export are reported without stopping the
        /// others.
        /// </summary>
        protected override void ProcessRecord()
        {
            BaseReporting report = null;
            string filename = null;
            string targetPath = null;

            string commandName = "Get-FcmMmcReport";
            try
            {
                base.ProcessRecord();
                List<string> reportTypeList = new List<string>();

                if (ReportType != null)
                {
                    for (int i = 0; i < ReportType.Length; i++)
                    {
                        reportTypeList.Add(ReportType[i].ToLowerInvariant());
                    }
                }
                if (reportTypeList.Count == 0)
                {
                    reportTypeList.Add("activity");
                }

                //Make sure that we export to an actual target path...
                // A LiteralPath that does not exist yet falls back to its unresolved form, so the
                // folder can still be created below.
                targetPath = GetResolvedPathFromPS(LiteralPath);
                //Since we may have added extra folders and we dont want to remove whatever existed last in the folder structure we ensure that the full tree is valid
                //We do that in two steps:
                //First remove invalid trailing file
                if (Path.HasExtension(targetPath) && !Directory.Exists(targetPath))
                {
                    // Treats a missing path with an extension as a file name and keeps only its
                    // folder: C:\out\r.pdf becomes C:\out. A missing folder whose name contains a
                    // dot is trimmed the same way.
                    targetPath = Path.GetDirectoryName(targetPath);
                }
                //then create the entire folder structure (if required)
                if (!Directory.Exists(targetPath))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(targetPath);
                }

                //Include the computer options...(potentially)
                List<IComputer> computers = null;

                // Without ComputerName the list stays null, and null is what the factory receives.
                if (ComputerName != null)
                {
                    computers = new List<IComputer>();
                    foreach (string name in ComputerName)
                    {
                        Computer computer = new Computer()
                        {
                            Name = name,
                            Credential = Credential
                        };

                        computers.Add(computer);
                    }
                }

                // Write reports for all requested report types
                foreach (string reportType in reportTypeList)
                {
                    //Sleep for half a second to provide a reasonable spread of report time
                    Thread.Sleep(500);
                    DateTime currentTime = DateTime.Now;
                    if (!string.IsNullOrEmpty(BaseReportName))
                    {
                        // With a prefix the name has no timestamp, so running the cmdlet again
                        // produces the same file names.
                        filename = string.Format("{0}{1}", BaseReportName, reportType);
                    }
                    else
                    {
                        // Builds the type, an underscore, then a 17-digit stamp: a four-digit
                        // year, two digits each for month, day, hour, minute and second, and three
                        // for milliseconds. The half-second pause above keeps the stamps of
                        // successive types apart.
                        filename = string.Format("{0}_{1:0000}{2:00}{3:00}{4:00}{5:00}{6:00}{7:000}", reportType, currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, currentTime.Minute, currentTime.Second, currentTime.Millisecond);
                    }
                    filename = Path.Combine(targetPath, filename);


                    // A fresh report object for each type; it receives the computer list, which
                    // may be null.
                    report = ReportFactory.Create(reportType, computers);

                    // Rebuilt for every report type, with the same result each time; all formats
                    // share one base file name.
                    List<string> outputTypes = new List<string>();
                    if (OutputType != null)
                    {
                        for (int i = 0; i < OutputType.Length; i++)
                        {
                            outputTypes.Add(OutputType[i].ToLowerInvariant());
                        }
                    }
                    if (outputTypes.Count == 0)
                    {
                        outputTypes.Add("doc");
                    }

                    // Write reports in all requested output formats
                    foreach (string outputType in outputTypes)
                    {
                        // GenerateReport catches its own exceptions, so a failed format does not
                        // stop the remaining formats or types.
                        GenerateReport(report, filename, outputType, StartTime, EndTime, Passthru.IsPresent);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside GenerateReport, such as path resolution or report
                // creation; the remaining report types are then skipped. The report passed as
                // target object may still be null.
                WriteError(new ErrorRecord(ex, commandName, ErrorCategory.InvalidOperation, report));
            }
        }
        
        /// <summary>
        /// Appends the format suffix, maps it to an export type, runs the export synchronously and
        /// reports either the error or, with passthru, the output path.
        /// </summary>
        private void GenerateReport(BaseReporting report, string filename, string outputType, DateTime startTime, DateTime endTime, bool passthru)
        {
            string commandName = "GenerateReport";

            try
            {
                // Check if report type (file suffix) is allowed and add if not
                string fileSuffix = "." + outputType;
                // The comparison is case-sensitive: "name" becomes "name.pdf", while "name.pdf" is
                // kept as it is.
                if (!filename.EndsWith(fileSuffix))
                {
                    filename += fileSuffix;
                }

                // The lowercased, validated output types hit exactly one case below, so this
                // default only matters for other suffixes.
                BaseReporting.FileType filetype = BaseReporting.FileType.PDF;
                switch (fileSuffix)
                {
                    case ".pdf":
                        filetype = BaseReporting.FileType.PDF;
                        break;
                    case ".xls":
                        filetype = BaseReporting.FileType.Excel;
                        break;
                    case ".doc":
                        filetype = BaseReporting.FileType.Word;
                        break;
                }

                // Export to PDF, XLS, or DOC
                ReportStatus reportStatus = null;

                // The async export runs on a thread-pool thread and the cmdlet thread blocks on
                // Wait. reportStatus is set inside the lambda and is read only after Wait returns.
                // A thrown export error surfaces from Wait as an AggregateException and is caught
                // below.
                var task = Task.Run(async () =>
                {
                    reportStatus = await report.Export(filetype, filename, startTime, endTime);
                });
                task.Wait();

                // Write output or error messages
                if (reportStatus.Exception != null)
                {
                    WriteError(new ErrorRecord(reportStatus.Exception, commandName, ErrorCategory.InvalidOperation, report));
                }
                else
                {
                    if (passthru)
                    {
                        // Writes the path reported by the export rather than the path built here.
                        WriteObject(reportStatus.FullPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the failure for this format only; the caller goes on with the next one.
                WriteError(new ErrorRecord(ex, commandName, ErrorCategory.InvalidOperation, report));
            }
        }
    }

    /// <summary>
    /// Writes the combined activity records for a time window, one pipeline object per record.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmMmcActivity")]
    public class GetFcmMmcActivity : MMCBaseCmdlet
    {
        private DateTime _startTime = DateTime.MinValue;

        [Parameter()]
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        /// <summary>
        /// Like the start default, this is fixed when the cmdlet instance is created.
        /// </summary>
        private DateTime _endTime = DateTime.Now;

        [Parameter()]
        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        protected override void ProcessRecord()
        {
            string commandName = "Get-FcmMmcActivity";

            try
            {
                base.ProcessRecord();

                DpCommon dpCommon = new DpCommon();
                // The window bounds are passed as given; no check is made that the start precedes
                // the end.
                List<IDpActivity> output = dpCommon.GetCombinedXmlReportingActivityList(this.StartTime, this.EndTime);

                WriteObject(output, true);
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, commandName, ErrorCategory.InvalidOperation, null));
            }
        }
    }

    /// <summary>
    /// Writes managed capacity history for a window that defaults to the 24 hours before the cmdlet
    /// was created.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmMmcManagedCapacityHistory")]
    public class GetFcmMmcManagedCapacityHistory : MMCBaseCmdlet
    {
        /// <summary>
        /// Both defaults come from separate DateTime.Now reads at construction time.
        /// </summary>
        private DateTime _startTime = DateTime.Now.AddHours(-24);
        private DateTime _endTime =  DateTime.Now;

        [Parameter()]
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        [Parameter()]
        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        /// <summary>
        /// Passed straight to RefreshData as its third argument.
        /// </summary>
        [Parameter()]
        public SwitchParameter Combine
        {
            get;
            set;
        }

        protected override void ProcessRecord()
        {
            string commandName = "Get-FcmMmcManagedCapacityHistory";

            try
            {
                base.ProcessRecord();

                // use this to wrap actual list
                ManagedCapacityList myManagedCapacity = new ManagedCapacityList();
                myManagedCapacity.RefreshData(this.StartTime, this.EndTime, Combine.IsPresent);

                // enumerateCollection is true, so if the list is enumerable its entries go to the
                // pipeline one by one instead of as a single object.
                WriteObject(myManagedCapacity, true);
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, commandName, ErrorCategory.InvalidOperation, null));
            }
        }
    }

    /// <summary>
    /// Collects operating system, memory, processor, user and cluster details for the local machine
    /// into one output object.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmMmcComputerInformation")]
    public class GetFcmMmcComputerInformation : MMCBaseCmdlet
    {
        protected override void ProcessRecord()
        {
            string commandName = "Get-FcmMmcComputerInformation";

            try
            {
                base.ProcessRecord();

                WizardConfigurationActions dummyWizConfigAction = new WizardConfigurationActions();
                // Runs before any information is gathered, so a failure here means nothing is
                // written.
                dummyWizConfigAction.EnsureSubFoldersExist();

                string totalPhysicalMemory = "";
                String osName = "";
                String osArchitecture = "";
                String osVersion = "";
                String freePhysicalMemory = "";
                String freeVirtualMemory = "";


                Conversions myConversions = new Conversions();
                FmWmi myWmi = new FmWmi();

                // The WMI calls fill the string locals as out arguments, with "0" or empty when WMI
                // gives nothing, so the conversions and the output always get a non-null string.
                myWmi.GetOsInfo(out osName, out freePhysicalMemory, out freeVirtualMemory, out osArchitecture, out osVersion);
                myWmi.GetTotalPhysicalMemory(out totalPhysicalMemory);
                String clusterName = myWmi.GetClusterName();


                // AvailablePysicalMemory is the free physical memory converted from KB to MB,
                // while FreePhysicalMemory keeps the raw WMI string. OnW2008Plus is true for any
                // major version of 6 or higher, and an empty service pack string becomes
                // FmString.None. An undefined PROCESSOR_IDENTIFIER is left unexpanded as the
                // literal text.
                FcmMmcComputerInformation output = new FcmMmcComputerInformation()
                {
                    AvailablePysicalMemory = myConversions.GetMbStringFromKbString(freePhysicalMemory),
                    ClusterName = clusterName,
                    Computer = Environment.MachineName,
                    CurrentUser = string.Format(@"{0}\{1}", Environment.UserDomainName, Environment.UserName),
                    FreePhysicalMemory = freePhysicalMemory,
                    FreeVirtualMemory = freeVirtualMemory,
                    OsArchitecture = osArchitecture,
                    OsName = osName,
                    OsVersion = osVersion,
                    OnW2008Plus = Environment.OSVersion.Version.Major >= 6,
                    ProcessorCount = Environment.ProcessorCount.ToString(),
                    ServicePackVersion = ((Environment.OSVersion.ServicePack.Length == 0) ? FmString.None : Environment.OSVersion.ServicePack),
                    SystemType = Environment.ExpandEnvironmentVariables("%PROCESSOR_IDENTIFIER%"),
                    TotalPhysicalMemory = myConversions.GetMbStringFromString(totalPhysicalMemory),
                    Platform = StringUtils.GetPlatform()
                };

                // Written as one object, without enumeration.
                WriteObject(output, false);
                
            }
            catch (Exception ex)
            {
                // Any failure while gathering the data is reported, and no partial object is
                // written.
                WriteError(new ErrorRecord(ex, commandName, ErrorCategory.InvalidOperation, null));
            }
        }
    }
}
