/*
 * Describes the backup options that can be edited through component-model attributes. Each
 * category, display name and description argument is a resource key rather than literal text.
 */
using Valmebex.Common;
using System.ComponentModel;

namespace Capability.Implementations.FileSystem
{
    public class FsBackupOptions
    {
     #region Snapshot Command Options

        /// <summary>
        /// Both snapshot commands are free text under the same category key, so they appear grouped
        /// together.
        /// </summary>
        [FmCategory("FmString.SnapshotBackupCategory")]
        [FmDisplayName("FmString.PreSnapshotCmdDefName")]
        [FmDescription("FmString.PreSnapshotCmdDescription")]
        public string PreSnapshotCmd { get; set; }

        [FmCategory("FmString.SnapshotBackupCategory")]
        [FmDisplayName("FmString.PostSnapshotCmdDefName")]
        [FmDescription("FmString.PostSnapshotCmdDescription")]
        public string PostSnapshotCmd { get; set; }

        #endregion

        #region Configuration Options

        /// <summary>
        /// DefaultValue only marks false as the default for display and does not assign it. Offload
        /// starts false just because that is the bool default.
        /// </summary>
        [ReadOnly(false)]
        [FmCategory("FmString.Configuration")]
        [FmDisplayName("FmString.OffloadDefName")]
        [FmDescription("FmString.Configuration")]
        [DefaultValue(false)]
        [TypeConverter(typeof(FmBooleanConverter))]   
        public bool Offload { get; set; }

        #endregion
        public void setReadonly(string propertyName, bool bReadonly)
        {
        }
        
    }
}
