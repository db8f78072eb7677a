/*
 * Holds one Exchange database's backup details as plain text properties, with no logic;
 * ExcInfoItem.DataBases holds a list of items of its interface type.
 */
using Capability.Contracts.Exchange;
using System;

namespace Capability.Implementations.Exchange
{
    public class ExcBackupItem : IExcBackupItem
    {
        public string DbName { get; set; }
        public string Status { get; set; }
        public string Replica { get; set; }
        public string CircularLogging { get; set; }
        public string Recovery { get; set; }
        public string Guid { get; set; }
    }
}
