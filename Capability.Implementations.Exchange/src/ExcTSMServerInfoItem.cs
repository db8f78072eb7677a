/*
 * Holds details of a TSM client node and its server: names, API and server version parts,
 * compression mode, domain and policy settings, with no logic.
 */
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcTSMServerInfoItem : IExcTSMServerInfoItem
    {
        public string nodeName { get; set; }
        public string hostName { get; set; }
        public int tsmAPIVersion { get; set; }
        public int tsmAPIRelease { get; set; }
        /// <summary>
        /// tsmAPILevel is a string while serverLevel is an int, so the two levels cannot be
        /// compared without conversion.
        /// </summary>
        public string tsmAPILevel { get; set; }

        public string serverName { get; set; }
        public string serverType { get; set; }
        public int serverVersion { get; set; }
        public int serverRelease { get; set; }
        public int serverLevel { get; set; }

        public string compressionMode { get; set; }
        public string domainName { get; set; }
        public string activePolicySet { get; set; }
        public string defaultManagmentClass { get; set; }
    }
}
