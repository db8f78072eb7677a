/*
 * Manages scheduled tasks either on the local machine, through schtasks command files, or on a
 * remote computer, through PowerShell cmdlets; each public method picks the branch by whether
 * Computer is set. Local calls write a .cmd file into Folders.FmSnapinSchedulerCmdsFolder and run
 * it with WinCommand. Queries then parse the verbose CSV and the XML task dump into ScheduleItem
 * objects. Remote calls build PowerShell text with single-quoted, escaped literals and run it
 * through PoSh, and each one replaces Errors with that call's error records. CreateSchedule writes
 * per-task files named by GetCmdFilename and its two sibling methods, and DeleteScheduleFiles and
 * the history methods later remove those files and entries.
 */
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using fm.PowerShellSupport;
using Valmebex.ProcessUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Linq;
using Valmebex.Model;
using Valmebex.Ux.Scheduling;
using Valmebex.Xml;

namespace Valmebex.Scheduler
{

    /// <summary>
    /// Holds no per-task state besides the three lookup dictionaries and the last remote error
    /// list, so one instance can serve many tasks, provided Computer is set to the intended target
    /// before each call.
    /// </summary>
    public class ScheduleManager : IScheduleManager
    {
        /// <summary>
        /// Maps the English month element names found in task trigger XML to localized display
        /// text; GetRepeatString falls back to the raw element name when a key is not found.
        /// </summary>
        private Dictionary<string, string> monthDict;
        /// <summary>
        /// Maps the value of a Weeks element ("1" to "4" or "Last") to ordinal text for
        /// GetRepeatString; other values are shown as they are.
        /// </summary>
        private Dictionary<string, string> repeatDict;
        /// <summary>
        /// Maps DaysOfWeek child element names to localized weekday text; unmatched names are shown
        /// raw.
        /// </summary>
        private Dictionary<string, string> weekdayDict;

        /// <summary>
        /// Replaced by every remote PowerShell call in this class. Local branches never touch it,
        /// so after a local call it still holds the records from an earlier remote call, and it
        /// should be read right after the remote call it belongs to.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }

        /// <summary>
        /// When non-null, every method except PerformOperation targets this computer through
        /// PowerShell, using its Name and Credential; when null, the local schtasks and file-system
        /// branches run instead.
        /// </summary>
        public IComputer Computer { get; set; }

        /// <summary>
        /// Used only to turn PowerShell result objects into typed lists; each remote call creates
        /// its own PoSh instance to run its script.
        /// </summary>
        readonly PoSh _ps = new PoSh();

        /// <summary>
        /// Leaves Computer null, so the instance works on the local machine until Computer is
        /// assigned.
        /// </summary>
        public ScheduleManager()
        {
            InitDictionary();
        }

        /// <summary>
        /// Sets the remote target up front; both constructors must call InitDictionary because
        /// GetRepeatString reads the dictionaries without a null check.
        /// </summary>
        public ScheduleManager(IComputer Computer)
        {
            this.Computer = Computer;
            InitDictionary();
        }

        /// <summary>
        /// The localized values are read from FmString once, here, so each dictionary keeps the
        /// text of the UI culture that was active when the instance was built.
        /// </summary>
        void InitDictionary()
        {
            this.monthDict = new Dictionary<string, string>();
            monthDict.Add("January", FmString.January);
            monthDict.Add("February", FmString.February);
            monthDict.Add("March", FmString.March);
            monthDict.Add("April", FmString.April);
            monthDict.Add("May", FmString.May);
            monthDict.Add("June", FmString.June);
            monthDict.Add("July", FmString.July);
            monthDict.Add("August", FmString.August);
            monthDict.Add("September", FmString.September);
            monthDict.Add("Octomber", FmString.Octomber);
            monthDict.Add("November", FmString.November);
            monthDict.Add("December", FmString.December);

            repeatDict = new Dictionary<string, string>();
            repeatDict.Add("1", FmString.First);
            repeatDict.Add("2", FmString.Second);
            repeatDict.Add("3", FmString.Third);
            repeatDict.Add("4", FmString.Fourth);
            repeatDict.Add("Last", FmString.Last);

            weekdayDict = new Dictionary<string, string>();
            weekdayDict.Add("Monday", FmString.Monday);
            weekdayDict.Add("Tuesday", FmString.Tuesday);
            weekdayDict.Add("Wednesday", FmString.Wednesday);
            weekdayDict.Add("Thursday", FmString.Thursday);
            weekdayDict.Add("Friday", FmString.Friday);
            weekdayDict.Add("Saturday", FmString.Saturday);
            weekdayDict.Add("Sunday", FmString.Sunday);

        }

        /// <summary>
        /// Runs the script on the given computer and returns only the ToString of the first output
        /// object, or an empty string when there is no output or the call throws. Callers that need
        /// the whole text, such as ReadAllText, therefore pipe through out-string so the output
        /// arrives as one object.
        /// </summary>
        public string PerformOperation(IComputer icomputer, string script)
        {
            string msgBuffer = string.Empty;
            try
            {
                // With a null computer, both the credential and the computer list passed to PoSh
                // are null.
                PSCredential credential = icomputer == null ? null : icomputer.Credential;
                List<string> computerNames = (icomputer == null) ? null : new List<string> { icomputer.Name };

                PoSh poSh = new PoSh();
                var results = poSh.GetPowerShellResults(false, false, false, true, script, computerNames, credential);
                // Errors is replaced even when the script produced output, so a non-empty return
                // and error records can both come from one call.
                this.Errors = results.Item2;
                if (results.Item1.Count > 0)
                {
                    msgBuffer = results.Item1[0].ToString();
                }
            }
            catch (Exception ex)
            {
                // The exception is only traced; the caller gets the empty string and cannot tell a
                // failure from a script with no output.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return msgBuffer;
        }

        /// <summary>
        /// Returns null when the remote result cannot be converted, when an exception is thrown, or
        /// when the local parse fails before the list is created; otherwise a list that may be
        /// empty. A blank or whitespace taskName queries every task.
        /// </summary>
        public ScheduleItemList GetSchedules(string taskName = null)
        {
            ScheduleItemList siList = null;

            try
            {
                // Remote branch: the Get-FcmMmcSchedule cmdlet returns ScheduleItem objects
                // directly, so no CSV or XML parsing happens here.
                if (Computer != null)
                {
                    StringBuilder sb = new StringBuilder("Get-FcmMmcSchedule");
                    if (!string.IsNullOrWhiteSpace(taskName))
                    {
                        // The name is passed as a single-quoted literal with its quotes doubled.
                        sb.AppendFormat(" -TaskName '{0}'{1}", EscapePsLiteral(taskName), Environment.NewLine);
                    }

                    string script = sb.ToString();
                    PSCredential credential = Computer == null ? null : Computer.Credential;
                    List<string> computerNames = (Computer == null) ? null : new List<string> { Computer.Name };

                    PoSh poSh = new PoSh();
                    var results = poSh.GetPowerShellResults(false, false, false, true, script, computerNames, credential);
                    this.Errors = results.Item2;
                    List<ScheduleItem> scheduleItemList = _ps.GetBaseObjectList<ScheduleItem>(results.Item1);
                    // A null conversion result leaves siList null rather than empty, which callers
                    // see as a failed query.
                    if (scheduleItemList != null)
                    {
                        siList = new ScheduleItemList();
                        siList.AddRange(scheduleItemList);
                    }
                }
                else
                {
                    // The first line of each command file sets the console code page to the
                    // process ANSI code page, the same Encoding.Default that ExecuteScript uses
                    // when writing the file.
                    string command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                    StringBuilder sb = new StringBuilder(command);
                    // The verbose CSV query supplies the fields that ParseScheduleInfoXML maps by
                    // column index.
                    sb.Append("schtasks /query /v /fo csv");

                    if (!string.IsNullOrWhiteSpace(taskName))
                    {
                        // The task name is put in double quotes; the line break ends the schtasks
                        // command line inside the .cmd file.
                        sb.AppendFormat(" /TN \"{0}\"{1}", taskName, Environment.NewLine);
                    }
                    else
                    {
                        sb.AppendLine();
                    }

                    string cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "GetScheduleItems.cmd");
                    string workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                    // Each ExecuteScript call overwrites GetScheduleItems.cmd and returns the
                    // command's standard output.
                    string results = ExecuteScript(sb.ToString(), cmdfile, workingDir);

                    command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                    sb = new StringBuilder(command);
                    // A second query dumps the task definitions as XML; GetTriggerXML later splits
                    // that dump into one XML string per task so monthly triggers can be described.
                    sb.Append("schtasks /query /xml");

                    if (!string.IsNullOrWhiteSpace(taskName))
                    {
                        sb.AppendFormat(" /TN \"{0}\"{1}", taskName, Environment.NewLine);
                    }
                    else
                    {
                        sb.AppendLine();
                    }

                    cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "GetScheduleItemsXML.cmd");
                    workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                    string xmlresults = ExecuteScript(sb.ToString(), cmdfile, workingDir);
                    // The CSV text drives which tasks are listed, and the XML text only supplies
                    // each task's TriggerXML.
                    siList = ParseScheduleInfoXML(results, xmlresults);

                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while parsing, makes the method return null.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return siList;
        }
        /// <summary>
        /// The encoding argument is used only by the local branch; the remote path returns whatever
        /// text PowerShell produces. Failures in either branch are traced and return an empty
        /// string.
        /// </summary>
        public string ReadAllText(string filename, Encoding encoding)
        {
            string buffer = string.Empty;

            try
            {
                if (this.Computer != null)
                {
                    // Out-String collapses the file into one string object, which PerformOperation
                    // needs because it keeps only the first output object; -width 500 sets how
                    // wide a line may be before Out-String wraps it.
                    string script = string.Format("get-content '{0}' | out-string -width 500", EscapePsLiteral(filename));
                    buffer = PerformOperation(Computer, script);
                }
                else
                {
                    // Local branch: reads the whole file with the caller's encoding.
                    buffer = File.ReadAllText(filename, encoding);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return buffer;
        }

        /// <summary>
        /// Returns the first remote output object or, locally, the standard output of schtasks.
        /// Unlike the query methods there is no try/catch here, so exceptions outside
        /// PerformOperation and ExecuteScript reach the caller.
        /// </summary>
        public string DeleteSchedule(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                string script = string.Format("Remove-FcmMmcSchedule -taskname '{0}'", EscapePsLiteral(taskName));
                results = PerformOperation(Computer, script);
            }
            else
            {
                string command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                StringBuilder sb = new StringBuilder(command);
                sb.Append("schtasks /delete");
                // /F makes schtasks delete without asking for confirmation, which is required
                // because the command file runs with no console input.
                sb.AppendFormat(" /tn {0} /F", StringUtils.Quoted(taskName));
                sb.AppendLine();
                string cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "DeleteSchedule.cmd");
                string workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                // DeleteSchedule.cmd is overwritten on every call.
                results = ExecuteScript(sb.ToString(), cmdfile, workingDir);
            }

            return results;
        }

        /// <summary>
        /// Starts the task now; same local and remote pattern as DeleteSchedule, with its own
        /// RunSchedule.cmd file.
        /// </summary>
        public string RunSchedule(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                string script = string.Format("Start-FcmMmcSchedule -taskname '{0}'", EscapePsLiteral(taskName));
                results = PerformOperation(Computer, script);
            }
            else
            {
                string command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                StringBuilder sb = new StringBuilder(command);
                sb.Append("schtasks /run");

                sb.AppendFormat(" /tn {0}", StringUtils.Quoted(taskName));
                sb.AppendLine();
                string cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "RunSchedule.cmd");
                string workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                results = ExecuteScript(sb.ToString(), cmdfile, workingDir);
            }

