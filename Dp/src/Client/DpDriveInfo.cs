/*
 * Plain data holder for a drive's name, root, type, format, label, readiness and byte sizes, with
 * the drive type kept as text.
 */
namespace Dp.Client
{
    public class DpDriveInfo
    {
        public long AvailableFreeSpace;
        public string DriveFormat;
        public string DriveType;
        public bool IsReady;
        public string Name;
        public string RootDirectory;
        public long TotalFreeSpace;
        public long TotalSize;
        public string VolumeLabel;
    }
}
