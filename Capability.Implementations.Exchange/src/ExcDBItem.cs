namespace Capability.Implementations.Exchange {
    using System;
    using Capability.Contracts.Exchange;

    /// <summary>
    /// Exchnage DB Item (DBName, SGName or Backup Destination location)
    /// </summary>
    public class ExcDBItem : IExcDBItem {

        /// <summary>
        /// It's original constructor with default initialization
        /// </summary>
        public ExcDBItem() {
            // Starts every text property as empty rather than null, so callers can read or compare
            // them without a null check until someone sets one to null.
            DBName = String.Empty;
            SGName = String.Empty;
            BackupLocation = String.Empty;
        }

        /// <summary>
        /// Concat original string with parameters
        /// </summary>
        /// <returns>String Representation</returns>
        public override string ToString() {
            // object.ToString gives the full type name, so the output looks like
            // "Capability.Implementations.Exchange.ExcDBItem [DBName:x SGName:y Backup
            // Location:z]". Unset fields show as nothing between the labels.
            return base.ToString() +
                " [DBName:" + this.DBName +
                " SGName:" + this.SGName +
                " Backup Location:" + this.BackupLocation + "]";
        }
#region Implementation of IExcDBItem

        /// <summary>
        /// Database name
        /// </summary>
        public string DBName { get; set; }

        /// <summary>
        /// Storage Group name
        /// </summary>
        public string SGName { get; set; }

        /// <summary>
        /// Backup Destination
        /// </summary>
        public string BackupLocation {get; set;}

#endregion
    }
}
