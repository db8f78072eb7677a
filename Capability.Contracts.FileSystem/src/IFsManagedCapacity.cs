/*
 * An empty interface; implementing it requires no code at all.
 */
namespace Capability.Contracts.FileSystem
{
    public interface IFsManagedCapacity
    {
    }
}
