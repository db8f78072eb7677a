/*
 * Holds the named settings of a configuration file, each kept as a string whether it stands for a
 * date, interval, path or flag, plus a list of VSS binding entries.
 */
using System.Collections.Generic;

using Valmebex.Common;
                                 
using Capability.Contracts.FileSystem;
using Capability.Contracts.Common;

namespace Capability.Implementations.FileSystem
{   
    public class FsConfigFile : IFsConfigFile
    {
        public string BackupDestination { get; set; }
        public string CapacityInfoInterval { get; set; }
        public string CapacityInfoLocation { get; set; }
        public string Name { get; set; }
        public string LastPruneDate { get; set; }
        public string DateFormat { get; set; }
        public string Language { get; set; }
        public string LocalDsmAgentNode { get; set; }
        public string LogFile { get; set; }
        public string LogPrune { get; set; }
        public string NumberFormat { get; set; }
        public string PostSnapshotCmd { get; set; }
        public string PreSnapshotCmd { get; set; }
        public string RemoteDsmAgentNode { get; set; }
        public string TimeFormat { get; set; }
        public string JITEnabled { get; set; }
        /// <summary>
        /// This list is not created here, so it stays null until a caller assigns one.
        /// </summary>
        public List<ITsmFcmVssBindingInfo> VssPolicyList { get; set; }     
    } 
}
