/*
 * Drives the Exc cmdlets end to end with the Run and Of helpers of FsCmdletTests: one pwsh script
 * per test, then tagged output lines compared. Each top-level folder under exchange/<computer
 * name> is listed as a database, and the byte sizes of its files feed the capacity and size
 * figures. Failing calls do not stop a script; their records come back at its end as "err" lines,
 * newest first.
 */
using System;
using System.IO;
using Xunit;
using static Valmebex.Tests.FsCmdletTests;

namespace Valmebex.Tests
{
    /// <summary>
    /// The Exchange module's cmdlets in pwsh, started by the start script on this machine's Exchange databases laid out under a home of the test's own.
    /// </summary>
    public class ExcCmdletTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh home and laid-out
        /// files never leak between tests.
        /// </summary>
        readonly string home = Product.NewHome();
        /// <summary>
        /// The folder is named after this computer, which is also the server name the cmdlets
        /// report in errors.
        /// </summary>
        readonly string server = Path.Combine("exchange", Environment.MachineName);

        void Lay(string path, string text)
        {
            var file = Path.Combine(home, server, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        [Fact]
        public void DatabasesAreListedBackedUpListedRestoredAndCounted()
        {
            // DB1 bytes add up as 12 + 4 + 20972 + 20972 + 10486 = 52446, the managed capacity
            // asserted below. The 10486-byte log rounds to 0.01 MB, and the remaining roughly
            // 41,960 bytes round to 0.04 MB.
            Lay("DB1/db1.edb", "database one");
            Lay("DB1/mailboxes/alice/inbox.msg", "mail");
            Lay("DB1/db1.stm", new string('d', 20972));
            Lay("DB1/db1.chk", new string('c', 20972));
            Lay("DB1/E00.log", new string('l', 10486));
            // DB2 is never backed up and adds nothing to capacity; RDB holds only an empty marker
            // file, yet it lists as a database and serves as the restore target.
            Lay("DB2/db2.edb", "two");
            Lay("RDB/.recovery", "");

            // The unknown server and the NoSuchDb backup each fail, yet the script goes on, as the
            // later tagged lines show.
            var r = Run(home,
                "Get-DpExcComponent -FromExcServer NOSUCHSRV; Get-DpExcComponent | say db Name,OnlineStatus; Get-DpExcComponent -Private | say pdb DbName; " +
                "Backup-DpExcComponent DB1 -Full; Backup-DpExcComponent NoSuchDb -Full; " +
                "Get-DpExcBackup | say list BackupDatabaseName,BackupObjectType,BackupObjectState; Get-DpExcBackup -Private | say plist Name,Type,IsActive; " +
                "Get-DpExcBackup -Detailed | say detail BackupDatabaseName,DataBackupObjectSizeMB,LogsBackupObjectSizeMB; " +
                "Restore-DpExcBackup DB1 -Full -IntoDB RDB; " +
                "Get-DpExcManagedCapacity | say cap TotalManagedCapacity; Get-DpExcManagedCapacity -Detailed | say capd Volume,ManagedCapacity; " +
                "Get-DpExcMailboxLocationHistory | say mbx MailboxAlias,DatabaseName; Get-DpExcMailboxLocationHistory -Private | say pmbx mailboxAlias");

            // The second field is the object's type name, so these lines tell the public
            // Fcm-prefixed objects from the internal ones returned under -Private.
            Assert.Equal(new[] { "FcmExcDatabase|DB1|Mounted", "FcmExcDatabase|DB2|Mounted", "FcmExcDatabase|RDB|Mounted" }, Of(r, "db"));
            Assert.Equal(new[] { "ExcBackupItem|DB1", "ExcBackupItem|DB2", "ExcBackupItem|RDB" }, Of(r, "pdb"));
            Assert.Equal(new[] { "FcmExcBackup|DB1|FULL|Active" }, Of(r, "list"));
            Assert.Equal(new[] { "ExcRestoreItem|DB1|FULL|Active" }, Of(r, "plist"));
            Assert.Equal(new[] { "FcmExcBackupDetails|DB1|0.04|0.01" }, Of(r, "detail"));
            // Restoring DB1 into RDB copies db1.edb into the RDB folder on disk.
            Assert.Equal("database one", File.ReadAllText(Path.Combine(home, server, "RDB/db1.edb")));
            Assert.Equal(new[] { "FcmExcManagedCapacity|52446" }, Of(r, "cap"));
            Assert.Equal(new[] { "FcmExcManagedCapacityDetails|DB1|52446" }, Of(r, "capd"));
            Assert.Equal(new[] { "FcmExcMailbox|alice|DB1" }, Of(r, "mbx"));
            Assert.Equal(new[] { "ExcMailBoxInfoItem|alice" }, Of(r, "pmbx"));
            // $Error holds the newest record first, so the NoSuchDb failure comes before the
            // earlier unknown-server one.
            Assert.Equal(new[] { "404,IBM.Taltavel.TSM.Cmdlets.Exchange.BackupDpExcComponent|RC: 404 Database NoSuchDb was not found on " + Environment.MachineName + ".",
                "404,IBM.Taltavel.TSM.Cmdlets.Exchange.GetDpExcComponent|RC: 404 Server NOSUCHSRV was not found." }, Of(r, "err"));
        }

        [Fact]
        public void ABackupIsMountedDismountedAndDeleted()
        {
            Lay("DB1/db1.edb", "database one");

            // The private view's ObjectName is needed to address the backup as DB1(<name>)=mnt;
            // the 'file|' line then reads the database through mnt under home.
            var r = Run(home,
                "Backup-DpExcComponent DB1 -Full; $b = @(Get-DpExcBackup -Private)[0]; " +
                "Mount-DpExcBackup \"DB1($($b.ObjectName))=mnt\"; Get-DpExcBackup -Private | say mounted MountedAs; 'file|' + (Get-Content mnt/db1.edb); " +
                "Dismount-DpExcBackup mnt; Get-DpExcBackup -Private | say dismounted MountedAs; " +
                "Remove-DpExcBackup DB1 -Full; 'left|' + @(Get-DpExcBackup -Private).Count");

            Assert.Equal(new[] { "ExcRestoreItem|mnt" }, Of(r, "mounted"));
            Assert.Equal(new[] { "database one" }, Of(r, "file"));
            // After dismounting, MountedAs is empty, which leaves a trailing empty field.
            Assert.Equal(new[] { "ExcRestoreItem|" }, Of(r, "dismounted"));
            Assert.False(Directory.Exists(Path.Combine(home, "mnt")));
            Assert.Equal(new[] { "0" }, Of(r, "left"));
            Assert.Empty(Of(r, "err"));
        }

        [Fact]
        public void PoliciesConfigurationConnectionAndPasswordReset()
        {
            // GOLD gets 3 versions and the default 30 days; the copy SILVER inherits both, then
            // only its days change to 7. TEMPLOGRestorepath resolves despite its casing, because
            // PowerShell member names ignore case.
            var r = Run(home,
                "Add-DpExcPolicy GOLD -VersRetain 3; Copy-DpExcPolicy GOLD SILVER; Set-DpExcPolicy SILVER -DaysRetain 7; " +
                "Get-DpExcPolicy | say pol PolicyName,NumberOfSnapshotsToKeep,NumberOfDaysToRetainSnapshot; Get-DpExcPolicy -Private | say ppol PolicyName,PolicyDays; " +
                "Remove-DpExcPolicy GOLD; Get-DpExcPolicy | say after PolicyName; " +
                "Set-DpExcConfig -TempLogRestorePath logs -LocalDSMAgentNode AGENT1 -Passthru | say set TempLogRestorePath; Get-DpExcInformation | say info LocalDSMAgentNode; Get-DpExcConfig | say cfg TEMPLOGRestorepath; Get-DpExcConfig -Private | say pcfg TempLogRestorePath; " +
                "Get-DpExcConnection | say conn Nodename,DomainName; Get-DpExcConnection -Private | say pconn Nodename; " +
                "Reset-DpExcTsmPassword initial secret secret -Force; Get-DpExcBackup -TsmPassword secret; Get-DpExcBackup -TsmPassword initial; Reset-DpExcTsmPassword -OldPassword secret -Force");

            Assert.Equal(new[] { "FcmExcPolicy|GOLD|3|30", "FcmExcPolicy|SILVER|3|7" }, Of(r, "pol"));
            Assert.Equal(new[] { "TsmFcmPolicyInfo|GOLD|30", "TsmFcmPolicyInfo|SILVER|7" }, Of(r, "ppol"));
            Assert.Equal(new[] { "FcmExcPolicy|SILVER" }, Of(r, "after"));
            var logs = Path.Combine(home, "logs");
            // The relative path logs is stored as an absolute path under home.
            Assert.Equal(new[] { "ExcConfigFile|" + logs }, Of(r, "set"));
            Assert.Equal(new[] { "FcmExcangInfo|AGENT1" }, Of(r, "info"));
            Assert.Equal(new[] { "FcmExcConfiguration|" + logs }, Of(r, "cfg"));
            Assert.Equal(new[] { "ExcConfigFile|" + logs }, Of(r, "pcfg"));
            var node = Environment.MachineName + "_EXC";
            Assert.Equal(new[] { "FcmExcConnection|" + node + "|STANDARD" }, Of(r, "conn"));
            Assert.Equal(new[] { "TsmConnectionInfo|" + node }, Of(r, "pconn"));
            // Newest first: the last reset, given no new password, fails with -1, then the listing
            // with the replaced password fails with 401; the listing with secret raised nothing.
            Assert.Equal(new[] { "-1,IBM.Taltavel.TSM.Cmdlets.Exchange.ResetDpExcTsmPassword|RC: -1 Passwords are NULL; rc = -1",
                "401,IBM.Taltavel.TSM.Cmdlets.Exchange.GetDpExcBackup|RC: 401 Authentication failure for node " + node + "." }, Of(r, "err"));
        }
    }
}
