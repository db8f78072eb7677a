/*
 * Runs WMI queries on a worker thread and turns each result into a DataTable. Its columns are the
 * property names of the first returned object. The other methods read single values or lists from
 * that table for memory, OS, cluster and hotfix information. RunQuery starts the worker and waits
 * up to five minutes on a ManualResetEvent that the worker sets when it finishes, then returns the
 * instance field _dt that the worker filled. The worker builds the table under a static lock, so
 * queries from every instance run one at a time. The namespace is an instance field that defaults
 * to root\CIMV2; GetClusterName switches it to root\MSCluster for one query and restores it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Threading;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Wmi
{
    public class FmWmi
    {
        /// <summary>
        /// Created anew by each RunQuery call and set by the worker on every exit path, so the wait
        /// ends as soon as the worker is done.
        /// </summary>
        ManualResetEvent _timeoutObject;

        /// <summary>
        /// Static, so one lock is shared by every instance of the class.
        /// </summary>
        private static object _lockObject = new object();
        /// <summary>
        /// Written by the worker thread and read by RunQuery after the wait; it stays null if the
        /// worker fails before creating the table.
        /// </summary>
        DataTable _dt;
        /// <summary>
        /// WMI namespace path given to each searcher; it is read by the worker when the searcher is
        /// built.
        /// </summary>
        string _mgmtScope;

        public FmWmi()
        {
            _mgmtScope = "root\\CIMV2";
        }

        /// <summary>
        /// After a timeout the worker is interrupted and RunQuery returns whatever _dt holds at
        /// that moment, which may be null.
        /// </summary>
        public DataTable RunQuery(string query)
        {
            Thread thread = new Thread(ExcRunQuery);
            _timeoutObject = new ManualResetEvent(false);
            thread.Start(query);
            // 300000 milliseconds is five minutes; WaitOne returns false only if the event was not
            // set within that time.
            if (!_timeoutObject.WaitOne(300000, false))
            {
                thread.Interrupt();
                Tm.TraceInformation(Tm.TraceFm, "WMI Query timeout.");
            }
            return _dt;
        }

        /// <summary>
        /// Thread entry point; obj is the query string passed to Thread.Start.
        /// </summary>
        void ExcRunQuery(object obj)
        {
            Tm.TraceEnter(Tm.TraceFm);
            string query = obj as string;
            DataSet resultDs = null;
            // Cleared first, so a failure before the table exists gives RunQuery null rather than
            // an earlier query's result.
            _dt = null;

            try
            {
                lock (_lockObject)
                {
                    resultDs = new DataSet();
                    _dt = resultDs.Tables.Add("FmWmi");

                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(_mgmtScope, query);
                    searcher.Get();
                    bool isAdded = false;

                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        // Add columns
                        if (!isAdded)
                        {
                            // Columns come from the first object only, and later objects write
                            // their values by property name. For example, "select HotFixID" gives
                            // a single HotFixID column.
                            foreach (PropertyData p in queryObj.Properties)
                            {
                                _dt.Columns.Add(p.Name);
                            }
                            isAdded = true;
                        }

                        // Add rows
                        DataRow dr = _dt.NewRow();
                        foreach (PropertyData p in queryObj.Properties)
                        {
                            dr[p.Name] = p.Value;
                        }
                        _dt.Rows.Add(dr);
                    }//foreach
                }//lock
            }
            catch (ManagementException me)
            {
                Tm.TraceInformation(Tm.TraceFm, string.Format("WMI issue: {0}", me.Message));
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            // Both catch blocks swallow their exception, so this line runs on every path and
            // always releases RunQuery's wait.
            _timeoutObject.Set();
        }

        public void GetTotalPhysicalMemory(out string totalPhysicalMemory)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Stays "0" if the query fails, times out or returns no rows; with several rows, the
            // last row's value wins.
            totalPhysicalMemory = "0";
            try
            {
                DataTable dt = RunQuery("SELECT * FROM Win32_ComputerSystem");
                if (dt != null)
                {
                    foreach (DataRow dRow in dt.Rows)
                    {
                        totalPhysicalMemory = dRow["TotalPhysicalMemory"].ToString();
                    }
                }
            }
            catch (ManagementException me)
            {
                Tm.TraceException(Tm.TraceFm, me);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public void GetOsInfo(out string osName,
            out string freePhysicalMemory,
            out string freeVirtualMemory,
            out string osArchitecture,
            out string osVersion)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Below major version 6 the OSArchitecture property is not read, and osArchitecture
            // stays empty.
            bool isWinVistaAbove = Environment.OSVersion.Version.Major >= 6;
            osName = string.Empty;
            freePhysicalMemory = "0";
            freeVirtualMemory = "0";
            osArchitecture = string.Empty;
            osVersion = string.Empty;
            try
            {
                DataTable dt = RunQuery("SELECT * FROM Win32_OperatingSystem");
                if (dt != null)
                {
                    foreach (DataRow dRow in dt.Rows)
                    {
                        osName = dRow["Caption"].ToString();
                        freePhysicalMemory = dRow["FreePhysicalMemory"].ToString();
                        freeVirtualMemory = dRow["FreeVirtualMemory"].ToString();
                        osVersion = dRow["Version"].ToString();
                        osArchitecture = isWinVistaAbove ? dRow["OSArchitecture"].ToString() : string.Empty;
                    }
                }

            }
            catch (ManagementException me)
            {
                Tm.TraceException(Tm.TraceFm, me);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        public bool IsW2003R2()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool r2 = false;

            try
            {
                // Only major version 5 triggers a WMI query; every other version returns false
                // without one.
                bool is2003 = 5 == Environment.OSVersion.Version.Major;
                if (is2003)
                {
                    DataTable dt = RunQuery("SELECT * FROM Win32_OperatingSystem");
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        string otherTypeDescription = dr["OtherTypeDescription"] != null ? dr["OtherTypeDescription"].ToString() : null;
                        // A missing value reads as DBNull, whose ToString is empty, so it gives
                        // false. The match ignores case, so a description containing "R2" gives
                        // true.
                        r2 = !string.IsNullOrEmpty(otherTypeDescription) && otherTypeDescription.ToLowerInvariant().Contains("r2");
                    }
                }
            }
            catch (ManagementException me)
            {
                Tm.TraceException(Tm.TraceFm, me);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return r2;
        }

        /// <summary>
        /// Catches every exception type, not only ManagementException, and returns FmString.None
        /// when the query gives no rows.
        /// </summary>
        public string GetClusterName()
        {
            Tm.TraceEnter(Tm.TraceFm);
            string clusterName = FmString.None;
            try
            {
                _mgmtScope = "root\\MSCluster";
                DataTable dt = RunQuery("SELECT * FROM MSCluster_Cluster");
                if (dt != null)
                {
                    foreach (DataRow dRow in dt.Rows)
                    {
                        clusterName = dRow["Name"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            finally
            {
                // Restored even when the query throws, so later queries on this instance use
                // root\CIMV2 again.
                _mgmtScope = "root\\CIMV2";
            }
            Tm.TraceReturn(Tm.TraceFm);

            return clusterName;
        }

        public List<string> GetHotFixIds()
        {
            Tm.TraceEnter(Tm.TraceFm);
            List<string> hotFixIds = new List<string>();
            string hotFixID = string.Empty;
            try
            {
                // Yields one list entry per returned row, in the order WMI returns them, and keeps
                // duplicates.
                DataTable dt = RunQuery("select HotFixID from Win32_QuickFixEngineering");
                if (dt != null)
                {
                    foreach (DataRow dRow in dt.Rows)
                    {
                        hotFixID = dRow["HotFixID"].ToString();
                        hotFixIds.Add(hotFixID);
                    }
                }
            }
            catch (ManagementException me)
            {
                Tm.TraceException(Tm.TraceFm, me);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return hotFixIds;
        }
    }
}
