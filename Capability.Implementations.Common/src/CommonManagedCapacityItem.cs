/*
 * One named byte count, kept as plain settable properties with no defaults.
 */
namespace Capability.Implementations.Common
{
    using Contracts.Common;

    public class CommonManagedCapacityItem : ICommonManagedCapacityItem
    {
        public string Name { get; set; }

        public ulong Bytes { get; set; }
    }
}
