/*
 * Describes one Exchange server: its server and domain names, its version as an IExcVersion, and
 * VSS writer details, all as text.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcInfoItem
    {
        string ServerName { get; set; }
        string DomainName { get; set; }
        IExcVersion ExcVersion { get; set; }
        string ExcName { get; set; }
        string VSS_WriterName { get; set; }
        string VSS_LocalDSMAgentNode { get; set; }
        string VSS_RemoteDSMAgentNode { get; set; }
        string VSS_WriterStatus { get; set; }
        string VSS_SelectableComponents { get; set; }
    }
}
