using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Sql;
using Capability.Manager.Exchange;
using Capability.Manager.FileSystem;
using Capability.Manager.Sql;
using Valmebex.Common;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// Backup jobs through the factories (the engine, as the cmdlets' FactorySettingsPowerShell chooses it)
    /// on data laid out under a home of the test's own.
    /// </summary>
    [Collection("VALMEBEX_HOME")]
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own empty
        /// home and never sees backups from another test.
        /// </summary>
        readonly string home = Product.NewHome();
        /// <summary>
        /// The value is captured before the constructor body runs, so Dispose can restore whatever
        /// the process had, including null.
        /// </summary>
        readonly string before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");

        /// <summary>
        /// The collection attribute above keeps these tests from running in parallel with other
        /// tests that set the same variable. Without it, one test could move another's home in the
        /// middle of a call.
        /// </summary>
        public EngineTests() { Environment.SetEnvironmentVariable("VALMEBEX_HOME", home); }

        public void Dispose() { Environment.SetEnvironmentVariable("VALMEBEX_HOME", before); }

        /// <summary>
        /// Writes a file of the given size at a path relative to the home, creating its folders
        /// first, and returns the full path so tests can compare bytes after a restore.
        /// </summary>
        string Lay(string path, int bytes)
        {
            var file = Path.Combine(home, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Each byte is i * 7 plus the path length, cut to a byte. Files whose paths differ in
            // length therefore get different contents, so a byte comparison can tell which source
            // a restored file came from.
            File.WriteAllBytes(file, Enumerable.Range(0, bytes).Select(i => (byte)(i * 7 + path.Length)).ToArray());
            return file;
        }

        /// <summary>
        /// Builds a full-backup context for instance INST1 that names the given databases, or none.
        /// The "*" value is used by the list calls to mean every database.
        /// </summary>
        static SqlContext Sql(params string[] components)
        {
            // CommandList is set to an empty list so the call under test has somewhere to record
            // the commands it builds.
            return new SqlContext { SqlInstanceName = "INST1", Components = components.ToList(), CommandList = new List<string[]>(), BackupTypeConstant = SqlSettingConstants.BackupType.bkptypFull, BackupType = "Full" };
        }

        /// <summary>
        /// Starts the component and restore lists empty so each test adds only the databases it
        /// works on.
        /// </summary>
        static ExcContext Exc() { return new ExcContext { Components = new List<string>(), RestoreComponents = new List<IExcRestoreComponent>() }; }

        static FsContext Fs() { return new FsContext(); }

        [Fact]
        public void SqlDatabasesAreBackedUpListedRestoredUnderANewNameAndDeleted()
        {
            var mdf = Lay("sql/INST1/db1/db1.mdf", 3000);
            Lay("sql/INST1/db1/db1_log.ldf", 500);
            Lay("sql/INST1/db2/db2.mdf", 2000);

            // The database names are the folder names under sql/INST1, and the test expects them
            // in name order.
            Assert.Equal(new[] { "db1", "db2" }, CapabilityManagerSqlFactory.CreatePosh().GetSqlBackupItemInfo(Sql("*")).Select(d => d.DbName));
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().BackupSqlDbItems(Sql("db1", "db2")));
            // Listing backups for "*" must show both databases just backed up. The names are
            // sorted first because the order of backups is not asserted.
            var backups = CapabilityManagerSqlFactory.CreatePosh().GetSqlRestoreItems(Sql("*"));
            Assert.Equal(new[] { "db1", "db2" }, backups.Select(b => b.Name).OrderBy(n => n));
            Assert.All(backups, b => Assert.Equal("Active", b.State));

            // The copy is expected under a new folder named after RestoreIntoNewDB, while the file
            // keeps its original name, so the path is db1copy/db1.mdf.
            var restore = Sql("db1");
            restore.RestoreIntoNewDB = "db1copy";
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().RestoreSqlDbItems(restore));
            Assert.Equal(File.ReadAllBytes(mdf), File.ReadAllBytes(Path.Combine(home, "sql/INST1/db1copy/db1.mdf")));

            // Deleting db2's backups must leave db1's in place. The listing that follows therefore
            // has exactly one name.
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().DeleteSqlBackups(Sql("db2")));
            Assert.Equal(new[] { "db1" }, CapabilityManagerSqlFactory.CreatePosh().GetSqlRestoreItems(Sql("*")).Select(b => b.Name));
        }

        [Fact]
        public void SqlBackupOfADatabaseThatDoesNotExistFails()
        {
            Lay("sql/INST1/db1/db1.mdf", 10);
            var context = Sql("nosuchdb");

            // The unknown name must yield return code 404 and must appear in the status messages,
            // so a user can see which component failed.
            Assert.Equal(404, CapabilityManagerSqlFactory.CreatePosh().BackupSqlDbItems(context));
            Assert.Contains(context.Status.Messages, m => m.Contains("nosuchdb"));
        }

        [Fact]
        public void ANewFullBackupPutsTheOlderOneOutOfForceAndRestoreKeepsAnExistingDatabase()
        {
            Lay("sql/INST1/db1/db1.mdf", 10);
            var other = Lay("sql/INST1/db2/db2.mdf", 10);
            // Two full backups of the same database: the second is expected to mark the first
            // Inactive instead of removing it.
            CapabilityManagerSqlFactory.CreatePosh().BackupSqlDbItems(Sql("db1"));
            CapabilityManagerSqlFactory.CreatePosh().BackupSqlDbItems(Sql("db1"));
            var all = Sql("db1");
            // All must be set for the inactive backup to be listed at all. Sorting by ObjectId
            // puts the older backup first, so the expected order is Inactive, Active.
            all.All = true;
            Assert.Equal(new[] { "Inactive", "Active" }, CapabilityManagerSqlFactory.CreatePosh().GetSqlRestoreItems(all).OrderBy(b => b.ObjectId).Select(b => b.State));
            // A date window from one day back to one day ahead covers both backups just made, so
            // the filtered count stays at 2.
            all.bRefreshFilterDateEnabled = true;
            all.RefreshFilterFromDateTime = DateTime.Now.AddDays(-1);
            all.RefreshFilterToDateTime = DateTime.Now.AddDays(1);
            Assert.Equal(2, CapabilityManagerSqlFactory.CreatePosh().GetSqlRestoreItems(all).Count());

            var restore = Sql("db1");
            restore.RestoreIntoNewDB = "db2";
            // Restoring into db2, which already has a folder, must be refused with 409. No db1.mdf
            // may be written there, and db2's own file must survive.
            Assert.Equal(409, CapabilityManagerSqlFactory.CreatePosh().RestoreSqlDbItems(restore));
            Assert.False(File.Exists(Path.Combine(home, "sql/INST1/db2/db1.mdf")));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void ExchangeDatabaseIsBackedUpListedAndRestoredIntoAnotherDatabase()
        {
            // The Exc layout is keyed by this machine's name, so the database folder is
            // exchange/<machine>/DB1 and mailbox items sit below it.
            var edb = Lay($"exchange/{Environment.MachineName}/DB1/db1.edb", 4000);
            Lay($"exchange/{Environment.MachineName}/DB1/mailboxes/alice/inbox.msg", 100);

            // The listing reports the database found under that layout with status Mounted. The
            // second argument is passed as null.
            Assert.Contains(CapabilityManagerExcFactory.Create().GetAllExcDbInfo(Exc(), null), d => d.DbName == "DB1" && d.Status == "Mounted");
            var backup = Exc();
            backup.Components.Add("DB1");
            backup.BackupType = "FULL";
            Assert.Equal(0, CapabilityManagerExcFactory.Create().BackupExcComponent(backup).RC);
            var item = Assert.Single(CapabilityManagerExcFactory.Create().GetAllExcBackUps(Exc()));
            // The size is the sum of every file under the database folder: 4000 bytes of .edb plus
            // 100 bytes of mailbox item gives "4100". Size is compared as a string.
            Assert.Equal(("DB1", "FULL", "Active", "4100"), (item.Name, item.Type, item.IsActive, item.Size));

            var restore = Exc();
            // IntoDB sends the restore to a database folder other than the source, so both the
            // .edb and the mailbox tree must appear under DB1R.
            restore.RestoreComponents.Add(new ExcRestoreComponent { Component = "DB1", BackupType = "FULL", IntoDB = "DB1R" });
            Assert.Equal(0, CapabilityManagerExcFactory.Create().RestoreExcBackup(restore));
            Assert.Equal(File.ReadAllBytes(edb), File.ReadAllBytes(Path.Combine(home, $"exchange/{Environment.MachineName}/DB1R/db1.edb")));
            Assert.True(File.Exists(Path.Combine(home, $"exchange/{Environment.MachineName}/DB1R/mailboxes/alice/inbox.msg")));
        }

        [Fact]
        public void ExchangeRestoreOfADatabaseWithoutBackupFails()
        {
            var restore = Exc();
            restore.RestoreComponents.Add(new ExcRestoreComponent { Component = "DB2", BackupType = "FULL" });

            // With no backup taken in this fresh home, the restore of DB2 must fail with 404 and
            // name DB2 in the messages.
            Assert.Equal(404, CapabilityManagerExcFactory.Create().RestoreExcBackup(restore));
            Assert.Contains(restore.Status.Messages, m => m.Contains("DB2"));
        }

        [Fact]
        public void FileSystemVolumeIsBackedUpListedAndRestoredIntoAFolder()
        {
            var file = Lay("fs/vol1/docs/a.txt", 700);
            // vol2 is an empty folder, so it must still be listed as a volume even though it holds
            // no files.
            Directory.CreateDirectory(Path.Combine(home, "fs/vol2"));

            var volumes = Fs();
            CapabilityManagerFileSystemFactory.CreatePosh().GetFsComponent(volumes);
            Assert.Equal(new[] { "vol1", "vol2" }, volumes.ComponentList.Select(v => v.VolumeName));
            var backup = Fs();
            backup.ComponentList.Add(new FsComponent { VolumeName = "vol1" });
            backup.BackupDestination = "LOCAL";
            // The backup destination LOCAL is reported back as the BackupLocation of the listed
            // backup.
            Assert.Equal(0, CapabilityManagerFileSystemFactory.CreatePosh().BackupFsComponent(backup).RC);
            var query = Fs();
            CapabilityManagerFileSystemFactory.CreatePosh().GetFsBackup(query);
            var found = Assert.Single(query.BackupList);
            Assert.Equal(("vol1", "LOCAL", "Active"), (found.VolumeName, found.BackupLocation, found.BackupState));

            var target = Path.Combine(home, "restored");
            var restore = Fs();
            // The restore names the backup by the ObjectName read from the listing. RestoreInto is
            // a plain folder, and the volume's relative layout (docs/a.txt) is rebuilt beneath it.
            restore.BackupItemList.Add(new FsBackupItem { VolumeName = "vol1", ObjectName = found.ObjectName, BackupDestination = "LOCAL", RestoreInto = target });
            Assert.Equal(0, CapabilityManagerFileSystemFactory.CreatePosh().RestoreFsBackup(restore).RC);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(target, "docs/a.txt")));
        }

        [Fact]
        public void FileSystemBackupOfAVolumeThatDoesNotExistFails()
        {
            var backup = Fs();
            backup.ComponentList.Add(new FsComponent { VolumeName = "nosuchvol" });

            var status = CapabilityManagerFileSystemFactory.CreatePosh().BackupFsComponent(backup);

            // Unlike the SQL call, the file-system backup returns its status object, so the code
            // and messages are read from the return value.
            Assert.Equal(404, status.RC);
            Assert.Contains(status.Messages, m => m.Contains("nosuchvol"));
        }

        [Fact]
        public void TheRecordedFileSystemCommandHidesThePassword()
        {
            var query = Fs();
            query.TsmPassword = "secret";
            // GetCommandOnly only records the command line in CommandList. The test then expects
            // the password to be written as asterisks followed by a space.
            query.GetCommandOnly = true;
            CapabilityManagerFileSystemFactory.CreatePosh().GetFsBackup(query);
            Assert.Contains("/TSMPassword=***** ", Assert.Single(query.CommandList));
        }

        [Fact]
        public void PoliciesAreCreatedCopiedAndListedAndADuplicateIsRefused()
        {
            var add = Sql();
            add.Policy = new TsmFcmPolicyInfo { PolicyName = "GOLD", PolicyVersions = "3", PolicyDays = "30" };
            // Policy fields are strings, so versions and days are compared as text.
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().AddFcmPolicyInfo(add).RC);
            var copy = Sql();
            copy.Policy = new TsmFcmPolicyInfo { PolicyName = "GOLD" };
            // The copy gives only a new name. Versions and days are expected to be filled in from
            // GOLD, and the test reads them back from the same context object.
            copy.newPolicy = new TsmFcmPolicyInfo { PolicyName = "SILVER" };
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().CopyFcmPolicyInfo(copy).RC);
            Assert.Equal(("3", "30"), (copy.newPolicy.PolicyVersions, copy.newPolicy.PolicyDays));
            // Policies added through the SQL manager are listed through the file-system manager,
            // so the policy store is shared between the two. Entries come back in name order, as
            // "name:versions:days".
            Assert.Equal(new[] { "GOLD:3:30", "SILVER:3:30" },
                CapabilityManagerFileSystemFactory.CreatePosh().GetFcmTsmPolicyInfo(Fs()).Select(p => p.PolicyName + ":" + p.PolicyVersions + ":" + p.PolicyDays));

            // Re-adding the same context must give 409 with the policy name in the messages, and
            // must not overwrite the existing entry.
            var again = CapabilityManagerSqlFactory.CreatePosh().AddFcmPolicyInfo(add);
            Assert.Equal(409, again.RC);
            Assert.Contains(again.Messages, m => m.Contains("GOLD"));
        }

        [Fact]
        public void AVssBindingAppliesItsPolicysVersionLimit()
        {
            Lay("fs/vol1/a.txt", 10);
            var policy = Fs();
            policy.Policy = new TsmFcmPolicyInfo { PolicyName = "ONE", PolicyVersions = "1" };
            CapabilityManagerFileSystemFactory.CreatePosh().AddFcmPolicyInfo(policy);
            var binding = Fs();
            // The binding is a caret-separated string. Its fourth position carries LOCAL, the
            // destination these backups use, and the last position is the policy name ONE.
            binding.vssBindingPolicy = new TsmFcmVssBindingPolicy { Policy = "*^vol1^FULL^LOCAL^ONE" };
            Assert.Equal(0, CapabilityManagerFileSystemFactory.CreatePosh().AddFcmVssBindingPolicy(binding).RC);

            // Two backups are made under a binding whose policy keeps one version. Even with All
            // set, only one backup may remain, and it must carry the policy name as its MgmtClass.
            for (int i = 0; i < 2; i++)
            {
                var backup = Fs();
                backup.ComponentList.Add(new FsComponent { VolumeName = "vol1" });
                backup.BackupDestination = "LOCAL";
                CapabilityManagerFileSystemFactory.CreatePosh().BackupFsComponent(backup);
            }
            var all = Fs();
            all.All = true;
            CapabilityManagerFileSystemFactory.CreatePosh().GetFsBackup(all);
            Assert.Equal("ONE", Assert.Single(all.BackupList).MgmtClass);

            var bad = Fs();
            bad.vssBindingPolicy = new TsmFcmVssBindingPolicy { Policy = "*^vol1^WEEKLY^LOCAL^ONE" };
            // A binding with WEEKLY where the working one has FULL is refused with code 2003.
            Assert.Equal(2003, CapabilityManagerFileSystemFactory.CreatePosh().AddFcmVssBindingPolicy(bad).RC);
        }

        [Fact]
        public void SqlConfigurationIsSetAndReadBackAndASetWithoutValueFails()
        {
            var set = Sql();
            set.Command = new[] { "set", "LOGPrune=30" };
            // The command is a verb followed by one name=value pair. The value is expected to be
            // stored in the config file as the name, a space and the value.
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().SetSqlCfgDataToCfgFile(set));
            Assert.Contains(CapabilityManagerSqlFactory.CreatePosh().GetSqlCfgDataFromCfgFile(Sql()), c => c.ConfigName == "LOGPrune" && c.ConfigValue == "30");
            Assert.Contains("LOGPrune 30", File.ReadAllLines(Files.DpSqlCfgFile));

            var bad = Sql();
            bad.Command = new[] { "set", "LOGPrune" };
            // A set with no "=value" part must return 400 and leave at least one message.
            Assert.Equal(400, CapabilityManagerSqlFactory.CreatePosh().SetSqlCfgDataToCfgFile(bad));
            Assert.NotEmpty(bad.Status.Messages);
        }

        [Fact]
        public void ExchangeConfigurationIsWrittenAndReadBack()
        {
            var exc = CapabilityManagerExcFactory.Create();
            // SetTdpConfig is called on one manager and GetTdpConfig on a new one, so the values
            // must reach the config file and not just the object.
            exc.SetTdpConfig(Exc(), new ExcConfigFile { TempLogRestorePath = "/tmp/logs", BackupDestination = "LOCAL" });
            var cfg = CapabilityManagerExcFactory.Create().GetTdpConfig(Exc());
            Assert.Equal(("/tmp/logs", "LOCAL"), (cfg.TempLogRestorePath, cfg.BackupDestination));
            // In the config file the key is written in upper case, followed by a space and the
            // value as given.
            Assert.Contains("TEMPLOGRESTOREPATH /tmp/logs", File.ReadAllLines(Files.DpExchangeCfgFile));
        }

        [Fact]
        public void ManagedCapacityCountsTheBackupsAndAWrongPasswordIsRefused()
        {
            // db1 is 3 MiB (3,145,728 bytes) and db2 is 1000 bytes, so the expected total is
            // 3,146,728 bytes.
            Lay("sql/INST1/db1/db1.mdf", 3 * 1024 * 1024);
            Lay("sql/INST1/db2/db2.mdf", 1000);
            CapabilityManagerSqlFactory.CreatePosh().BackupSqlDbItems(Sql("db1", "db2"));
            var capacity = Sql();
            // Detailed asks for one entry per database alongside the total.
            capacity.Detailed = true;
            var result = CapabilityManagerSqlFactory.CreatePosh().GetSqlManagedCapacity(capacity);
            Assert.Equal(3UL * 1024 * 1024 + 1000, result.Total);
            Assert.Equal(new[] { "db1", "db2" }, result.ManagedCapacity.Select(i => i.Name));

            // Runs the product as a separate process with a home and a history command. The run
            // must exit with 0 and append an item to the SQL history XML under that home.
            var (rc, output) = Product.Start(home, "managedcapacityhistory", "sql");
            Assert.Equal(0, rc);
            var items = XElement.Load(Path.Combine(home, "FlashCopyManager", "ManagedCapacity", "ManagedCapacityHistorySql.xml")).Element("ManagedCapacityItems").Elements("Item").ToList();
            // The last item holds the 3,146,728 bytes written as terabytes. That is about
            // 0.0000029 in either binary or decimal units, which shows as "0.000003" at six
            // decimal places.
            Assert.Equal("0.000003", items.Last().Attribute("SizeInTb").Value);

            var change = Sql();
            change.TsmPassword = "initial";
            change.newTsmPwd = change.confirmTsmPwd = "secret";
            // The password change gives the current password and the new one twice, confirmed.
            Assert.Equal(0, CapabilityManagerSqlFactory.CreatePosh().SetTsmPswd(change).RC);
            var wrong = Sql();
            wrong.TsmPassword = "guess";
            // A later call with a password that no longer matches must set status 401 and report
            // an authentication failure, instead of returning capacity.
            CapabilityManagerSqlFactory.CreatePosh().GetSqlManagedCapacity(wrong);
            Assert.Equal(401, wrong.Status.RC);
            Assert.Contains(wrong.Status.Messages, m => m.Contains("Authentication"));
        }
    }
}
