/*
 * Names one volume or object, with its backup destination and restore target, all as text.
 */
namespace Capability.Contracts.FileSystem
{
    public interface IFsBackupItem
    {
        string VolumeName { get; set; }
        string ObjectName { get; set; }
        string BackupDestination { get; set; }
        string RestoreInto { get; set; }
    }
}
