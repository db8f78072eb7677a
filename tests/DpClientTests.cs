/*
 * Tests the local agent library against files the tests write under a fresh product home. Each
 * test gets a new home from the constructor, then writes option files, configuration XML, activity
 * logs, capacity histories or licence text at the paths Files and Folders give. It then checks
 * option reading and writing by abbreviation, local readiness reasons, merged activity lists,
 * capacity totals and averages, SQL defaults, the licence state and a SQL writer start mode. It
 * shares the VALMEBEX_HOME collection with the console tests because both set that variable.
 */
using System;
using System.IO;
using System.Linq;
using Dp.Client;
using Valmebex.Common;
using Valmebex.ManagedCapacity;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The local agent library on a home of the test's own (VALMEBEX_HOME roots every product folder).
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class DpClientTests
    {
        public DpClientTests()
        {
            // xUnit builds a new instance for each test, so every test starts on its own empty
            // home.
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
        }

        [Fact]
        public void OptionsAreReadAndWrittenByTheirAbbreviation()
        {
            var opt = Files.VssRequestorOptFile;
            // "nodename" and "TCPS" are written in other case or shortened; lookups by the full
            // names below must still find them.
            File.WriteAllLines(opt, new[] { "nodename   host1", "TCPS FLASHCOPYMANAGER", "PASSWORDAccess generate" });

            Assert.Equal("host1", DpCommon.GetOption(opt, "NODename"));
            Assert.Equal("FLASHCOPYMANAGER", DpCommon.GetOption(opt, "TCPServeraddress"));
            Assert.Equal(DpCommon.ConfigResult.Passed, DpCommon.SetOption(opt, "NODename", "host2"));
            Assert.Equal(DpCommon.ConfigResult.Passed, DpCommon.SetOption(opt, "TCPPort", "1500"));

            // The changed option keeps the file's keyword spelling with one space before the
            // value. The new option is appended at the end with two spaces, and the other lines
            // stay as they were.
            Assert.Equal(new[] { "nodename host2", "TCPS FLASHCOPYMANAGER", "PASSWORDAccess generate", "TCPPort  1500" }, File.ReadAllLines(opt));
            Assert.Equal("1500", DpCommon.GetOption(opt, "TCPPort"));
        }

        [Fact]
        public void SetOptionLeavesAnEqualValueAndAMissingFileAlone()
        {
            var opt = Files.VssRequestorOptFile;
            File.WriteAllText(opt, "NODename host1\n\nTCPS x\n");

            // HOST1 equals host1 apart from case, so nothing is written: the result is Skipped and
            // the file, blank line and newlines included, is unchanged.
            Assert.Equal(DpCommon.ConfigResult.Skipped, DpCommon.SetOption(opt, "NODename", "HOST1"));
            Assert.Equal("NODename host1\n\nTCPS x\n", File.ReadAllText(opt));
            var missing = Path.Combine(Folders.BAClientFolder, "none.opt");
            // A missing option file gives None and is not created.
            Assert.Equal(DpCommon.ConfigResult.None, DpCommon.SetOption(missing, "NODename", "host1"));
            Assert.False(File.Exists(missing));
        }

        /// <summary>
        /// Puts the agent executables and the VSS and file-system option and configuration files in
        /// place; cfgNode sets the configuration's local agent node name.
        /// </summary>
        static void LayOutFileSystemAgent(string cfgNode)
        {
            File.Copy(Path.Combine(Product.Bin, "fcmcli.exe"), Path.Combine(Folders.FmSnapinFolder, "fcmcli.exe"));
            File.WriteAllText(Path.Combine(Folders.BAClientFolder, "dsmagent.exe"), "");
            File.WriteAllText(Path.Combine(Folders.BAClientFolder, "dsmcutil.exe"), "");
            File.WriteAllLines(Files.VssRequestorOptFile, new[] { "NODename vssnode", "TCPServeraddress FlashCopyManager" });
            File.WriteAllLines(Files.DpFileSystemOptFile, new[] { "NODename fsnode", "TCPServeraddress flashcopymanager" });
            File.WriteAllText(Files.DpFileSystemCfgFile, "<FlashCopy-Manager><VSSWRITER NAME=\"IBM Taltavel Storage File System Writer\"><LOCALDSMAgentnode>" + cfgNode + "</LOCALDSMAgentnode></VSSWRITER></FlashCopy-Manager>");
        }

        [Fact]
        public void LocalReadinessNamesWhatTheComputerLacks()
        {
            // A bare home reports both the product and the VSS requestor as not installed.
            var bare = new DpCommon().IsFcmConfiguredForLocal(DpCommon.WorkloadType.FileSystem);
            Assert.False(bare.isConfigured);
            Assert.Contains(DpCommon.ConfigFailureReason.DpIsNotInstalled, bare.configFailureReasons);
            Assert.Contains(DpCommon.ConfigFailureReason.VssRequestorIsNotInstalled, bare.configFailureReasons);

            // "VSSNODE" against the option's "vssnode", and "FlashCopyManager" against
            // "flashcopymanager", raise no reason, so these comparisons ignore case.
            LayOutFileSystemAgent("VSSNODE");
            var laidOut = new DpCommon().IsFcmConfiguredForLocal(DpCommon.WorkloadType.FileSystem);

            // No Windows services here: only the client acceptor and agent are still missing.
            Assert.Equal(new[] { DpCommon.ConfigFailureReason.CadOrAgentIsNotInstalled }, laidOut.configFailureReasons.ToArray());
        }

        [Fact]
        public void LocalReadinessCatchesANodeTheConfigurationDoesNotShare()
        {
            // "othernode" differs from the option's node name, and the VSS options now point at a
            // non-FlashCopyManager server while the file-system options still do.
            LayOutFileSystemAgent("othernode");
            File.WriteAllLines(Files.VssRequestorOptFile, new[] { "NODename vssnode", "TCPServeraddress tsmserver" });

            var status = new DpCommon().IsFcmConfiguredForLocal(DpCommon.WorkloadType.FileSystem);

            Assert.Contains(DpCommon.ConfigFailureReason.CfgOptNodeNameMismatch, status.configFailureReasons);
            Assert.Contains(DpCommon.ConfigFailureReason.WrongTsmServerTypeForVss, status.configFailureReasons);
            Assert.DoesNotContain(DpCommon.ConfigFailureReason.WrongTsmServerTypeForDp, status.configFailureReasons);
        }

        /// <summary>
        /// Activity timestamps are seconds after this date.
        /// </summary>
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0);

        static string Activity(long at, string action, string status, string component)
        {
            return string.Format("<activity timestamp=\"{0}\" actionType=\"{1}\" bytes=\"2048\" status=\"{2}\" deduplication=\"0\" compression=\"0\"><components><component>{3}</component></components><text>done</text></activity>", at, action, status, component);
        }

        static void WriteLog(string file, params string[] activities)
        {
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><activities>" + string.Concat(activities) + "</activities>");
        }

        [Fact]
        public void ActivityLogsOfTheThreeAgentsAreMergedNewestFirst()
        {
            const long t = 1700000000;
            // Three logs with five activities at t+100 to t+900; the window below runs from t to
            // t+500, so the one at t+900 ("late") is left out.
            WriteLog(Files.DpSqlXmlLogFile, Activity(t + 100, "VSS Backup", "Successful", "db1"), Activity(t + 400, "Legacy Backup", "Warnings", "db2"));
            WriteLog(Files.DpFileSystemXmlLogFile, Activity(t + 300, "VSS Restore", "Errors", "C:"));
            WriteLog(Files.DpExchangeXmlLogFile, Activity(t + 200, "VSS Backup", "Successful", "mbxdb"), Activity(t + 900, "VSS Backup", "Successful", "late"));

            // The window bounds are given as local times converted from the same seconds.
            var list = new DpCommon().GetCombinedXmlReportingActivityList(Epoch.AddSeconds(t).ToLocalTime(), Epoch.AddSeconds(t + 500).ToLocalTime());

            // Newest first across all three logs: db2 at 400, C: at 300, mbxdb at 200, db1 at 100.
            Assert.Equal(new[] { "db2", "C:", "mbxdb", "db1" }, list.Select(a => a.Components).ToArray());
            Assert.Equal(new[] { DpClientType.SqlServer, DpClientType.FileSystem, DpClientType.ExchangeServer, DpClientType.SqlServer }, list.Select(a => a.DpType).ToArray());
            // "Successful" maps to Success; "Legacy Backup" gives the Legacy operation type
            // checked next.
            Assert.Equal(new[] { DpStatusType.Warnings, DpStatusType.Errors, DpStatusType.Success, DpStatusType.Success }, list.Select(a => a.StatusType).ToArray());
            Assert.Equal(DpOpType.Legacy, list[0].DpOperationType);
            Assert.Equal(new[] { "mbxdb" }, list[2].Databases);
        }

        static void History(string name, params string[] dateAndSize)
        {
            // Each argument is "date=size" and is split on '=' into the Date and SizeInTb
            // attributes.
            var items = string.Concat(dateAndSize.Select(d => string.Format("<Item Date=\"{0}\" SizeInTb=\"{1}\" />", d.Split('=')[0], d.Split('=')[1])));
            File.WriteAllText(Path.Combine(Folders.FmSnapinManagedCapacityFolder, name), "<ManagedCapacity><ManagedCapacityItems>" + items + "</ManagedCapacityItems></ManagedCapacity>");
        }

        [Fact]
        public void ManagedCapacityHistoryIsReadMergedAndAveraged()
        {
            File.Copy(Path.Combine(Product.Bin, "tdpsqlc.exe"), Path.Combine(Folders.DpSqlFolder, "tdpsqlc.exe"));
            History("ManagedCapacityHistorySql.xml", "2024-01-01=2", "2024-01-02=3", "2023-06-01=9");
            History("ManagedCapacityHistoryFs.xml", "2024-01-01=4");
            History("ManagedCapacityHistoryExc.xml", "2024-01-01=8");

            var list = new ManagedCapacityList();
            // The 2023-06-01 entry is outside the range and no Exchange entry comes back. Ordering
            // by date then workload gives Jan 1 DpSql 2, Jan 1 FcmFs 4, Jan 2 DpSql 3.
            list.RefreshData(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), false);
            Assert.Equal(new[] { "DpSql=2", "FcmFs=4", "DpSql=3" }, list.OrderBy(m => m.Date).ThenBy(m => m.WorkloadType).Select(m => m.WorkloadType + "=" + m.Value));

            list.RefreshData(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), true);
            // With averaging on, the same data gives two entries of 3.0, each for this machine.
            Assert.Equal(new[] { 3.0, 3.0 }, list.Select(m => m.Value));
            Assert.All(list, m => Assert.Equal(Environment.MachineName, m.Computer));

            History("ManagedCapacity.xml", "2024-01-05=6");
            // Once ManagedCapacity.xml exists, the averaged refresh yields only its value, 6.0.
            list.RefreshData(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), true);
            Assert.Equal(new[] { 6.0 }, list.Select(m => m.Value));
        }

        [Fact]
        public void AMissingSqlConfigurationFileGivesEverySettingItsDefault()
        {
            // With no configuration file each setting takes its default; the buffer size is
            // "1024".
            var items = new SqlConfigFileUtils().Load(Path.Combine(Folders.DpSqlFolder, "none.cfg"));

            Assert.Equal("1024", items.Single(i => i.ConfigName == Capability.Contracts.Sql.SqlSettingConstants.BUFFERSIZE).ConfigValue);
        }

        [Fact]
        public void WithoutALicenceFileTheComputerIsUnlicensed()
        {
            // A licence file whose content is not a licence counts as no licence: nothing is
            // installed, the brand is NONE and the visibility is FCM.
            File.WriteAllText(Files.FcmLicenseFile, "not a licence");

            var oem = new OemLayer();

            Assert.False(oem.FcmLicenseInstalled);
            Assert.False(oem.DpSqlLicenseInstalled);
            Assert.False(oem.DpExchangeLicenseInstalled);
            Assert.Equal(OemLayerBase.OemBrand.NONE, oem.Brand);
            Assert.Equal(OemLayerBase.OemVisibility.FCM, oem.Visibility);
        }

        [Fact]
        public void ARemoteSqlWriterManagerLeavesTheLocalStartModeAlone()
        {
            var local = new ServiceManagerSqlWriter();
            local.SetServiceStartType(ServiceManagerSqlWriter.MANUAL);

            // Mono has no remote registry, so the remote write and read fail (traced) instead of using the local key.
            var remote = new ServiceManagerSqlWriter(new Valmebex.Model.Computer { Name = "remote1" });
            remote.SetServiceStartType(ServiceManagerSqlWriter.AUTOMATIC);
            local.Refresh();
            remote.Refresh();

            Assert.Equal(ServiceManagerSqlWriter.MANUAL, local.StartType);
            Assert.NotEqual(ServiceManagerSqlWriter.MANUAL, remote.StartType);
            // The local write made above is removed so that it does not carry into other tests;
            // false means an absent key does not throw.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\SQLWriter", false);
        }
    }
}
