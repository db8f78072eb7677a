/*
 * One named entry in a managed capacity list, with its size in bytes.
 */
using Capability.Contracts.FileSystem;

namespace Capability.Implementations.FileSystem
{
    public class FsManagedCapacityItem : IFsManagedCapacityItem
    {
        public string Name { get; set; }
        public double Bytes { get; set; }
    }
}
