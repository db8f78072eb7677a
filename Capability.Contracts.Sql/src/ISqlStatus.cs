/*
 * Holds an operation's outcome as a numeric return code RC plus message lines.
 */
using System.Collections.Generic;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Status
    /// </summary>
    public interface ISqlStatus
    {
        List<string> Messages { get; set; }

        int RC { get; set; }

    }
}
