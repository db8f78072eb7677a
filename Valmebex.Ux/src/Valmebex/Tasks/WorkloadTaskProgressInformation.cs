namespace Valmebex.Tasks
{
    /// <summary>
    /// What the workload views' status bar shows of the task last reported: its name, state and
    /// messages.
    /// </summary>
    public class WorkloadTaskProgressInformation
    {
        public string Name { get; set; }
        public string State { get; set; }
        public string Messages { get; set; }
    }
}
