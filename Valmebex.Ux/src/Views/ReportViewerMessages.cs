using Microsoft.Reporting.WinForms;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// The texts the console hands the report viewer for its own messages.
    /// </summary>
    public class ReportViewerMessages : IReportViewerMessages
    {
    }
}
