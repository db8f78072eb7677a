using System.Collections.Generic;
using Valmebex.Ux.Workloads.SQL.Objects;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// The data one AlwaysOn preferences task carries between its background work and the UI:
    /// the group and instance asked about, and what was read back, or the failover command to run.
    /// </summary>
    public class AlwaysOnPreferencesData
    {
        public string AgName { get; set; }
        public string SqlInstance { get; set; }
        public string BackupPreference { get; set; }
        public List<AvailabilityReplicaProperties> ReplicaPropertyList { get; set; }
        public string powershellCommand { get; set; }
    }
}
