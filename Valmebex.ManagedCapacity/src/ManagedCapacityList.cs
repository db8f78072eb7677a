/*
 * Builds a date-ordered list of capacity readings from XML history files in the managed capacity
 * folder. RefreshData reads either one combined file or up to three per-workload files into
 * McDataPointList buffers, keeping only points inside the requested date range, then either merges
 * them or averages points that share a date, and finally replaces the list's contents with
 * ManagedCapacity entries stamped with the local machine name. RefreshDataV1 instead appends every
 * item of a single file, newest first. Exceptions are handed to Tm.TraceException and not
 * rethrown.
 */
namespace Valmebex.ManagedCapacity
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Dp.Client;
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;

    public class ManagedCapacityList : List<ManagedCapacity>
    {
        /// <summary>
        /// Only one of these is picked per refresh, by the checks in RefreshData, and it decides
        /// which buffers are averaged together.
        /// </summary>
        public enum DataCombination {  None = 0, Sql = 1, Exchange = 2, SqlExchange = 3, Fs = 4 };

        public ManagedCapacityList()
        {
        }

        /// <summary>
        /// Appends to dataPointList, tagged with workloadType, each Item whose Date lies in
        /// startTime to endTime, both ends included. The query is deferred, so a Date or SizeInTb
        /// that fails to parse throws inside AddRange and is caught here, as is a missing or
        /// malformed file.
        /// </summary>
        private void LoadFromXml(string workloadType, string filename, McDataPointList dataPointList, DateTime startTime, DateTime endTime)
        {

            try
            {
                var doc = XElement.Load(filename);

                // Dates and sizes are parsed with the current culture's rules.
                var dataPointsFromXml = 
                    from c in doc.Elements("ManagedCapacityItems").Elements("Item")
                    let d = DateTime.Parse((string)c.Attribute("Date"))
                    where d >= startTime && d <= endTime
                    select new McDataPoint
                    {
                        XValue = d,
                        YValue = Convert.ToDouble((string)c.Attribute("SizeInTb")),
                        WorkloadType = workloadType
                    };

                dataPointList.AddRange(dataPointsFromXml);
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
        }

        /// <summary>
        /// Appends, without clearing, every Item of the file with no date filter, newest first; a
        /// failure while building adds nothing, because ToList completes before AddRange.
        /// </summary>
        public void RefreshDataV1(string workloadType, string filename)
        {
            try
            {
                var doc = XElement.Load(filename);

                var temp =
                    from c in doc.Elements("ManagedCapacityItems").Elements("Item")
                    select new ManagedCapacity 
                    { 
                        Date = Convert.ToDateTime((string)c.Attribute("Date")),
                        Value = Convert.ToDouble((string)c.Attribute("SizeInTb")), 
                        WorkloadType = workloadType 
                    };

                List<ManagedCapacity> temp2 = temp.OrderByDescending(o => o.Date).ToList();

                this.AddRange(temp2);
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
        }

        public void RefreshData(DateTime startTime, DateTime endTime, bool combine)
        {
            try
            {
                bool combineAndAverage = true;
                string fcmSnapinManagedCapacityFileNonDr = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacity.xml");
                string fcmSnapinManagedCapacityFileSql = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistorySql.xml");
                string fcmSnapinManagedCapacityFileExchange = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistoryExc.xml");
                string fcmSnapinManagedCapacityFileFs = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistoryFs.xml");

                McDataPointList dpLSql = new McDataPointList();
                McDataPointList dpLExchange = new McDataPointList();
                McDataPointList dpLFs = new McDataPointList();
                McDataPointList dpLCombinedAndAveraged = new McDataPointList();
                
                // Get FcmSnapin configuration.
                var sql = new DpSqlServerManager();
                // The Sql and Exchange files are read only when the matching manager reports
                // IsInstalled; the Fs file does not depend on either.
                bool fcmSnapinSqlInstalled = sql.IsInstalled;
                var dpx = new DpExchangeManager();
                bool fcmSnapinExchangeInstalled = dpx.IsInstalled;

                // When the single combined file exists, the per-workload files are ignored.
                if(File.Exists(fcmSnapinManagedCapacityFileNonDr))
                {
                    if (!String.IsNullOrEmpty(fcmSnapinManagedCapacityFileNonDr))
                    {
                        // Both loads read the same file and differ only in the workload tag; the
                        // lists are averaged only when the file had items in range, otherwise the
                        // result stays empty. The combine flag is not consulted on this branch.
                        LoadFromXml("DpSql", fcmSnapinManagedCapacityFileNonDr, dpLSql, startTime, endTime);
                        LoadFromXml("DpExchange", fcmSnapinManagedCapacityFileNonDr, dpLExchange, startTime, endTime);

                        if (dpLSql.Count > 0 && dpLExchange.Count > 0)
                        {
                            combineAndAverage = false;
                            CombineAndAverageDataPoints(dpLSql, dpLExchange, dpLCombinedAndAveraged);
                        }
                    }
                }
                else
                {
                    if (fcmSnapinSqlInstalled && File.Exists(fcmSnapinManagedCapacityFileSql) && !String.IsNullOrEmpty(fcmSnapinManagedCapacityFileSql))
                    {
                        LoadFromXml("DpSql", fcmSnapinManagedCapacityFileSql, dpLSql, startTime, endTime); 
                    }

                    if (fcmSnapinExchangeInstalled && File.Exists(fcmSnapinManagedCapacityFileExchange) && !String.IsNullOrEmpty(fcmSnapinManagedCapacityFileExchange))
                    {
                        LoadFromXml("DpExchange", fcmSnapinManagedCapacityFileExchange, dpLExchange, startTime, endTime);
                    }

                    if(File.Exists(fcmSnapinManagedCapacityFileFs) && !String.IsNullOrEmpty(fcmSnapinManagedCapacityFileFs))
                    {
                        LoadFromXml("FcmFs", fcmSnapinManagedCapacityFileFs, dpLFs, startTime, endTime);
                    }
                    
                    // We want to merge i.e. don't combine and average.
                    if (!combine)
                    {
                        // Merging keeps every point from all three buffers, so a date present in
                        // several files appears once per file, each with its own tag.
                        dpLCombinedAndAveraged.Clear();
                        dpLCombinedAndAveraged.AddRange(dpLSql);
                        dpLCombinedAndAveraged.AddRange(dpLExchange);
                        dpLCombinedAndAveraged.AddRange(dpLFs);
                        dpLCombinedAndAveraged.Sort();
                    }
                    else
                    {
                        // Buffers are checked in this order and the first match wins: Sql and
                        // Exchange together, then Sql, then Exchange, then Fs alone. Fs points are
                        // folded into each of the first three cases.
                        DataCombination dataCombination = DataCombination.None;

                        if (dpLSql.Count > 0 && dpLExchange.Count > 0)
                        {
                            dataCombination = DataCombination.SqlExchange;
                        }
                        else if (dpLSql.Count > 0)
                        {
                            dataCombination = DataCombination.Sql;
                        }
                        else if (dpLExchange.Count > 0)
                        {
                            dataCombination = DataCombination.Exchange;
                        }
                        else if (dpLFs.Count > 0)
                        {
                            dataCombination = DataCombination.Fs;
                        }

                        switch (dataCombination)
                        {
                            case DataCombination.None:
                                // With no points in range the buffer stays empty and the list ends
                                // up empty.
                                combineAndAverage = true;
                                break;
                            case DataCombination.Fs:
                                {
                                    combineAndAverage = false;
                                    // Fs-only points still go through averaging, so several Fs
                                    // readings on one date collapse to their mean.
                                    dpLCombinedAndAveraged.AddRange(GetMcDataPointsAveragedByDate(dpLFs));
                                }
                                break;
                            case DataCombination.Sql:
                                combineAndAverage = false;
                                // Sql and Fs points on the same date are averaged together; dates
                                // found in only one of them pass through unchanged.
                                CombineAndAverageDataPoints(dpLSql, dpLFs, dpLCombinedAndAveraged);
                                break;
                            case DataCombination.Exchange:
                                combineAndAverage = false;
                                CombineAndAverageDataPoints(dpLExchange, dpLFs, dpLCombinedAndAveraged);
                                break;
                            case DataCombination.SqlExchange:
                                {
                                    combineAndAverage = false;
                                    // Averaging is nested, not flat: Exchange and Fs are averaged
                                    // first and that result is then averaged with Sql. For example
                                    // Sql 6, Exchange 2 and Fs 4 on one date give (2+4)/2 = 3,
                                    // then (6+3)/2 = 4.5, not the flat mean 4.
                                    McDataPointList sqlPlusExchangeDataPoints = new McDataPointList();
                                    CombineAndAverageDataPoints(dpLExchange, dpLFs, sqlPlusExchangeDataPoints);
                                    CombineAndAverageDataPoints(dpLSql, sqlPlusExchangeDataPoints, dpLCombinedAndAveraged);
                                }
                                break;
                            default:
                                break;
                        }
                    } 
                }

                // The list is replaced only here, so an exception thrown before this point leaves
                // the previous contents in place.
                this.Clear();
                dpLCombinedAndAveraged.Sort();

                foreach (var ent in dpLCombinedAndAveraged)
                {
                    // With combine set the tag is Constants.Combined, otherwise the point's own
                    // tag, which after averaging is the tag of the first point in its date group.
                    this.Add(new ManagedCapacity
                    {
                        Date = ent.XValue,
                        Value = ent.YValue,
                        Computer = Environment.MachineName,
                        WorkloadType = combine? Constants.Combined : ent.WorkloadType
                    });
                }
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
        }

        /// <summary>
        /// Concatenates the first list before the second, averages points sharing a date, and
        /// appends the result to the third list, which is then sorted oldest first. Because the
        /// first list comes first, an averaged point takes its tag from it when both lists have
        /// that date.
        /// </summary>
        private void CombineAndAverageDataPoints(McDataPointList dataPointListSql, McDataPointList dataPointListExchange, McDataPointList dataPointListCombinedAndAveraged)
        {
            IEnumerable<McDataPoint> dataPointsAvgedByXvalue = null;
            McDataPointList averagedCombinedDataptList = new McDataPointList();
            averagedCombinedDataptList.AddRange(dataPointListSql);
            averagedCombinedDataptList.AddRange(dataPointListExchange);
            dataPointsAvgedByXvalue = GetMcDataPointsAveragedByDate(averagedCombinedDataptList);
            dataPointListCombinedAndAveraged.AddRange(dataPointsAvgedByXvalue);
            dataPointListCombinedAndAveraged.Sort();
        }

        /// <summary>
        /// Averages data points that share the same "x" value i.e. by date.
        /// </summary>
        private static IEnumerable<McDataPoint> GetMcDataPointsAveragedByDate(McDataPointList dataPointList)
        {
            // Grouping uses exact DateTime equality, so readings that differ by any tick stay
            // separate; two points on one date with 2.0 and 4.0 give one point of 3.0. The
            // descending order is undone by the ascending Sort callers apply.
            IEnumerable<McDataPoint> dataPoints =
                         from dataPoint in dataPointList
                         group dataPoint by dataPoint.XValue into g
                         orderby g.Key descending
                         select new McDataPoint
                         {
                             XValue = g.Key,
                             YValue = g.Average(p => p.YValue),
                             WorkloadType = (from n in g
                                             select n.WorkloadType)
                                            .First()
                         };

            return dataPoints;
        }
    }

    // Internal classes used for the XML to McDataPointList translation.
    internal class McDataPoint : IComparable<McDataPoint>
    {
        public DateTime XValue { get; set; }
        public double YValue { get; set; }
        public string WorkloadType { get; set; }

        /// <summary>
        /// Orders by XValue alone, which List.Sort uses for the buffers; since that sort is not
        /// stable, points with equal dates keep no guaranteed relative order.
        /// </summary>
        public int CompareTo(McDataPoint other)
        {
            return this.XValue.CompareTo(other.XValue);
        }
    }

    internal class McDataPointList : List<McDataPoint>
    {
        public McDataPointList()
        { }
    }
}
