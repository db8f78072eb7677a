/*
 * Pairs a configuration option name with its value, both held as strings.
 */
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcCfgItem : IExcCfgItem
    {
        public string ConfigName { get; set; }
        public string ConfigValue { get; set; }

    }
}
