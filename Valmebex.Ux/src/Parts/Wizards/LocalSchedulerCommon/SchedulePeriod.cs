namespace Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon
{
    /// <summary>
    /// Period chosen on the timing page; its name is passed on as the schedule's period.
    /// </summary>
    public enum SchedulePeriod
    {
        None,
        Hourly,
        Daily,
        Weekly,
        Monthly
    }

    /// <summary>
    /// An options control hosted by the timing page.
    /// </summary>
    public interface ISchedulerTiming
    {
        void SetActive();
    }
}
