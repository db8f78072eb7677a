using System.ComponentModel;
using System.Linq;

using System.Windows.Forms;

using Valmebex.Common;


namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// Option set for single-mailbox restores. MailboxRestoreUnread declares a default of true, but
    /// a new instance holds false, because the property has no initializer. The grid therefore
    /// shows a fresh object as changed from its default, and Reset sets the flag to true.
    /// </summary>
    public class ExchangeMailBoxRestoreOptions
    {
        /// <summary>
        /// gets and sets "Restore Unread" - this if set true the when restoring email from Mailbox agent retian its Unread status
        /// </summary>
        [TypeConverter(typeof(FmBooleanConverter))]
        [FmCategory("FmString.MailboxRestore")]
        [FmDisplayName("FmString.MailboxRestoreUnreadDefName")]
        [FmDescription("FmString.MailboxRestoreUnreadDescription")]
        [DefaultValue(true)]
        public bool MailboxRestoreUnread { get; set; } 
    }
}
