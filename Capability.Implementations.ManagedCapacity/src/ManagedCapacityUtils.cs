/*
 * Answers capacity queries with fixed values rather than measured ones: a total figure and a list
 * of three volumes with their byte counts.
 */
using System.Collections.Generic;
using Capability.Contracts.ManagedCapacity;

namespace Capability.Implementations.ManagedCapacity
{
    /// <summary>
    /// Dummy implementation - returns fake data
    /// </summary>
    public class ManagedCapacityUtils : IManagedCapacityUtils
    {

        /// <summary>
        /// Returns a constant and does not add up QueryDetailedCapacity's entries.
        /// </summary>
        public double QueryTotalCapacity()
        {
            return 104571895754;
        }

        /// <summary>
        /// A new list is built on each call, so a caller's changes never reach later results;
        /// entries always come in the order C:, D:, E:.
        /// </summary>
        public List<mcSnapshotVolumeInfo> QueryDetailedCapacity()
        {
            List<mcSnapshotVolumeInfo> volumeInfoList = new List<mcSnapshotVolumeInfo>();

            mcSnapshotVolumeInfo v1 = new mcSnapshotVolumeInfo();
            v1.VolumeId = "C:";
            v1.CapacityInBytes = 20000000546;
            
            mcSnapshotVolumeInfo v2 = new mcSnapshotVolumeInfo();
            v2.VolumeId = "D:";
            v2.CapacityInBytes = 4000294;

            mcSnapshotVolumeInfo v3 = new mcSnapshotVolumeInfo();
            v3.VolumeId = "E:";
            v3.CapacityInBytes = 84567890000;

            volumeInfoList.Add(v1);
            volumeInfoList.Add(v2);
            volumeInfoList.Add(v3);

            return volumeInfoList;

        }
    }
}
