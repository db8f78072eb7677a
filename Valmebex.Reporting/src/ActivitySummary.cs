/*
 * Builds the activity summary report. LoadReport reads the embedded RDLC definition as UTF-8 text,
 * swaps its placeholder tokens for HTML-encoded localized labels and the DateRange value, and
 * loads the result into a LocalReport. GetDataSource and Export both draw rows from
 * GetDataSourceCombinedActivityAsync. Export then binds those rows under the name
 * "ActivitySummary", loads the definition and writes the file through ExportReportToFile, turning
 * any exception into an error status.
 */
using System;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Valmebex.Models;
using System.IO;
using System.Reflection;
using Microsoft.Reporting.WinForms;
using System.Diagnostics;
using System.Net;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Valmebex.ManagedCapacity;
using System.IO.Compression;
using System.Threading;
using System.Management.Automation;

namespace Valmebex.Reporting
{
    public class ActivitySummary : BaseReporting
    {
        /// <summary>
        /// Fills the Valmebex.DateRange token, so set it before LoadReport; if it is null,
        /// HtmlEncode returns null and Replace then deletes the token.
        /// </summary>
        public string DateRange { set; get; }

        #region Report creation
        public override void LoadReport(LocalReport report)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                Assembly _assembly = Assembly.GetExecutingAssembly();
                Stream stream = _assembly.GetManifestResourceStream("Valmebex.Reporting.Reports.ActivitySummary.rdlc");
                byte[] b = new byte[stream.Length];
                stream.Read(b, 0, (int)stream.Length);
                string tmpData = Encoding.UTF8.GetString(b);

                // Labels are HTML-encoded because the definition is XML: a label such as "Bytes &
                // Ratio" becomes "Bytes &amp; Ratio", which keeps the markup well-formed.
                tmpData = tmpData.Replace("FmString.Computer", WebUtility.HtmlEncode(FmString.Computer));
                tmpData = tmpData.Replace("FmString.ActivitySummaryReport", WebUtility.HtmlEncode(FmString.ActivitySummaryReport));
                tmpData = tmpData.Replace("Valmebex.DateRange", WebUtility.HtmlEncode(DateRange));
                // Keep this after the FmString.ActivitySummaryReport replacement.
                // "FmString.Activity" is a prefix of that longer token, so replacing it first
                // would leave the label followed by "SummaryReport".
                tmpData = tmpData.Replace("FmString.Activity", WebUtility.HtmlEncode(FmString.Activity));
                tmpData = tmpData.Replace("FmString.Type", WebUtility.HtmlEncode(FmString.Type));
                tmpData = tmpData.Replace("FmString.Status", WebUtility.HtmlEncode(FmString.Status));
                tmpData = tmpData.Replace("FmString.Bytes", WebUtility.HtmlEncode(FmString.Bytes));
                tmpData = tmpData.Replace("FmString.CompressionRatio", WebUtility.HtmlEncode(FmString.CompressionRatio));
                tmpData = tmpData.Replace("FmString.DedupRatio", WebUtility.HtmlEncode(FmString.DedupRatio));
                tmpData = tmpData.Replace("FmString.Total", WebUtility.HtmlEncode(FmString.Total));

                byte[] BytesData = new byte[tmpData.Length];
                BytesData = System.Text.Encoding.UTF8.GetBytes(tmpData);
                MemoryStream rdlcStream = new MemoryStream(BytesData);
                report.LoadReportDefinition(rdlcStream);
            }
            catch (Exception ex)
            {
                // Failures are traced and not rethrown, so the caller carries on with the report
                // without this definition loaded.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);

        }

        public override async Task<object> GetDataSource(DateTime startTime,DateTime endTime, CancellationToken cancel,
                                         IProgress<string> progress)
        {
            return await GetDataSourceCombinedActivityAsync(startTime, endTime, cancel, progress);
        }

        #endregion

        public override async Task<ReportStatus> Export(Valmebex.Reporting.BaseReporting.FileType filetype, string filename,
                                DateTime startTime, DateTime endTime)
        {
            ReportStatus reportstatus = new ReportStatus();
            try
            {
                // Export takes no caller token, so a local source supplies one, and progress text
                // goes only to the trace log.
                CancellationTokenSource cancel = new CancellationTokenSource();
                Progress<string> progress = new Progress<string>(s => Tm.TraceInformation(Tm.TraceFm, s));
                LocalReport report = new LocalReport();

                var tmpdata = await GetDataSourceCombinedActivityAsync(startTime, endTime, cancel.Token, progress);

                // The name "ActivitySummary" must match the dataset name in the embedded
                // definition for the rows to bind.
                report.DataSources.Add(new ReportDataSource("ActivitySummary", tmpdata));                

                LoadReport(report);

                reportstatus = ExportReportToFile(report, filetype, filename);
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                // On any failure the status carries FmString.Errors and the exception; on success
                // it is the object ExportReportToFile returned.
                reportstatus.Status = FmString.Errors;
                reportstatus.Exception = ex;
            }
            return reportstatus;
        }
    }
}
