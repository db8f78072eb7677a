/*
 * Exercises the lower layers: the event log writer and the task scheduler history reader, the Tsm
 * admin-client output parser, the command runner and macro builder, and saving and loading a
 * computer model. TsmTests and ComputerManagerTests join the VALMEBEX_HOME collection because two
 * of their tests point that variable at a fresh home and put the old value back in a finally
 * block. They must not run alongside other tests that change it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Tsm.Commands;
using Tsm.Data;
using Tsm.Server;
using Valmebex.EventLogs;
using Valmebex.Manager.Computer;
using Valmebex.Model;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// Valmebex.EventLogs against Mono's own event log, kept in a temp folder (Product sets it up for the test run).
    /// </summary>
    public class EventLogTests
    {
        [Fact]
        public void FmEventWritesToTheProductLog()
        {
            Product.NewHome();
            // The product log and its source must be created before writing. The entry is then
            // expected under the source name FlashCopyManager with the exact message text.
            FmEvent.EnsureEventLogExists();
            FmEvent.WriteEvent("backup finished");

            var entries = new EventLog(FmEvent.EventLogName).Entries.Cast<EventLogEntry>();
            Assert.Contains(entries, e => e.Source == "FlashCopyManager" && e.Message == "backup finished");
        }

        [Fact]
        public void TaskSchedulerHistoryKeepsOnlyEntriesInTheWindow()
        {
            Product.NewHome();
            const string log = "Microsoft-Windows-TaskScheduler/Operational";
            // The event source is created only if it is missing, so repeated runs reuse it instead
            // of failing.
            if (!EventLog.SourceExists("TaskScheduler"))
                EventLog.CreateEventSource("TaskScheduler", log);
            new EventLog(log) { Source = "TaskScheduler" }.WriteEntry("Task completed");
            var now = DateTime.Now;

            var today = new TaskSchedulerHistoryList();
            // A window of five minutes either side of now must include the entry just written. A
            // window six to seven days back must come out empty. Rows are read as dictionaries
            // keyed by Message and Source.
            today.GetTaskSchedulerHistory(now.AddMinutes(-5), now.AddMinutes(5), null);
            Assert.Contains(today, d => (string)d["Message"] == "Task completed" && (string)d["Source"] == "TaskScheduler");

            var lastWeek = new TaskSchedulerHistoryList();
            lastWeek.GetTaskSchedulerHistory(now.AddDays(-7), now.AddDays(-6), null);
            Assert.Empty(lastWeek);
        }
    }

    [Collection("VALMEBEX_HOME")]
    public class TsmTests
    {
        [Fact]
        public void TransformTurnsAdminClientListOutputIntoRows()
        {
            // The admin client's list display gives one "LABEL: value" line per column, with a
            // blank line between rows, wrapped in session banner and return-code lines that must
            // not become rows.
            var output = string.Join("\n",
                "Command Line Administrative Interface",
                "",
                "Session established with server SRV1: Linux/x86_64",
                "",
                "ANS8000I Server command: 'select node_name as \"NODE_NAME\", domain_name as \"DOMAIN_NAME\" from nodes'",
                "",
                "  NODE_NAME: FCM_SQL",
                "DOMAIN_NAME: FCM_PDSQL",
                "",
                "  NODE_NAME: FCM_VSS",
                "DOMAIN_NAME: STANDARD",
                "",
                "ANS8002I Highest return code was 0.",
                "");

            var table = new Transform().TsmDataToDataSet(output).Tables[0];

            // Column names come from the labels, trimmed of their leading padding, in the order
            // they first appear.
            Assert.Equal(new[] { "NODE_NAME", "DOMAIN_NAME" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("FCM_VSS", table.Rows[1]["NODE_NAME"]);
            Assert.Equal("STANDARD", table.Rows[1]["DOMAIN_NAME"]);
            // With the blank line after the last row removed, that row runs straight into the
            // trailing message line, and it must still be counted, giving 2 rows.
            Assert.Equal(2, new Transform().TsmDataToDataSet(output.Replace("STANDARD\n\n", "STANDARD\n")).Tables[0].Rows.Count);
        }

        [Fact]
        public void CommandWritesItsMacroAndHandsItToTheAdminClient()
        {
            var home = Product.NewHome();
            var before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
            var command = new Command(Command.CommandType.None, "select server_name from status", new Instance("srv1", "admin", "secret", "tsm.local", ""));
            try
            {
                // The macro and the option file are placed under the home, so the variable is set
                // just for Execute and restored in finally, even if Execute throws.
                Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
                // No admin client is installed here, so the start fails and Errors shows the command line it was given.
                command.Execute();
            }
            finally
            {
                Environment.SetEnvironmentVariable("VALMEBEX_HOME", before);
            }

            var macro = Path.Combine(home, "FlashCopyManager", "Scripts", "cmd.mac");
            // The select statement is written unchanged to Scripts/cmd.mac under the home. Trim
            // drops any line ending added around it.
            Assert.Equal("select server_name from status", File.ReadAllText(macro).Trim());
            // The recorded command line masks the password, adds port 1500 and the option file
            // under baclient, and ends by running the macro file by its full quoted path.
            Assert.Contains(" -id=admin -pa=****** -tcps=tsm.local -tcpp=1500 -optfile=\"" + Path.Combine(home, "baclient", "dsm.opt")
                + "\" -itemcommit -display=list macro \"" + macro + "\"", command.Errors);
        }

        [Fact]
        public void SqlMacroWithVssRegistersBothNodesAndGrantsProxy()
        {
            // The first flag and the final true lead to a macro that sets up the SQL storage pool
            // and copy group and registers both nodes with the given password. Only the SQL node
            // goes into the fcm_pdsql domain, and the VSS node is granted proxy rights over it.
            var macro = Prebuilt.CreateTsmMacro(true, false, false, "VSSNODE", "SQLNODE", "", "", "", "", "", "T_3_m_p_P_w", true);

            Assert.Contains("define stgpool      fcm_spsql disk", macro);
            Assert.Contains("define copygr       fcm_pdsql standard standard standard dest=fcm_spsql", macro);
            Assert.Contains("register node VSSNODE T_3_m_p_P_w", macro);
            Assert.Contains("register node SQLNODE T_3_m_p_P_w domain=fcm_pdsql", macro);
            Assert.Contains("grant proxynode target=SQLNODE agent=VSSNODE", macro);
            // Nothing for the Exc domain may be added when its flag is false.
            Assert.DoesNotContain("fcm_pdexc", macro);
        }
    }

    [Collection("VALMEBEX_HOME")]
    public class ComputerManagerTests
    {
        [Fact]
        public void SavedComputerLoadsBackThroughTheSimulator()
        {
            var home = Product.NewHome();
            var before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
            try
            {
                Environment.SetEnvironmentVariable("VALMEBEX_HOME", home);
                var models = Path.Combine(home, "FlashCopyManager", "models");
                // Both model subfolders are created up front. The saved file's name, without .xml,
                // is the name the simulator is asked for.
                Directory.CreateDirectory(Path.Combine(models, "DpCapabilityProviders"));
                Directory.CreateDirectory(Path.Combine(models, "computers"));
                var manager = new ComputerManager();
                manager.SaveToXml(manager.CreateSampleComputer(), Path.Combine(models, "computers", "SQL2008X86.xml"));

                var computer = new ComputerManagerSimulator().GetComputer("SQL2008X86");

                // The values checked are those of the sample computer, so they show that each
                // nested part (OS, hardware, disks, roles, workloads, applications) survives the
                // save and load.
                Assert.Equal("SP1", computer.OsInfo.ServicePack);
                Assert.Equal("8", computer.Hardware.MemoryInGB);
                Assert.Equal("Fixed", computer.Hardware.Disks[0].Type);
                Assert.Equal("SQL Server", ((Valmebex.Model.Computer)computer).Roles[0].Name);
                Assert.Equal(DataWorkLoadType.SqlServer, computer.DataWorkloads[2].Type);
                Assert.Equal("TsmApi_5220.xml", computer.Applications[2].ModelFilename);
            }
            finally
            {
                Environment.SetEnvironmentVariable("VALMEBEX_HOME", before);
            }
        }
    }
}
