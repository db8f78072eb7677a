/*
 * Runs the product's command-line programs through the start script, each in a fresh home, and
 * checks exit codes, printed text and the files they leave. The schedlaunch tests put a task
 * script into the folder that Cmds creates, launch it by name, and read back the single history
 * item through HistoryItem. The managedcapacityhistory tests check the capacity history file it
 * appends to and its usage message for an unknown workload.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Valmebex.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void TdpexcPrintsItsNoticeAndExitsZero()
        {
            // Any argument is accepted; the program only prints its notice.
            var (rc, output) = Product.Start(Product.NewHome(), "tdpexc", "/anything");
            Assert.Equal(0, rc);
            Assert.Contains("The MFC GUI has been deprecated. Use the MMC GUI instead.", output);
        }

        /// <summary>
        /// The ScheduledTasks/Cmds folder under the home, created if missing, is where schedlaunch
        /// looks up the script named by /c=.
        /// </summary>
        static string Cmds(string home)
        {
            var cmds = Path.Combine(home, "FlashCopyManager", "ScheduledTasks", "Cmds");
            Directory.CreateDirectory(cmds);
            return cmds;
        }

        static XElement HistoryItem(string home)
        {
            var history = Path.Combine(home, "FlashCopyManager", "ScheduledTasks", "ScheduledTaskHistory.xml");
            // Single() throws if the history holds zero items or more than one, so each caller
            // also proves that exactly one run was recorded.
            return XElement.Load(history).Element("ScheduleHistoryItems").Elements("Item").Single();
        }

        [Fact]
        public void SchedLaunchRunsTheTaskScriptAndRecordsItsResult()
        {
            var home = Product.NewHome();
            // The script's rc becomes 3: sh exits 3, errorlevel is nonzero, rc is set to it, and
            // the script exits with it.
            File.WriteAllText(Path.Combine(Cmds(home), "Daily_SQL_Task.cmd"),
                "chcp 65001\r\nset rc=0\r\necho Daily SQL ran\r\nsh -c \"exit 3\"\r\nif %errorlevel% neq 0 set rc=%errorlevel%\r\nexit %rc%\r\n");

            // /n= gives the task name, /c= the script in Cmds and /d= the description.
            var (rc, output) = Product.Start(home, "schedlaunch", "/n=Daily SQL", "/c=Daily_SQL_Task.cmd", "/d=Nightly backup");

            // schedlaunch itself exits 0 although the task returned 3; the task's code is kept
            // only in the history item.
            Assert.Equal(0, rc);
            Assert.Contains("Success", output);
            var item = HistoryItem(home);
            Assert.Equal("Daily SQL", item.Attribute("Name").Value);
            Assert.Equal("Daily_SQL_Task.cmd", item.Attribute("Command").Value);
            Assert.Equal("3", item.Attribute("RC").Value);
            var results = item.Attribute("ResultsFilename").Value;
            // The results file is named with 17 digits and lies outside the history file, so its
            // path is read from the attribute.
            Assert.Matches(@"FcmSchedTask_\d{17}\.txt$", results);
            Assert.Contains("Daily SQL ran", File.ReadAllText(results));
        }

        [Fact]
        public void SchedLaunchRunsAPowerShellTaskThroughItsCmdWrapper()
        {
            var home = Product.NewHome();
            var ps1 = Path.Combine(Cmds(home), "Weekly_Exc_Task.ps1");
            File.WriteAllText(ps1, "Write-Output 'mailboxes done'\r\nWrite-Error 'one mailbox skipped'\r\nexit 5\r\n");
            // 2>&1 merges PowerShell's error stream into the output, so the Write-Error text
            // reaches the results file, and the cmd wrapper passes exit 5 on through errorlevel.
            File.WriteAllText(Path.Combine(Cmds(home), "Weekly_Exc_Task.cmd"),
                "set rc=0\r\n\r\npowershell -NoProfile -NoLogo -NonInteractive -WindowStyle Hidden -file \"" + ps1 + "\" 2>&1\r\nif %errorlevel% neq 0 set rc=%errorlevel%\r\n\r\nexit %rc%\r\n");

            // /c= names the .ps1, while the wrapper .cmd with the same base name is what runs it.
            var (rc, output) = Product.Start(home, "schedlaunch", "/n=Weekly Exc", "/c=Weekly_Exc_Task.ps1");

            Assert.Contains("Success", output);
            var item = HistoryItem(home);
            Assert.Equal("5", item.Attribute("RC").Value);
            var results = File.ReadAllText(item.Attribute("ResultsFilename").Value);
            Assert.Contains("mailboxes done", results);
            Assert.Contains("one mailbox skipped", results);
        }

        [Fact]
        public void SchedLaunchRecordsAMissingScriptWithRcMinusOne()
        {
            var home = Product.NewHome();

            // No script is written, yet the run is still reported as Success, and the failure is
            // recorded as RC -1 with a message in the results file.
            var (rc, output) = Product.Start(home, "schedlaunch", "/n=Gone", "/c=Gone_Task.cmd");

            Assert.Contains("Success", output);
            var item = HistoryItem(home);
            Assert.Equal("-1", item.Attribute("RC").Value);
            Assert.Contains("The following file does not exist:", File.ReadAllText(item.Attribute("ResultsFilename").Value));
        }

        [Fact]
        public void ManagedCapacityHistoryAppendsTodaysEntryForTheWorkload()
        {
            var home = Product.NewHome();

            var (rc, output) = Product.Start(home, "managedcapacityhistory", "sql");

            Assert.Equal(0, rc);
            var history = Path.Combine(home, "FlashCopyManager", "ManagedCapacity", "ManagedCapacityHistorySql.xml");
            var items = XElement.Load(history).Element("ManagedCapacityItems").Elements("Item").ToList();
            Assert.Equal(2, items.Count);
            // The appended entry is the second item; its date is today's short date in the current
            // culture and its size carries six decimals.
            Assert.Equal(DateTime.Now.ToShortDateString(), items[1].Attribute("Date").Value);
            Assert.Matches(@"^\d+\.\d{6}$", items[1].Attribute("SizeInTb").Value);
            Assert.True(File.Exists(Path.Combine(home, "TDPSql", "managedCap.cmd")));
        }

        [Fact]
        public void ManagedCapacityHistoryPrintsUsageForAnUnknownWorkload()
        {
            // An unknown workload gives exit code 1 and the usage text.
            var (rc, output) = Product.Start(Product.NewHome(), "managedcapacityhistory", "oracle");

            Assert.Equal(1, rc);
            Assert.Contains("where workload is sql, exchange, or filesystem", output);
        }
    }
}
