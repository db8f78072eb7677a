/*
 * Holds the details of one backup as a plain, settable, serializable record behind IFsBackup. It
 * has flags for in-progress, mount and restore state, along with the backup's volume, object,
 * server, location, size and storage attributes.
 */
using Capability.Contracts.FileSystem;
using Valmebex.Common;
using System;

namespace Capability.Implementations.FileSystem
{
    [Serializable]
    public class FsBackup : IFsBackup
    {
        public bool InProgress { get; set; }

        public bool MountOrUnmountInProgress { get; set; }

        public bool Restorable { get; set; }
        public string InstantRestorable { get; set; }

        /// <summary>
        /// The size is kept as text, but the attribute declares double as its filter data type, so
        /// it is meant to hold a number such as "1024".
        /// </summary>
        [FmFilterDataType(typeof(double))]
        public string BackupSize { get; set; }

        public DateTime BackupDate { get; set; }

        public string MountedAs { get; set; }
        public string MgmtClass { get; set; }
        public string VolumeName { get; set; }
        public string VolumeGUID { get; set; }
        public string ObjectName { get; set; }
        public string BackupState { get; set; }
        public string ServerName { get; set; }
        public string BackupLocation { get; set; }
        public string CompressionStatus { get; set; }
        public string EncryptionStatus { get; set; }
        public string DeduplicationStatus { get; set; }
        public string RestoreInto { get; set; }
    }
}
