/*
 * Holds one configuration setting as a name and a text value.
 */
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlCfgItem : ISqlCfgItem
    {
        public string ConfigName { get; set; }
        public string ConfigValue { get; set; }
    }
}
