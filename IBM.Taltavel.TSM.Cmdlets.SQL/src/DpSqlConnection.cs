/*
 * Carries connection details as strings: node name, server host name, API version, server name,
 * type and version, compression mode, domain, active policy set and default management class. The
 * type has no logic of its own.
 */
using Capability.Contracts.Sql;
using Capability.Contracts.Common;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlConnection
    {
        public string Nodename { get; set; }
        public string NetWorkHostNameofServer { get; set; }
        public string TSMAPIVersion { get; set; }
        public string TSMServerName { get; set; }
        public string TSMServerType { get; set; }
        public string TSMServerVersion { get; set; }
        public string CompressionMode { get; set; }
        public string DomainName { get; set; }
        public string ActivePolicySet { get; set; }
        public string DefaultManagementClass { get; set; }

    }
}
