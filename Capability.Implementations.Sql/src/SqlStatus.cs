/*
 * Pairs a return code with a list of message lines for a SQL operation's outcome.
 */
using System.Collections.Generic;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlStatus : ISqlStatus
    {
        public SqlStatus()
        {
            // Messages starts as an empty list, so callers can add lines without a null check.
            this.Messages = new List<string>();
        }

        public int RC { get; set; }
        public List<string> Messages { get; set; }
    }
}
