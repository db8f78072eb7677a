/*
 * Declares no members; implementing it adds nothing for a caller.
 */
namespace Capability.Contracts.FileSystem
{
    public interface IFsMountItem
    {
    }
}
