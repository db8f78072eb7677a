/*
 * Names a volume and object to back up, where the backup goes, and where a restore puts it.
 */
using Valmebex.Common;           

using Capability.Contracts.FileSystem;

namespace Capability.Implementations.FileSystem
{   
    public class FsBackupItem : IFsBackupItem
    {
        public string VolumeName { get; set; }
        public string ObjectName { get; set; }
        public string BackupDestination { get; set; }
        public string RestoreInto { get; set; }
    } 
}
