namespace Capability.Implementations.Common
{
    using System;
    using System.Collections.Generic;
    using Contracts.Common;

    /// <summary>
    /// A context object containing instructions for a task.
    /// </summary>
    [Serializable]
    public class Context : IContext
    {
        /// <summary>
        /// Text settings start as empty strings instead of null, so ToString and callers can join
        /// them without null checks. CapacityInfoInterval and CapacityInfoLocation are left null.
        /// </summary>
        public Context()
        {
            this.ConfigFile = string.Empty;
            this.LogFile = string.Empty;
            this.LogPrune = string.Empty;
            this.TsmNodename = string.Empty;
            this.TsmOptFile = string.Empty;
            this.TsmPassword = string.Empty;
            this.TraceFile = string.Empty;
            this.TraceFlags = string.Empty;

            this.PITDate = string.Empty;
            this.PITTime = string.Empty;
            this.RemoteComputer = string.Empty;
            this.RemoteComputerUser = string.Empty;
            this.RemoteComputerPwd = string.Empty;

            this.Private = false;
            this.Detailed = false;

            this.TsmPwdCallbackFunc = null;

           // Both policy objects start empty, with their fields null, and they are separate
           // instances.
           this.Policy = new Capability.Implementations.Common.TsmFcmPolicyInfo();
           this.newPolicy = new Capability.Implementations.Common.TsmFcmPolicyInfo();
           this.MountItemList = new List<IMountItem>();
        }

        #region IContext Members
        public string CapacityInfoInterval { get; set; }

        public string CapacityInfoLocation { get; set; }

        public string ConfigFile { get; set; }

        public string LogFile { get; set; }

        public string LogPrune { get; set; }

        public string TsmNodename { get; set; }

        public string TsmOptFile { get; set; }

        public string TsmPassword { get; set; }

        public string TraceFile { get; set; }

        public string TraceFlags { get; set; }

        /// <summary>
        /// PIT (point-in-time) date, stored as a string in the format MM/DD/YYYY
        /// </summary>
        public string PITDate { get; set; }

        /// <summary>
        /// PIT (point-in-time) time, stored as a string in the format HH:MM
        /// </summary>
        public string PITTime { get; set; }

        /// <summary>
        /// Remote computer to connect to.
        /// </summary>
        public string RemoteComputer { get; set; }

        /// <summary>
        /// Remote computer user ID, for Domino only
        /// </summary>
        public string RemoteComputerUser { get; set; }

        /// <summary>
        /// Remote computer password, for Domino only
        /// </summary>
        public string RemoteComputerPwd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is the task to be run private or not.
        /// </summary>
        public bool Private { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show operation details in status.
        /// </summary>
        public bool Detailed { get; set; }

        /// <summary>
        /// The password callback function pointer.
        /// </summary>
        public Contracts.Common.TSMLoginInfoCheck TsmPwdCallbackFunc { get; set;}
        #endregion

        
        public Contracts.Common.ITsmFcmPolicyInfo Policy { get; set; }

        public Contracts.Common.ITsmFcmPolicyInfo newPolicy { get; set; }

        /// <summary>
        /// Gets or sets a list of mounted drive letters and paths.
        /// </summary>
        public List<IMountItem> MountItemList { get; set; }

        #region ToString()
        /// <summary>
        /// Defines the string represenation of the properties of the Context
        /// object.
        /// </summary>
        /// <returns>
        /// The formatted string representation of the Context object properties.
        /// </returns>
        public override string ToString()
        {
            // TsmPassword and RemoteComputerPwd are left out of this text, and the callback and
            // policies are not included either.
            return base.ToString() + 
                            "[" + 
                            "Private:" + this.Private +
                            ",Detailed:" + this.Detailed +
                            ",LogFile:" + this.LogFile   +
                            ",LogPrune:" + this.LogPrune +
                            ",ConfigFile:" + this.ConfigFile +
                            ",TsmNodename:" + this.TsmNodename +
                            ",TsmOptFile:" + this.TsmOptFile +
                            ",PITDate:" + this.PITDate +
                            ",PITTime:" + this.PITTime +
                            ",TraceFile:" + this.TraceFile +
                            ",TraceFlags:" + this.TraceFlags +
                            ",MountItemList:" + this.MountItemList +
                            ",RemoteComputer:" + this.RemoteComputer + 
                            ",RemoteComputerUser:" + this.RemoteComputerUser + 
                            ",]";
        }
       #endregion

    }


}
