/*
 * Lays out product files under a fresh home, runs the console module's cmdlets in pwsh through
 * Product.Start, and checks the lines they print. Each test takes its own folder from
 * Product.NewHome and fills it through Write. Activity and History build the XML that the activity
 * log and the capacity history files hold. Each test then runs one pwsh command string in which
 * every pipeline prints a line with its own tag, so the asserts can find each result in the
 * combined output.
 */
using System.IO;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The console module's cmdlets (fmmodulemmc.dll) run in pwsh through the start script, on files the test lays out.
    /// </summary>
    public class MmcCmdletTests
    {
        /// <summary>
        /// Creates the parent folders first, because the files go into nested folders of an empty
        /// home and File.WriteAllText throws DirectoryNotFoundException when the folder is missing.
        /// </summary>
        static void Write(string home, string file, string text)
        {
            string path = Path.Combine(home, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Builds one activity element. The timestamp is read as Unix seconds, as the asserts bear
        /// out: 1700000100 falls on 2023-11-14 UTC, inside the 2023-11-13 to 2023-11-16 window,
        /// while 1600000000 falls in 2020 and is filtered out.
        /// </summary>
        static string Activity(long at, string status, string component)
        {
            return $"<activity timestamp=\"{at}\" actionType=\"VSS Backup\" bytes=\"2048\" status=\"{status}\" deduplication=\"0\" compression=\"0\"><components><component>{component}</component></components><text>done</text></activity>";
        }

        /// <summary>
        /// Wraps the given Item elements in the two root elements of a capacity history file; with
        /// no items the list is empty.
        /// </summary>
        static string History(params string[] items)
        {
            return "<ManagedCapacity><ManagedCapacityItems>" + string.Concat(items) + "</ManagedCapacityItems></ManagedCapacity>";
        }

        [Fact]
        public void ActivityCapacityHistoryAndPrivateInfoComeFromTheLaidOutFiles()
        {
            string home = Product.NewHome();
            // One successful backup of db1 inside the queried window and one failed backup of
            // "old" outside it, so both the status mapping and the time filter are checked.
            Write(home, "TDPSql/tdpsql.log.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><activities>" + Activity(1700000100, "Successful", "db1") + Activity(1600000000, "Errors", "old") + "</activities>");
            // Supplies the node name and password access that PiTsmNodeNameInformation reports as
            // "node sqlnode generate".
            Write(home, "TDPSql/dsm.opt", "NODename sqlnode\nPASSWORDAccess generate\n");
            // The VSS binding read by PiGetVssBinding; the component is written in lower case here
            // and comes back upper-cased as DB1.
            Write(home, "TDPSql/tdpsql.cfg", "VSSPOLICY * db1 FULL LOCAL GOLD\n");
            // Two SQL items inside January 2024 and one from 2023 outside the window, whose size 9
            // must not appear.
            Write(home, "FlashCopyManager/ManagedCapacity/ManagedCapacityHistorySql.xml",
                History("<Item Date=\"2024-01-01\" SizeInTb=\"2\" />", "<Item Date=\"2024-01-02\" SizeInTb=\"3\" />", "<Item Date=\"2023-06-01\" SizeInTb=\"9\" />"));
            Write(home, "FlashCopyManager/ManagedCapacity/ManagedCapacityHistoryFs.xml", History("<Item Date=\"2024-01-01\" SizeInTb=\"4\" />"));
            Write(home, "FlashCopyManager/ManagedCapacity/ManagedCapacityHistoryExc.xml", History("<Item Date=\"2024-01-02\" SizeInTb=\"5\" />"));
            // A file that is not a licence, so PiCheckLicense has to answer False.
            Write(home, "lic.txt", "not a licence");

            // The -Combine query yields one value per date, and the asserted values are each day's
            // mean: on 2024-01-01, (2+4)/2=3, and on 2024-01-02, (3+5)/2=4.
            var run = Product.Start(home, "pwsh", "-Command",
                "Get-FcmMmcActivity -StartTime 2023-11-13 -EndTime 2023-11-16 | % { 'activity {0} {1} {2}' -f $_.Components, $_.DpType, $_.StatusType };" +
                "Get-FcmMmcManagedCapacityHistory -StartTime 2024-01-01 -EndTime 2024-01-31 | % { 'capacity {0:yyyy-MM-dd} {1} {2}' -f $_.Date, $_.WorkloadType, $_.Value };" +
                "Get-FcmMmcManagedCapacityHistory -StartTime 2024-01-01 -EndTime 2024-01-31 -Combine | % { 'combined {0:yyyy-MM-dd} {1} {2}' -f $_.Date, $_.WorkloadType, $_.Value };" +
                "$o = Get-FcmMmcPrivateInfo PiOemLayer; \"licensed $($o.FcmLicenseInstalled) $($o.DpSqlLicenseInstalled)\";" +
                "$n = Get-FcmMmcPrivateInfo PiTsmNodeNameInformation; \"node $($n.DpSqlNodeName) $($n.DpSqlPasswordAccess)\";" +
                "Get-FcmMmcPrivateInfo PiGetVssBinding @{PiParamWorkload='SQL'} | % { 'vss {0} {1} {2}' -f $_.Component, $_.BackupDestination, $_.Policy };" +
                "'check ' + (Get-FcmMmcPrivateInfo PiCheckLicense @{PiParamLicenseFile=\"$env:VALMEBEX_HOME/lic.txt\"; PiParamHash='00'});" +
                "'props ' + (Get-FcmMmcPrivateInfo PiAppPropertySetting).GetType().Name;" +
                "Get-FcmMmcPrivateInfo PiServiceManager -ErrorVariable err -ErrorAction SilentlyContinue; 'error ' + $err[0].FullyQualifiedErrorId");
            // Carriage returns are removed so every expected line can end in a plain "\n" whatever
            // line endings pwsh writes.
            string output = run.Output.Replace("\r", "");

            // The activity's status "Successful" is reported as Success, and the SQL log's DpType
            // as SqlServer.
            Assert.Contains("activity db1 SqlServer Success\n", output);
            Assert.DoesNotContain("activity old", output);
            // Lines are expected in date order and, within a date, SQL before the file system or
            // Exchange workload.
            Assert.Contains("capacity 2024-01-01 DpSql 2\ncapacity 2024-01-01 FcmFs 4\ncapacity 2024-01-02 DpSql 3\ncapacity 2024-01-02 DpExchange 5\n", output);
            // The 2023 item with size 9 lies outside the window.
            Assert.DoesNotContain(" 9\n", output);
            Assert.Contains("combined 2024-01-01 Combined 3\ncombined 2024-01-02 Combined 4\n", output);
            // No licence files are laid out, so both flags are False.
            Assert.Contains("licensed False False\n", output);
            Assert.Contains("node sqlnode generate\n", output);
            Assert.Contains("vss DB1 LOCAL GOLD\n", output);
            Assert.Contains("check False\n", output);
            Assert.Contains("props PropertiesSettingsXml\n", output);
            // A helper called without the parameters it needs comes back as the cmdlet's own error record.
            Assert.Contains("error GetFcmMmcPrivateInfo,IBM.Taltavel.TSM.Cmdlets.MMC.GetFcmMmcPrivateInfo\n", output);
        }

        /// <summary>
        /// The history file laid out here is compared byte for byte at the end, so the clear
        /// cmdlets are shown to fail before touching it.
        /// </summary>
        [Fact]
        public void ComputerInformationAndClearingHistoryStopAtWindowsOnlyFacilities()
        {
            string home = Product.NewHome();
            string history = History("<Item Date=\"2000-01-01\" SizeInTb=\"2\" />");
            // Dated 2000, far past the 30-day retention, so the item would be removed if clearing
            // went ahead.
            Write(home, "FlashCopyManager/ManagedCapacity/ManagedCapacityHistorySql.xml", history);

            // "+err" appends to the variable instead of replacing it, so the error records of all
            // three cmdlets are collected and printed together.
            var run = Product.Start(home, "pwsh", "-Command",
                "Get-FcmMmcComputerInformation -ErrorVariable +err -ErrorAction SilentlyContinue;" +
                "Clear-FcmMmcManagedCapacityHistory -RetentionDays 30 -ErrorVariable +err -ErrorAction SilentlyContinue;" +
                "Clear-FcmMmcScheduledActivityHistory -ErrorVariable +err -ErrorAction SilentlyContinue;" +
                "$err | % { 'error ' + $_.FullyQualifiedErrorId.Split(',')[0] + ' ' + $_.Exception.GetType().Name }");
            string output = run.Output.Replace("\r", "");

            // .NET on Linux has no Windows services (ServiceController) and no registry.
            Assert.Contains("error Get-FcmMmcComputerInformation PlatformNotSupportedException\n", output);
            Assert.Contains("error Clear-FcmMmcManagedCapacityHistory PlatformNotSupportedException\n", output);
            Assert.Contains("error Clear-FcmMmcScheduledActivityHistory PlatformNotSupportedException\n", output);
            // The file is unchanged, so the failed clear wrote nothing.
            Assert.Equal(history, File.ReadAllText(Path.Combine(home, "FlashCopyManager/ManagedCapacity/ManagedCapacityHistorySql.xml")));
        }

        [Fact]
        public void ScheduleIsCreatedListedRunAndRemovedThroughTheCmdlets()
        {
            string home = Product.NewHome();
            // StartDate is tomorrow, so the task runs only through Start-FcmMmcSchedule;
            // Start-Sleep 10 gives the launched task time to record its activity before it is
            // queried.
            var run = Product.Start(home, "pwsh", "-Command",
                "New-FcmMmcSchedule -TaskName 'Daily SQL' -StartDate (Get-Date).AddDays(1) -StartTime 10:00 -TaskBody 'echo hello' -Period Daily -RepeatEvery 1 -Units Days -Description nightly;" +
                "Get-FcmMmcSchedule | % { 'schedule {0} {1} {2}' -f $_.TaskName, $_.ScheduleType, $_.ScheduledTaskState };" +
                "Start-FcmMmcSchedule -TaskName 'Daily SQL'; Start-Sleep 10;" +
                "Get-FcmMmcScheduledActivity -TaskNameList 'Daily SQL' | % { 'activity {0} {1}' -f $_.Name, $_.RC };" +
                "Remove-FcmMmcSchedule -TaskName 'Daily SQL'; 'left ' + @(Get-FcmMmcSchedule).Count");
            string output = run.Output.Replace("\r", "");

            // -Period Daily comes back in lower case as the schedule type.
            Assert.Contains("schedule Daily SQL daily Enabled\n", output);
            Assert.Contains("activity Daily SQL 0\n", output);
            // @() turns an empty result into an empty array, so Count is 0 rather than $null once
            // the schedule is removed.
            Assert.Contains("left 0\n", output);
        }
    }
}
