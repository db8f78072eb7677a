/*
 * Holds server, domain, Exchange version, writer name and status, local and remote DSM agent
 * nodes, and selectable components as plain strings, and no member computes or checks anything.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcangInfo
    {
        public string ServerName { get; set; }
        public string DomainName { get; set; }
        public string ExchangeServerVersion { get; set; }
        public string WriterName { get; set; }
        public string LocalDSMAgentNode { get; set; }
        public string RemoteDSMAgentNode { get; set; }
        public string WriterStatus { get; set; }
        public string SelectableComponents { get; set; }

    }
}
