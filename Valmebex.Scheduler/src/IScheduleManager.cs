namespace Valmebex.Scheduler
{
    /// <summary>
    /// Implemented by ScheduleManager; no caller uses it through this interface.
    /// </summary>
    public interface IScheduleManager
    {
    }
}
