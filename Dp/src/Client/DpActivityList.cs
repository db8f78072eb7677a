/*
 * Reads an XML activity log into a list of activity records and keeps only those whose timestamp
 * falls inside an inclusive time window. The internal constructor opens the file read-only while
 * other processes may still write to it, and loads it with DTDs prohibited and no resolver. When
 * the declaration version is 1.0, each child of the root becomes one DpSqlActivity: missing
 * attributes get defaults, the action and status strings are mapped to enum values and display
 * text, and a popup text block is built. An entry that fails to parse is traced and skipped; a
 * failure outside the entries is traced and ends the read. The Exchange list runs the same reader
 * with the ExchangeServer type and copies each record into its own activity type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Dp.Client
{
    /// <summary>
    /// Activities read from a data protection XML activity log, read as DpFileSystemActivityList
    /// reads the file-system log: one element per activity, filtered on the time window.
    /// </summary>
    public class DpSqlActivityList : List<DpSqlActivity>
    {
        /// <summary>
        /// Creates an empty list, for callers that fill it themselves.
        /// </summary>
        public DpSqlActivityList()
        {
        }

        /// <summary>
        /// Public entry point, which tags every activity and its popup text as SqlServer.
        /// </summary>
        public DpSqlActivityList(string filename, DateTime startTime, DateTime endTime)
            : this(filename, startTime, endTime, DpClientType.SqlServer)
        {
        }

        /// <summary>
        /// dpType is written into each activity's DpType and into the first line of its popup text;
        /// the Exchange list passes ExchangeServer here.
        /// </summary>
        internal DpSqlActivityList(string filename, DateTime startTime, DateTime endTime, DpClientType dpType)
        {
            FileStream file = null;
            try
            {
                // FileShare.ReadWrite lets the log be opened while another process still holds it
                // open for writing.
                file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader reader = new StreamReader(file, Encoding.Default);
                // With DTD processing prohibited and a null XmlResolver, a DOCTYPE makes the load
                // throw and no external resource is fetched; that exception is traced by the outer
                // catch.
                XDocument xdoc = XDocument.Load(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));

                // Only a version 1.0 declaration is read, and any other version leaves the list
                // empty. A file with no declaration gives a null Declaration, and the exception
                // that follows is traced by the outer catch.
                if (xdoc.Declaration.Version.Equals("1.0"))
                {
                    foreach (XElement xactivity in xdoc.Root.Elements())
                    {
                        XElement xcomponents = xactivity.Element("components");
                        // Each child of components adds its text. For example, children "db1" and
                        // "db2" give Databases [db1, db2] and Components "db1, db2"; with no
                        // components element, both are empty.
                        List<string> components = (xcomponents != null) ? xcomponents.Elements().Select(c => c.Value).ToList() : new List<string>();
                        string componentsString = string.Join(", ", components);

                        // A missing timestamp becomes "-", which long.Parse rejects below, so that
                        // entry is skipped. Missing bytes, deduplication and compression values
                        // default to "0". The status only has newline characters trimmed from both
                        // ends.
                        string timestamp = (xactivity.Attribute("timestamp") != null) ? xactivity.Attribute("timestamp").Value : "-";
                        string actionType = (xactivity.Attribute("actionType") != null) ? xactivity.Attribute("actionType").Value : "-";
                        string bytes = (xactivity.Attribute("bytes") != null) ? xactivity.Attribute("bytes").Value : "0";
                        string status = (xactivity.Attribute("status") != null) ? xactivity.Attribute("status").Value.Trim(new char[] { '\n' }) : "";
                        string dedup = (xactivity.Attribute("deduplication") != null) ? xactivity.Attribute("deduplication").Value : "0";
                        string compressionRatio = (xactivity.Attribute("compression") != null) ? xactivity.Attribute("compression").Value : "0";

                        // Only the VSS backup, VSS restore and None types get display text here;
                        // every other type keeps the raw attribute text as its Activity.
                        DpActivityType actionTyp = DpActivityCommon.getType(actionType);
                        switch (actionTyp)
                        {
                            case DpActivityType.BackupVss: actionType = FmString.VSSBackup; break;
                            case DpActivityType.RestoreVss: actionType = FmString.VSSRestore; break;
                            case DpActivityType.None: actionType = FmString.None; break;
                        }

                        // Any status that is not Errors, Success or Warnings is shown as Failed,
                        // while StatusType keeps the parsed value.
                        DpStatusType statusType = DpActivityCommon.getStatus(status);
                        switch (statusType)
                        {
                            case DpStatusType.Errors: status = FmString.Errors; break;
                            case DpStatusType.Success: status = FmString.Successful; break;
                            case DpStatusType.Warnings: status = FmString.Warnings; break;
                            default: status = FmString.Failed; break;
                        }

                        //Build the popup block for mmc gui.
                        string textBlock = "\n  " + FmString.Type + ": " + dpType + "\n";
                        textBlock += "  " + FmString.Action + ": " + actionType + "\n";
                        textBlock += "  " + FmString.Components + ": " + componentsString + "\n";
                        textBlock += "  " + FmString.Status + ": " + status + "\n\n";

                        // The element's own text, if there is one, follows the header after a
                        // blank line.
                        XElement xTextBlock = xactivity.Element("text");
                        textBlock += (xTextBlock != null) ? xTextBlock.Value : "";

                        try
                        {
                            // The timestamp counts seconds from 1970-01-01. ToLocalTime treats
                            // that Unspecified DateTime as UTC, so "86400" becomes 1970-01-02
                            // 00:00 UTC in local time. All numbers are parsed with the invariant
                            // culture, so a ratio like "0.5" must use a dot. Only legacy backup
                            // and restore get the Legacy operation type; every other type, None
                            // included, gets VSS.
                            DpSqlActivity activity = new DpSqlActivity
                            {
                                TimeStamp = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(long.Parse(timestamp, System.Globalization.CultureInfo.InvariantCulture.NumberFormat)).ToLocalTime(),
                                DpType = dpType,
                                Activity = actionType,
                                ActivityType = actionTyp,
                                Status = status,
                                StatusType = statusType,
                                DpOperationType = (actionTyp == DpActivityType.BackupLegacy || actionTyp == DpActivityType.RestoreLegacy) ? DpOpType.Legacy : DpOpType.VSS,
                                DedupRatio = double.Parse(dedup, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                CompressionRatio = double.Parse(compressionRatio, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                Components = componentsString,
                                Databases = components,
                                Bytes = UInt64.Parse(bytes, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                ComputerName = Environment.MachineName,
                                TextBlock = textBlock
                            };

                            // Both window ends are inclusive.
                            if (activity.TimeStamp.CompareTo(startTime) >= 0 && activity.TimeStamp.CompareTo(endTime) <= 0)
                            {
                                this.Add(activity);
                            }
                        }
                        catch (Exception exc)
                        {
                            // A malformed or overflowing number in one entry is traced and skips
                            // only that entry; the loop goes on with the next one.
                            Tm.TraceException(Tm.TraceFm, exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Catches failures in opening, loading, the declaration check or walking the root.
                // Entries added before the failure stay in the list.
                Tm.TraceException(Tm.TraceFm, exc);
            }
            finally
            {
                // Closes the file stream whether the read succeeded or threw.
                if (file != null) { file.Close(); file.Dispose(); }
            }
        }
    }

    /// <summary>
    /// Activities read from the Exchange XML activity log; the file has the layout of the SQL one.
    /// </summary>
    public class DpExchangelActivityList : List<DpExchangelActivity>
    {
        public DpExchangelActivityList(string filename, DateTime startTime, DateTime endTime)
        {
            // The SQL reader does the parsing and the time filtering. Passing ExchangeServer makes
            // DpType and the popup text name Exchange.
            foreach (DpSqlActivity a in new DpSqlActivityList(filename, startTime, endTime, DpClientType.ExchangeServer))
            {
                // Each field is copied as it is, so Databases refers to the same list instance the
                // SQL record built.
                this.Add(new DpExchangelActivity
                {
                    TimeStamp = a.TimeStamp,
                    DpType = a.DpType,
                    DpOperationType = a.DpOperationType,
                    Activity = a.Activity,
                    ActivityType = a.ActivityType,
                    Status = a.Status,
                    StatusType = a.StatusType,
                    Components = a.Components,
                    Databases = a.Databases,
                    ComputerName = a.ComputerName,
                    Bytes = a.Bytes,
                    CompressionRatio = a.CompressionRatio,
                    DedupRatio = a.DedupRatio,
                    TextBlock = a.TextBlock
                });
            }
        }
    }
}
