namespace Capability.Implementations.Common
{
    using System;
    using Contracts.Common;

    /// <summary>
    /// Defines a specific mounted drive location; both the requested and granted paths
    /// as well as the archive TSM object id.  
    /// </summary>
    public class MountItem : IMountItem
    {
        /// <summary>
        /// All three members start empty rather than null, so ToString never prints a null.
        /// </summary>
        public MountItem()
        {
            this.Name = String.Empty;
            this.Value = String.Empty;
            this.ObjectId = String.Empty;
        }

        /// <summary>
        /// Gets or sets the drive letter or path to store on the gateway.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the path within the TSM storage.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the TSM object ID of the mounted data.
        /// </summary>
        public string ObjectId { get; set; }

        #region ToString()
        /// <summary>
        /// Defines the string represenation of the properties of the MountItem object.
        /// </summary>
        /// <returns>
        /// The formatted string representation of the MountItem object properties.
        /// </returns>
        public override string ToString()
        {
            // The fields are joined with no separators, for example "[Name:XValue:YObjectId:Z]".
            return base.ToString() + "[" + "Name:" + this.Name + "Value:" + this.Value + 
                "ObjectId:" + this.ObjectId + "]";
        }
        #endregion

    }
}
