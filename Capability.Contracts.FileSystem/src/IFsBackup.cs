/*
 * One file-system backup as listed: names, volume, location, size, state and storage statuses are
 * text, BackupDate is a DateTime, and two bools mark an operation or a mount/unmount in progress.
 */
using System;

namespace Capability.Contracts.FileSystem
{
    public interface IFsBackup
    {
        bool InProgress { get; set; }
        bool MountOrUnmountInProgress { get; set; }
        string InstantRestorable { get; set; }
        string BackupSize { get; set; }
        DateTime BackupDate { get; set; }
        string MountedAs { get; set; }
        string MgmtClass { get; set; }
        string VolumeName { get; set; }
        string VolumeGUID { get; set; }
        string ObjectName { get; set; }
        string BackupState { get; set; }
        string ServerName { get; set; }
        string BackupLocation { get; set; }
        string CompressionStatus { get; set; }
        string EncryptionStatus { get; set; }
        string DeduplicationStatus { get; set; }
        string RestoreInto { get; set; }
    }
}
