/*
 * A name-value pair for a mount, carrying an ObjectId alongside it.
 */
using Capability.Contracts.FileSystem;

namespace Capability.Implementations.FileSystem
{
    public class FsMountItem : IFsMountItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ObjectId { get; set; }
    }

}
