/*
 * Holds progress for a message copy: the folder being worked on, the number of messages restored
 * so far and a status text, all set by the constructor.
 */
using System;

namespace Valmebex.Mapi
{
    public class MessageCopyStatus
    {
        public string CurrentFolder { get; set; }
        public int RestoredMesssageNumber { get; set; }
        public string MessageStatus { get; set; }

        public MessageCopyStatus(string folder, Int32 nRestored, string msg)
        {
            this.CurrentFolder = folder;
            this.RestoredMesssageNumber =nRestored;
            this.MessageStatus = msg;
        }
    }
}
