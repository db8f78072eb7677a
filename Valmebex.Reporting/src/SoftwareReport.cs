#region Header
/*
 * Fm.Reporting.SoftwareReport.cs
 * 
 * FlashCopy Manager Software Report
 */
#endregion Header

#region Using Directives

using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Management.Automation.Runspaces;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Reporting.WinForms;
using Ibm.Vss;
using Dp.Client;
using Valmebex.Resources.Messages;
using Valmebex.Model;

#endregion Using Directives

namespace Valmebex.Reporting
{
  /// <summary>
  /// This is the installed-software report over IComputerList. GetDataSource feeds the interactive
  /// view, Export writes a file, and LoadReport supplies the localized layout used by Export.
  /// </summary>
  public class SoftwareReport : BaseReporting
  {
    /// <summary>
    /// The embedded RDLC is read as UTF-8 text, its placeholder tokens are replaced with localized
    /// strings, and the result is loaded as the report definition.
    /// </summary>
    public override void LoadReport(LocalReport report)
    {
      Tm.TraceEnter(Tm.TraceFm);
      try
      {
        Assembly assembly = Assembly.GetExecutingAssembly();
        // If the resource is missing, this returns null and the next lines throw. The exception is
        // only traced, and the report gets no definition.
        Stream rdlcStream = assembly.GetManifestResourceStream("Fm.Reporting.Reports.SoftwarePackages.rdlc");

        // Load the RDLC from the embedded resource file
        byte[] bytes = new Byte[rdlcStream.Length];
        rdlcStream.Read(bytes, 0, (int)rdlcStream.Length);

        // Get the RDLC into a string
        String s = System.Text.Encoding.UTF8.GetString(bytes);

        // Load resource string
        s = s.Replace("FmString.Computer", WebUtility.HtmlEncode(FmString.Computer));
        // Strings are HTML-encoded so that characters such as & or < in a translation keep the
        // RDLC XML well-formed.
        s = s.Replace("FmString.InstalledSoftware", WebUtility.HtmlEncode(FmString.InstalledSoftwareReport));
        s = s.Replace("FmString.Name", WebUtility.HtmlEncode(FmString.Name));
        s = s.Replace("FmString.Version", WebUtility.HtmlEncode(FmString.Version));
        s = s.Replace("FmString.Description", WebUtility.HtmlEncode(FmString.Description));

        // Create a stream for the string
        Byte[] byteArray = new Byte[s.Length];
        byteArray = System.Text.Encoding.UTF8.GetBytes(s);
        // The stream wraps the UTF-8 bytes of the edited text, whose byte count can differ from
        // s.Length.
        MemoryStream stream = new MemoryStream(byteArray);

        // Set RDLC
        report.LoadReportDefinition(stream);
      }
      catch (Exception x)
      {
        // Failures are traced only, so callers cannot tell from this method whether a definition
        // was loaded.
        Tm.TraceException(Tm.TraceFm, x);
      }
      Tm.TraceReturn(Tm.TraceFm);
    }

    /// <summary>
    /// One RefreshAsync is started per computer, all run concurrently, and the method awaits them
    /// all. Rows are then merged in IComputerList order, not completion order.
    /// </summary>
    public override async Task<object> GetDataSource(DateTime startTime, DateTime endTime, CancellationToken cancel, IProgress<string> progress)
    {
      SoftwarePackageList softwarePackageList = new SoftwarePackageList();
      try
      {
        List<SoftwarePackageList> softwarePackageLists = new List<SoftwarePackageList>();
        List<Task> tasks = new List<Task>();
        int computersTotal = IComputerList.Count();
        int computersCompleted = 0;

        foreach (IComputer computer in IComputerList)
        {
          SoftwarePackageList softwarePackageListTmp = new SoftwarePackageList() { Computer = computer };
          softwarePackageLists.Add(softwarePackageListTmp);

          var task = softwarePackageListTmp.RefreshAsync();
          tasks.Add(task);

          // Each completion reports "done/total", so the third of five finished refreshes reports
          // "3/5".
          task.GetAwaiter().OnCompleted(
            () =>
            {
              progress.Report(string.Format("{0}/{1}", ++computersCompleted, computersTotal));
            });
      }
        // RefreshAsync catches its own exceptions, so a computer's failure shows up in its list's
        // Errors rather than here. Those errors are not copied into the result.
        await Task.WhenAll(tasks.ToArray());

        foreach (SoftwarePackageList tmpsoftwarePackageList in softwarePackageLists)
        {
          softwarePackageList.AddRange(tmpsoftwarePackageList);
        }
      }
      catch (Exception x)
      {
        Tm.TraceException(Tm.TraceFm, x);
      }
      // The merged list is returned even after an exception, possibly with only part of the rows.
      return softwarePackageList;
    }

    /// <summary>
    /// Computers are refreshed one at a time. A computer with any error contributes no rows, and
    /// any error at all means no file is written.
    /// </summary>
    public override async Task<ReportStatus> Export(FileType filetype, String filename, DateTime startTime, DateTime endTime)
    {
      ReportStatus reportStatus = new ReportStatus();
      SoftwarePackageList softwarePackageList = new SoftwarePackageList();
      // Clearing first limits Errors to this export's computers.
      Errors.Clear();

      foreach (IComputer computer in IComputerList)
      {
        SoftwarePackageList tmpSoftwarePackageList = new SoftwarePackageList(computer);
        await tmpSoftwarePackageList.RefreshAsync();

        if (tmpSoftwarePackageList.Errors.Count > 0)
        {
          Errors.AddRange(tmpSoftwarePackageList.Errors);
        }
        else
        {
          softwarePackageList.AddRange(tmpSoftwarePackageList);
        }
      }
      
      if (Errors.Count > 0)
      {
        StringBuilder sb = new StringBuilder();
        foreach (ErrorRecord error in Errors)
        {
          // Each error becomes one line, using ErrorDetails.Message when present and ToString
          // otherwise.
          sb.AppendLine(error.ErrorDetails != null ? error.ErrorDetails.Message : error.ToString());
        }

        reportStatus.Status = FmString.Errors;
        reportStatus.Exception = new Exception(sb.ToString());
      }
      else
      {
        LocalReport report = new LocalReport();
        // The data source name must match the dataset name in the RDLC, or the report has no data
        // to bind.
        report.DataSources.Add(new ReportDataSource("SoftwarePackage", softwarePackageList));

        // If LoadReport fails, it only traces the failure, and ExportReportToFile still runs.
        LoadReport(report);
        reportStatus = ExportReportToFile(report, filetype, filename);
      }

      return reportStatus;
    }
  }
}
