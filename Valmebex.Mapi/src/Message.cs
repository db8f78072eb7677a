/*
 * Holds one mailbox item with its dates, addresses, body and raw bytes, plus three display-column
 * strings. Subclasses override the columns and replace the type. In the base version, SENT items
 * show the recipient and sent date, and all other types show the sender and received date.
 */
using System;
namespace Valmebex.Mapi
{
    /// <summary>
    /// Exchange Mail Message
    /// and any subclasses
    /// </summary>
    public class Message
    {
        public enum MessageType
        {
            UNKNOWN = 0,
            MAIL,
            APPOINTMENT,
            CONTACT,
            ACTIVITY,
            NOTE,
            TASK,
            SENT,
            NUM_TYPES
        }

        public enum BodyType
        {
            HTML = 0,
            RTF = 1,
            TEXT = 2,
            /// <summary>
            /// HTML, RTF and TEXT have fixed values 0 to 2, and NUM_BODY_TYPES follows as 3.
            /// </summary>
            NUM_BODY_TYPES
        }


        public MessageType Type { get; set; }
        public string Subject { get; set; }
        public string SentDate { get; set; }
        public string ReceivedDate { get; set; }
        public string CreatedDate { get; set; }
        public string ModifiedDate { get; set; }
        public string Recipient { get; set; }
        public string Sender { get; set; }
        public string Attachments { get; set; }
        public string EntryID { get; set; }
        public string SearchKey { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsRead { get; set; }
        public int Size { get; set; }
        public BodyType ContentType { get; set; }
        public char[] Content { get; set; }
        public byte[] RawContent { get; set; }

        public Message()
        {
            // Defaults are a MAIL item with a TEXT body; subclass constructors run after this and
            // replace the type.
            Type = MessageType.MAIL;
            ContentType = BodyType.TEXT;
        }

        public virtual string Column1String
        {
            get
            {
                // Only the SENT type switches this column to the recipient, and Column3String
                // switches to the sent date in the same way.
                return (Type == MessageType.SENT) ? Recipient : Sender;
            }
        }


        public virtual string Column2String
        {
            get { return Subject; }
        }


        public virtual string Column3String
        {
            get { return (Type == MessageType.SENT) ? SentDate : ReceivedDate; }
        }

    }
}
