/*
 * Describes one VM backup and lists its databases; unlike the database items, its BackupDate is a
 * DateTime.
 */
using System;
using System.Collections.Generic;

namespace Capability.Contracts.Sql
{
    public interface ISqlVeBackupVeLevelItem: ICloneable
    {
        string VMName { get; set; }
        string BackupType { get; set; }
        string BackupId { get; set; }
        string BackupSize { get; set; }
        DateTime BackupDate { get; set; }
        List<ISqlVeBackupDatabaseLevelItem> DatabaseList { get; set; }
    }
}
