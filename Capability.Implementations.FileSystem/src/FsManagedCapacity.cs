/*
 * Pairs a Total with a list of named byte counts, and nothing here fills the list or sums it into
 * Total.
 */
using Capability.Contracts.FileSystem;
using System.Collections.Generic;

namespace Capability.Implementations.FileSystem
{
    public class FsManagedCapacity : IFsManagedCapacity
    {
        public double Total { get; set; }

        public List<IFsManagedCapacityItem> ManagedCapacity { get; set; }
    }
}
