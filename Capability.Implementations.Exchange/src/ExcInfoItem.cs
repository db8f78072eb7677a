/*
 * Describes one Exchange server: its names, version, databases and VSS writer details.
 */
using System.Collections.Generic;
using Capability.Contracts.Exchange;

namespace Capability.Implementations.Exchange
{
    public class ExcInfoItem : IExcInfoItem
    {
        public string ServerName { get; set; }
        public string DomainName { get; set; }
        public IExcVersion ExcVersion { get; set; }
        public string ExcName { get; set; }
        public List<IExcBackupItem> DataBases { get; set; }
        public string VSS_WriterName { get; set; }
        public string VSS_LocalDSMAgentNode { get; set; }
        public string VSS_RemoteDSMAgentNode { get; set; }
        public string VSS_WriterStatus { get; set; }
        public string VSS_SelectableComponents {get; set;}

        /// <summary>
        /// Sets every string to empty, ExcVersion to a new ExcVersion whose four parts are zero,
        /// and DataBases to an empty list. A fresh item therefore has no null members for code that
        /// reads them or appends to them.
        /// </summary>
        public ExcInfoItem()
        {
            ServerName = string.Empty;
            DomainName = string.Empty;
            ExcVersion = new ExcVersion();
            ExcName = string.Empty;
            DataBases = new List<IExcBackupItem>();
            VSS_WriterName = string.Empty;
            VSS_LocalDSMAgentNode = string.Empty;
            VSS_RemoteDSMAgentNode = string.Empty;
            VSS_WriterStatus = string.Empty;
            VSS_SelectableComponents = string.Empty;
        }
    }
}
