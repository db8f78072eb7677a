/*
 * Declares no members, so any class can implement it without adding code.
 */
namespace Capability.Contracts.ManagedCapacity
{
    public interface IManagedCapacityUtils
    {
    }
}
