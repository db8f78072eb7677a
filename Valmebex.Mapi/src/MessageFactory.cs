using System;

namespace Valmebex.Mapi
{
    public class MessageFactory
    {
        /// <summary>
        /// Unknown type values fall through to a plain mail Message. Subclasses set their own Type
        /// in their constructors; NOTE and SENT have no subclass, so they are set here.
        /// </summary>
        public static Message CreateMessage(Message.MessageType type)
        {
            Message message = null;

            switch (type)
            {
                case Message.MessageType.APPOINTMENT:
                    message = new Appointment();
                    break;
                case Message.MessageType.CONTACT:
                    message = new Contact();
                    break;
                case Message.MessageType.ACTIVITY:
                    message = new Activity();
                    break;
                case Message.MessageType.TASK:
                    message = new Task();
                    break;
                case Message.MessageType.NOTE:
                    message = new Message();
                    message.Type = Message.MessageType.NOTE;
                    break;

                case Message.MessageType.MAIL:
                default:
                    message = new Message();
                    // remaining message
                    if (type == Message.MessageType.SENT)
                        message.Type = type;
                    break;
            }

            return message;
        }
    }
}
