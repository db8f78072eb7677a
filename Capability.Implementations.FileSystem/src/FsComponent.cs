/*
 * Describes one volume on a server, with its size and used size stored as text but tagged to
 * filter as doubles.
 */
using Capability.Contracts.FileSystem;
using Valmebex.Common;

namespace Capability.Implementations.FileSystem
{
    public class FsComponent : IFsComponent
    {
        public bool InProgress { get; set; }

        public string VolumeName { get; set; }
        public string ServerName { get; set; }
        [FmFilterDataType(typeof(double))]
        public string VolumeSize { get; set; }
        [FmFilterDataType(typeof(double))]
        public string VolumeSizeUsed { get; set; }
        public string VolumeGUID { get; set; }
    }
}
