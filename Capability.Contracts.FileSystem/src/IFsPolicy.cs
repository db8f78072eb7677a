/*
 * An interface with no members, so implementing it needs no code.
 */
namespace Capability.Contracts.FileSystem
{
    public interface IFsPolicy
    {
    }
}
