namespace Capability.Implementations.Common
{
    using System.Collections.Generic;
    using Contracts.Common;

    /// <summary>
    /// The application status.
    /// </summary>
    public class Status : IStatus
    {
        /// <summary>
        /// Messages starts as an empty list, so ToString and callers can add to it without a null
        /// check.
        /// </summary>
        public Status()
        {
            this.RC = 0;
            this.Messages = new List<string>();
        }
        /// <summary>
        /// Gets or sets the return code.
        /// </summary>
        public int RC { get; set; }

        /// <summary>
        /// Gets or sets the string messages that will be returned.
        /// </summary>
        public List<string> Messages { get; set; }

        /// <summary>
        /// True when the return code is 0.
        /// </summary>
        public bool Success
        {
            get { return this.RC == CommonError.Error_Succeed; }
        }

        /// <summary>
        /// The messages as one text, one per line.
        /// </summary>
        public string Message
        {
            get { return string.Join("\n", this.Messages.ToArray()); }
        }

        #region ToString()
        /// <summary>
        /// Defines the string represenation of the properties of the Status object.
        /// </summary>
        /// <returns>
        /// The formatted string representation of the Status object properties.
        /// </returns>
        public override string ToString()
        {
            // There is no separator between the RC value and "Messages:", and the messages are
            // joined with newlines. If Messages has been set to null, this line throws.
            return base.ToString() + "[" + "RC:" + this.RC + "Messages:" + string.Join("\n", this.Messages.ToArray()) + "]";
        }
        #endregion
    }
}
