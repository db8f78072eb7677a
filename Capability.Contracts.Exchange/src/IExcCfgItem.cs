/*
 * An interface with no members; implementing it requires no code at all.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcCfgItem
    {
    }
}
