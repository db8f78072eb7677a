/*
 * A named List<ScheduleItem> that adds no members or behavior.
 */
using System.Collections.Generic;

namespace Valmebex.Ux.Scheduling
{
    public class ScheduleItemList : List<ScheduleItem>
    {
    }
}
