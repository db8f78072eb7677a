/*
 * Adds no members; the Exchange recover status details come entirely from
 * TsmTaskStatusDetailsRestore.
 */
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;

namespace Capability.Implementations.Exchange
{
    public class ExchangeTaskStatusDetailsRecover : TsmTaskStatusDetailsRestore, IExchangeTaskStatusDetailsRecover
    {
    }
}
