/*
 * Checks contract and engine types without the UI or a product home: settings text parsing, the
 * keywords the SQL engine builds, string tables indexed by enum values, enum members that must
 * share a value, restore status parsing, mailbox filter switches, and the failure of the mail
 * helper start. No test sets environment variables, so the class needs no collection.
 */
using System;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Valmebex.Mapi;
using Xunit;
using BackupType = Capability.Contracts.Sql.SqlSettingConstants.BackupType;

namespace Valmebex.Tests
{
    public class ContractsTests
    {
        [Fact]
        public void SqlBackupOptionsComeFromTheSettingsText()
        {
            // Keys match without regard to case ("method") and spaces after a semicolon are
            // allowed. The text "many" cannot be read as a number, and the test expects
            // DiffEstimate 20.
            var options = SqlBackupOptions.FromString("method=VSS; Destination=Local;Stripes=4;DiffEstimate=many");
            Assert.Equal("VSS", options.Method);
            Assert.Equal("Local", options.Destination);
            Assert.Equal(4, options.Stripes);
            Assert.Equal(20, options.DiffEstimate);

            // Null text yields the default options: legacy method, TSM destination, one stripe,
            // Truncate on.
            var defaults = SqlBackupOptions.FromString(null);
            Assert.Equal(SqlSettingConstants.LEGACY, defaults.Method);
            Assert.Equal(SqlSettingConstants.TSM, defaults.Destination);
            Assert.Equal(1, defaults.Stripes);
            Assert.True(defaults.Truncate);
        }

        [Fact]
        public void TheCmdletBackupTypesGiveTheEngineItsTypeKeywords()
        {
            var engine = new DpSqlEngine.CapabilityManagerSql();
            // The backup type keyword is the first element of the parameter array the engine
            // builds.
            Func<BackupType, string> keyword = type => engine.BackupSqlComponentGetParameters(new SqlContext { BackupTypeConstant = type })[0];
            Assert.Equal("Full", keyword(BackupType.SQLBACKUPMETHOD_FULL));
            Assert.Equal("CopyFull", keyword(BackupType.SQLBACKUPMETHOD_COPY));
            Assert.Equal("DiffFull", keyword(BackupType.SQLBACKUPMETHOD_DIFFERENTIAL));
            Assert.Equal("Log", keyword(BackupType.SQLBACKUPMETHOD_LNPG));
            Assert.Equal("Group=*", keyword(BackupType.SQLBACKUPMETHOD_FILEGROUP));
            Assert.Equal("File=*", keyword(BackupType.SQLBACKUPMETHOD_FILE));
            Assert.Equal("Set", keyword(BackupType.SQLBACKUPMETHOD_FILEGROUPALL));
        }

        [Fact]
        public void RestoreCommandWordsFollowTheRestoreItemEnums()
        {
            // These tables are indexed by the int value of an enum, so their entries must stay in
            // step with each enum's member order.
            string[] types = RestoreCommonSTRING.BACKUPTYPSTRING;
            Assert.Equal("CopyFull", types[(int)TDPBackupType.Copy]);
            Assert.Equal("CopyFull", types[(int)TDPBackupType.VSSCopyFull]);
            Assert.Equal("DiffFull", types[(int)TDPBackupType.DiffDatabase2K]);
            Assert.Equal("Log", types[(int)TDPBackupType.SQLLOG]);
            // Pins the relative order of enum values, so reordering these members fails the test.
            Assert.True(TDPBackupType.CHANGED_FULL < TDPBackupType.VSSFull);
            Assert.False(TDPBackupType.VSSONLINE < TDPBackupType.VSSFull);
            Assert.Equal("VSS", RestoreCommonSTRING.BACKUPMETHODSTRING[(int)TDPBackupMethod.VssFull]);
            Assert.Equal("legacy", RestoreCommonSTRING.BACKUPMETHODSTRING[(int)TDPBackupMethod.VDI]);
            Assert.Equal("LOCAL", RestoreCommonSTRING.BACKUPDESTINATIONSTRING[(int)TDPBackupLocation.Local]);
            Assert.Equal("TSM", RestoreCommonSTRING.BACKUPDESTINATIONSTRING[(int)TDPBackupLocation.Server]);
        }

