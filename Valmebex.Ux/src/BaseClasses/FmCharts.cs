namespace Valmebex.Ux.BaseClasses
{
    /// <summary>
    /// What a node's dashboard shows, kept on the node so that the dashboard opens again as it was
    /// left: the period of its charts (hours back) and the chart shown alone when zoomed.
    /// </summary>
    public class FmCharts
    {
        public int PeriodHours { get; set; } = 24 * 7;

        public string ZoomedChart { get; set; }
    }
}
