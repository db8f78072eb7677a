/*
 * Turns reply buffers from the MAPI backend into message objects and header values. Every method
 * builds a string, splits it on the U+001C separator and reads fields by position. Parse reads
 * records of a fixed width. The other methods check a leading tag ("NUMBER_MESSAGES", "STATUS",
 * "BODY_CONTENT", "MESSAGES") and leave their defaults in place when the tag does not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Valmebex.Diagnostics.Tracing;
using System.Reflection;

namespace Valmebex.Mapi
{
    public class MessageParser
    {
        /// <summary>
        /// Values follow declaration order, so 0 is restore, 1 is enumerate, 2 is keep-alive and 3
        /// is unknown; ParseStatus maps the numeric field in a status record onto them.
        /// </summary>
        public enum MessageStatusType
        {
            RESTORE_MESSAGE_STATUS,
            ENUMERATE_MESSAGE_STATUS,
            KEEP_ALIVE_STATUS,
            UNKNOWN_STATUS,

            // a restore status is the one that carries a count of messages restored
            SUCCESS = RESTORE_MESSAGE_STATUS
        }

        /// <summary>
        /// Declaration order is the order of fields inside each message record. MESSAGE_TYPE (0) is
        /// read before the field loop, and MESSAGE_DATA_NUM_INDEX (23) is the field count rather
        /// than a field. Reordering or inserting members changes which text goes to which property.
        /// </summary>
        enum MessageFieldType
        {
            MESSAGE_TYPE,
            MESSAGE_SUBJECT,
            MESSAGE_SENT_DATE,
            MESSAGE_RECEIVED_DATE,
            MESSAGE_CREATED_DATE,
            MESSAGE_MODIFIED_DATE,
            MESSAGE_RECIPIENT,
            MESSAGE_SENDER,
            MESSAGE_ATTACHMENTS,
            MESSAGE_ENTRYID,
            MESSAGE_SEARCHKEY,
            MESSAGE_READ_STATUS,
            MESSAGE_DELETED_STATUS,
            MESSAGE_SIZE,
            MESSAGE_STARTDATE,
            MESSAGE_RECURRENCE,
            MESSAGE_FULLNAME,
            MESSAGE_COMPANY,
            MESSAGE_EMAIL,
            MESSAGE_ENTRY_TYPE,
            MESSAGE_ENTRY_DATE,
            MESSAGE_STATUS,
            MESSAGE_DUE_DATE,
            MESSAGE_DATA_NUM_INDEX
        }

        /// <summary>
        /// Each message uses exactly 23 fields: its type and then subject (1) through due date
        /// (22), whatever its type. fieldIndex therefore runs on across records, so message k
        /// starts at field 23 × k; the second message's type is field 23. A count of zero returns
        /// an empty list. Too few fields throws IndexOutOfRangeException, and non-numeric numbers
        /// throw FormatException.
        /// </summary>
        public static List<Message> Parse(char[] buffer, int numberOfMessages, MailboxFolder folder)
        {
            // Used only to label the entry and exit trace lines.
            string logHeader = MethodBase.GetCurrentMethod().ReflectedType.ToString() + " - " +
                  MethodBase.GetCurrentMethod().ToString();

            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", logHeader);

    
            List<Message> messages = new List<Message>();

      
            string msgString = new string(buffer);
            string[] messageParameters = msgString.Split('\u001C');

            // Not reset per message; it is the read cursor for the whole buffer.
            int fieldIndex = 0;

            string messageField = null;
           
          

            for (int messageIndex = 0; messageIndex < numberOfMessages; ++messageIndex)
            {
                // get the message type
                Message.MessageType type =
                    (Message.MessageType)Int32.Parse(messageParameters[fieldIndex++]);

                Tm.TraceInformation(Tm.TraceFm, "Message Type: {0} ", type);

                // The factory returns the subclass that matches the type, so the casts in the
                // type-gated cases below hold.
                Message message = MessageFactory.CreateMessage(type);

                // if the folder is sent items then its a sent message
                if (folder.Type == MailboxFolder.FolderType.SENT)
                {
                     // This runs before the field loop. A subclass object made for a sent-items
                     // folder therefore has Type SENT, and the cases gated on APPOINTMENT,
                     // CONTACT, ACTIVITY or TASK skip its extra fields.
                     message.Type = Message.MessageType.SENT;
                }


                // Starts at 1 because the type field was already consumed above, and stops before
                // 23, so 22 more fields are read.
                for (int index = (int)MessageFieldType.MESSAGE_SUBJECT; index < (int)MessageFieldType.MESSAGE_DATA_NUM_INDEX; ++index)
                {
                    // Trimmed before every assignment, so surrounding whitespace never reaches a
                    // property or Int32.Parse.
                    messageField = messageParameters[fieldIndex++].Trim();

                    switch (index)
                    {
                        case (int)MessageFieldType.MESSAGE_SUBJECT:
                            message.Subject = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_SENT_DATE:
                            message.SentDate = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_RECEIVED_DATE:
                            message.ReceivedDate = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_CREATED_DATE:
                            message.CreatedDate = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_MODIFIED_DATE:
                            message.ModifiedDate = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_RECIPIENT:
                            message.Recipient = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_SENDER:
                            message.Sender = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_ATTACHMENTS:
                            message.Attachments = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_ENTRYID:
                            message.EntryID = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_SEARCHKEY:
                            message.SearchKey = messageField;
                            break;
                        case (int)MessageFieldType.MESSAGE_READ_STATUS:
                            // Only the exact text "0" gives false; any other text, such as "1" or
                            // "2", gives true. The deleted flag below follows the same rule.
                            message.IsRead = (messageField.CompareTo("0") == 0) ? false : true;
                            break;
                        case (int)MessageFieldType.MESSAGE_DELETED_STATUS:
                            message.IsDeleted = (messageField.CompareTo("0") == 0) ? false : true;
                            break;
                        case (int)MessageFieldType.MESSAGE_SIZE:
                            // Parsed for every message type, so every record must carry a numeric
                            // size here.
                            message.Size = Int32.Parse(messageField);
                            break;
                        case (int)MessageFieldType.MESSAGE_STARTDATE:
                            // Type-specific cases test message.Type, not the runtime class. Fields
                            // for other types are still consumed by fieldIndex but ignored.
                            if (message.Type == Message.MessageType.APPOINTMENT)
                            {
                                Appointment appointment = (Appointment)message;
                                appointment.StartDate = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_RECURRENCE:
                            if (message.Type == Message.MessageType.APPOINTMENT)
                            {
                                Appointment appointment = (Appointment)message;
                                appointment.RecurrencePattern = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_FULLNAME:
                            if (message.Type == Message.MessageType.CONTACT)
                            {
                                Contact contact = (Contact)message;
                                // A contact's full name goes into Subject and overwrites the
                                // subject read from field 1.
                                contact.Subject = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_COMPANY:
                            if (message.Type == Message.MessageType.CONTACT)
                            {
                                Contact contact = (Contact)message;
                                contact.Company = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_EMAIL:
                            if (message.Type == Message.MessageType.CONTACT)
                            {
                                Contact contact = (Contact)message;
                                contact.EmailAddress = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_ENTRY_TYPE:
                            if (message.Type == Message.MessageType.ACTIVITY)
                            {
                                Activity act = (Activity)message;
                                act.EntryType = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_ENTRY_DATE:
                            if (message.Type == Message.MessageType.ACTIVITY)
                            {
                                Activity act = (Activity)message;
                                act.EntryDate = messageField;
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_STATUS:
                            if (message.Type == Message.MessageType.TASK)
                            {
                                Task task = (Task)message;
                                // Parsed only for tasks, so records of other types may hold
                                // non-numeric text in this field.
                                task.Status = Int32.Parse(messageField);
                            }
                            break;
                        case (int)MessageFieldType.MESSAGE_DUE_DATE:
                            if (message.Type == Message.MessageType.TASK)
                            {
                                Task task = (Task)message;
                                task.DueDate = messageField;
                            }
                            break;
                        default:
                            break;
                    }
                }

                messages.Add(message);

            } // end for

            Tm.TraceInformation(Tm.TraceFm, "Output list has <{0}> messages", messages.Count);
            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", logHeader);

            return messages;
        } // end Parse


        /// <summary>
        /// Expects "NUMBER_MESSAGES" followed by the count. Any other first field returns 0. The
        /// count is read with Int32.Parse, so it never exceeds the int range even though the result
        /// is a long.
        /// </summary>
        public static long ParseNumberMessages(char[] buffer)
        {
            string logHeader = MethodBase.GetCurrentMethod().ReflectedType.ToString() + " - " +
                MethodBase.GetCurrentMethod().ToString();

            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", logHeader);

            long numberMessages = 0;

            // parse the array of strings
            string msgString = new string(buffer);
            string[] idParameters = msgString.Split('\u001C');

            int index = 0;

            // NUMBER_MESSAGES tag
            if (idParameters[index++].CompareTo(
                "NUMBER_MESSAGES") == 0)
            {
                numberMessages = Int32.Parse(idParameters[index]);
            }
            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", logHeader);

            return numberMessages;
        } // end ParseNumberMessages

        /// <summary>
        /// A status record is STATUS, folder, restored count, last flag, status type. At least five
        /// fields and the STATUS tag are required; otherwise every output keeps its default.
        /// </summary>
        public static void ParseStatus(char[] buffer,
            out string folder,
            out int numberRestored,
            out bool isLastStatus,
            out MessageStatusType type)
        {
            string logHeader = "ParseStatus()";

            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", logHeader);

      
            // Every out parameter is assigned before any parsing, so callers get defined values on
            // every path, including a rejected record.
            folder = "";
            numberRestored = 0;
            isLastStatus = false;
            type = MessageStatusType.UNKNOWN_STATUS;

            // Parse the status string
            string statusString = new string(buffer);
            string[] statusParameters = statusString.Split('\u001C');

            if (statusParameters.GetLength(0) > 4 &&
                statusParameters[0].CompareTo("STATUS") == 0)
            {
                folder = statusParameters[1];
                // Only "0" means this is not the last status.
                isLastStatus = (statusParameters[3].CompareTo("0") == 0) ? 
                                false : true;
                int msgType;

                // TryParse with IsDefined leaves UNKNOWN_STATUS for non-numeric or undefined
                // values. For example "2" gives KEEP_ALIVE_STATUS, while "7" stays UNKNOWN_STATUS.
                if (Int32.TryParse(statusParameters[4], out msgType))
                {
                    if (Enum.IsDefined(typeof(MessageStatusType), msgType))
                    {
                        type = (MessageStatusType)msgType;
                    }
                }
                // The count field is parsed only for restore statuses, so other status kinds may
                // leave it non-numeric.
                if (type == MessageStatusType.RESTORE_MESSAGE_STATUS)
                {
                    numberRestored = Int32.Parse(statusParameters[2]);
                }

                // The trace below logs the raw folder field, not this processed value.
                folder = MailboxFolder.RemoveDelimiterPath(folder);

                Tm.TraceInformation(Tm.TraceFm, "Status: folder: {0} numMessages: {1} last: {2} msgType: {3} ",
                                        statusParameters[1],
                                        statusParameters[2],
                                        statusParameters[3],
                                        statusParameters[4]);
            }

            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", logHeader);
        }


        /// <summary>
        /// Takes a string rather than a char buffer. It reads BODY_CONTENT, then body type, Unicode
        /// flag, code page and total content byte count, in that order.
        /// </summary>
        public static void ParseContent(string msgString,
            out Message.BodyType bodyType,
            out Boolean isUnicode,
            out int codePage,
            out int totalContentBytes)
        {
            string logHeader = MethodBase.GetCurrentMethod().ReflectedType.ToString() + " - " +
               MethodBase.GetCurrentMethod().ToString();

            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", logHeader);

      
            // These defaults remain when the first field is not BODY_CONTENT.
            bodyType = Message.BodyType.TEXT;
            isUnicode = false;
            codePage = 0;
            totalContentBytes = 0;

            // Parse the content string
            string[] contentParameters = msgString.Split('\u001C');

            int index = 0;

            if (contentParameters[index++].CompareTo("BODY_CONTENT") == 0)
            {
                // The integer is cast without a check, so a value outside Message.BodyType still
                // becomes a BodyType.
                bodyType = (Message.BodyType)Int32.Parse(contentParameters[index++]);
                // "0" means not Unicode; any other text means Unicode.
                isUnicode = (contentParameters[index++].CompareTo("0") == 0) ? false : true;
                codePage = Int32.Parse(contentParameters[index++]);
                totalContentBytes = Int32.Parse(contentParameters[index++]);
            }


            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", logHeader);
        }


        /// <summary>
        /// Reads a header of "MESSAGES", message count, buffer length. With any other tag both
        /// outputs stay 0.
        /// </summary>
        public static void ParseMessageSize(char[] buffer,
            out int numberOfMessages,
            out int messageBufferLength)
        {
            string logHeader = MethodBase.GetCurrentMethod().ReflectedType.ToString() + " - " +
                MethodBase.GetCurrentMethod().ToString();

            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", logHeader);

        
            int index = 0;

            // Parse the messages string
            string msgString = new string(buffer);
            string[] messageParameters = msgString.Split('\u001C');

            numberOfMessages = 0;
            messageBufferLength = 0;

            if (messageParameters[index++].CompareTo("MESSAGES") == 0)
            {
                numberOfMessages = Int32.Parse(messageParameters[index++]);
                messageBufferLength = Int32.Parse(messageParameters[index++]);
            }

            Tm.TraceInformation(Tm.TraceFm, "Number of messages: {0}. Message buffer length: {1} ",
                                    numberOfMessages, messageBufferLength);
            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", logHeader);
        }

    }
}
