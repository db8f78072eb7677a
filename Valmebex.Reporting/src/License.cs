/*
 * Builds the licensed-components report across a list of computers. GetDataSource gives each
 * computer its own LicenseStatusList, refreshes them all concurrently and waits for every one. It
 * then merges the rows of error-free computers into a single list and moves any errors into the
 * report's Errors. Export runs that fetch, then either reports the collected errors or loads the
 * localized RDLC definition and writes the file. Each computer's refresh queries an OemLayer and
 * adds three rows, one per component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Microsoft.Reporting.WinForms;

using Valmebex.Common;
using Valmebex.Models;
using Dp.Client;
using System.Management.Automation;
using System.Threading;
using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using System.Reflection;
using System.IO;
using System.Net;

namespace Valmebex.Reporting
{
	public class LicenseReport : BaseReporting
	{
		#region Public Methods

		public override void LoadReport(LocalReport report) {
			Tm.TraceEnter(Tm.TraceFm);
			try {
				Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				// A missing resource gives a null stream, and the resulting exception is only
				// traced by the catch below.
				var stream = a.GetManifestResourceStream("Fm.Reporting.Reports.LicenseStatus.rdlc");
				byte[] database = new byte[stream.Length];
				stream.Read(database, 0, (int)stream.Length);
				string xml = UTF8Encoding.UTF8.GetString(database);
				xml = xml.Replace("FmString.Computer", WebUtility.HtmlEncode(FmString.Computer));
				xml = xml.Replace("FmString.LicensedComponentsReport", WebUtility.HtmlEncode(FmString.LicensedComponentsReport));
				xml = xml.Replace("FmString.Component", WebUtility.HtmlEncode(FmString.Component));
				xml = xml.Replace("FmString.Licensed", WebUtility.HtmlEncode(FmString.Licensed));
				xml = xml.Replace("FmString.Description", WebUtility.HtmlEncode(FmString.Description));

				byte[] b = new byte[xml.Length];
				b = UTF8Encoding.UTF8.GetBytes(xml);
				MemoryStream stream2 = new MemoryStream(b);
				report.LoadReportDefinition(stream2);
			} catch (Exception ex) {
				Tm.TraceException(Tm.TraceFm, ex);
			}
			Tm.TraceReturn(Tm.TraceFm);
		}

		public override async Task<object> GetDataSource(DateTime startTime, DateTime endTime, CancellationToken cancel, IProgress<string> progress)
		{
			LicenseStatusList source = new LicenseStatusList();
			try
			{
				IProgress<string> overallProgress;
				// create a list of tasks to compelte
				List<LicenseStatusList> licenseList = new List<LicenseStatusList>();
				List<Task> tasks = new List<Task>();
				overallProgress = progress;
				// overall progress
				Action action = null;
				// tracking progress
				int computersTotal = IComputerList.Count;
				int computersCompleted = 0;
				// A separate list per computer keeps the concurrent refreshes from writing to one
				// shared collection.
				foreach (var c in IComputerList)
				{
					var status = new LicenseStatusList() { Computer = c };
					licenseList.Add(status);
					var task = status.RefreshAsync();
					tasks.Add(task);
					// A single delegate is created on the first pass and reused for every task.
					// Because of the post-increment, three computers report "0/3", "1/3" and
					// "2/3".
					task.GetAwaiter().OnCompleted(action ?? (action = () =>
					{
						overallProgress.Report(string.Format("{0}/{1}", computersCompleted++, computersTotal));
					}));
				}
				// If any refresh throws, the await rethrows it and the merge loop is skipped, so
				// the method returns an empty source.
				await Task.WhenAll(tasks.ToArray());
				// A computer with any error contributes none of its rows, even though RefreshAsync
				// added them. Its errors are kept instead.
				foreach (var status in licenseList)
				{
					// check to see if any of the tasks generated errors
					if (status.Errors.Count > 0)
					{
						// accumulate errors
						this.Errors.AddRange(status.Errors);
					}
					else
					{
						// merge status
						source.AddRange(status);
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions are traced and swallowed, so the caller receives whatever was merged
				// before the failure.
				Tm.TraceException(Tm.TraceFm, e);
			}
			return source;
		}

		public override async Task<ReportStatus> Export(BaseReporting.FileType filetype, string filename, DateTime startTime, DateTime endTime)
		{
			ReportStatus rs = new ReportStatus();
			var cancel = new CancellationTokenSource();
			IProgress<string> progress = new Progress<string>(s => Tm.TraceInformation(Tm.TraceFm, s));

			LocalReport report = new LocalReport();

			var reportSource = await this.GetDataSource(startTime, endTime, cancel.Token, progress);
			// Errors is filled by GetDataSource, so it must run before this check.
			if (Errors.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (var error in Errors)
				{
					sb.AppendLine(error.ErrorDetails != null ? error.ErrorDetails.Message : error.ToString());
				}
				rs.Status = FmString.Errors;
				rs.Exception = new Exception(sb.ToString());
			}
			else
			{
				// The name must match the dataset name used inside LicenseStatus.rdlc.
				report.DataSources.Add(new ReportDataSource("LicenseStatus", reportSource));
				this.LoadReport(report);
				rs = this.ExportReportToFile(report, filetype, filename);
			}
			return rs;
		}

		#endregion Public Methods
	}

	/// <summary>
	/// One row of the report: a component on one computer, with Installed holding the localized yes
	/// or no text.
	/// </summary>
	public class LicenseStatus
	{
		#region Public Properties

		public string Computer { get; set; }
		public string Name { get; set; }
		public string Installed { get; set; }
		public string Description { get; set; }

		#endregion Public Properties
	}

	/// <summary>
	/// Rows for a single computer, together with the errors raised while gathering them.
	/// </summary>
	public class LicenseStatusList : List<LicenseStatus>
	{
		#region Public Constructors

		public LicenseStatusList()
		{
			// Errors starts as an empty list so that AddRange and Count work without a null check.
			this.Errors = new List<ErrorRecord>();
		}

		#endregion Public Constructors

		#region Public Properties

		public List<ErrorRecord> Errors { get; set; }

		public Valmebex.Model.IComputer Computer { get; set; }

		#endregion Public Properties

		#region Public Methods

		public async Task RefreshAsync()
		{
			// Keeps only the part before the first dot, so "host.example.local" becomes "host".
			// When no computer is set, the local machine name is used.
			string computer = (this.Computer != null) ? this.Computer.Name.Split('.')[0] : Environment.MachineName;
			OemLayer ol = new OemLayer(this.Computer);
			await ol.RefreshAsync();
			// just merge any failures, won't break the rest of the report
			if (ol.Errors != null && ol.Errors.Count > 0)
			{
				this.Errors.AddRange(ol.Errors);
			}
			// Adds three rows in a fixed order. Only this first component name is a literal, not a
			// localized string.
			this.Add(new LicenseStatus()
			{
				Computer = computer,
				Name = "Taltavel Storage FlashCopy Manager",
				Installed = YesNo(ol.FcmLicenseInstalled),
				Description = FmString.ProvidesSnapshotManagementSupport
			});
			this.Add(new LicenseStatus()
			{
				Computer = computer,
				Name = FmString.DataProtectionForSQL,
				Installed = YesNo(ol.DpSqlLicenseInstalled),
				Description = FmString.ProtectsSQLServerData
			});
			this.Add(new LicenseStatus()
			{
				Computer = computer,
				Name = FmString.DataProtectionForExchange,
				Installed = YesNo(ol.DpExchangeLicenseInstalled),
				Description = FmString.ProtectsExchangeServerData
			});
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Turns a flag into the localized yes or no text shown in the Installed column.
		/// </summary>
		private string YesNo(bool p)
		{
			string value = null;
			if (p)
			{
				value = FmString.Yes;
			}
			else
			{
				value = FmString.No;
			}
			return value;
		}

		#endregion Private Methods
	}
}
