using System;
using System.Collections.Generic;

namespace Valmebex.Mapi
{
    /// <summary>
    /// Folder within a mailbox; two folders are equal when their Path and Type match.
    /// </summary>
    public class MailboxFolder : ICloneable, IEquatable<MailboxFolder>
    {
        /// <summary>
        /// The TSM4Exch agent keeps track of folders in a mailbox 
        /// using a delimited path. This is the delimiter character.
        /// </summary>
        public const char DELIMITER = (char)0x07;

        /// <summary>
        /// Integer values arrive from the folder listing and are cast straight to this enum, so the
        /// order and values must stay fixed.
        /// </summary>
        public enum FolderType
        {
            UNKNOWN = 0,
            MAIL,
            CALENDAR,
            CONTACTS,
            JOURNAL,
            NOTES,
            TASKS,
            INBOX,
            OUTBOX,
            SENT,
            DELETED,
            CONVERSATION,
            NUM_TYPES
        };

        /// <summary>
        /// Delimited path of folder. E.g Inbox\foo
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Type of folder 
        /// </summary>
        public FolderType Type { get; set; }

        /// <summary>
        /// List of messages in this folder.
        /// </summary>
        public List<Message> Messages { get; set; }

        /// <remarks>
        /// All these must match the FolderType enum (above)
        /// </remarks>
        public string[] FolderTypeString = new string[] {
            "Notes",
            "Notes",
            "Calendar",
            "Contacts",
            "Journal",
            "Notes",
            "Tasks",
            "Inbox",
            "Sent Items",
            "Sent Items",
            "Deleted Items",
            "Conversation Action Settings"
            };

        /// <summary>
        /// Name of the folder type; no member shown here sets it.
        /// </summary>
        public string TypeName { get; set; }

        public string MessageListName { get; set; }

        public Mailbox Mailbox{ get; set; }

        //Path to display in the GUI.
        public string DisplayName { get; set; }

        public MailboxFolder()
        {
            // Path starts empty rather than null, so Equals and GetFolders work on a new folder.
            Type = FolderType.UNKNOWN;
            Path = "";
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Messages list, and Mailbox, names and
        /// DisplayName are not copied.
        /// </summary>
        public object Clone()
        {
            return new MailboxFolder
            {
                 Path = this.Path,
                 Type = this.Type,
                 Messages = this.Messages
            };
        }


        /// <summary>
        /// Splits the path at DELIMITER into its levels, for example "Inbox" DELIMITER "foo" gives
        /// {"Inbox","foo"}. A null Path returns null, and an empty path gives one empty entry.
        /// </summary>
        public string[] GetFolders()
        {
            if (Path == null)
                return null;
            return Path.Split(MailboxFolder.DELIMITER);
        }


        /// <summary>
        /// Inbox, outbox, sent and deleted folders return false here; every other type returns
        /// true.
        /// </summary>
        public bool CanBeCopied()
        {
            return !((Type == FolderType.INBOX) || (Type == FolderType.OUTBOX) ||
                (Type == FolderType.SENT) || (Type == FolderType.DELETED));
        }

        /// <summary>
        /// Replaces DELIMITER with a backslash to build a display path; folderpath must not be
        /// null.
        /// </summary>
        static public string RemoveDelimiterPath(string folderpath)
        {
            return folderpath.Replace(DELIMITER, '\\');
        }

        //for IEquatable
        public bool Equals(MailboxFolder other)
        {
            // Distinct uses this through the default equality comparer, together with GetHashCode
            // below; this Path must not be null.
            return ( Path.Equals(other.Path) && Type == other.Type);
        }  

        public override int GetHashCode()
        {
            return (Path == null ? 0 : Path.GetHashCode()) ^ Type.GetHashCode();
        }
    }
}
