/*
 * Runs the SQL module's cmdlets on a fake SQL instance built from zero-filled files under the
 * test's home. LayInstance lays out the instance's database files and can return a tdpsqlc backup
 * command to run first. Pwsh runs each script through the start script and splits the output into
 * trimmed lines. Every script statement prints lines with their own tag, such as "B:" or "E:", so
 * the asserts filter by prefix, and Errors turns error records into "E:" lines.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The SQL module's cmdlet jobs, run in pwsh with the modules imported by the start script, on SQL
    /// instances and backups laid out under a home of the test's own. Each line the script writes is checked.
    /// </summary>
    public class SqlCmdletTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own home.
        /// </summary>
        readonly string home = Product.NewHome();

        /// <summary>
        /// Only file sizes matter, so the content is zero bytes.
        /// </summary>
        void Lay(string path, int bytes)
        {
            var file = Path.Combine(home, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[bytes]);
        }

        /// <summary>db1 (a file group FG1 beside PRIMARY and a log) and db2 on INST1; with backups of both.</summary>
        string LayInstance(bool backups)
        {
            Lay("sql/INST1/db1/db1.mdf", 3000);
            Lay("sql/INST1/db1/db1_log.ldf", 500);
            Lay("sql/INST1/db1/FG1/db1_2.ndf", 700);
            Lay("sql/INST1/db2/db2.mdf", 2000);
            // The backup command's output is discarded with Out-Null so it does not mix with the
            // tagged lines.
            return backups ? $"& mono '{Product.Bin}/tdpsqlc.exe' backup db1,db2 full /sqlserver=INST1 | Out-Null; " : "";
        }

        string[] Pwsh(string script)
        {
            var (rc, output) = Product.Start(home, "pwsh", "-NoProfile", "-Command", script);
            // TrimEnd removes the carriage returns and trailing spaces that would spoil exact
            // matches.
            return output.Split('\n').Select(l => l.TrimEnd()).ToArray();
        }

        /// <summary>The error records a command wrote, as "E:id:first line of the message".</summary>
        static string Errors(string command) => $"{command} -ErrorVariable e -ErrorAction SilentlyContinue; $e | % {{ 'E:' + $_.FullyQualifiedErrorId.Split(',')[0] + ':' + $_.Exception.Message.Split([char]10)[1].Trim() }}; ";

        [Fact]
        public void DatabasesFileGroupsServerAndConnectionAreListedAndAnUnknownDatabaseIsAnError()
        {
            var lines = Pwsh(LayInstance(false)
                + "Get-DpSqlComponent -SqlServer INST1 | % { 'C:' + $_.SQLDatabaseName }; "
                + "Get-DpSqlComponent -SqlServer INST1 -Private | % { 'P:' + $_.GetType().Name + ':' + $_.DbName + ':' + $_.SpaceUsed }; "
                + "Get-DpSqlFileGroups -SqlServer INST1 -Name db1 | % { 'G:' + $_.DbName + ':' + $_.GroupName + ':' + $_.LogicalName }; "
                + "Get-DpSqlInformation -SqlServer INST1 | % { 'I:' + $_.SQLServerName + ':' + $_.SelectableComponents }; "
                + "Get-DpSqlInformation -SqlServer INST1 -Private | % { 'PI:' + $_.GetType().Name }; "
                + "Get-DpSqlConnection | % { 'N:' + $_.Nodename + ':' + $_.TSMServerName }; "
                + Errors("Get-DpSqlComponent -SqlServer INST1 -Name nosuchdb"));

            Assert.Equal(new[] { "C:db1", "C:db2" }, lines.Where(l => l.StartsWith("C:")));
            // SpaceUsed is "0.00" for both databases even though their files are laid out with
            // sizes.
            Assert.Equal(new[] { "P:SqlBackupItem:db1:0.00", "P:SqlBackupItem:db2:0.00" }, lines.Where(l => l.StartsWith("P:")));
            // Sorted by ordinal because the order is not fixed; the log file has an empty group,
            // and ':' sorts before 'F' and 'P', so it comes first.
            Assert.Equal(new[] { "G:db1::db1_log", "G:db1:FG1:db1_2", "G:db1:PRIMARY:db1" }, lines.Where(l => l.StartsWith("G:")).OrderBy(l => l, System.StringComparer.Ordinal));
            Assert.Contains("I:INST1:db1,db2", lines);
            // -Private returns two objects: the information and then a status object.
            Assert.Equal(new[] { "PI:SqlInformation", "PI:FmCmdletStatus" }, lines.Where(l => l.StartsWith("PI:")));
            // The node name is the machine name with _SQL appended, and the server is the tsm
            // folder under the home.
            Assert.Contains($"N:{System.Environment.MachineName}_SQL:{home}/tsm", lines);
            Assert.Contains("E:404:No match for nosuchdb on INST1.", lines);
        }

        [Fact]
        public void BackupsAreListedMountedDismountedInactivatedAndCounted()
        {
            var lines = Pwsh(LayInstance(true)
                + "Get-DpSqlBackup | % { 'B:' + $_.SQLDatabaseName + ':' + $_.BackupObjectState }; "
                + "Get-DpSqlBackup -Private | % { 'P:' + $_.GetType().Name + ':' + $_.Name + ':' + $_.State }; "
                + "Get-DpSqlBackup -Types | % { 'T:' + $_.SQLDatabaseName + ':' + $_.ActiveFullBackupCount }; "
                + "Get-DpSqlBackup db1 -Full -FileInfo | % FileInfoList | ? SQLFileLogicalName -eq db1 | % { 'F:' + $_.SQLFilePhysicalName }; "
                + $"& mono '{Product.Bin}/tdpsqlc.exe' backup db1 log /sqlserver=INST1 | Out-Null; "
                + "Mount-DpSqlBackup -MountPair 'db1=mnt1'; Get-ChildItem mnt1 -Recurse -File | % { 'M:' + $_.Name }; "
                + "Dismount-DpSqlBackup -MountPoints mnt1; 'U:' + (Test-Path mnt1); "
                + "Get-DpSqlManagedCapacity | % { 'MC:' + $_.TotalManagedCapacity }; "
                + "Get-DpSqlManagedCapacity -Detailed | % { 'MD:' + $_.Volume + ':' + $_.ManagedCapacity }; "
                + "Remove-DpSqlBackup -Name db2 -LegacyFull; "
                + "Get-FcmMmcActivity | % { 'A:' + $_.Activity + ':' + $_.Components + ':' + $_.StatusType }; "
                + "Get-DpSqlBackup -All | % { 'R:' + $_.SQLDatabaseName + ':' + $_.BackupObjectState }; "
                + Errors("Mount-DpSqlBackup -MountPair 'nosuchdb=mnt2'"));

            // Both databases have one active full backup from LayInstance.
            Assert.Equal(new[] { "B:db1:Active", "B:db2:Active" }, lines.Where(l => l.StartsWith("B:")));
            Assert.Equal(new[] { "P:SqlRestoreItem:db1:Active", "P:SqlRestoreItem:db2:Active" }, lines.Where(l => l.StartsWith("P:")));
            Assert.Equal(new[] { "T:db1:1", "T:db2:1" }, lines.Where(l => l.StartsWith("T:")));
            // The physical name joins the home path and the file name with a backslash.
            Assert.Equal(new[] { $"F:{home}/sql/INST1/db1\\db1.mdf" }, lines.Where(l => l.StartsWith("F:")));
            // Mounting the db1 backup exposes all three of its files.
            Assert.Equal(new[] { "M:db1.mdf", "M:db1_2.ndf", "M:db1_log.ldf" }, lines.Where(l => l.StartsWith("M:")).OrderBy(l => l, System.StringComparer.Ordinal));
            Assert.Contains("U:False", lines);
            // The asserted figures add up as 3000+500+700=4200 for db1's full backup plus 500, the
            // size of db1_log.ldf, after its log backup, giving 4700; db2's 2000 brings the total
            // to 6700.
            Assert.Contains("MC:6700", lines);
            Assert.Equal(new[] { "MD:db1:4700", "MD:db2:2000" }, lines.Where(l => l.StartsWith("MD:")));
            // One activity lists both components, because LayInstance backed up db1 and db2 in one
            // command.
            Assert.Contains("A:Legacy Backup:db1, db2:Success", lines);
            // -All lists inactive backups too: db2's removed full shows as Inactive, and db1
            // appears twice, for its full and its log backup.
            Assert.Equal(new[] { "R:db1:Active", "R:db2:Inactive", "R:db1:Active" }, lines.Where(l => l.StartsWith("R:")));
            Assert.Contains("E:404:No backup of nosuchdb to mount.", lines);
        }

        [Fact]
        public void PoliciesAreAddedCopiedChangedListedAndRemovedAndADuplicateIsAnError()
        {
            // GOLD keeps 3 snapshots for 30 days, and SILVER is a copy of it, so its 30 days come
            // from GOLD.
            var lines = Pwsh("Add-DpSqlPolicy -Name GOLD -VersRetain 3 -DaysRetain 30 -PassThru | % { 'A:' + $_.PolicyName + ':' + $_.NumberOfSnapshotsToKeep }; "
                + "Copy-DpSqlPolicy -Name GOLD -NewName SILVER -PassThru | % { 'C:' + $_.PolicyName + ':' + $_.NumberOfDaysToRetainSnapshot }; "
                + "Set-DpSqlPolicy -Name SILVER -VersRetain 5; "
                + "Get-DpSqlPolicy | % { 'G:' + $_.PolicyName + ':' + $_.NumberOfSnapshotsToKeep + ':' + $_.NumberOfDaysToRetainSnapshot }; "
                + "Get-DpSqlPolicy -Name SIL* -Private | % { 'P:' + $_.GetType().Name + ':' + $_.PolicyName + ':' + $_.PolicyVersions }; "
                + "Remove-DpSqlPolicy -Name GOLD; "
                + "Get-DpSqlPolicy | % { 'R:' + $_.PolicyName }; "
                + Errors("Add-DpSqlPolicy -Name SILVER"));

            Assert.Contains("A:GOLD:3", lines);
            Assert.Contains("C:SILVER:30", lines);
            // Only SILVER's version count changed, to 5.
            Assert.Equal(new[] { "G:GOLD:3:30", "G:SILVER:5:30" }, lines.Where(l => l.StartsWith("G:")));
            // The wildcard SIL* matches only SILVER.
            Assert.Equal(new[] { "P:TsmFcmPolicyInfo:SILVER:5" }, lines.Where(l => l.StartsWith("P:")));
            Assert.Equal(new[] { "R:SILVER" }, lines.Where(l => l.StartsWith("R:")));
            Assert.Contains("E:409:Policy SILVER already exists.", lines);
        }

        [Fact]
        public void ConfigurationIsSetAndReadBackAndAResetPasswordIsRequiredAfterwards()
        {
            // Configuration properties keep the mixed case of the config keywords. BUFFERSIze is
            // not set here, so 1024 is read back for it.
            var lines = Pwsh("Set-DpSqlConfig -Buffers 4 -SqlServer INST1 -Passthru | % { 'S:' + $_.BUFFers + ':' + $_.SQLSERVer }; "
                + "Get-DpSqlConfig | % { 'G:' + $_.BUFFers + ':' + $_.SQLSERVer + ':' + $_.BUFFERSIze }; "
                + "Get-DpSqlConfig -Private | ? ConfigName -eq BUFFers | % { 'P:' + $_.GetType().Name + ':' + $_.ConfigValue }; "
                + "Reset-DpSqlTsmPassword -OldPassword initial -NewPassword secret -VerifyPassword secret -Force; "
                + "Get-DpSqlConnection -TsmPassword secret | % { 'N:' + $_.Nodename }; "
                + Errors("Get-DpSqlConnection -TsmPassword guess")
                + Errors("Reset-DpSqlTsmPassword -OldPassword secret -Force"));

            Assert.Contains("S:4:INST1", lines);
            Assert.Contains("G:4:INST1:1024", lines);
            Assert.Contains("P:SqlCfgItem:4", lines);
            // The set value is written to tdpsql.cfg under the home as a line starting with BUFF
            // and ending in " 4".
            Assert.Contains(File.ReadAllLines(Path.Combine(home, "TDPSql", "tdpsql.cfg")), l => l.StartsWith("BUFF") && l.EndsWith(" 4"));
            Assert.Contains($"N:{System.Environment.MachineName}_SQL", lines);
            // After the reset, the old guess fails with error id 401.
            Assert.Contains($"E:401:Authentication failure for node {System.Environment.MachineName}_SQL.", lines);
            // A reset with no new password fails with id -1.
            Assert.Contains("E:-1:Passwords are NULL; rc = -1", lines);
        }

        [Fact]
        public void DatabasesAreBackedUpAndRestoredUnderANewNameAndAWorkerErrorIsTheCmdletsError()
        {
            // The RC lines come from -Private output. The relocate restore runs in try/catch
            // because it stops with a terminating error instead of writing a record.
            var lines = Pwsh(LayInstance(false)
                + "Backup-DpSqlComponent -SqlServer INST1 -Name db1 -Full -Private | % { 'B:' + $_.RC }; "
                + "Get-DpSqlBackup | % { 'L:' + $_.SQLDatabaseName }; "
                + "Restore-DpSqlBackup -SqlServer INST1 -Name db1 -Full -IntoDBName db1copy -Private | % { 'R:' + $_.RC }; "
                + "Restore-DpSqlBackup -SqlServer INST1 -Name db1 -Log -After 2024-01-01 -ErrorVariable w -ErrorAction SilentlyContinue; $w | % { 'W:' + $_.FullyQualifiedErrorId.Split(',')[0] }; "
                + "try { Restore-DpSqlBackup -SqlServer INST1 -Name db1 -Full -IntoDBName db1moved -Relocate db1,db1_log -To moved -Private | % { 'M:' + $_.RC } } catch { 'M:' + $_.FullyQualifiedErrorId.Split(',')[0] }; "
                + Errors("Backup-DpSqlComponent -SqlServer INST1 -Name nosuchdb"));

            Assert.Contains("B:0", lines);
            Assert.Equal(new[] { "L:db1" }, lines.Where(l => l.StartsWith("L:")));
            Assert.Contains("R:0", lines);
            // Restoring under a new name creates a database folder of that name.
            Assert.True(File.Exists(Path.Combine(home, "sql/INST1/db1copy/db1.mdf")));
            // The log restore writes two error records, one from the cmdlet's DoWork and one with
            // id -1.
            Assert.Equal(new[] { "W:Restore-DpSqlBackup(DoWork)", "W:-1" }, lines.Where(l => l.StartsWith("W:")));
            // Only the caught error's id is printed; the relocate restore prints no RC line.
            Assert.Equal(new[] { "M:GetContext" }, lines.Where(l => l.StartsWith("M:")));
            // Only the 404 id is checked for the unknown database, not its message.
            Assert.Contains(lines, l => l.StartsWith("E:404:"));
        }
    }
}
