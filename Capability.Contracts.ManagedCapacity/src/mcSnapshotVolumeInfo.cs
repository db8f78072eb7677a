namespace Capability.Contracts.ManagedCapacity
{
    /// <summary>
    /// Capacity of one snapshot volume.
    /// </summary>
    public class mcSnapshotVolumeInfo
    {
        public string VolumeId { get; set; }
        public long CapacityInBytes { get; set; }
    }
}
