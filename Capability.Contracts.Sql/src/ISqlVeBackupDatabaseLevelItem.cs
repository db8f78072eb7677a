/*
 * Describes one database inside a VM backup, with every field, dates and sizes included, held as a
 * string.
 */
using System;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Items of this type fill ISqlVeBackupVeLevelItem.DatabaseList.
    /// </summary>
    public interface ISqlVeBackupDatabaseLevelItem : ICloneable
    {
        string DatabaseName { get; set; }
        string Size { get; set; }
        string BackupState { get; set; }
        string BackupType { get; set; }
        string SqlInstance { get; set; }
        string BackupDate { get; set; }
        string VMName { get; set; }
        string BackupId { get; set; }
        string DataSpaceAllocated { get; set; }
        string DataSpaceUsed { get; set; }
    }
}
