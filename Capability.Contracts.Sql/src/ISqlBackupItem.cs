/*
 * Declares the row shapes returned when databases are listed for backup, one row per database in
 * ISqlBackupItem and one row per database file in ISqlBackupItemGroupFile. Sizes arrive as
 * strings, database options as separate flags, and both shapes carry the same five
 * availability-group fields.
 */
using Capability.Contracts.Common;

namespace Capability.Contracts.Sql
{
    public interface ISqlBackupItem
    {
        string DbName { get; set; }
        /// <summary>
        /// Sizes are strings, not numbers, so sorting or summing them needs a parse first.
        /// </summary>
        string SpaceUsedInMB { get; set; }
        string LogUsedInMB { get; set; }

        string SpaceUsed { get; set; }
        string LogUsed { get; set; }
        string SpaceAllocated { get; set; }
        string LogAllocated { get; set; }
        int Compatibility { get; set; }
        string Attributes { get; set; }

        bool DbIsSystemDatabase { get; set; }
        bool DbIsTruncateLogOnCheckpoint { get; set; }
        bool DbIsSelectIntoBulkCopy { get; set; }
        bool DbIsDboUseOnly { get; set; }
        bool DbIsReadOnly { get; set; }
        bool DbIsSingleUser { get; set; }
        bool DbIsAutoClose { get; set; }
        bool DbIsAutoShrink { get; set; }
        bool DbIsTornPageDetection { get; set; }
        bool DbHasBadName { get; set; }

        /// <summary>
        /// Per-row int result, held on the item itself so one row can carry its own code within a
        /// list that was otherwise returned.
        /// </summary>
        int SqlReturnCode { get; set; }

        bool DbIsDisabled { get; set; }

        /// <summary>
        /// These five fields repeat in ISqlBackupItemGroupFile with the same names and types, so a
        /// file row can be read for group state without looking up its database row.
        /// </summary>
        string SqlAagName { set; get; }
        string SqlReplicaRole { set; get; }
        string DbSyncStateDesc { set; get; }
        int DbSyncState { set; get; }
        bool DbIsSecondary { set; get; }

        // From SysDatabases
        string SqlDatabaseStatus { get; set; }
        string SqlDatabaseOptions { get; set; }  
    } // ISqlBackupItem

    public interface ISqlBackupItemGroupFile
    {
        string DbName { get; set; }
        string GroupName { get; set; }
        string LogicalName { get; set; }
        string PhysicalName { get; set; }
        string SpaceUsedInMB { get; set; }
        bool FileIsPrimary { get; set; }

        // group include this file
        bool FileIsSelected { get; set; }

        /// <summary>
        /// Kept apart from FileIsSelected, so a file can be selected yet not allowed, or the
        /// reverse.
        /// </summary>
        bool FileAllowBackup { get; set; }

        string SqlAagName { set; get; }
        string SqlReplicaRole { set; get; }
        string DbSyncStateDesc { set; get; }
        int DbSyncState { set; get; }
        bool DbIsSecondary { set; get; }
    } // ISqlBackupItemGroupFile
}
