/*
 * One volume that can be backed up; its sizes, like its GUID, are kept as text.
 */
namespace Capability.Contracts.FileSystem
{
    public interface IFsComponent
    {
        bool InProgress { get; set; }
        string VolumeName { get; set; }
        string ServerName { get; set; }
        string VolumeSize { get; set; }
        string VolumeSizeUsed { get; set; }
        string VolumeGUID { get; set; }
    }
}
