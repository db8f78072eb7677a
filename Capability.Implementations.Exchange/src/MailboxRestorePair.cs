/*
 * Pairs a source mailbox and folder with a destination mailbox and folder for one restore, along
 * with the database, storage group and server names.
 */
using Capability.Contracts.Exchange;
using Valmebex.Mapi;

namespace Capability.Implementations.Exchange
{
    public class MailboxRestorePair : IMailboxRestorePair
    {
        public string dbName { get; set; }
        public string storageGroupName { get; set; }
        public string serverName { get; set; }
        public Mailbox source { get; set; }
        public MailboxFolder sourceFolder { get; set; }
        public Mailbox destination { get; set; }
        public MailboxFolder destFolder {get;set;}
    }
}
