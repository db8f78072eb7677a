/*
 * Lists the six actions offered on schedules and scheduled activities.
 */
namespace Valmebex.Ux.Views
{
    internal enum SchedulesAndActivityActions
    {
        DeleteTheSchedule,
        Enable,
        Disable,
        ChangeTheSchedule,
        RunTheScheduleNow,
        DeleteTheScheduledActivity
    }
}
