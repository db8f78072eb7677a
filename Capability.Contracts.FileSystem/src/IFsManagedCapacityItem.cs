/*
 * Has no members, so any class can implement it without adding code.
 */
namespace Capability.Contracts.FileSystem
{
    public interface IFsManagedCapacityItem
    {
    }
}
