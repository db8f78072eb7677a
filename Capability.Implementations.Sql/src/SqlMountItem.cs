/*
 * Holds one mount entry as a name, a value and an object id, all text.
 */
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlMountItem : ISqlMountItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ObjectId { get; set; }
    }
}
