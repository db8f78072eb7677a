/*
 * Plain holder for a byte total and the named parts that make it up.
 */
namespace Capability.Implementations.Common
{
    using System.Collections.Generic;

    using Contracts.Common;

    public class CommonManagedCapacity : ICommonManagedCapacity
    {
        public ulong Total { get; set; }

        /// <summary>
        /// Starts null, so callers must assign the list before adding items.
        /// </summary>
        public List<ICommonManagedCapacityItem> ManagedCapacity { get; set; }
    }
}
