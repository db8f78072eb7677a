/*
 * Holds one mount entry as three strings, a name, a value and an object ID, with no logic.
 */
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcMountItem : IExcMountItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ObjectId { get; set; }
    }
}
