/*
 * Declares no members, so implementing it adds nothing for a caller to use.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExchangeTaskStatusDetailsProtect
    {
    }
}
