/*
 * Gathers the user-editable restore settings as a property-grid-style object. Each property
 * carries attributes naming resource keys for its category, display name and description, plus a
 * default and a converter.
 */
using Valmebex.Common;
using System.ComponentModel;

namespace Capability.Implementations.Sql
{
    public class SqlRestoreOptions
    {
        /// <summary>
        /// DefaultValue is only metadata for the designer and does not set the property. A new
        /// instance starts with RunRecovery false, not true.
        /// </summary>
        [FmCategory("FmString.RestoreBehaviorCategory")]
        [FmDisplayName("FmString.RunRecoveryDefName")]
        [FmDescription("FmString.RecoveryOptDescription")]
        [DefaultValue(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]

        public bool RunRecovery { get; set; }
        /// <summary>
        /// ReadOnly(false) marks the property as editable in a property grid. The TypeConverter
        /// names the converter used to show and parse the bool there.
        /// </summary>
        [FmCategory("FmString.RestoreBehaviorCategory")]
        [FmDisplayName("FmString.ReplaceDefName")]
        [FmDescription("FmString.ReplaceOptDescription")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]

        public bool Replace { get; set; }
        [FmCategory("FmString.RestoreBehaviorCategory")]
        [FmDisplayName("FmString.DbOwnerOnlyDefName")]
        [FmDescription("FmString.DBOwnerOnlyOptDescription")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool DbOwnerOnly { get; set; }

        /// <summary>
        /// Sits under a VSS category key, unlike the other restore behavior switches.
        /// </summary>
        [FmCategory("FmString.VSSCategory")]
        [FmDisplayName("FmString.InstantRestoreDefName")]
        [FmDescription("FmString.EnableInstantRestoreDescription")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool InstantRestore { get; set; }

        [FmCategory("FmString.RestoreSelectCatagory")]
        [FmDisplayName("FmString.SmartSelectDefName")]
        [FmDescription("FmString.SmartSelectOptDescription")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool AutoSelected { get; set; }

        [FmCategory("FmString.RestoreBehaviorCategory")]
        [FmDisplayName("FmString.VerifyOnlyDefName")]
        [FmDescription("FmString.VerifyOnlyOptDescription")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool VerifyOnly { get; set; }

        /// <summary>
        /// The declared default is an empty string, but a newly constructed instance holds null
        /// until the property is assigned.
        /// </summary>
        [FmCategory("FmString.RestoreBehaviorCategory")]
        [FmDisplayName("FmString.UndofilenameDefName")]
        [FmDescription("FmString.UndofilenameOptDescription")]
        [DefaultValue("")]
        [ReadOnly(false)]
        public string Undofilename { get; set; }
        /// <summary>
        /// Both tape-wait options declare true as their default, while the property itself starts
        /// false.
        /// </summary>
        [FmCategory("FmString.TapeCategory")]
        [FmDisplayName("FmString.WaitForTapeMountsRestoreDefName")]
        [FmDescription("FmString.RestoreWaitforMountOptDescription")]
        [DefaultValue(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool WaitForTapeMountsRestore { get; set; }
        [FmCategory("FmString.TapeCategory")]
        [FmDisplayName("FmString.WaitForTapeMountsFileInformationDefName")]
        [FmDescription("FmString.FileInfoWaitforMountOptDescription")]
        [DefaultValue(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(FmBooleanConverter))]
        public bool WaitForTapeMountsFileInformation { get; set; }
        /// <summary>
        /// Declares 1 as its default, yet a new instance holds 0. SQLPropertylimitNumConverter is
        /// the converter used when the value is edited in the grid.
        /// </summary>
        [FmCategory("FmString.PerformanceCategory")]
        [FmDisplayName("FmString.StripesDefName")]
        [FmDescription("FmString.StripesOptDescription")]
        [DefaultValue(1)]
        [ReadOnly(false)]
        [TypeConverter(typeof(SQLPropertylimitNumConverter))]
        public int Stripes { get; set; }

        /// <summary>
        /// Carries no DefaultValue, ReadOnly or TypeConverter attribute, so it starts null and is
        /// edited as plain text.
        /// </summary>
        [FmCategory("FmString.SourceServerCategory")]
        [FmDisplayName("FmString.FromSqlServerDefName")]
        [FmDescription("FmString.FromServerDescription")]
        public string FromSqlServer { get; set; }
    

        public void setReadonly(string propertyName, bool bReadonly)
        {

        }
    }

}
