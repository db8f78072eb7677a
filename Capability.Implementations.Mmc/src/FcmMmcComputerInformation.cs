/*
 * Carries computer, operating system, memory and user details as plain settable properties behind
 * IFcmMmcComputerInformation, with no logic of its own.
 */
using Capability.Contracts.Mmc;

namespace Capability.Implementations.Mmc
{
    public class FcmMmcComputerInformation : IFcmMmcComputerInformation
    {
        /// <summary>
        /// Memory and count values are kept as text that nothing here parses or checks; each reads
        /// null until assigned.
        /// </summary>
        public string AvailablePysicalMemory { get; set; }
        public string ClusterName { get; set; }
        public string Computer { get; set; }
        public string CurrentUser { get; set; }
        public string FreePhysicalMemory { get; set; }
        public string FreeVirtualMemory { get; set; }
        public string OsArchitecture { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
        /// <summary>
        /// The only non-string member; it reads false until set.
        /// </summary>
        public bool OnW2008Plus { get; set; }
        public string ProcessorCount { get; set; }
        public string ServicePackVersion { get; set; }
        public string SystemType { get; set; }
        public string TotalPhysicalMemory { get; set; }
        public string Platform { get; set; }
    }
}
