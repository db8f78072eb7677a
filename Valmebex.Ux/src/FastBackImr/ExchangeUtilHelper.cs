namespace Valmebex.Ux.FastBackImr
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Capability.Contracts.Exchange;

    /// <summary>
    ///   Helpers over the mailbox history the Exchange capability reports.
    /// </summary>
    public static class ExchangeUtilHelper
    {
        /// <summary>
        ///   The history holds one entry per mailbox and backup; this keeps the newest entry of each
        ///   mailbox (by GUID, else alias, ignoring case), in the order the mailboxes first appear.
        /// </summary>
        public static List<IExcMailBoxInfoItem> getLatestMailboxHistory(List<IExcMailBoxInfoItem> history)
        {
            if (history == null)
            {
                return null;
            }

            return history.GroupBy(item => string.IsNullOrEmpty(item.mailboxGUID) ? item.mailboxAlias : item.mailboxGUID, StringComparer.CurrentCultureIgnoreCase)
                          .Select(group => group.OrderByDescending(item => ParseTimestamp(item.historyTimestamp)).First())
                          .ToList();
        }

        private static DateTime ParseTimestamp(string timestamp)
        {
            DateTime value;
            return DateTime.TryParse(timestamp, out value) ? value : DateTime.MinValue;
        }
    }
}
