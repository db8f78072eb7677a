// Part of the Report Viewer stand-in (Microsoft.Reporting.WinForms): the ReportViewer control with the members
// the console uses. RefreshReport shows the processed local report: its title lines and its table.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Texts a host supplies for the viewer's own messages.
    /// </summary>
    public interface IReportViewerMessages
    {
    }

    public class ReportViewer : UserControl
    {
        private readonly Label _titles = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly ListView _table = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(_table);
            Controls.Add(_titles);
        }

        public LocalReport LocalReport { get; private set; }

        public IReportViewerMessages Messages { get; set; }

        public bool ShowDocumentMapButton { get; set; }

        public bool ShowRefreshButton { get; set; }

        /// <summary>
        /// Drops the report and its data sources, and clears the view.
        /// </summary>
        public void Reset()
        {
            LocalReport = new LocalReport();
            _titles.Text = string.Empty;
            _table.Clear();
        }

        public void RefreshReport()
        {
            _table.Clear();
            try
            {
                ReportTable report = LocalReport.Process();
                _titles.Text = string.Join(Environment.NewLine, report.Titles);
                int columns = report.Rows.Count == 0 ? 0 : report.Rows.Max(r => r.Length);
                for (int c = 0; c < columns; c++)
                {
                    _table.Columns.Add(report.HeaderRows > 0 && c < report.Rows[0].Length ? report.Rows[0][c] : string.Empty, 120);
                }
                foreach (string[] row in report.Rows.Skip(Math.Min(1, report.HeaderRows)))
                {
                    _table.Items.Add(new ListViewItem(row));
                }
            }
            catch (Exception ex)
            {
                _titles.Text = ex.Message;
            }
        }
    }
}
