namespace Valmebex.Ux.Views
{
    /// <summary>
    /// One report in the reporting list: its key (the branch RefreshReport takes), the texts shown
    /// in the list, and the data source from its last refresh.
    /// </summary>
    public class ReportItem
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string LastRefresh { get; set; }

        public object DataSource { get; set; }
    }
}
