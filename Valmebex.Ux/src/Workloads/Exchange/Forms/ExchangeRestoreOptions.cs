using System.ComponentModel;

using System.Windows.Forms;

using Valmebex.Common;

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// Option set for whole-database restores, shown in a property grid. Each flag carries a
    /// DefaultValue attribute, which the grid uses to decide whether a value is shown as changed
    /// and whether Reset is offered; since a bool field starts as false, these defaults match a
    /// freshly built instance. The two log replay flags and RunRecovery are separate booleans, so
    /// nothing in this class stops more than one of them being set at once. FromExcServer has no
    /// DefaultValue, so the grid treats any value, null included, as set by the user. Category keys
    /// are looked up as written, and some differ only in letter case.
    /// </summary>
    public class ExchangeRestoreOptions
    {
        /// <summary>
        /// gets and sets "Auto Select" - SmartSelect the required mailboxes for restore;default value is false
        /// </summary>
        [FmCategory("FmString.RestoreSelectCatagory")]
        [FmDisplayName("FmString.SmartSelectDefName")]
        [ReadOnly(false)]
        [FmDescription("FmString.SmartSelectOptDescription")]
        [DefaultValue(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool AutoSelected { get; set; }

        /// <summary>
        /// gets and sets "VSS Instant Restore" - Use VSS for restoring faster;default value is false
        /// </summary>
        [FmCategory("FmString.VSSCategory")]
        [FmDisplayName("FmString.InstantRestoreDefName")]
        [ReadOnly(false)]
        [FmDescription("FmString.EnableInstantRestoreDescription")]
        [DefaultValue(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool InstantRestore { get; set; }

        /// <summary>
        /// Gets and sets "Mount databases after restore" - Mounts the databases after restore completes successfully.
        /// </summary>
        [FmCategory("FmString.RestoreBehaviorCategory")]
        [FmDisplayName("FmString.MountDatabaseAfterRestoreDefName")]
        [ReadOnly(false)]
        [FmDescription("FmString.MountDataBaseAfterRestoreDescription")]
        [DefaultValue(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool MountDatabaseAfterRestore { get; set; }

        /// <summary>
        /// gets and sets "Run Recovery" - Runs soft recovery post database restore only.  This will apply the logs for the selected Storage Group.
        /// </summary>
        [DefaultValue(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        [FmCategory("FMString.RestoreBehaviorCategory")]
        [FmDescription("FmString.RecoveryOptDescription")]
        [FmDisplayName("FmString.RunRecoveryDefName")]
        [ReadOnly(false)]
        public bool RunRecovery { get; set; }

        /// <summary>
        /// gets and sets "Use restored log files" - Replay all the logs that were restored and any logs generated since the backup was completed.
        /// </summary>
        [FmDescription("FmString.ReplayRestoredANDCurrentLogsDescription")]
        [TypeConverter(typeof(FmBooleanConverter))]
        [FmCategory("FMString.RestoreBehaviorCategory")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [FmDisplayName("FmString.ReplayRestoredANDCurrentLogsDefName")]
        public bool ReplayRestoredANDCurrentLogs { get; set; }

        /// <summary>
        /// gets and sets  -  "Replay only restored logs" - Replay only the logs that were restored.
        /// </summary>
        [FmCategory("FMString.RestoreBehaviorCategory")]
        [DefaultValue(false)]
        [FmDescription("FmString.ReplayRestoredLogsONLYDescription")]
        [ReadOnly(false)]
        [FmDisplayName("FmString.ReplayRestoredLogsONLYDefName")]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool ReplayRestoredLogsONLY { get; set; }


        /// <summary>
        /// gets and sets "From Exchange Server" - Option to select the Source Exchange server
        /// </summary>
        [FmCategory("FmString.SourceServerCategory")]
        [FmDisplayName("FmString.FromExcServerDefName")]
        [FmDescription("FmString.FromServerDescription")]
        public string FromExcServer { get; set; }
    }
}
