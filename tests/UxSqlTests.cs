using System.Collections.Generic;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Valmebex.Ux.Workloads.SQL.Objects;
using Xunit;

namespace Valmebex.Tests
{
    /// <summary>
    /// The console's SQL recover tab: the rule that checks a selection of backups before a restore.
    /// </summary>
    public class UxSqlTests
    {
        private static SqlRestoreItem Item(TDPBackupType type, TDPBackupMethod method)
        {
            return new SqlRestoreItem { BackupType = type, BackupMethod = method };
        }

        [Fact]
        public void RestoreSelectionMixingLegacyAndVssFullBackupsIsRefused()
        {
            var mixed = new List<ISqlRestoreItem>
            {
                Item(TDPBackupType.BT_FULL, TDPBackupMethod.BM_LEGACY),
                Item(TDPBackupType.BT_FULL, TDPBackupMethod.BM_VSS_BACKUP),
            };
            var legacyOnly = new List<ISqlRestoreItem>
            {
                Item(TDPBackupType.BT_FULL, TDPBackupMethod.BM_LEGACY),
                Item(TDPBackupType.BT_FILEGROUP, TDPBackupMethod.BM_LEGACY),
            };

            Assert.Equal(OrderSelectedError.AUTOSELECTED_FULLVSSANDLEGCY, OrderSqlRestoreItems.CheckValidOperation(mixed));
            Assert.Equal(OrderSelectedError.AUTOSELECTED_SUCCEED, OrderSqlRestoreItems.CheckValidOperation(legacyOnly));
        }
    }
}
