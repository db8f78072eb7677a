/*
 * Describes one mailbox from a query and derives a normalized type from its raw type text, caching
 * the result until the raw value changes.
 */
using Capability.Contracts.Exchange;
using System;

namespace Capability.Implementations.Exchange
{
    public class ExcMailBoxInfoItem : IExcMailBoxInfoItem
    {
        private string _mailboxTypeRaw = null;
        string _mailboxType = null;

        public string mailboxDisplayName { get; set; }
        public string mailboxAlias { get; set; }
        public string mailboxGUID { get; set; }
        public string domainName { get; set; }
        public string serverName { get; set; }
        public string databaseName { get; set; }
        public string historyTimestamp { get; set; }
        public string historyVersion { get; set; }
        public string mailboxTypeRaw
        {
            get
            {
                return _mailboxTypeRaw;
            }
            set
            {
                // Clearing the cache makes the next read of mailboxType recompute from the new raw
                // value.
                _mailboxTypeRaw = value;
                _mailboxType = null;
            }
        }
        public string mailboxType
        {
            get
            {
                // Any raw value starting with ArchiveMailbox, in any case, becomes exactly
                // ArchiveMailbox; for example, archivemailboxX gives ArchiveMailbox, while
                // UserMailbox is returned as is. A null or empty raw value leaves the cache empty,
                // so it is recomputed on each read.
                if (string.IsNullOrEmpty(_mailboxType))
                {
                    if (mailboxTypeRaw != null && mailboxTypeRaw.StartsWith("ArchiveMailbox", StringComparison.OrdinalIgnoreCase))
                    {
                        _mailboxType = "ArchiveMailbox";
                    }
                    else
                    {
                        _mailboxType = mailboxTypeRaw;
                    }
                }

                return _mailboxType;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} - {2}", mailboxAlias, mailboxDisplayName, mailboxGUID);
        }
    }
}
