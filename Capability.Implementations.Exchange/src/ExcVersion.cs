/*
 * Holds an Exchange version in four short parts. EXCHANGE_VERSION_2010 is a static int of 14, not
 * a const, so it is not inlined into callers and can be reassigned.
 */
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcVersion : IExcVersion
    {
        public static int EXCHANGE_VERSION_2010 = 14;

        public short version { get; set; }
        public short release { get; set; }
        public short level { get; set; }
        public short modification { get; set; }
    }
}
