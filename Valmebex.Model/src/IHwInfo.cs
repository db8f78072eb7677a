/*
 * Contract for hardware facts: platform, core count and memory as strings, plus a disk list.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public interface IHwInfo
    {
        string Platform { get; set; }
        string NumberOfCores { get; set; }
        string MemoryInGB { get; set; }
        List<IDisk> Disks { get; set; }
    }
}
