/*
 * One mailbox's identity and location, returned in lists by queryMailboxHistory; every field is
 * text, even the history timestamp and version.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcMailBoxInfoItem
    {
        string mailboxDisplayName { get; set; }
        string mailboxAlias { get; set; }
        string mailboxGUID { get; set; }
        string domainName { get; set; }
        string serverName { get; set; }
        string databaseName { get; set; }
        string historyTimestamp { get; set; }
        string historyVersion { get; set; }
        string mailboxTypeRaw { get; set; }
    }
}