            return results;
        }

        /// <summary>
        /// Enables the task; same pattern as DeleteSchedule, with EnableSchedule.cmd locally.
        /// </summary>
        public string EnableSchedule(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                string script = string.Format("Enable-FcmMmcSchedule -taskname '{0}'", EscapePsLiteral(taskName));
                results = PerformOperation(Computer, script);
            }
            else
            {
                string command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                StringBuilder sb = new StringBuilder(command);
                sb.Append("schtasks /change /enable");

                sb.AppendFormat(" /tn {0}", StringUtils.Quoted(taskName));
                sb.AppendLine();
                string cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "EnableSchedule.cmd");
                string workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                results = ExecuteScript(sb.ToString(), cmdfile, workingDir);
            }

            return results;
        }

        /// <summary>
        /// Disables the task; same pattern as DeleteSchedule, with DisableSchedule.cmd locally.
        /// </summary>
        public string DisableSchedule(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                string script = string.Format("Disable-FcmMmcSchedule -taskname '{0}'", EscapePsLiteral(taskName));
                results = PerformOperation(Computer, script);
            }
            else
            {
                string command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                StringBuilder sb = new StringBuilder(command);
                sb.Append("schtasks /change /disable");

                sb.AppendFormat(" /tn {0}", StringUtils.Quoted(taskName));
                sb.AppendLine();
                string cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "DisableSchedule.cmd");
                string workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                results = ExecuteScript(sb.ToString(), cmdfile,workingDir);
            }

            return results;
        }

        /// <summary>
        /// Builds the text of a .cmd wrapper that runs the given .ps1 file in a hidden,
        /// non-interactive PowerShell session without a profile and exits with PowerShell's exit
        /// code.
        /// </summary>
        string GetPsCmdTemplate(string filename)
        {
            Tm.TrackUx();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("set rc=0{0}", Environment.NewLine);
            sb.AppendLine();
            // 2>&1 merges PowerShell's error stream into standard output, so a caller that
            // captures output sees both streams.
            sb.AppendFormat("powershell -NoProfile -NoLogo -NonInteractive -WindowStyle Hidden -file \"{0}\" 2>&1{1}", filename, Environment.NewLine);
            // rc starts at 0 and takes the error level only when it is non-zero, so the batch file
            // exits with 0 on success and with PowerShell's code otherwise.
            sb.AppendLine("if %errorlevel% neq 0 set rc=%errorlevel%");
            sb.AppendLine();
            sb.AppendLine("exit %rc%");

            return sb.ToString();
        }

        /// <summary>
        /// New and Update are aliases with the same values as Create and Change, so a comparison
        /// with ScheduleAction.Change is also true for Update.
        /// </summary>
        public enum ScheduleAction
        {
            Create,
            Change,
            New = Create,
            Update = Change
        }

        /// <summary>
        /// Creates or changes a task. With a Computer set, the New or Set cmdlet runs remotely and
        /// rc is -1 only when PowerShell errors are returned. Locally, command files are written
        /// and rc is the exit code of schtasks. Returns -1 if an exception is thrown.
        /// </summary>
        public int CreateSchedule(ScheduleAction action, string taskName, DateTime startDate, DateTime startTime, DateTime? endTimeNull, string taskBody, bool asPowerShell, string description, string period, string repeatEvery, string units, string days, string months, bool runAs, string username, string pwd, ref string msgBuffer)
        {
            Tm.TraceEnter(Tm.TraceFm);

            string repeatInterval = string.Empty;
            int rc = 0;
            // Remote branch: the schedule is built by a cmdlet on the target machine, and no files
            // are written locally. This branch has no try/catch, so its exceptions reach the
            // caller.
            if (this.Computer != null) // we need to create this on a remote computer
            {
                // setup parameters
                string n = "null"; // this means not specified
                // Username or password values of "init" are treated like not-specified and never
                // passed to the cmdlet.
                string init = "init";
                string scheduleTaskName = taskName;
                // Dates and times are formatted with the current culture of this process and
                // passed inside single quotes.
                string scheduleStartDate = startDate.ToString();
                string scheduleStartTime = startTime.ToString();
                DateTime? scheduleEndTime = endTimeNull;
                // A null body or description becomes the literal text "null" inside the
                // here-string.
                string scheduleTaskBody = taskBody ?? n;
                bool   flagAsPowerShell = asPowerShell;
                string scheduleDescription = description ?? n;
                string schedulePeriod = period;
                string scheduleRepeatEvery = repeatEvery ?? n;
                string scheduleUnits = units ?? n;
                string scheduleDays = days ?? n;
                string scheduleMonths = months ?? n;
                bool   flagRunAs = runAs;
                string scheduleUsername = username ?? n;
                string schedulePassword = pwd ?? n;

                // CREATE SCHEDULE SCRIPT (TO RUN REMOTELY)
                string schedulerCreateCommand = "New-FcmMmcSchedule";
                if (action == ScheduleAction.Change)
                {
                    schedulerCreateCommand = "Set-FcmMmcSchedule";
                }
                StringBuilder sb = new StringBuilder();
                // Single-quoted here-strings carry the task body and description verbatim, so
                // quotes and $ signs in them need no escaping; only a line beginning with '@ would
                // end the block early.
                sb.AppendLine(@"$command = @'");
                sb.AppendLine(scheduleTaskBody);
                sb.AppendLine(@"'@");
                sb.AppendLine(@"$description = @'");
                sb.AppendLine(scheduleDescription);
                sb.AppendLine(@"'@");
                // The body is passed as the $command variable defined above, not as inline text.
                sb.AppendFormat("{0} -TaskName '{1}' -StartDate '{2}' -StartTime '{3}' -TaskBody {4}", schedulerCreateCommand, EscapePsLiteral(scheduleTaskName), scheduleStartDate, scheduleStartTime, "$command");
                if (flagAsPowerShell)
                {
                    sb.AppendFormat(" -AsPowerShell");
                }
                if (scheduleEndTime != null)
                {
                    // The nullable end time is formatted with the current culture.
                    sb.AppendFormat(" -EndTime '{0}'", scheduleEndTime.ToString());
                }
                // A description that is blank or equal to "null" in any letter case is left off
                // the command, so the cmdlet never sees the placeholder text.
                if (!string.IsNullOrWhiteSpace(scheduleDescription) && !n.Equals(scheduleDescription, StringComparison.OrdinalIgnoreCase))
                {
                    sb.AppendFormat(" -Description {0}", "$description");
                }
                // Period has no "null" default, so a null period is skipped by the whitespace test
                // alone.
                if (!string.IsNullOrWhiteSpace(schedulePeriod) && !n.Equals(schedulePeriod, StringComparison.OrdinalIgnoreCase))
                {
                    sb.AppendFormat(" -Period '{0}'", EscapePsLiteral(schedulePeriod));
                }
                if (!string.IsNullOrWhiteSpace(scheduleRepeatEvery) && !n.Equals(scheduleRepeatEvery, StringComparison.OrdinalIgnoreCase))
                {
                    sb.AppendFormat(" -RepeatEvery '{0}'", EscapePsLiteral(scheduleRepeatEvery));
                }
                if (!string.IsNullOrWhiteSpace(scheduleUnits) && !n.Equals(scheduleUnits, StringComparison.OrdinalIgnoreCase))
                {
                    sb.AppendFormat(" -Units '{0}'", EscapePsLiteral(scheduleUnits));
                }
                if (!string.IsNullOrWhiteSpace(scheduleDays) && !n.Equals(scheduleDays, StringComparison.OrdinalIgnoreCase))
                {
                    // Days and months are inserted without quotes, so PowerShell parses them in
                    // argument mode; a comma-separated value there becomes an array.
                    sb.AppendFormat(" -Days {0}", scheduleDays);
                }
                if (!string.IsNullOrWhiteSpace(scheduleMonths) && !n.Equals(scheduleMonths, StringComparison.OrdinalIgnoreCase))
                {
                    sb.AppendFormat(" -Months {0}", scheduleMonths);
                }
                if (flagRunAs)
                {
                    sb.AppendFormat(" -RunAs");
                }
                if (!string.IsNullOrWhiteSpace(scheduleUsername) && !n.Equals(scheduleUsername, StringComparison.OrdinalIgnoreCase) && !init.Equals(scheduleUsername, StringComparison.OrdinalIgnoreCase))
                {
                    sb.AppendFormat(" -Username '{0}'", EscapePsLiteral(scheduleUsername));
                }
                if (!string.IsNullOrWhiteSpace(schedulePassword) && !n.Equals(schedulePassword, StringComparison.OrdinalIgnoreCase) && !init.Equals(schedulePassword, StringComparison.OrdinalIgnoreCase))
                {
                    // Username and password go into the script text as quoted literals.
                    sb.AppendFormat(" -Password '{0}'", EscapePsLiteral(schedulePassword));
                }

                string script = sb.ToString();
                PSCredential credential = Computer == null ? null : Computer.Credential;
                List<string> computerNames = (Computer == null) ? null : new List<string> { Computer.Name };
                PoSh poSh = new PoSh();
                // The result objects are ignored; only the error records decide rc.
                var results = poSh.GetPowerShellResults(false, false, false, true, script, computerNames, credential);
                sb.Clear();
                this.Errors = results.Item2; // as well as the error object propery
                // Each error record becomes one line of msgBuffer and rc becomes -1; with no
                // errors rc stays 0 and msgBuffer is left as the caller passed it.
                if (this.Errors.Count > 0)
                {
                    foreach (var e in this.Errors)
                    {
                        sb.AppendLine(e.ToString());
                    }
                    msgBuffer = sb.ToString();
                    rc = -1;
                }
            }
            else
            {
                try
                {
                    // The commands folder must exist before any of the files below are written.
                    if (!Directory.Exists(Folders.FmSnapinSchedulerCmdsFolder))
                    {
                        Directory.CreateDirectory(Folders.FmSnapinSchedulerCmdsFolder);
                    }
                    // SCHEDULE LAUNCH COMMAND
                    string command = string.Format("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);

                    // this is the entry point command for the scheduler
                    string taskCommandFile = GetTaskCmdFilename(taskName);
                    string psCommandFile = GetTaskPsFilename(taskName);
                    string finalTaskFile = string.Empty;

                    // The per-task file names all derive from the task name; for example "Nightly
                    // Backup" gives Nightly_Backup.cmd, Nightly_Backup_Task.cmd and
                    // Nightly_Backup_Task.ps1 in the commands folder.
                    string scheduleItemCmd = GetCmdFilename(taskName);
                    // For a command body, the _Task.cmd file holds the body itself and is the file
                    // handed to the launcher.
                    if (!asPowerShell)
                    {
                        // write out the task body (the powershell or cmd to to run as a schedule)
                        File.WriteAllText(taskCommandFile, taskBody, Encoding.Default);
                        finalTaskFile = taskCommandFile;
                    }
                    else
                    {
                        // if the taskbody is a PowerShell, we need to write this to a .ps1 file and then
                        // create a .cmd file to run it in powershel
                        string psCommandTemplate = GetPsCmdTemplate(psCommandFile);
                        // For a PowerShell body, _Task.cmd holds the wrapper from
                        // GetPsCmdTemplate, the body goes into the .ps1 file, and the .ps1 is the
                        // file handed to the launcher.
                        File.WriteAllText(taskCommandFile, psCommandTemplate, Encoding.Default);
                        File.WriteAllText(psCommandFile, taskBody, Encoding.Default);
                        finalTaskFile = psCommandFile;
                    }

                    // write out the schedule item command
                    StringBuilder sb = new StringBuilder(command);
                    // The launcher command file runs Files.FmSchedLaunchExe with the task name,
                    // the task file and the description; this file, not the body, is what the
                    // Windows task starts.
                    sb.Append(StringUtils.Quoted(Files.FmSchedLaunchExe));
                    sb.AppendFormat(" /n=\"{0}\" ", taskName);
                    // Only the file name is passed, without its folder.
                    sb.AppendFormat(" /c=\"{0}\"", Path.GetFileName(finalTaskFile));
                    sb.AppendFormat(" /d=\"{0}\"", description);
                    sb.AppendLine();
                    File.WriteAllText(scheduleItemCmd, sb.ToString(), Encoding.Default);

                    // the following section will write out the schedule item cmd to run
                    sb = new StringBuilder(command);

                    // ParameterSet: get ready for underlying protocol objects to schtasks.exe
                    string fcmDate = I18N.GetPaddedShortDate(startDate);
                    string fcmStartTime = I18N.GetPaddedShortTime(startTime);
                    string fcmEndTime = endTimeNull.HasValue ? I18N.GetPaddedShortTimeSpan(startTime, endTimeNull.Value) : string.Empty;
                    string fcmTaskToRun = StringUtils.Quoted(Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, scheduleItemCmd));
                    // Major version 6 or later gets /rl highest and skips the "00" duration prefix
                    // below.
                    bool isVistaOrLater = (Environment.OSVersion.Version.Major >= 6);

                    // schtask.exe under XP does not allow scheduling of tasks that exceed 23:59

                    if (!isVistaOrLater && !string.IsNullOrEmpty(fcmEndTime))
                    {
                        fcmEndTime = "00" + fcmEndTime;
                    }

                    // The XP branch can prefix the duration with "00" before this point. An hourly
                    // request is then turned into a daily task that repeats every N*60 minutes.
                    // For example, repeatEvery "3" gives /ri 180. With no end time, the duration
                    // "9999:00" keeps it repeating, and ParseDuration later shows that value as
                    // "disabled". A repeatEvery that is not a number throws here, which the catch
                    // below turns into rc -1.
                    if ("hourly" == period.ToLowerInvariant())
                    {
                        // The repeat interval is given in minutes. For example, repeatEvery "3"
                        // gives /ri 180, and /sc daily /mo 1 then makes the task repeat inside
                        // each day.
                        repeatInterval = (int.Parse(repeatEvery) * 60).ToString();

                        period = "daily";
                        // SET MO=1
                        repeatEvery = "1";
                        if (string.IsNullOrEmpty(fcmEndTime))
                        {
                            fcmEndTime = "9999:00";
                        }
                    }


                    // SCHTASK COMMON

                    sb.Append("schtasks /create");
                    // /f replaces an existing task with the same name, which is how a Change
                    // request works locally; the action argument is not read in this branch.
                    sb.Append(" /f");
                    if (isVistaOrLater)
                    {
                        // Runs the task with the highest privileges available to the account.
                        sb.Append(" /rl highest");
                    }
                    sb.AppendFormat(" /tn {0}", StringUtils.Quoted(taskName));
                    // The launcher path is already quoted, and EscapeQuoted prepares it for
                    // nesting inside the /tr argument.
                    sb.AppendFormat(" /tr {0}", StringUtils.EscapeQuoted(fcmTaskToRun));

                    // Without runAs the task runs as the SYSTEM account, and no password is
                    // written to any file.
                    if (!runAs) // run as SYSTEM
                    {
                        sb.AppendFormat(" /ru system");
                    }
                    else
                    {
                        // Escaping for batch syntax happens before quoting, so characters in the
                        // name or password are not taken as batch syntax inside
                        // DefineSchedule.cmd.
                        username = StringUtils.BatchEscapeQuoted(username); 
                        pwd = StringUtils.BatchEscapeQuoted(pwd);
                        sb.AppendFormat(" /ru {0}", StringUtils.Quoted(username));
                        sb.AppendFormat(" /rp {0}", StringUtils.Quoted(pwd));
                    }

                    sb.AppendFormat(" /sd {0}", fcmDate);
                    sb.AppendFormat(" /st {0}", fcmStartTime);
                    // The period may already have been rewritten from hourly to daily above.
                    sb.AppendFormat(" /sc {0}", period);
                    if (!string.IsNullOrEmpty(repeatEvery))
                    {
                        sb.AppendFormat(" /mo {0}", repeatEvery);
                    }
                    // repeatInterval is set only by the hourly rewrite, so /ri appears only for
                    // hourly requests.
                    if (!string.IsNullOrEmpty(repeatInterval))
                    {
                        sb.AppendFormat(" /ri {0}", repeatInterval);
                    }
                    if (!string.IsNullOrEmpty(fcmEndTime))
                    {
                        sb.AppendFormat(" /du {0}", fcmEndTime);
                    }
                    // Days and months are passed to schtasks as given, without quotes.
                    if (!string.IsNullOrEmpty(days))
                    {
                        sb.AppendFormat(" /d {0}", days);
                    }

                    if (!string.IsNullOrEmpty(months))
                    {
                        sb.AppendFormat(" /m {0}", months);
                    }

                    sb.AppendLine();
                    // EXIT /B passes the schtasks exit code out of the command file, which becomes
                    // rc.
                    sb.AppendFormat("EXIT /B %ERRORLEVEL%");
                    sb.AppendLine();
                    string cmdfile = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, "DefineSchedule.cmd");
                    string workingDir = Folders.FmSnapinSchedulerCmdsFolder;
                    string cmdlines = sb.ToString();
                    // The traced command has the /rp value masked by FilterPwd.
                    Tm.TraceInformation(Tm.TraceFm, "schtask cmd: {0}", FilterPwd(cmdlines));
                    // rc is the exit code of DefineSchedule.cmd, and msgBuffer receives the
                    // standard error text.
                    rc = ExecuteScript(cmdlines, cmdfile, workingDir, ref msgBuffer);

                    if (runAs)
                    {
                        // DefineSchedule.cmd holds the /rp password in plain text when runAs is
                        // set, so it is deleted once schtasks has run.
                        File.Delete(cmdfile);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while writing files or building the command in the local branch
                    // returns -1, and msgBuffer keeps the caller's value.
                    Tm.TraceException(Tm.TraceFm, ex);
                    rc = -1;
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }

        /// <summary>
        /// Masks the text between "/rp " and "/sd " and relies on /sd following /rp, as
        /// CreateSchedule builds the command. For example, '/rp "secret" /sd X' becomes '/rp ******
        /// /sd X'. A command without "/rp " is returned unchanged, and exceptions are traced and
        /// the input returned.
        /// </summary>
        private string FilterPwd(string command)
        {
            string filteredCmd = command;

            try
            {
                int index = command.IndexOf("/rp ");
                if (-1 != index)
                {
                    int endOfCmdIndex = command.IndexOf("/sd ");
                    // The section starts after the four characters of "/rp " and runs up to "/sd
                    // ", so it includes the space before /sd; the replacement text ends in a space
                    // to keep the two switches apart.
                    string pwdsection = command.Substring(index + 4, endOfCmdIndex - index - 4);
                    filteredCmd = command.Replace(pwdsection, "****** ");
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);

            }

            return filteredCmd;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a PowerShell single-quoted
        /// literal; for example "Bob's task" becomes "Bob''s task". Null stays null, which
        /// string.Format then writes as an empty string.
        /// </summary>
        private static string EscapePsLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Remote: asks the target machine for its file name through Get-FcmMmcPrivateInfo. Local:
        /// trims the name, replaces spaces with underscores and adds ".cmd" in the commands folder.
        /// A null taskName throws in the local branch.
        /// </summary>
        public string GetCmdFilename(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                // Doubled braces in the format string produce a literal PowerShell hashtable, for
                // example @{'PiParamTaskName'='My task'}.
                string param = string.Format("@{{'{0}'='{1}'}}", "PiParamTaskName", EscapePsLiteral(taskName));
                string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiGetFcmMmcScheduleCmdFilename", param);
                results = PerformOperation(this.Computer, script);
            }
            else
            {
                results = taskName.Trim().Replace(" ", "_");
                results += ".cmd";

                results = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, results);
            }
            return results;
        }

        /// <summary>
        /// The local name reuses GetCmdFilename's base name plus "_Task.cmd", so the launcher and
        /// body files always share one stem.
        /// </summary>
        public string GetTaskCmdFilename(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                string param = string.Format("@{{'{0}'='{1}'}}", "PiParamTaskName", EscapePsLiteral(taskName));
                string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiGetFcmMmcScheduleTaskCmdFilename", param);
                results = PerformOperation(this.Computer, script);
            }
            else
            {
                results = Path.GetFileNameWithoutExtension(GetCmdFilename(taskName));
                results += "_Task.cmd";
                results = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, results);
            }

            return results;
        }

        /// <summary>
        /// Same as GetTaskCmdFilename with the "_Task.ps1" suffix; this file only exists for tasks
        /// created with asPowerShell.
        /// </summary>
        public string GetTaskPsFilename(string taskName)
        {
            string results = null;

            if (this.Computer != null)
            {
                string param = string.Format("@{{'{0}'='{1}'}}", "PiParamTaskName", EscapePsLiteral(taskName));
                string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiGetFcmMmcScheduleTaskPsFilename", param);
                results = PerformOperation(this.Computer, script);
            }
            else
            {
                results = Path.GetFileNameWithoutExtension(GetCmdFilename(taskName));
                results += "_Task.ps1";
                results = Files.PathCombine(Folders.FmSnapinSchedulerCmdsFolder, results);
            }
            return results;
        }

        /// <summary>
        /// Removes the three per-task files created by CreateSchedule; it does not remove the
        /// Windows task itself, which DeleteSchedule does. Failures are traced and not reported.
        /// </summary>
        public void DeleteScheduleFiles(string taskName)
        {
            try
            {
                if (this.Computer != null)
                {
                    string param = string.Format("@{{'{0}'='{1}'}}", "PiParamTaskName", EscapePsLiteral(taskName));
                    string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiDeleteScheduleFiles", param);
                    PerformOperation(Computer, script);
                }
                else
                {
                    string filename = GetCmdFilename(taskName);
                    File.Delete(filename);
                    string taskcmdfilename = GetTaskCmdFilename(taskName);
                    File.Delete(taskcmdfilename);
                    string taskpsfilename = GetTaskPsFilename(taskName);
                    // The .ps1 file exists only for PowerShell task bodies, so its existence is
                    // checked first.
                    if (File.Exists(taskpsfilename))
                    {
                        File.Delete(taskpsfilename);
                    }
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

        }

        /// <summary>
        /// Removes every history entry whose Name matches the task, ignoring case and surrounding
        /// spaces. A history file without a ScheduleHistoryItems element or an Item without a Name
        /// attribute throws, which is traced, and the file is then left unsaved.
        /// </summary>
        public void DeleteScheduleActivityEntries(string taskName)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (this.Computer != null)
                {
                    string param = string.Format("@{{'{0}'='{1}'}}", "PiParamTaskName", EscapePsLiteral(taskName));
                    string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiDeleteScheduleActivityEntries", param);
                    PerformOperation(Computer, script);
                }
                else
                {
                    // History lives in Folders.FmSnapinSchedulerFolder, not in the commands
                    // folder; a missing file means there is nothing to delete.
                    string filename = Files.PathCombine(Folders.FmSnapinSchedulerFolder, "ScheduledTaskHistory.xml");
                    if (File.Exists(filename))
                    {
                        XElement root = XElement.Load(filename);
                        // The query is lazy, so it is copied to an array below before any element
                        // is removed; removing nodes while it was still being enumerated would
                        // disturb the walk over the tree.
                        var schedulehistoryitems = from el in root.Element("ScheduleHistoryItems").Descendants("Item")
                                                   where ScheduleNameEquals(taskName, el.Attribute("Name").Value) == true
                                                   select el;

                        // must copy before you can delete during enumeration
                        XElement[] ary = schedulehistoryitems.ToArray(); 
                        for (int i = 0; i < ary.Length; i++)
                        {
                            ary[i].Remove();
                            ary[i] = null;
                        }

                        // The whole document is written back, even when no entry matched.
                        root.Save(filename);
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
        /// Compares after trimming and invariant lower-casing, so " Backup " matches "backup"; a
        /// null argument throws.
        /// </summary>
        bool ScheduleNameEquals(string scheduleName,string candidate)
        {
            string one = scheduleName.Trim().ToLowerInvariant(); 
            string two = candidate.Trim().ToLowerInvariant();
            bool equals = one.Equals(two);
            return equals;
        }

        /// <summary>
        /// Splits the verbose CSV output into lines and keeps only rows that contain the
        /// commands-folder fragment below and have exactly 28 fields. It then maps each column to a
        /// ScheduleItem and attaches the matching trigger XML from the /xml dump.
        /// </summary>
        ScheduleItemList ParseScheduleInfoXML(string results, string xmlresults)
        {
            ScheduleItemList siList = new ScheduleItemList();
            // Lines are split on "\n" only, so each keeps a trailing "\r"; ParseLine trims it from
            // the last field.
            Regex r2 = new Regex("\n");
            string[] lines = r2.Split(results);
            string[] items = null;

            // Built once for all rows; a duplicate task name in the XML dump throws here, outside
            // the per-row try, and that makes GetSchedules return null.
            Dictionary<string, string> triggerXMLDictionary = GetTriggerXML(xmlresults);
            foreach (string line in lines)
            {

                // Only tasks whose row mentions this folder fragment, such as those whose action
                // points into it, are listed; other tasks on the machine and the CSV header are
                // skipped.
                if (line.ToLower().Contains("flashcopymanager\\scheduledtasks\\cmds"))
                {
                    items = ParseLine(line);
                    // Rows with any other field count are dropped without a trace.
                    if (items.Length == 28)
                    {
                        try
                        {
                            // Initializers run in order, so Days is computed from the original
                            // items[18] before GetValueFromScheduleFieldW2008, run for
                            // RepeatEvery, can rewrite items[18].
                            ScheduleItem si = new ScheduleItem
                            {
                                HostName = CleanText(items[0]),
                                TaskName = CleanText(items[1]),
                                NextRunTime = CleanText(items[2]),
                                Status = CleanText(items[3]),
                                LogonMode = CleanText(items[4]),
                                LastRunTime = CleanText(items[5]),
                                LastResult = CleanText(items[6]),
                                Author = CleanText(items[7]),
                                TaskToRun = CleanText(items[8]),
                                StartIn = CleanText(items[9]),
                                Comment = CleanText(items[10]),
                                ScheduledTaskState = CleanText(items[11]),
                                IdleTime = CleanText(items[12]),
                                PowerManagement = CleanText(items[13]),
                                RunAsUser = CleanText(items[14]),
                                DeleteTaskIfNotRescheduled = CleanText(items[15]),
                                StopTaskIfRunsXHoursAndXMins = CleanText(items[16]),
                                Schedule = CleanText(items[17]),
                                ScheduleType = GetScheduleType(items[18]),
                                StartTime = CleanText(items[19]),
                                StartDate = CleanText(items[20]),
                                EndDate = CleanText(items[21]),
                                Days = GetDaysValFromScheduleFieldW2008(items),
                                Months = CleanText(items[23]),
                                RepeatEvery = GetValueFromScheduleFieldW2008(items),
                                RepeatUntilTime = CleanText(items[25]),
                                RepeatUntilDuration = ParseDuration(CleanText(items[26])),
                                RepeatStopIfStillRunning = CleanText(items[27])

                            };

                            // Runs again because GetValueFromScheduleFieldW2008 may have rewritten
                            // items[18] to "hourly" for a daily task with a repeat interval, and
                            // that rewritten value must be classified again.
                            si.ScheduleType = GetScheduleType(items[18]);

                            Tm.TraceInformation(Tm.TraceFm, "Add XML for task {0}", items[1].Trim().ToLower());
                            // The lookup key is the raw CSV task name trimmed and lower-cased, not
                            // the CleanText value, matching the form GetTriggerXML uses for its
                            // keys.
                            if (triggerXMLDictionary.ContainsKey(items[1].Trim().ToLower()))
                            {
                                si.TriggerXML = triggerXMLDictionary[items[1].Trim().ToLower()];
                            }


                            siList.Add(si);
                        }
                        catch (Exception ex)
                        {
                            // A failure on one row is traced and that row skipped, so the other
                            // rows are still returned.
                            Tm.TraceException(Tm.TraceFm, ex);
                        }

                    }
                }
            }
            return siList;
        }

        /// <summary>
        /// Any duration containing "9999", such as the "9999:00" that CreateSchedule uses for
        /// open-ended hourly tasks, is shown as "disabled"; other values pass through.
        /// </summary>
        string ParseDuration(string durationHrs)
        {
            if (!String.IsNullOrEmpty(durationHrs) && durationHrs.IndexOf("9999") >= 0)
            {
                durationHrs = "disabled";
            }

            return durationHrs;
        }

        /// <summary>
        /// Turns the localized schedule-type text from schtasks into one of "hourly", "daily",
        /// "weekly" or "monthly", or an empty string with trace lines when none match. A null input
        /// throws.
        /// </summary>
        string GetScheduleType(string translatedInput)
        {
            string scheduleType = string.Empty;

            string input = translatedInput.Trim().ToLowerInvariant();
            string hourly = FmString.Hourly.Trim().ToLowerInvariant();
            string daily = FmString.Daily.Trim().ToLowerInvariant();
            string weekly = FmString.Weekly.Trim().ToLowerInvariant();
            string monthly = FmString.Monthly.Trim().ToLowerInvariant();
            // The UI language decides whether hourly is matched against the localized FmString
            // text or the English word.
            string uiLanguage = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();

            // because WIndows translates this differently for these languages

            if (uiLanguage.Equals("esp") || uiLanguage.Equals("ita") || uiLanguage.Equals("ptb") || uiLanguage.Equals("fra") || uiLanguage.Equals("jpn") || uiLanguage.Equals("chs")  || uiLanguage.Equals("cht") )
            {
                hourly = "hourly";
            }

            // Hourly is matched with Contains, so any text containing the hourly word counts; the
            // other three types must match exactly after trimming and lower-casing.
            if (input.Contains(hourly))
            {
                scheduleType = "hourly";
            }
            else if (input.Equals(daily))
            {
                scheduleType = "daily";
            }
            else if (input.Equals(weekly))
            {
                scheduleType = "weekly";
            }
            else if (input.Equals(monthly))
            {
                scheduleType = "monthly";
            }
            else
            {
                // not sure what "until" happens here so we log it and figure it out from the logs.
                Tm.TraceInformation(Tm.TraceFm, "Invalid schedule type: {0}", translatedInput);
                Tm.TraceInformation(Tm.TraceFm, "Hourly: {0}", hourly);
                Tm.TraceInformation(Tm.TraceFm, "Daily: {0}", daily);
                Tm.TraceInformation(Tm.TraceFm, "Weekly: {0}", weekly);
                Tm.TraceInformation(Tm.TraceFm, "Monthly: {0}", monthly);
            }


            return scheduleType;
        }

        /// <summary>
        /// Builds the repeat text shown for a schedule. On major version 6 or later it is built
        /// from the parsed fields: hourly formats RepeatEvery, daily uses Days, weekly joins Days
        /// and Months, and monthly decodes TriggerXML. On older versions it is the raw Schedule
        /// column for any known type. An unknown type returns null, and a null ScheduleType throws.
        /// </summary>
        public string GetRepeatValueString(ScheduleItem schedule)
        {
            string r = null;
            bool isVistaOrLater = (Environment.OSVersion.Version.Major >= 6);

            if (isVistaOrLater)
            {
                string scheduleTypeX = schedule.ScheduleType.Trim().ToLowerInvariant();

                if (scheduleTypeX.Contains("hourly"))
                {
                    r = string.Format(FmString.EveryNumberOfHours, schedule.RepeatEvery);
                }
                else if (scheduleTypeX.Equals("daily"))
                {
                    r = schedule.Days;
                }
                else if (scheduleTypeX.Equals("weekly"))
                {
                    // For weekly items, the weekdays and the Months column are joined with a comma
                    // and a space.
                    r = schedule.Days + ", " + schedule.Months;
                }
                else if (scheduleTypeX.Equals("monthly"))
                {
                    // Monthly text comes only from the trigger XML; an item without it gets an
                    // empty string.
                    r = GetRepeatString(schedule.TriggerXML);
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Invalid schedule type: {0}, {1}", schedule.TaskName, scheduleTypeX);
                }

            }
            else
            {
                string scheduleTypeX = schedule.ScheduleType.Trim().ToLowerInvariant();

                // Before major version 6, the schtasks Schedule column is shown as it is.
                if (scheduleTypeX.Contains("hourly") || scheduleTypeX.Equals("daily") || scheduleTypeX.Equals("weekly") || scheduleTypeX.Equals("monthly"))
                {
                    r = schedule.Schedule;
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Invalid schedule type: {0}, {1}", schedule.TaskName, scheduleTypeX);

                }

            }

            return r;
        }

        /// <summary>
        /// Returns the days part of a row's schedule, read from column 22. Hourly, daily and weekly
        /// rows return that column as it is. For monthly rows a value with spaces gives its last
        /// word, and a lone number gives itself only when it is below 32. A non-numeric single word
        /// makes int.Parse throw, which is traced and returns an empty string.
        /// </summary>
        string GetDaysValFromScheduleFieldW2008(string[] schedItems)
        {
            string stringVal = string.Empty;
            string sType = GetScheduleType(schedItems[18]);
            string item = null;
            try
            {
                string sTypeX = sType.Trim().ToLowerInvariant();
                item = schedItems[22];

                if (sTypeX.Equals("hourly") || sTypeX.Equals("daily") || sTypeX.Equals("weekly"))
                {
                    stringVal = item;
                }
                else if (sTypeX.Equals("monthly"))
                {
                    string[] parts = item.Split(' ');
                    // For example, "x y z" gives "z", "15" gives "15", and "32" gives an empty
                    // string; GetValueFromScheduleFieldW2008 turns that 32 into "Lastday".
                    stringVal = (parts.Length > 1) ? parts.Last() : int.Parse(item) < 32 ? item : string.Empty;
                }
                else if (!string.IsNullOrEmpty(sTypeX))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Invalid schedule type: {0}", sTypeX);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return stringVal;
        }
        /// <summary>
        /// Returns the repeat-every value of a row, reading a different column per schedule type.
        /// It may also rewrite schedItems[18] to "hourly", which ParseScheduleInfoXML depends on.
        /// Exceptions are traced and give an empty string.
        /// </summary>
        string GetValueFromScheduleFieldW2008(string[] schedItems)
        {
            string stringVal = string.Empty;
            string repeatPrefix = null;
            string sType = GetScheduleType(schedItems[18]);
            string str = null;
            try
            {
                string sTypeX = sType.Trim().ToLowerInvariant();
                if (sTypeX.Contains("hourly"))
                {
                    str = schedItems[24];
                    // Only the first five characters of the repeat column are searched for a
                    // number, and the fallback argument is "1"; a value shorter than five
                    // characters makes Substring throw, which gives an empty result.
                    repeatPrefix = str.Substring(0, 5);
                    stringVal = StringUtils.ExtractNumber(repeatPrefix, "1");
                }
                else if (sTypeX.Equals("daily"))
                {
                    // A daily row with no number in the repeat column takes its interval from the
                    // days column; otherwise it is really a repeating task and is handled like an
                    // hourly one.
                    if (string.IsNullOrWhiteSpace(Valmebex.Common.StringUtils.ExtractNumber(schedItems[24], "")))
                    {
                        str = schedItems[22];
                        stringVal = StringUtils.ExtractNumber(str, "1");
                    }
                    else // when you convert a hourly schedule to a daily with an end time <= 24hrs you get a hourly schedule item; so handle this.
                    {
                        str = schedItems[24];
                        repeatPrefix = str.Substring(0, 5);
                        stringVal = StringUtils.ExtractNumber(repeatPrefix, "1");
                        // Changing the shared array makes the second GetScheduleType call in
                        // ParseScheduleInfoXML report this row as hourly.
                        schedItems[18] = "hourly";
                    }
                }
                else if (sTypeX.Equals("weekly"))
                {
                    // Weekly rows take the interval from column 23.
                    str = schedItems[23];
                    stringVal = StringUtils.ExtractNumber(str, "1");

                }
                else if (sTypeX.Equals("monthly"))

                {
                    str = schedItems[22];
                    string[] parts = str.Split(' ');

                    // For monthly rows, every word but the last is kept, so "x y z" gives "x y",
                    // the counterpart of the last word kept for Days. A lone 32 gives "Lastday",
                    // any other lone number gives empty, and a non-number throws.
                    stringVal = (parts.Length > 1) ? String.Join(" ", parts.ToList().GetRange(0, parts.Length - 1)) : int.Parse(str) == 32 ? "Lastday" : string.Empty;
                }
                else if (!string.IsNullOrEmpty(sTypeX))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Invalid schedule type: {0}", sTypeX);
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return stringVal;
        }

        /// <summary>
        /// Splits one CSV row on quote-comma boundaries. For '"A","B","C"' the first two passes cut
        /// '"A"' and '"B"' and unquote them, leaving ',"C"'. The last pass finds no '",', so it
        /// adds '"C"' trimmed but still quoted, and CleanText later handles that field. Exceptions
        /// are traced and the fields found so far are returned.
        /// </summary>
        string[] ParseLine(string line)
        {
            var elements = new List<string>();
            bool done = false;
            int index;
            int endQuoteIndex;
            int chunkSize = 0;
            string element = null;

            try
            {

                while (!done)
                {
                    // Each pass starts at the next opening quote, which skips the comma left over
                    // from the previous field.
                    index = line.IndexOf('"');
                    if (-1 == index)
                    {
                        done = true;
                    }
                    else
                    {
                        // The search for the closing quote-comma starts at the beginning of the
                        // remaining text, not after the opening quote.
                        endQuoteIndex = line.IndexOf("\",");
                        if (-1 == endQuoteIndex)
                        {
                            element = line.Substring(index).Trim();
                            elements.Add(element);
                            line = string.Empty;
                        }
                        else
                        {
                            // The chunk runs from the opening quote through the closing quote,
                            // without the comma.
                            chunkSize = endQuoteIndex - index + 1;
                            element = line.Substring(index, chunkSize);
                            elements.Add(StringUtils.UnQuote(element));
                            line = line.Substring(index + chunkSize);
                            // A remainder of only whitespace ends the loop, so a row ending in
                            // '",' does not add an empty field.
                            if (line.Trim().Length == 0)
                            {
                                done = true;
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }


            return elements.ToArray();
        }

        /// <summary>
        /// Passes non-empty text through StringUtils.UnQuote twice and then drops one leading
        /// backslash, so task names such as "\Backup" come out as "Backup". Null or empty input
        /// returns an empty string, and exceptions return what was built so far.
        /// </summary>
        string CleanText(string text)
        {
            string results = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    results = StringUtils.UnQuote(text);
                    if (!string.IsNullOrEmpty(results))
                    {
                        results = StringUtils.UnQuote(results);
                    }

                    if (!string.IsNullOrEmpty(results) && results[0] == '\\')
                    {
                        results = results.Substring(1);
                    }

                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);

            }

            return results;
        }

        /// <summary>
        /// Writes the text to a .cmd file with Encoding.Default, runs it and returns its standard
        /// output. If the write fails, nothing runs and empty is returned.
        /// </summary>
        private string ExecuteScript(string text, string fullPath, string workingDir)
        {
            Tm.TraceEnter(Tm.TraceFm);

            string output = string.Empty;

            try
            {
                // FileMode.Create truncates an existing file of the same name, so each call
                // replaces the previous command file completely.
                using (FileStream fs = new FileStream(fullPath, FileMode.Create))
                {
                    using (StreamWriter cmdfileStream = new StreamWriter(fs, Encoding.Default))
                    {
                        // WriteLine adds a final line break, so the last command line in the file
                        // is terminated.
                        cmdfileStream.WriteLine(text);
                    }
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                Tm.TraceReturn(Tm.TraceFm);
                return output;
            }


            // Runs the file only if it exists after the write; otherwise the empty output is
            // returned.
            if (File.Exists(fullPath))
            {
                WinCommand wc = new WinCommand();
                wc.Cmd = fullPath;
                wc.WorkingDir = workingDir;
                wc.Execute();
                output = wc.Output;
                Tm.TraceInformation(Tm.TraceFm, "output {0} error {1} exitcode {2}", wc.Output, wc.Errors, wc.ExitCode);
            }


            Tm.TraceReturn(Tm.TraceFm);
            return output;
        }

        /// <summary>
        /// Same as ExecuteScript, but returns the exit code and puts stderr in msgBuffer. Returns
        /// -1 when the file cannot be written or does not exist.
        /// </summary>
        int ExecuteScript(string text, string fullPath, string workingDir, ref string msgBuffer)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int exitCode = -1;

            try
            {
                using (FileStream fs = new FileStream(fullPath, FileMode.Create))
                {
                    using (StreamWriter cmdfileStream = new StreamWriter(fs, Encoding.Default))
                    {
                        cmdfileStream.WriteLine(text);
                    }
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                Tm.TraceReturn(Tm.TraceFm);
                return exitCode;
            }


            if (File.Exists(fullPath))
            {
                WinCommand wc = new WinCommand();
                wc.Cmd = fullPath;
                wc.WorkingDir = workingDir;
                wc.Execute();
                exitCode = wc.ExitCode;
                // msgBuffer is overwritten only when the command runs; when the write fails it
                // keeps the caller's value.
                msgBuffer = string.Copy(wc.Errors);
                // Output and errors are masked with FilterPwd before tracing, since schtasks
                // output may echo the /rp argument.
                Tm.TraceInformation(Tm.TraceFm, "output {0} error {1} exitcode {2}", FilterPwd(wc.Output), FilterPwd(wc.Errors), wc.ExitCode);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return exitCode;
        }

        /// <summary>
        /// Returns run-history entries for the named tasks, matched without regard to letter case.
        /// The remote branch gets them from a cmdlet. The local branch reads
        /// ScheduledTaskHistory.xml and, when that cannot be read or parsed, returns a single error
        /// entry whose Description holds the reason. A missing local file returns an empty list.
        /// </summary>
        public List<SchTasksResults> GetListActivitiesForSchedules(List<string> nameList) 
        {
            List<SchTasksResults> list = new List<SchTasksResults>();

            if (this.Computer != null)
            {
                List<string> args = new List<string>();
                foreach (string name in nameList)
                {
                    // Each name becomes an escaped single-quoted literal, and the comma join below
                    // makes a PowerShell array, for example 'a','b'.
                    string arg = string.Format("'{0}'", EscapePsLiteral(name));
                    args.Add(arg);
                }
                string arglist = string.Join(",", args);
                string script = string.Format("Get-FcmMmcScheduledActivity -TaskNameList {0}", arglist);
                PSCredential credential = Computer == null ? null : Computer.Credential;
                List<string> computerNames = (Computer == null) ? null : new List<string> { Computer.Name };
                PoSh poSh = new PoSh();
                var results = poSh.GetPowerShellResults(false, false, false, true, script, computerNames, credential);
                this.Errors = results.Item2; // as well as the error object propery
                List<SchTasksResults> scheduleTaskList = _ps.GetBaseObjectList<SchTasksResults>(results.Item1);
                if (scheduleTaskList != null)
                {
                    list.AddRange(scheduleTaskList);
                }
            }
            else
            {
                try
                {
                    string filename = Files.PathCombine(Folders.FmSnapinSchedulerFolder, "ScheduledTaskHistory.xml");
                    if (!File.Exists(filename))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "{0} does not exist", filename);
                    }
                    else
                    {
                        try
                        {
                            XElement root = XElement.Load(filename);
                            var schedulehistoryitems = from el in root.Element("ScheduleHistoryItems").Descendants("Item")
                                            where NameIsInList(nameList, el.Attribute("Name").Value) == true
                                            select el;

                            // The query runs here, inside the inner try, so a missing attribute or
                            // an unparsable time, number or date lands in the inner catch.
                            list = (from el in schedulehistoryitems
                                    select new SchTasksResults
                                    {
                                        Command = el.Attribute("Command").Value,
                                        Description = el.Attribute("Description").Value,
                                        ExecutionTime = TimeSpan.Parse(el.Attribute("ExecutionTime").Value),
                                        Name = el.Attribute("Name").Value,
                                        RC = int.Parse(el.Attribute("RC").Value),
                                        TimeStamp =
                                        DateTime.Parse(el.Attribute("TimeStamp").Value),
                                        ResultsFilename = el.Attribute("ResultsFilename").Value,
                                    }).ToList();
                        }
                        catch (Exception ex)
                        {
                            // The error text replaces the two-character sequence backslash-n with
                            // a space.
                            string reason = string.Format(FmString.ErrorFileCouldNotBeRead, filename, ex.Message);
                            // Varying support for pasting down linefeeds into parsed text so filter again
                            reason = reason.Replace("\\n", " ");

                            // The error entry uses RC -1 and the current time, so it shows in the
                            // same list the caller would have displayed.
                            var err = new SchTasksResults { Name = FmString.Error, Command = string.Empty, Description = reason, ExecutionTime = new TimeSpan(), RC = -1, ResultsFilename = string.Empty,  TimeStamp = DateTime.Now };

                            list = new List<SchTasksResults> { err };
                        }
                    }

                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }


            }

            return list;

        }

        /// <summary>
        /// Deletes specific history entries, each identified by name, time stamp, execution time
        /// and results file name together.
        /// </summary>
        public void DeleteScheduleActivity(List<SchTasksResults> schedTasks)
        {
            if (this.Computer != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (SchTasksResults schedTask in schedTasks)
                {
                    // The time stamp and execution time are formatted with this process's current
                    // culture and must match what the target machine compares against.
                    string param = string.Format("@{{'{0}'='{1}';'{2}'='{3}';'{4}'='{5}';'{6}'='{7}'}}",
                        "PiParamTaskName", EscapePsLiteral(schedTask.Name),
                        "PiParamTaskTimeStamp", schedTask.TimeStamp.ToString(),
                        "PiParamTaskExecutionTime", schedTask.ExecutionTime.ToString(),
                        "PiParamTaskResultsFileName", EscapePsLiteral(schedTask.ResultsFilename));
                    // All deletions go to the target machine as one script, one statement per
                    // entry, in a single PerformOperation call.
                    sb.AppendFormat("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1};\n", "PiDeleteScheduleActivity", param);
                }
                PerformOperation(Computer, sb.ToString());
            }
            else
            {
                try
                {
                    XmlUtils xml = new XmlUtils();
                    // The loop is inside the try, so a failure on one entry stops the remaining
                    // deletions; the failure is only traced.
                    foreach (var schedTask in schedTasks)
                    {
                        xml.DeleteScheduledTaskHistoryItem(schedTask.Name, schedTask.TimeStamp, schedTask.ExecutionTime, schedTask.ResultsFilename);
                    }

                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }


            }


        }

        /// <summary>
        /// Matches with invariant lower-casing but, unlike ScheduleNameEquals, without trimming; a
        /// null entry in the list throws.
        /// </summary>
        private bool NameIsInList(List<string> nameList, string taskName)
        {
            bool isInList = false;
            foreach (string name in nameList)
            {
                if (name.ToLowerInvariant().Equals(taskName.ToLowerInvariant()))
                {
                    isInList = true;
                    break;
                }
            }

            return isInList;
        }

        /// <summary>
        /// Appends the fixed start of a scheduled PowerShell script and returns the same builder
        /// for chaining. Pair it with GetScheduledPsScriptFooter, which reads the $error list that
        /// this header clears.
        /// </summary>
        public StringBuilder GetScheduledPsScriptHeader(StringBuilder sb)
        {
            sb.AppendFormat("# {0}{1}", FmString.ImportPowerShellModules, Environment.NewLine);
            // The script finds the install folder from a registry value under HKLM when the task
            // runs, not when the script is built.
            sb.AppendLine(@"$fcmPath = (get-itemproperty -path 'HKLM:\SOFTWARE\IBM\flashcopymanager\currentversion\mmc').path");
            // Every fmmodule*.dll in that folder is imported as a PowerShell module.
            sb.AppendLine(@"dir $fcmPath fmmodule*.dll | select -expand fullname | import-module");
            // Clearing $error here means the footer sees only errors raised by the user's
            // commands.
            sb.AppendLine(@"$error.clear()");
            sb.AppendLine();
            sb.AppendFormat("# {0}{1}", FmString.EnterCommandsHere, Environment.NewLine);
            sb.AppendLine();
            return sb;
        }
        /// <summary>
        /// Appends code that turns the newest PowerShell error into the script's exit code; a
        /// script with no errors exits with 0.
        /// </summary>
        public StringBuilder GetScheduledPsScriptFooter(StringBuilder sb)
        {

            sb.AppendLine();
            sb.AppendFormat("# {0}{1}", FmString.ReturnErrorInformationToCaller, Environment.NewLine);
            sb.AppendLine(@"$exitCode = 0");
            sb.AppendLine(@"if ($error.count -gt 0)");
            sb.AppendLine(@"{");
            // $error[0] is the most recent error, and the part of its FullyQualifiedErrorId before
            // the first comma is the candidate exit code.
            sb.AppendLine(@"  $exitCode = $error[0].FullyQualifiedErrorId.Split(',')[0]");
            // The try/catch sets -1 only when the parse call itself throws.
            sb.AppendLine(@"  try {[int]::TryParse($exitcode, [ref]$exitCode)}catch{$exitCode = -1}");
            sb.AppendLine(@"}");
            sb.AppendLine(@"exit $exitCode");

            return sb;
        }

        /// <summary>
        /// Appends the start of a command-line script for the given workload. The remote branch
        /// asks the target machine for the header text and appends its first output object. The
        /// local branch changes into the workload's folder with pushd, and workloads without a case
        /// add nothing.
        /// </summary>
        public async Task<StringBuilder> GetScheduleCliScriptHeader(StringBuilder sb, DataWorkLoadType workload)
        {
            if (this.Computer != null)
            {
                string script = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters @{{'{1}'='{2}'}};\n", "PiGetCliScriptHeader", "PiParamWorkload", workload.ToString());
                PSCredential credential = Computer == null ? null : Computer.Credential;
                List<string> computerNames = (Computer == null) ? null : new List<string> { Computer.Name };
                PoSh poSh = new PoSh();
                // Only the remote branch awaits anything; the local branch completes without an
                // await.
                var results = await poSh.GetPowerShellResultsAsync(false, false, false, true, script, computerNames, credential);
                this.Errors = results.Item2; // keep the error information
                if (results.Item1.Count > 0)
                { 
                    sb.AppendLine(results.Item1[0].ToString());
                }

            }
            else
            {
                switch (workload)
                {
                    case DataWorkLoadType.ExchangeServer:
                        sb.AppendFormat("pushd {0}{1}", Valmebex.Common.StringUtils.Quoted(Folders.DpExchangeFolder),Environment.NewLine);
                        break;
                    case DataWorkLoadType.SqlServer:
                        sb.AppendFormat("pushd {0}{1}", Valmebex.Common.StringUtils.Quoted(Folders.DpSqlFolder), Environment.NewLine);
                        break;
                    case DataWorkLoadType.Hyperv:
                        sb.AppendFormat("pushd {0}{1}", Valmebex.Common.StringUtils.Quoted(Folders.FmSnapinFolder), Environment.NewLine);
                        break;
                }

            }
            return sb;

        }

        /// <summary>
        /// Splits the schtasks /xml dump into one XML string per task, keyed by the text of the XML
        /// comment before each task, trimmed and lower-cased. Lines after the comment are appended
        /// without line breaks up to and including the line containing &lt;/Task&gt;.
        /// </summary>
        Dictionary<string, string> GetTriggerXML(string xmlBuffer)
        {
            Regex r2 = new Regex("\n");
            string triggersPattern = @"<!--(.+)-->";
            Dictionary<string, string> triggersDictionary = new Dictionary<string, string>();
            string[] lines = r2.Split(xmlBuffer);
            bool collect = false;
            string taskname = null;
            StringBuilder sb = new StringBuilder();

            foreach (string line in lines)
            {
                // The collect test runs before the comment test, so the comment line itself is
                // never stored and collecting starts on the next line.
                if (collect)
                {
                    sb.Append(line);
                }
                Match m = Regex.Match(line, triggersPattern, RegexOptions.IgnoreCase);

                if (m.Success)
                {
                    taskname = m.Groups[1].Value;

                    collect = true;
                }

                if (collect)
                {
                    m = Regex.Match(line, @"</Task>", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        collect = false;
                        // Dictionary.Add throws on a repeated task name, and this method has no
                        // catch.
                        triggersDictionary.Add(taskname.Trim().ToLower(), sb.ToString().ToString());
                        sb.Clear();
                        Tm.TraceInformation(Tm.TraceFm, "Add task: {0} ", taskname.Trim().ToLower());
                    }
                }
            }
            return triggersDictionary;
        }

        /// <summary>
        /// Turns a task's trigger XML into localized monthly repeat text. Only monthly calendar
        /// triggers by day of month or by weekday of month give text; by-day and by-week triggers,
        /// other trigger types, and XML that fails to parse give an empty string. Parse failures
        /// are traced.
        /// </summary>
        string GetRepeatString(string triggerXML)
        {
            Tm.TraceInformation(Tm.TraceFm, "{0} Enters: triggerXML {1} ", "GetRepeatString()", triggerXML);
            if (String.IsNullOrEmpty(triggerXML))
            {
                return string.Empty;
            }
            string repeatString = string.Empty;
            try
            {

                XDocument doc = XDocument.Parse(triggerXML);
                // Child elements are looked up in the root's namespace, so the dump's default
                // namespace must be carried into each name.
                XNamespace ns = doc.Root.Name.Namespace;
                foreach (XElement el in doc.Root.Elements())
                {
                    // The element name is compared after lower-casing, so any letter case of
                    // Triggers matches.
                    if (string.Compare(el.Name.LocalName.ToLower(), "triggers") == 0)
                    {

                        // Only the first CalendarTrigger under Triggers is read.
                        XElement e = el.Element(ns + "CalendarTrigger");
                        if (e != null)
                        {
                            XElement byDay = e.Element(ns + "ScheduleByDay");
                            if (byDay == null)
                            {
                                XElement byWeek = e.Element(ns + "ScheduleByWeek");
                                if (byWeek == null)
                                {
                                    XElement byMonth = e.Element(ns + "ScheduleByMonth");
                                    if (byMonth != null)
                                    {
                                        string l;
                                        string days = string.Empty;
                                        List<string> monthsList = new List<string>();
                                        XElement mDays = byMonth.Element(ns + "DaysOfMonth");
                                        if (mDays != null)
                                        {
                                            XElement ee = mDays.Element(ns + "Day");
                                            if (ee != null)
                                            {
                                                // Only the first Day element is used, so a trigger
                                                // with several days shows just one.
                                                days = ee.Value;
                                            }
                                        }
                                        mDays = byMonth.Element(ns + "Months");
                                        if (mDays != null)
                                        {
                                            foreach (XElement month in mDays.Elements())
                                            {
                                                // Month names found in monthDict are shown
                                                // localized, and others are shown as they are.
                                                if (monthDict.TryGetValue(month.Name.LocalName, out l))
                                                {
                                                    monthsList.Add(l);
                                                }
                                                else
                                                {
                                                    monthsList.Add(month.Name.LocalName);
                                                }
                                            }
                                        }

                                        // "Last" in any letter case selects the last-day wording
                                        // instead of a day number.
                                        if (string.Compare(days, "Last", true) == 0)
                                        {
                                            // Zero or twelve months both count as every month. For
                                            // example, day 15 with only January and March uses
                                            // RepeatingEveryMonth5 with "15" and the two localized
                                            // month names joined by a comma.
                                            if (monthsList.Count == 0 || monthsList.Count == 12)
                                                repeatString = string.Format(FmString.RepeatingEveryMonth1);
                                            else
                                                repeatString = string.Format(FmString.RepeatingEveryMonth4, string.Join(",", monthsList));
                                        }
                                        else
                                        {
                                            if (monthsList.Count == 0 || monthsList.Count == 12)
                                                repeatString = string.Format(FmString.RepeatingEveryMonth2, days);
                                            else
                                                repeatString = string.Format(FmString.RepeatingEveryMonth5, days, string.Join(",", monthsList));
                                        }

                                        Tm.TraceInformation(Tm.TraceFm, "{0} ScheduleByMonth: days {1} mList {2}", "GetRepeatString()", days, monthsList.Count());
                                        // Ends the walk over the root's children once text has
                                        // been produced.
                                        break;
                                    }
                                    else
                                    {
                                        // Day-of-week monthly triggers are tried only when there
                                        // is no by-day-of-month trigger.
                                        byMonth = e.Element(ns + "ScheduleByMonthDayOfWeek");
                                        if (byMonth != null)
                                        {
                                            string weeksDicValue;
                                            string weeks = string.Empty;
                                            List<string> monthList = new List<string>();
                                            List<string> weekDayList = new List<string>();
                                            XElement mWeek = byMonth.Element(ns + "Weeks");
                                            if (mWeek != null)
                                            {
                                                // Week values found in repeatDict, such as "1" or
                                                // "Last", become ordinal text; others are shown raw.
                                                if (repeatDict.TryGetValue(mWeek.Value, out weeksDicValue))
                                                {
                                                    weeks = weeksDicValue;
                                                }
                                                else
                                                {
                                                    weeks = mWeek.Value;
                                                }

                                            }
                                            mWeek = byMonth.Element(ns + "Months");
                                            if (mWeek != null)
                                            {
                                                foreach (XElement month in mWeek.Elements())
                                                {
                                                    if (monthDict.TryGetValue(month.Name.LocalName, out weeksDicValue))
                                                    {
                                                        monthList.Add(weeksDicValue);
                                                    }
                                                    else
                                                    {
                                                        monthList.Add(month.Name.LocalName);
                                                    }
                                                }
                                            }
                                            mWeek = byMonth.Element(ns + "DaysOfWeek");
                                            if (mWeek != null)
                                            {
                                                foreach (XElement weekDay in mWeek.Elements())
                                                {
                                                    if (weekdayDict.TryGetValue(weekDay.Name.LocalName, out weeksDicValue))
                                                    {
                                                        weekDayList.Add(weeksDicValue);
                                                    }
                                                    else
                                                    {
                                                        weekDayList.Add(weekDay.Name.LocalName);
                                                    }
                                                }
                                            }
                                            // As with day-of-month triggers, zero or twelve months
                                            // use the every-month wording, RepeatingEveryMonth3;
                                            // otherwise the months are listed with
                                            // RepeatingEveryMonth6.
                                            if (monthList.Count == 0 || monthList.Count == 12)
                                                repeatString = string.Format(FmString.RepeatingEveryMonth3, weeks, string.Join(",", weekDayList));
                                            else
                                                repeatString = string.Format(FmString.RepeatingEveryMonth6, weeks, string.Join(",", weekDayList), string.Join(",", monthList));

                                            Tm.TraceInformation(Tm.TraceFm, "{0} ScheduleByMonthDayOfWeek: weeks {1} mList {2} wList {3}",
                                                "GetRepeatString()", weeks, monthList.Count(), weekDayList.Count());
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // A parse failure is traced, and the result is whatever repeatString held when it
                // happened, usually empty.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceInformation(Tm.TraceFm, "{0} Returns: repeat {1} ", "GetRepeatString()", repeatString);
            return repeatString;
        }
    }
}
