/*
 * Plain settable record of the connection details for a node and the server it reaches: names,
 * versions, policy domain and set, default management class and compression mode. Everything is
 * kept as strings and nothing is set by default.
 */
namespace Capability.Implementations.Common
{
    using Contracts.Common;

    public class TsmConnectionInfo : ITsmConnectionInfo
    {
        public string Nodename { get; set; }

        public string ServerNetworkHostName { get; set; }

        public string TsmApiVersion { get; set; }

        public string ServerName { get; set; }

        public string ServerType { get; set; }

        public string ServerVersion { get; set; }

        public string DomainName { get; set; }

        public string ActivePolicySet { get; set; }

        public string DefaultMgmtClass { get; set; }

        public string CompressionMode { get; set; }

        public string TsmApiConfigFile { get; set; }

        public string RemoteServerName { get; set; }

    }
}
