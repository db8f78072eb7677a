/*
 * Declares no members, so any class can implement it without adding code.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcDBItem
    {
    }
}
