/*
 * Holds one SQL Server activity record for display or sorting. Its CompareTo orders records newest
 * first by inverting the timestamp comparison, and any exception during comparison is traced and
 * treated as equality.
 */
using System;
using System.Collections.Generic;
namespace Dp.Client
{
  public class DpSqlActivity : IDpActivity, IComparable<IDpActivity>
  {
    public DateTime TimeStamp { get; set; }
    public DpClientType DpType { get; set; }
    public string DpTypeName
    {
      get { return this.DpType.ToString(); }
    }
    public DpOpType DpOperationType { get; set; }
    public string DpOperationTypeName
    {
      get { return this.DpOperationType.ToString(); }
    }
    public string Activity { get; set; }
    public DpActivityType ActivityType { get; set; }
    public string Status { get; set; }
    public String Components { get; set; }
    public List<string> Databases { get; set;}
    public UInt64 Bytes { get; set; }
    public double CompressionRatio { get; set; }
    public double DedupRatio { get; set; }
    public string TextBlock { get; set; }
    public DpStatusType StatusType { get; set; }
    public string ComputerName { get; set; }
    /// <summary>
    /// The client type is fixed to SqlServer here; every other property keeps its default until
    /// set.
    /// </summary>
    public DpSqlActivity() : base()
    {
      this.DpType = DpClientType.SqlServer;
    }
    public int CompareTo(IDpActivity obj)
    {
      int compareValue = 0;
      try
      {
        compareValue = this.TimeStamp.CompareTo(obj.TimeStamp);
        // The sign is flipped so later timestamps sort first: this at 10:00 against obj at 11:00
        // gives -1, returned as 1.
        if (compareValue < 0)
        {
          compareValue = 1;
        }
        else if (compareValue > 0)
        {
          compareValue = -1;
        }
      }
      catch (Exception ex)
      {
        // A null obj throws on TimeStamp, lands here, and the comparison returns 0.
        Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
      }

      return compareValue;
    }
  }
}
