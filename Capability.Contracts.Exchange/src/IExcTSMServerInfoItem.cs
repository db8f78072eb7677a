/*
 * An interface without members, so implementing it requires no code at all.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcTSMServerInfoItem
    {
    }
}
