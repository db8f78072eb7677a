/*
 * Settable hardware summary implementing IHwInfo.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public class HwInfo : IHwInfo
    {
        #region IHwInfo Members

        public string Platform { get; set; }
        /// <summary>
        /// Core count and memory are stored as strings and are never parsed into numbers here.
        /// </summary>
        public string NumberOfCores { get; set; }
        public string MemoryInGB { get; set; }
        /// <summary>
        /// The disk list stays null until one is assigned.
        /// </summary>
        public List<IDisk> Disks { get; set; }

        #endregion
    }
}
