/*
 * Runs the file-system cmdlets end to end and supplies the Run and Of helpers that ExcCmdletTests
 * also uses. Run wraps each script with a say function in front and an error dump behind, so
 * objects and error records come back as pipe-separated text. Of picks out the lines of one tag.
 * Asserts compare type names, telling public Fcm-prefixed objects from -Private ones, and err
 * lines, which $Error gives newest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The file-system module's cmdlets in pwsh, started by the start script on volumes laid out under a home of the test's own.
    /// </summary>
    public class FsCmdletTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test lays its volumes in a home of
        /// its own.
        /// </summary>
        readonly string home = Product.NewHome();

        /// <summary>Prints each object as "tag|type|property|…" and, at the end, each error record as "err|id|message".</summary>
        const string Say = "function say($tag, [string[]]$p) { process { $o = $_; (@($tag, $o.GetType().Name) + @($p | % { $o.$_ })) -join '|' } }; ";
        /// <summary>
        /// Runs of whitespace, line breaks included, collapse to single spaces, so each error stays
        /// on the one line that Run splits out.
        /// </summary>
        const string Errors = "; $Error | % { 'err|' + $_.FullyQualifiedErrorId + '|' + ($_.Exception.Message -replace '\\s+', ' ').Trim() }";

        internal static List<string[]> Run(string home, string script)
        {
            // Only the second item of the returned pair, the captured output, is used.
            var (_, output) = Product.Start(home, "pwsh", "-NoProfile", "-NonInteractive", "-Command", Say + script + Errors);
            // Carriage returns are dropped before splitting into lines and then into fields at
            // '|'; untagged lines stay in the list, but Of never matches them.
            return output.Replace("\r", "").Split('\n').Select(l => l.Split('|')).ToList();
        }

        internal static string[] Of(List<string[]> lines, string tag)
        {
            // A line "comp|FcmFsComponent|vol1" gives "FcmFsComponent|vol1"; a line without '|'
            // has one field and is skipped.
            return lines.Where(l => l.Length > 1 && l[0] == tag).Select(l => string.Join("|", l.Skip(1))).ToArray();
        }

        void Lay(string path, string text)
        {
            var file = Path.Combine(home, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        [Fact]
        public void VolumesAreListedBackedUpListedRestoredAndDeleted()
        {
            Lay("fs/vol1/docs/a.txt", "first volume");
            // vol2 is an empty folder: listed as a volume, never backed up.
            Directory.CreateDirectory(Path.Combine(home, "fs/vol2"));

            // The restore target is built from $env:VALMEBEX_HOME, and the asserts find it under
            // home, so the started shell sees home as that variable. A point-in-time date one day
            // ahead still picks this backup.
            var r = Run(home,
                "Get-FcmFsComponent | say comp VolumeMountPoint; Get-FcmFsComponent -Private | say pcomp VolumeName; " +
                "Backup-FcmFsComponent vol1 -BackupDestination LOCAL; Backup-FcmFsComponent nosuchvol; " +
                "Get-FcmFsBackup | say list VolumeMountPoint,BackupLocation,BackupState; $b = @(Get-FcmFsBackup -Private)[0]; $b | say plist VolumeName,BackupState; " +
                "Get-FcmFsManagedCapacity | say cap TotalManagedCapacity; Get-FcmFsManagedCapacity -Detailed | say capd Volume,ManagedCapacity; " +
                "Restore-FcmFsBackup \"vol1($($b.ObjectName))\" \"$env:VALMEBEX_HOME/restored\" -NoPrompt; " +
                "Set-FcmFsConfig -DATEformat 2; Restore-FcmFsBackup vol1 \"$env:VALMEBEX_HOME/pit\" -PITDate (Get-Date).AddDays(1) -NoPrompt; " +
                "Remove-FcmFsBackup \"vol1($($b.ObjectName))\" -BackupDestination Local; 'left|' + @(Get-FcmFsBackup -Private).Count");

            Assert.Equal(new[] { "FcmFsComponent|vol1", "FcmFsComponent|vol2" }, Of(r, "comp"));
            Assert.Equal(new[] { "FsComponent|vol1", "FsComponent|vol2" }, Of(r, "pcomp"));
            Assert.Equal(new[] { "FcmFsBackup|vol1|LOCAL|Active" }, Of(r, "list"));
            Assert.Equal(new[] { "FsBackup|vol1|Active" }, Of(r, "plist"));
            // 12 is the byte length of "first volume", the only file on vol1; empty vol2 adds
            // nothing.
            Assert.Equal(new[] { "FcmFsManagedCapacity|12" }, Of(r, "cap"));
            Assert.Equal(new[] { "FcmFsManagedCapacityDetails|vol1|12" }, Of(r, "capd"));
            Assert.Equal("first volume", File.ReadAllText(Path.Combine(home, "restored/docs/a.txt")));
            Assert.Equal("first volume", File.ReadAllText(Path.Combine(home, "pit/docs/a.txt")));
            // Removing the one backup by name leaves zero, even with the destination written as
            // Local rather than LOCAL.
            Assert.Equal(new[] { "0" }, Of(r, "left"));
            var error = Assert.Single(Of(r, "err"));
            Assert.Equal("404,IBM.Taltavel.TSM.Cmdlets.FileSystem.BackupFcmFsComponent|RC: 404 Volume nosuchvol was not found.", error);
        }

        [Fact]
        public void ABackupIsMountedAndDismounted()
        {
            Lay("fs/vol1/a.txt", "mounted");

            // Mountedas resolves despite its casing, because PowerShell member names ignore case.
            var r = Run(home,
                "Backup-FcmFsComponent vol1; $b = @(Get-FcmFsBackup -Private)[0]; " +
                "Mount-FcmFsBackup \"vol1($($b.ObjectName))=mnt\"; Get-FcmFsBackup | say mounted Mountedas; " +
                "Dismount-FcmFsBackup mnt; Get-FcmFsBackup -Private | say dismounted MountedAs");

            Assert.Equal(new[] { "FcmFsBackup|mnt" }, Of(r, "mounted"));
            Assert.Equal(new[] { "FsBackup|" }, Of(r, "dismounted"));
            // Dismounting also deletes the mnt folder under home.
            Assert.False(Directory.Exists(Path.Combine(home, "mnt")));
            Assert.Empty(Of(r, "err"));
        }

        [Fact]
        public void PoliciesAndVssBindingsAreAddedCopiedSetListedAndRemoved()
        {
            // SILVER copies GOLD's 3 versions and 30 days, then only versions become 5. Adding
            // SILVER again is the one expected failure, 409. In a VSS rule, fields are split by
            // '^'; the second shows as Component and the last as ManagementClass. Set with
            // -SeqNumber 0 replaces rule 0's component, and removing rule 0 leaves none.
            var r = Run(home,
                "Add-FcmFsPolicy GOLD -VersRetain 3 -DaysRetain 30 -PassThru | say added PolicyName; Copy-FcmFsPolicy GOLD SILVER | Out-Null; Set-FcmFsPolicy SILVER -VersRetain 5; " +
                "Get-FcmFsPolicy | say pol PolicyName,NumberOfSnapshotsToKeep,NumberOfDaysToRetainSnapshot; Get-FcmFsPolicy -Private | say ppol PolicyName,PolicyVersions; " +
                "Remove-FcmFsPolicy GOLD; Get-FcmFsPolicy | say after PolicyName; Add-FcmFsPolicy SILVER; " +
                "Add-FcmFsVssPolicy '*^vol1^FULL^LOCAL^SILVER'; Get-FcmFsVssPolicy | say vss SequenceNumber,Component,ManagementClass; " +
                "Set-FcmFsVssPolicy '*^vol2^FULL^LOCAL^SILVER' -SeqNumber 0; Get-FcmFsVssPolicy | say vss2 Component; Remove-FcmFsVssPolicy 0; 'vss3|' + @(Get-FcmFsVssPolicy).Count");

            Assert.Equal(new[] { "FcmFsPolicy|GOLD" }, Of(r, "added"));
            Assert.Equal(new[] { "FcmFsPolicy|GOLD|3|30", "FcmFsPolicy|SILVER|5|30" }, Of(r, "pol"));
            Assert.Equal(new[] { "TsmFcmPolicyInfo|GOLD|3", "TsmFcmPolicyInfo|SILVER|5" }, Of(r, "ppol"));
            Assert.Equal(new[] { "FcmFsPolicy|SILVER" }, Of(r, "after"));
            Assert.Equal(new[] { "FcmFsVssPolicy|0|vol1|SILVER" }, Of(r, "vss"));
            Assert.Equal(new[] { "FcmFsVssPolicy|vol2" }, Of(r, "vss2"));
            Assert.Equal(new[] { "0" }, Of(r, "vss3"));
            Assert.Equal(new[] { "409,IBM.Taltavel.TSM.Cmdlets.FileSystem.AddFcmFsPolicy|RC: 409 Policy SILVER already exists." }, Of(r, "err"));
        }

        [Fact]
        public void ConfigurationIsSetAndReadConnectionShownAndPasswordReset()
        {
            var r = Run(home,
                "Reset-FcmFsTsmPassword -OldPassword initial -NewPassword secret -VerifyPassword secret -Force; " +
                "Set-FcmFsConfig -DATEformat 2 -PRESNapshotcmd pre.cmd; Get-FcmFsConfig | say cfg DATEformat,PRESNapshotcmd; " +
                "Get-FcmFsConfig | Set-FcmFsConfig -TIMEformat 3 -Passthru | say piped DateFormat,TimeFormat; Get-FcmFsConfig -Private | say pcfg DateFormat,TimeFormat; " +
                "Get-FcmFsConfig -Private | Set-FcmFsConfig -NUMBERformat 4 -Passthru | say ppiped DateFormat,NumberFormat; " +
                "Get-FcmFsConnection | say conn NodeName,DomainName; Get-FcmFsConnection -Private | say pconn Nodename; " +
                "Get-FcmFsBackup -TsmPassword secret; Get-FcmFsBackup -TsmPassword initial; Reset-FcmFsTsmPassword -OldPassword secret -Force");

            Assert.Equal(new[] { "FcmFsConfiguration|2|pre.cmd" }, Of(r, "cfg"));
            // Piping either the public or the -Private config into Set with -Passthru returns the
            // private FsConfigFile and keeps earlier settings: date 2 stays as time 3 or number 4
            // is added.
            Assert.Equal(new[] { "FsConfigFile|2|3" }, Of(r, "piped"));
            Assert.Equal(new[] { "FsConfigFile|2|3" }, Of(r, "pcfg"));
            Assert.Equal(new[] { "FsConfigFile|2|4" }, Of(r, "ppiped"));
            // The node name is the computer name with _FS appended.
            var node = System.Environment.MachineName + "_FS";
            Assert.Equal(new[] { "FcmFsConnection|" + node + "|STANDARD" }, Of(r, "conn"));
            Assert.Equal(new[] { "TsmConnectionInfo|" + node }, Of(r, "pconn"));
            // Newest first: the last reset, given no new password, fails with -1, then the listing
            // that used the replaced password fails with 401.
            Assert.Equal(new[] { "-1,IBM.Taltavel.TSM.Cmdlets.FileSystem.ResetFcmFsTsmPassword|RC: -1 Passwords are NULL; rc = -1",
                "401,IBM.Taltavel.TSM.Cmdlets.FileSystem.GetFcmFsBackup|RC: 401 Authentication failure for node " + node + "." }, Of(r, "err"));
        }
    }
}
