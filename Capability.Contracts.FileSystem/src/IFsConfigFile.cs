/*
 * The file-system configuration file's settings, each kept as text, plus VssPolicyList, a list of
 * ITsmFcmVssBindingInfo entries. GetFsConfig returns one, and IFsContext.CfgFile is the context
 * field of this type.
 */
using Capability.Contracts.Common;
using System.Collections.Generic;

namespace Capability.Contracts.FileSystem
{
    public interface IFsConfigFile
    {
        string BackupDestination { get; set; }
        string CapacityInfoInterval { get; set; }
        string CapacityInfoLocation { get; set; }
        string Name { get; set; }
        string LastPruneDate { get; set; }
        string DateFormat { get; set; }
        string Language { get; set; }
        string LocalDsmAgentNode { get; set; }
        string LogFile { get; set; }
        string LogPrune { get; set; }
        string NumberFormat { get; set; }
        string PostSnapshotCmd { get; set; }
        string PreSnapshotCmd { get; set; }
        string RemoteDsmAgentNode { get; set; }
        string TimeFormat { get; set; }
        /// <summary>
        /// This is text, not bool, like every setting here except the list.
        /// </summary>
        string JITEnabled { get; set; }
        List<ITsmFcmVssBindingInfo> VssPolicyList { get; set; }
    }
}
