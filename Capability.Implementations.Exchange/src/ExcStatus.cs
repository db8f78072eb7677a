/*
 * Holds a return code and a message list for an operation. A new status has RC 0 and no messages,
 * and ToString joins the messages with newlines after the type name.
 */
using Capability.Contracts.Exchange;
using Valmebex.Common;
using System.Collections.Generic;
using System.Linq;

namespace Capability.Implementations.Exchange
{
    public class ExcStatus : IExcStatus
    {
        public int RC { get; set; }
        public List<string> Messages { get; set; }

        public ExcStatus()
        {
            RC = 0;
            Messages = new List<string>();
        }

        public override string ToString()
        {
            return base.ToString() + "[RC:" + RC + "Messages:" + string.Join("\n", Messages.ToArray()) + "]";
        }
    }
}
