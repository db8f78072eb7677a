/*
 * Has no members at all, so implementing it needs no code.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcQueryOptions
    {
    }
}
