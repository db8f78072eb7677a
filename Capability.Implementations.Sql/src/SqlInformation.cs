/*
 * Holds descriptive facts about a SQL server instance, all as text, including VSS writer details
 * and its local and remote DSM agent nodes.
 */
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlInformation : ISqlInformation
    {
        public string SqlServerName { get; set; }

        /// <summary>
        /// The version is split into major, minor and build parts, each stored as text.
        /// </summary>
        public string SqlServerVersionMajor { get; set; }
        public string SqlServerVersionMinor { get; set; }
        public string SqlServerVersionBuild { get; set; }

        public string SqlProductTitle { get; set; }
        public string SqlIsClustered { get; set; }
        public string SqlVSSWriterName { get; set; }
        public string LocalDSMAgentNode { get; set; }
        public string RemoteDSMAgentNode { get; set; }
        public string SqlVSSWriterStatus { get; set; }
        public string SqlVSSSelectedComponent { get; set; }
    }
}
