/*
 * Outcome of an Exchange call: a numeric RC plus a list of text messages.
 */
using System.Collections.Generic;

namespace Capability.Contracts.Exchange
{
    public interface IExcStatus
    {
        int RC { get; set; }
        List<string> Messages { get; set; }
    }
}
