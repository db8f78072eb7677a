/*
 * Data holders for SQL availability-group databases and replicas, one property bag per row, plus
 * integer result codes for the automatic selection of restore items.
 */
#pragma warning disable 1591

namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.ServiceProcess;

    using Capability.Contracts.Sql;
    using Valmebex.Xml;

    public class AvailabilityDatabaseProperties
    {

        public String DatabaseName { get; set; } 
        public String Replica { get; set; }
        public String SynchronizationState { get; set; } 
        public String Issues { get; set; }
    }

    public class AvailabilityReplicaProperties
    {

        public String ServerInstance { get; set; }
        /// <summary>
        /// Backup priority is the only numeric replica property; role, mode and the states are kept
        /// as text.
        /// </summary>
        public Int32 BackupPriority { get; set; }
        public String Role { get; set;} 
        public String Issues { get; set;} 
        public String Preferred { get; set;}
        public String ConnectionState { get; set;}
        public String RollupSynchronizationState { get; set;}
        public String AvailabilityMode { get; set;}
    }
    
    // Error Codes used by the Filtering Selected item
    //
    public class OrderSelectedError
    {
        /// <summary>
        /// Zero means success; the failure codes start at 100, so any non-zero value is an error.
        /// </summary>
        public static int AUTOSELECTED_SUCCEED          = 0;  //SUCCEED
        public static int AUTOSELECTED_FULLVSSANDLEGCY  = 100;//my defined error no, FULLVSSANDLEGACY exsits at the same time.
        /// <summary>
        /// The remaining two codes, 101 and 102, follow the first failure code in sequence.
        /// </summary>
        public static int AUTOSELECTED_NODATA           = 101;
        public static int AUTOSELECTED_FALL             = 102;
    }

}

#pragma warning restore 1591
