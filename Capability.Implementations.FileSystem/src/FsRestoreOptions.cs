/*
 * Restore options described through component-model attributes, each using resource keys for its
 * category, name and description.
 */
using System.ComponentModel;
using Valmebex.Common;

namespace Capability.Implementations.FileSystem
{
    public class FsRestoreOptions
    {
        /// <summary>
        /// This is shown through the boolean converter and starts false.
        /// </summary>
        [TypeConverter(typeof(FmBooleanConverter))]
        [FmCategory("FmString.VSSCategory")]
        [FmDisplayName("FmString.InstantRestoreDefName")]
        [FmDescription("FmString.EnableInstantRestoreDescription")]
        public bool InstantRestore { get; set; }

        [FmCategory("FmString.SourceServerCategory")]
        [FmDisplayName("FmString.FromServerDefName")]
        [FmDescription("FmString.FromServerDescription")]
        public string FromServer { get; set; }


    }
}
