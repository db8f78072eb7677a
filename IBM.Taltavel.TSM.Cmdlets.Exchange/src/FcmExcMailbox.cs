/*
 * Holds one mailbox's display name, alias, GUID, domain, server, type and database, plus a history
 * timestamp and version, all kept as unparsed strings.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcMailbox
    {
        public string MailboxDisplayName { get; set; }
        public string MailboxAlias { get; set; }
        public string MailboxGUID { get; set; }
        public string DomainName { get; set; }
        public string ServerName { get; set; }
        public string MailboxType { get; set; }
        public string DatabaseName { get; set; }
            public string HistoryTimeStamp { get; set; }
        public string HistoryVersion { get; set; }
    }
}
