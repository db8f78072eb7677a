/*
 * Holds a detailed view of one backup. It adds the fields of FcmExcBackup, plus the mount point
 * root, compression, encryption type, client deduplication and instant-restore support, all kept
 * as text. Sizes are doubles in MB and the creation time is a DateTime, and nothing is validated
 * or computed.
 */
using System;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcBackupDetails
    {
        public string ExchangeServerName { get; set; }

        public string BackupDatabaseName { get; set; }

        public string BackupMethod { get; set; }

        public string BackupLocation { get; set; }

        public string BackupObjectType { get; set; }

        public string MountPointsRootDirectory { get; set; }

        public string BackupObjectState { get; set; }

        public DateTime BackupCreationDateTime { get; set; }
        public string BackupCompressed { get; set; }

        public string BackupEncryptionType { get; set; }

        public string BackupClientdeduplicated { get; set; }

        public string BackupSupportsInstantRestore { get; set; }

        public string DataBackupObjectName { get; set; }

        public double DataBackupObjectSizeMB { get; set; }

        public double LogsBackupObjectSizeMB { get; set; }

        public double FileBackupObjectSizeMB { get; set; }
    }
}
