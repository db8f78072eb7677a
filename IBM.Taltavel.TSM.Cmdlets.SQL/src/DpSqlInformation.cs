/*
 * Holds string facts about one SQL server instance: its version, cluster field, writer name and
 * status, local and remote agent nodes, and selectable components.
 */
using Capability.Contracts.Sql;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
     public class DpSqlInformation
    {
        public string SQLServerName { get; set; }
        public string SQLServerVersion { get; set; }
        public string MSCSCluster { get; set; }
        public string WriterName { get; set; }
        public string LocalDSMAgentNode { get; set; }
        public string RemoteDSMAgentNode { get; set; }
        public string WriterStatus { get; set; }
        public string SelectableComponents { get; set; }

    }
}
