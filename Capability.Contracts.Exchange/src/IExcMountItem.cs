/*
 * An empty interface: it declares no members, so implementing it adds nothing.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcMountItem
    {
    }
}
