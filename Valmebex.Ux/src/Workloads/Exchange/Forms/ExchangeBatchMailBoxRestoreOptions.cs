using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Valmebex.Common;


namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// Option set for batch mailbox restores through a recovery database. Mailbox and
    /// OriginalLocation are strings but declare a bool default of false. A string never equals that
    /// value, so the grid always shows them as changed and never offers Reset. MailboxRestoreUnread
    /// and UseExistingRDB declare true, while a new instance holds false, so these two also differ
    /// from their declared defaults until they are set. KeepRDB and ExcludeDumpster start at false,
    /// which matches their declared defaults. The string properties have no type converter, so the
    /// grid edits them as plain text.
    /// </summary>
    public class ExchangeBatchMailBoxRestoreOptions
    {
        /// <summary>
        /// Gets and sets the "Mailbox" - Option to select the Source Exchange mailbox.
        /// </summary>
        [FmCategory("FmString.MailboxSelection")]
        [FmDisplayName("FmString.MailboxDefName")]
        [FmDescription("Fmstring.MailboxDescription")]
        [DefaultValue(false)]
        public string Mailbox { get; set; }


        /// <summary>
        /// gets and sets "Original Location" - Enable this option if the mailbox needs to restore from default location. 
        /// </summary>
        [FmCategory("FmString.MailboxSelection")]
        [FmDisplayName("FmString.OriginalLocationDefName")]
        [FmDescription("Fmstring.OriginalLocationDescription")]
        [DefaultValue(false)]
        public string OriginalLocation { get; set; }


        /// <summary>
        /// gets and sets "Restore Unread" - this if set true the when restoring email from Mailbox agent retian its Unread status
        /// </summary>
        [FmCategory("FmString.MailboxRestore")]
        [FmDisplayName("FmString.MailboxRestoreUnreadDefName")]
        [FmDescription("FmString.MailboxRestoreUnreadDescription")]
        [TypeConverter(typeof(FmBooleanConverter))]
        [DefaultValue(true)]
        public bool MailboxRestoreUnread { get; set; }


        /// <summary>
        /// gets and sets "Use the existing Recovery Database"-this if set, user can use the existing Recovery Database (RDB) to restore the mailboxes.
        /// </summary>
        [FmCategory("FmString.MailboxRestore")]
        [FmDisplayName("FmString.UseExistingRDBDefName")]
        [FmDescription("FmString.UseExistingRDBDescription")]
        [TypeConverter(typeof(FmBooleanConverter))]
        [DefaultValue(true)]
        public bool UseExistingRDB { get; set; }


        /// <summary>
        /// Gets and sets "Keep Recovery Database" - if set for the batch mailbox restore once the restore is completed the RDB will be left as it 
        /// is without getting removed.
        /// </summary>
        [FmCategory("FmString.MailboxRestore")]
        [FmDisplayName("FmString.KeepRDBDefName")]
        [FmDescription("FmString.KeepRDBDescription")]
        [TypeConverter(typeof(FmBooleanConverter))]
        [DefaultValue(false)]
        public bool KeepRDB { get; set; }



        /// <summary>
        ///  Gets and sets "Exclude Dumpster" -This if is set then it will not restored the dumpster data.Default value equal false
        ///</summary>
        [FmCategory("FmString.MailboxRestore")]
        [FmDisplayName("FmString.ExcludeDumpsterDefName")]
        [FmDescription("FmString.ExcludeDumpsterDescription")]
        [TypeConverter(typeof(FmBooleanConverter))]
        [DefaultValue(false)]
        public bool ExcludeDumpster { get; set; }
    }
}
