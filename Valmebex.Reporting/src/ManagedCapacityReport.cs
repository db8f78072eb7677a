/*
 * Builds the historical managed capacity report. LoadReport reads the embedded ManagedCapacity
 * RDLC as UTF-8 text, replaces its label, date range, no-data and date-format tokens with
 * HTML-encoded values, and loads the result into a LocalReport. Export fetches rows through
 * GetDataSourceCombinedManagedCapacityAsync. Only when the Errors collection is still empty
 * afterwards does it bind them as "ManagedCapacity", load the definition and write the file.
 * Otherwise it returns an error status that lists the errors. ReportStatus carries the outcome
 * back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Valmebex.Models;
using System.IO;
using System.Reflection;
using Microsoft.Reporting.WinForms;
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
    public class ManagedCapacityReport : BaseReporting
    {
        /// <summary>
        /// Fills the Valmebex.DateRange token. If it is left null, the token is removed, because
        /// HtmlEncode passes null through and Replace treats a null replacement as deletion.
        /// </summary>
        public string DateRange { set; get; }

        #region Report creation
        public override void LoadReport(LocalReport report)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                Assembly _assembly = Assembly.GetExecutingAssembly();
                Stream stream = _assembly.GetManifestResourceStream("Valmebex.Reporting.Reports.ManagedCapacity.rdlc");
                byte[] b = new byte[stream.Length];
                stream.Read(b, 0, (int)stream.Length);
                string tmpData = Encoding.UTF8.GetString(b);
                
                tmpData = tmpData.Replace("FmString.Computer", WebUtility.HtmlEncode(FmString.Computer));
                tmpData = tmpData.Replace("FmString.HistoricalManagedCapacityReport", WebUtility.HtmlEncode(FmString.HistoricalManagedCapacityReport));                                
                tmpData = tmpData.Replace("FmString.Date", WebUtility.HtmlEncode(FmString.Date));                
                tmpData = tmpData.Replace("FmString.ManagedCapacity", WebUtility.HtmlEncode(FmString.ManagedCapacity));
                
                tmpData = tmpData.Replace("Valmebex.DateRange", WebUtility.HtmlEncode(DateRange));
                
                string lang = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
                tmpData = tmpData.Replace("FmString.NoDataToDisplay", WebUtility.HtmlEncode(FmString.NoDataToDisplay));
                // Two patterns fill two tokens: the padded pattern from I18N goes to
                // Valmebex.DateFormat, and the short date pattern goes to
                // Valmebex.TableDateFormat. A pattern such as "dd/MM/yyyy" has nothing to escape,
                // so encoding leaves it unchanged.
                string dateFormatPattern = I18N.GetPaddedShortShortDatePattern();
                tmpData = tmpData.Replace("Valmebex.DateFormat", WebUtility.HtmlEncode(dateFormatPattern));
                dateFormatPattern = I18N.GetShortDatePattern();
                tmpData = tmpData.Replace("Valmebex.TableDateFormat", WebUtility.HtmlEncode(dateFormatPattern));
                byte[] BytesData = new byte[tmpData.Length];
                BytesData = System.Text.Encoding.UTF8.GetBytes(tmpData);
                MemoryStream rdlcStream = new MemoryStream(BytesData);
                report.LoadReportDefinition(rdlcStream);
            }
            catch(Exception ex)
            {
                // Not rethrown, so Export goes on to ExportReportToFile even when loading failed
                // here.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
 
       
        public override async Task<object> GetDataSource(DateTime startTime, DateTime endTime, CancellationToken cancel,
                                                 IProgress<string> progress)
        {
            return await GetDataSourceCombinedManagedCapacityAsync(startTime, endTime, cancel, progress);
        }
        #endregion

        public override async Task<ReportStatus> Export(Valmebex.Reporting.BaseReporting.FileType filetype, string filename,
                    DateTime startTime, DateTime endTime)
        {
            ReportStatus reportstatus = new ReportStatus();
            try
            {
                CancellationTokenSource cancel = new CancellationTokenSource();
                Progress<string> progress = new Progress<string>(s => Tm.TraceInformation(Tm.TraceFm,s));
                LocalReport report = new LocalReport();

                var tmpdata = await GetDataSourceCombinedManagedCapacityAsync(startTime, endTime, cancel.Token, progress);
                
                // Errors is checked after the fetch completes, so any entry recorded there stops
                // the export. No file is written, and the caller gets FmString.Errors with one
                // combined exception.
                if (Errors.Count > 0)
                {
                    StringBuilder error = new StringBuilder();
                    foreach (var e in Errors)
                        error.AppendLine(e.ErrorDetails != null ? e.ErrorDetails.Message : e.ToString());
                    reportstatus.Status = FmString.Errors;                    
                    reportstatus.Exception = new Exception(error.ToString());
                } else {
                    // The name "ManagedCapacity" must match the dataset name inside the embedded
                    // definition for the rows to bind.
                    report.DataSources.Add(new ReportDataSource("ManagedCapacity", tmpdata));                   
                    LoadReport(report);                    
                    reportstatus = ExportReportToFile(report, filetype, filename);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                reportstatus.Status = FmString.Errors;
                reportstatus.Exception = ex;
            }
            return reportstatus;
        }
    }

    /// <summary>
    /// Outcome of an export. On the failure paths Export sets only Status, to FmString.Errors, and
    /// Exception. On success the caller receives the object ExportReportToFile returned.
    /// </summary>
    public class ReportStatus
    {
        public string FullPath { set; get; }
        public string Status { set; get; }
        public string MimeType { set; get; }
        public string Encoding { set; get; }
        public string FilenameExtension { set; get; }
        public List<Warning> Warnings { set; get; }
        public Exception Exception { set; get; }
    }
}
