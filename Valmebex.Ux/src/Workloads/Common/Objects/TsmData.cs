using System;
using System.Collections.Generic;

namespace Valmebex.Ux.Workloads.Common.Objects
{
    /// <summary>
    /// Helper class to wrap data members
    /// </summary>
    class TsmData : Valmebex.Tasks.IMyData
    {
        /// <summary>
        /// Type of workload this is targetted at (ex. Exchange/Sql/FileSytem)
        /// </summary>
        public Dp.Client.DpCommon.WorkloadType WorkloadType { get; set; }
        /// <summary>
        /// What command are we going to be running this time?
        /// </summary>
        public string Command { get; set; }

        private object context = null;
        /// <summary>
        /// Context for this request (ex. Context of Exchange restore)
        /// </summary>
        public object Context 
        {
            // Setting Context also sets WorkloadType from the context's interface, checked
            // Exchange, then Sql, then FileSystem.
            set
            {
                context = value;
                // A null or unrecognised context leaves WorkloadType as it was, so a stale type
                // can survive a context change.
                if (context != null)
                {
                    if (context is Capability.Contracts.Exchange.IExcContext)
                    {
                        WorkloadType = Dp.Client.DpCommon.WorkloadType.Exchange;
                        return;
                    }

                    if (context is Capability.Contracts.Sql.ISqlContext)
                    {
                        WorkloadType = Dp.Client.DpCommon.WorkloadType.SQL;
                        return;
                    }

                    if (context is Capability.Contracts.FileSystem.IFsContext)
                    {
                        WorkloadType = Dp.Client.DpCommon.WorkloadType.FileSystem;
                        return;
                    }
                }
            }
            get 
            {
                return context;
            }
        }

        /// <summary>
        /// Are we sending down a powershell command?
        /// </summary>
        public bool PowerShellCommand { get; set; }

        /// <summary>
        /// Client side selectable items ex. log files selected from a list so that the Fm layer can start streaming it back down 
        /// </summary>
        public List<string> Components { get; set; }

        /// <summary>
        /// Data member for any other arbitrary data we need later.
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// Guid.Empty is the default when no node has been set.
        /// </summary>
        public Guid NodeInstanceId { get; set; }
    }
}