        [Fact]
        public void PointInTimeTypesOfTheCmdletAreTheOnesTheManagerSends()
        {
            // Each pair names one enum value by two names; the ToString checks pin which name a
            // value reports.
            Assert.Equal(SqlRestorePITType.MarkNameLogRec, SqlRestorePITType.PITMark);
            Assert.Equal(SqlRestorePITType.MarkNameLogRecDateTime, SqlRestorePITType.PITAfterMark);
            Assert.Equal(SqlRestorePITType.MarkNameBeforeLogRecDateTime, SqlRestorePITType.PITAfterBeforeMark);
            Assert.Contains("Before", SqlRestorePITType.PITAfterBeforeMark.ToString());
            Assert.DoesNotContain("Before", SqlRestorePITType.PITAfterMark.ToString());
        }

        [Fact]
        public void RelocationChoicesOfTheFormAreTheOnesTheRestoreReads()
        {
            Assert.Equal(SqlRelocateType.All2Dir, SqlRelocateType.BackupHomeDir);
            Assert.Equal(SqlRelocateType.AlllogFile, SqlRelocateType.AllLogfiletoOneDir);
            Assert.Equal(SqlRelocateType.AllAll, SqlRelocateType.AllfiletoSeLocation);
            // Pins the order of the relocation values around NoRelocateToVss.
            Assert.True(SqlRelocateType.AllfiletoSeLocation <= SqlRelocateType.NoRelocateToVss);
            Assert.True(SqlRelocateType.LegacyOnlyHome > SqlRelocateType.NoRelocateToVss);
            Assert.Equal(SqlRelocateType.MixedModeRelocateVssFilesToSubDir, SqlRelocateType.VSSLegacyLogfiletoOneDir);
        }

        [Fact]
        public void TheManagersAskTheCallbacksForTheExistingPassword()
        {
            // Each pair must share one value; NewPassword and ExistingPassword must differ.
            Assert.Equal(PasswordCheckType.ExistingPassword, PasswordCheckType.PC_Backup);
            Assert.Equal(PasswordCheckType.CHECK_PWD, PasswordCheckType.FsServer);
            Assert.Equal(PasswordCheckType.Password, PasswordCheckType.CheckTsmPasswordOnly);
            Assert.Equal(PasswordCheckType.SET_PWD, PasswordCheckType.NewPassword);
            Assert.NotEqual(PasswordCheckType.NewPassword, PasswordCheckType.ExistingPassword);
        }

        [Fact]
        public void AFinalRestoreStatusCountsItsMessages()
        {
            string folder;
            int restored;
            bool last;
            MessageParser.MessageStatusType type;
            // The status text is split on the U+001C separator; these five fields must give 5
            // restored, last set and SUCCESS.
            MessageParser.ParseStatus("STATUS\u001cInbox\u001c5\u001c1\u001c0".ToCharArray(), out folder, out restored, out last, out type);
            Assert.Equal(MessageParser.MessageStatusType.SUCCESS, type);
            Assert.Equal(5, restored);
            Assert.True(last);
        }

        [Fact]
        public void AMailboxFilterOnTheRecipientGivesARecipientSwitch()
        {
            var filter = new MapiFilter { RecipientString = "bob" };
            // A recipient filter gives exactly one switch that carries the recipient text.
            Assert.Equal(new[] { "/MAILBOXFILTER=RECIPIENT,bob" }, filter.ToFilterString(new Valmebex.Common.NlsSettings()));
        }

        [Fact]
        public void StartingAMissingMailHelperFailsInsteadOfHanging()
        {
            // Started on a worker task so that a hang cannot block the test thread; WhenAny with a
            // 60-second delay tells a finished start from a hung one.
            var start = System.Threading.Tasks.Task.Run(() => new MAPIInterface().Start(null, null));
            Assert.True(System.Threading.Tasks.Task.WhenAny(start, System.Threading.Tasks.Task.Delay(60000)).Result == start, "Start hung");
            // A faulted task wraps its error in an AggregateException; a start that succeeds
            // leaves Exception null, and the type check then fails.
            Assert.IsType<System.ComponentModel.Win32Exception>(start.Exception?.InnerException);
        }
    }
}
