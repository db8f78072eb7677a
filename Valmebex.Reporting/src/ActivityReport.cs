/*
 * Builds the data-protection activity report. LoadReport reads an embedded RDLC definition, swaps
 * its label placeholders for localized text and loads the result into a LocalReport. Export first
 * fetches the combined activity data through GetDataSourceCombinedActivityAsync. If Errors is
 * non-empty afterwards, it returns a status carrying those messages. Otherwise it binds the data,
 * loads the definition and writes the file.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Microsoft.Reporting.WinForms;
using Valmebex.Common;
using Valmebex.Models;
using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using System.Threading;
using System.Management.Automation;
using System.Reflection;
using System.IO;
using System.Net;

namespace Valmebex.Reporting {
	public class ActivityReport : BaseReporting {
		public override void LoadReport(LocalReport report) {
			Tm.TraceEnter(Tm.TraceFm);
			try {
				Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				// If this resource name is not found, GetManifestResourceStream returns null, and
				// the Length access below throws. The catch at the end then traces the exception,
				// and the report is left without a definition.
				var stream = a.GetManifestResourceStream("Fm.Reporting.Reports.DpActivity.rdlc");
				byte[] database = new byte[stream.Length];
				stream.Read(database, 0, (int)stream.Length);
				string xml = UTF8Encoding.UTF8.GetString(database);
				// Replace substitutes every occurrence of a placeholder. The localized text is
				// HTML-encoded so that characters such as & or < stay valid inside the XML
				// definition.
				xml = xml.Replace("FmString.Computer", WebUtility.HtmlEncode(FmString.Computer));
				xml = xml.Replace("FmString.DataProtectionActivityReport", WebUtility.HtmlEncode(FmString.DataProtectionActivityReport));
				xml = xml.Replace("FmString.TimeStamp", WebUtility.HtmlEncode(FmString.TimeStamp));
				xml = xml.Replace("FmString.Type", WebUtility.HtmlEncode(FmString.Type));
				xml = xml.Replace("FmString.Action", WebUtility.HtmlEncode(FmString.Action));
				xml = xml.Replace("FmString.Status", WebUtility.HtmlEncode(FmString.Status));
				xml = xml.Replace("FmString.Bytes", WebUtility.HtmlEncode(FmString.Bytes));
				xml = xml.Replace("FmString.CompressionRatio", WebUtility.HtmlEncode(FmString.CompressionRatio));
				xml = xml.Replace("FmString.DedupRatio", WebUtility.HtmlEncode(FmString.DedupRatio));
				xml = xml.Replace("FmString.Components", WebUtility.HtmlEncode(FmString.Components));

				byte[] b = new byte[xml.Length];
				b = UTF8Encoding.UTF8.GetBytes(xml);
				MemoryStream stream2 = new MemoryStream(b);
				// The edited XML is re-encoded as UTF-8 and loaded from memory, so the embedded
				// resource itself is never changed.
				report.LoadReportDefinition(stream2);
			} catch(Exception ex) {
				// Failures are only traced, not rethrown, so callers such as Export go on to
				// export whatever definition state the report has.
				Tm.TraceException(Tm.TraceFm, ex);
			}
			Tm.TraceReturn(Tm.TraceFm);
		}

		public override async Task<object> GetDataSource(DateTime startTime, DateTime endTime, CancellationToken cancel, IProgress<string> progress) {
			var result = await GetDataSourceCombinedActivityAsync(startTime, endTime, cancel, progress);
			return result;
		}

		public override async Task<ReportStatus> Export(BaseReporting.FileType filetype, string filename, DateTime startTime, DateTime endTime) {
			ReportStatus rs = new ReportStatus();
			CancellationTokenSource cancel = new CancellationTokenSource();
			IProgress<string> progress = new Progress<string>(s => Tm.TraceInformation(Tm.TraceFm, s));
			LocalReport report = new LocalReport();
			var reportSource = await GetDataSourceCombinedActivityAsync(startTime, endTime, cancel.Token, progress);
			// Errors is checked only after the fetch completes, so any error recorded during it
			// stops the export.
			if(Errors.Count > 0) {
				StringBuilder sb = new StringBuilder();
				foreach(var error in Errors) {
					// Uses the ErrorDetails message when one exists, otherwise the record's full
					// ToString text, giving one line per error.
					sb.AppendLine(error.ErrorDetails != null ? error.ErrorDetails.Message : error.ToString());
				}
				rs.Status = FmString.Errors;
				rs.Exception = new Exception(sb.ToString());
			} else {
				// ReportViewer binds data sources by name, so the definition's dataset must be
				// called "DpActivity".
				report.DataSources.Add(new ReportDataSource("DpActivity", reportSource));
				LoadReport(report);
				rs = ExportReportToFile(report, filetype, filename);
			}
			return rs;
		}
	}
}
