/*
 * Describes one restorable backup: its identity, where and how it was taken, its SQL Server
 * source, its sizes and states, and per-type counts of active and inactive backups. Location,
 * method, type and versions are held as typed values beside string twins with the UI suffix, and
 * ICloneable lets a caller copy an item through Clone.
 */
using System;
using System.Collections.Generic;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Restore Item
    /// </summary>
    public interface ISqlRestoreItem: ICloneable
    {
        Guid Id { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Local and Vss are the same TDPBackupLocation value, so a VSS local snapshot compares
        /// equal to LOCAL.
        /// </summary>
        TDPBackupLocation Backuplocation { get; set; }
        string BackuplocationUI { get; set; }
        TDPBackupMethod BackupMethod { get; set; }
        string BackupMethodUI { get; set; }
        /// <summary>
        /// Sizes and space figures are strings, so sorting or adding them needs parsing first.
        /// </summary>
        string BackupSize { get; set; }
        /// <summary>
        /// TDPBackupType members keep a fixed order, and many alias names share each value.
        /// </summary>
        TDPBackupType BackupType { get; set; }
        string BackupTypeUI { get; set; }
        string DataSpaceAllocated { get; set; }
        string DataSpaceUsed { get; set; }
        DateTime Date { get; set; }
        string DefaultSortOrder { get; set; }
        DPVersion DpVersion { get; set; }
        string DpVersionUI { get; set; }
        string LogSpaceAllocated { get; set; }
        string LogSpaceUsed { get; set; }
        string MgmtClass { get; set; }
        string MscsCluster { get; set; }
        string ObjectId { get; set; }
        string SqlDbCompatLevel { get; set; }
        string SqlServerName { get; set; }
        SqlVersionInfo SqlServerVersion { get; set; }
        string SqlServerVersionUI { get; set; }
        string State { get; set; }
        /// <summary>
        /// A string here, though ISqlRestoreBackupOption carries stripes as an int.
        /// </summary>
        string Stripes { get; set; }
        DateTime Time { get; set; }
        List<SqlFileLoc> BackupFileLoc { get; set; }
        List<SqlGroupInfo> BackupGroupInfo { get; set; }
        string SqlCompressionStatus { get; set; }
        string SqlChecksumStatus { get; set; }
        string CompressionStatus { get; set; }
        string EncryptionStatus { get; set; }
        string DeduplicationStatus { get; set; }
        string IRSupportedStatus { get; set; }
        string SecondaryReplicaStatus { get; set; }

        //Gui FolderTreeViewItem: 'Backup ID columns'

        bool IsPopulatingLocInfo { get; set; }
        string MountedAs { get; set; }
        /// <summary>BackupDate indicates MM/dd/yyyy</summary>
        string BackupDate { get; set; }
        string BackupSizeKBMB { get; set; }
        /// <summary>
        /// Counts come in active and inactive pairs for each of the seven non-VSS TDPBackupType
        /// members: full, copy full, diff, log, group, file and set.
        /// </summary>
        int ActiveFullBackupCount { get; set; }
        int InactiveFullBackupCount { get; set; }
        int ActiveCopyFullBackupCount { get; set; }
        int InactiveCopyFullBackupCount { get; set; }
        int ActiveDiffBackupCount { get; set; }
        int InactiveDiffBackupCount { get; set; }
        int ActiveLogBackupCount { get; set; }
        int InactiveLogBackupCount { get; set; }
        int ActiveGroupBackupCount { get; set; }
        int InactiveGroupBackupCount { get; set; }
        int ActiveFileBackupCount { get; set; }
        int InactiveFileBackupCount { get; set; }
        int ActiveSetBackupCount { get; set; }
        int InactiveSetBackupCount { get; set; }
        /// <summary>
        /// Byte-unit twins of the space figures above, also strings.
        /// </summary>
        string DataSpaceAllocatedByte { get; set; }
        string DataSpaceUsedByte { get; set; }
        string LogSpaceAllocatedByte { get; set; }
        string LogSpaceUsedByte { get; set; }
        //END Gui FolderTreeViewItem: 'Backup ID columns'

        string DatabaseOptions { get; set; }
    }
}
