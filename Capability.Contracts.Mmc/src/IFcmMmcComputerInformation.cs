namespace Capability.Contracts.Mmc
{
    /// <summary>
    /// What the MMC module reports of one computer: its name, operating system, memory and cluster.
    /// </summary>
    public interface IFcmMmcComputerInformation
    {
        string AvailablePysicalMemory { get; set; }
        string ClusterName { get; set; }
        string Computer { get; set; }
        string CurrentUser { get; set; }
        string FreePhysicalMemory { get; set; }
        string FreeVirtualMemory { get; set; }
        string OsArchitecture { get; set; }
        string OsName { get; set; }
        string OsVersion { get; set; }
        bool OnW2008Plus { get; set; }
        string ProcessorCount { get; set; }
        string ServicePackVersion { get; set; }
        string SystemType { get; set; }
        string TotalPhysicalMemory { get; set; }
        string Platform { get; set; }
    }
}
