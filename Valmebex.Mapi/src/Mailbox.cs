/*
 * Describes one mailbox, either a server mailbox identified by alias and GUID or a PST file
 * identified by its path, together with its folder list. MailboxType is derived lazily from
 * MailboxTypeRaw and cached until the raw value changes. Clone copies the descriptive fields, and
 * CompareTo orders PSTs by path and other mailboxes by alias, then GUID.
 */
using System;
using System.Collections.Generic;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;


namespace Valmebex.Mapi
{
    public class Mailbox : ICloneable, IComparable<Mailbox>
    {
        public string ServerDN { get; set; }
        public string MailboxDN { get; set; }
        public string Alias { get; set; }
        public string Guid { get; set; }
        public string DisplayName { get; set; }
        public bool InRDB { get; set; }
        public bool IsPopulated { get; set; }
        public string PstPath { get; set; }
        public bool IsDeletedMailbox { get; set; }
        public string TempFolder { get; set; }
        public List<MailboxFolder> Folders { get; set; }

        /// <summary>
        /// Cache for MailboxType, cleared by the MailboxTypeRaw setter.
        /// </summary>
        string _mailboxTypeRaw;
        string _mailboxType;

        public bool IsPST
        {
            get
            {
                // A mailbox counts as a PST only when PstPath is non-empty, and CompareTo branches
                // on this.
                return (!String.IsNullOrEmpty(PstPath));
            }
        }

        /// <summary>
        /// raw list-mailboxes MailboxType attribute
        /// </summary>
        public string MailboxTypeRaw
        {
            get
            {
                return _mailboxTypeRaw;
            }
            set
            {
                _mailboxTypeRaw = value;
                // Clearing the cache forces MailboxType to derive its value again from the new raw
                // value.
                _mailboxType = null;
            }
        }

        /// <summary>
        /// MailboxType string used by tape driver to query at restore.
        /// used to determine archive mailbox
        /// </summary>
        public string MailboxType
        {
            get
            {
                // A null or empty cache is recomputed on every read, so a null or empty raw value
                // is never held as a cached result.
                if (String.IsNullOrEmpty(_mailboxType))
                {
                    // Any raw value that starts with ArchiveMailbox, in any letter case, becomes
                    // exactly "ArchiveMailbox"; for example, "archivemailbox-x" maps to
                    // "ArchiveMailbox", while "UserMailbox" is returned unchanged.
                    if (MailboxTypeRaw != null && MailboxTypeRaw.StartsWith("ArchiveMailbox", StringComparison.OrdinalIgnoreCase))
                    {
                        _mailboxType = "ArchiveMailbox";
                    }
                    else
                    {
                        _mailboxType = MailboxTypeRaw;
                    }
                }

                return _mailboxType;
            }
        }

        public Mailbox()
        {
            IsDeletedMailbox = false;
            IsPopulated = false;
            // A null PstPath makes IsPST false, and Folders also starts null.
            PstPath = null;
        }

        public object Clone()
        {
            // The Folders list is shared by reference, not copied. IsPopulated is not set, so the
            // clone starts with false from the constructor. MailboxTypeRaw goes through its
            // setter, so the clone's MailboxType cache starts empty.
            return new Mailbox
            {
                ServerDN = this.ServerDN,
                MailboxDN = this.MailboxDN,
                Alias = this.Alias,
                InRDB = this.InRDB,
                PstPath = this.PstPath,
                DisplayName = this.DisplayName, 
                IsDeletedMailbox = this.IsDeletedMailbox, 
                TempFolder = this.TempFolder, 
                Folders = this.Folders,
                Guid = this.Guid,
                MailboxTypeRaw = this.MailboxTypeRaw
            };
        }

        //For IComparable:
        public int CompareTo(Mailbox other)
        {
            //This comparsion is for QUERY to compare filter and user input
            //PST is easy to compare, due to path is unique. 
            if (IsPST)
            {
                // For a PST only the paths are compared, and none of the other fields take part.
                return PstPath.CompareTo(other.PstPath);
            }

            // Ties on Alias are broken by Guid; for example, two mailboxes with alias "sam" are
            // ordered by their GUID strings.
            if (Alias.CompareTo(other.Alias) == 0)
            {
                return Guid.CompareTo(other.Guid);
            }
            else
            {
                return Alias.CompareTo(other.Alias);
            }
        }

        public override string ToString()
        {
            string strFolders = "[";

            // Folders are joined with commas inside brackets: a null list gives "[NULL]", and an
            // empty list gives "[]".
            if (Folders != null)
            {
                for (int i = 0; i < Folders.Count; i++)
                {
                    strFolders = strFolders + Folders[i];
                    if (i != Folders.Count - 1)
                    {
                        strFolders += ",";
                    }
                }
            }
            else
            {
                strFolders += "NULL";
            }

            strFolders += "]";

            return base.ToString() +
                " [ServerDN:" + ServerDN +
                " MailboxDN:" + MailboxDN +
                " Alias:" + Alias + 
                " Guid:" + Guid + 
                " DisplayName:" + DisplayName +
                " InRDB:" + InRDB + 
                " MailboxType:" + MailboxType +
                " PstPath:" + PstPath +
                " IsDeletedMailbox:" + IsDeletedMailbox + 
                " TempFolder:" + TempFolder + 
                " Folders:" + strFolders + 
                " ]";
        }
    }
}
