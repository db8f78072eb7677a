/*
 * Runs PowerShell script text through a PoSh instance and reshapes the returned PSObjects into a
 * string-only DataSet, a flat list of property infos, or typed lists of base objects. Each public
 * method creates its own PoSh, catches any exception, traces it through Tm, and returns what it
 * had built by then. Table building takes two steps: CreateTablePsObject defines columns from the
 * first object, then FillTablePsObjects writes one row per object. GetProcesses builds a
 * get-process command, passing the pattern through QuoteArgument as a single-quoted literal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Management.Automation;
using Valmebex.Diagnostics.Tracing;

namespace fm.PowerShellSupport
{
    public class PoShCommands
    {
        /// <summary>
        /// Returns null when the script yields no objects or any step throws; otherwise returns a
        /// DataSet named "PoshDataSet" holding one table.
        /// </summary>
        public DataSet PoshScriptBlockToDataSetFuture(string scriptBlock)
        {

            DataSet dataSet = null;
            DataTable dt = null;

            try
            {
                PoSh posh = new PoSh();
                Collection<PSObject> psObjects = posh.RunScriptBlockObjects(scriptBlock);

                dt = CreateTablePsObject(psObjects);

                // dt is null exactly when the script returned no objects, so an empty result gives
                // null rather than an empty DataSet.
                if (dt != null)
                {
                    FillTablePsObjects(dt, psObjects);
                    dataSet = new DataSet("PoshDataSet");
                    dataSet.Tables.Add(dt);

                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return dataSet;
        }


        /// <summary>
        /// The schema comes only from the first object, and every column is typed string. For
        /// example, a first object with gettable Name and Id properties gives columns Name and Id.
        /// </summary>
        private static DataTable CreateTablePsObject(Collection<PSObject> psObjects)
        {
            PSObject firstItem = null;
            DataTable dt = null;

            if (psObjects.Count > 0)
            {
                dt = new DataTable("PoshDataTable");
                firstItem = psObjects[0];

                foreach (PSPropertyInfo psPropInfo in firstItem.Properties)
                {
                    if (psPropInfo != null && psPropInfo.IsGettable == true)
                    {
                        var dc = new DataColumn();
                        dc.DataType = typeof(string);
                        dc.ColumnName = psPropInfo.Name;
                        dt.Columns.Add(dc);

                    }
                }

            }

            return dt;
        }

        /// <summary>
        /// Each gettable property becomes a string. A null value becomes the text "null", an
        /// ICollection is joined with ", ", and anything else uses ToString. If reading or
        /// formatting fails, the exception message is stored instead. Returns the table's total row
        /// count.
        /// </summary>
        private int FillTablePsObjects(DataTable dt, Collection<PSObject> objects)
        {
            int count = 0;

            if (dt != null)
            {
                var strb = new System.Text.StringBuilder();

                foreach (var psObj in objects)
                {
                    DataRow row = dt.NewRow();

                    foreach (PSPropertyInfo psPropInfo in psObj.Properties)
                    {
                        // Resets the buffer for each property so values do not run together across
                        // columns.
                        strb.Length = 0;

                        if (psPropInfo != null && psPropInfo.IsGettable == true)
                        {
                            try
                            {
                                if (psPropInfo.Value == null)
                                {
                                    strb.Append("null");
                                }
                                else if (psPropInfo.Value is System.Collections.ICollection)
                                {
                                    bool isFirst = true;

                                    var collection = (System.Collections.ICollection)psPropInfo.Value;

                                    foreach (var elem in collection)
                                    {
                                        if (!isFirst)
                                        {
                                            strb.Append(", ");
                                        }

                                        // For example, a collection of 1, 2 and 3 is stored as "1,
                                        // 2, 3".
                                        strb.Append(elem.ToString());
                                        isFirst = false;
                                    }
                                }
                                else
                                {
                                    strb.Append(psPropInfo.Value.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                strb.Append(ex.Message);
                            }

                            // This line is outside the inner try. A property with no matching
                            // column, from an object shaped differently from the first, throws
                            // here and escapes to the caller's catch.
                            row[psPropInfo.Name] = strb.ToString();
                        }
                    }
             
                    // A row the table rejects is traced and skipped, so later objects are still
                    // added.
                    try
                    {
                        dt.Rows.Add(row);
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }

            if (dt != null && dt.Rows != null)
            {
                count = dt.Rows.Count;
            }

            return count;
        }


        /// <summary>
        /// Returns every property of every object in output order, without deduplication. For
        /// example, two objects with three properties each give six entries. If the script fails,
        /// whatever was gathered before the exception is returned.
        /// </summary>
        public List<PSPropertyInfo> GetPropertyList(string scriptBlock)
        {

            Tm.TraceEnter(Tm.TraceFm);
            var propertyList = new List<PSPropertyInfo>();
            var propertyNames = new List<string>();

            try
            {
                PoSh posh = new PoSh();
                Collection<PSObject> psObjects = posh.RunScriptBlockObjects(scriptBlock);
                bool isFirst = true;

                foreach (var psObj in psObjects)
                {

                    if (isFirst)
                    {
                        foreach (PSPropertyInfo psPropInfo in psObj.Properties)
                        {
                            propertyNames.Add(psPropInfo.Name);
                        }

                        isFirst = false;
                    }


                    foreach (PSPropertyInfo psPropInfo in psObj.Properties)
                    {
                        propertyList.Add(psPropInfo);
                    }
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return propertyList;
        }

        /// <summary>
        /// Converts through PoSh.GetBaseObjectList only when at least one object came back.
        /// Otherwise, or when an exception is thrown, it returns an empty list.
        /// </summary>
        public List<T> GetItemList<T>(string scriptBlock) where T : new()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var itemList = new List<T>();

            try
            {
                PoSh posh = new PoSh();
                Collection<PSObject> psObjects = posh.RunScriptBlockObjects(scriptBlock);

                if (psObjects.Count > 0)
                {

                    // The first object's base type is only traced for diagnosis; it does not
                    // choose the conversion.
                    Type type = psObjects[0].BaseObject.GetType();

                    Tm.TraceInformation(Tm.TraceFm, "Type: {0}", type.ToString());

                    itemList = posh.GetBaseObjectList<T>(psObjects);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return itemList;
        }

  

        public List<System.Diagnostics.Process> GetProcesses(string pattern)
        {

            Tm.TraceEnter(Tm.TraceFm);
            var itemList = new List<System.Diagnostics.Process>();

            try
            {
                PoSh posh = new PoSh();
                // A null or empty pattern runs plain get-process. Otherwise the pattern is passed
                // as one quoted literal, so "chrome" gives get-process 'chrome'.
                string scriptBlock = "get-process "+ (string.IsNullOrEmpty(pattern)? "" : QuoteArgument(pattern));
                Collection<PSObject> psObjects = posh.RunScriptBlockObjects(scriptBlock);

                if (psObjects.Count > 0)
                {

                    Type type = psObjects[0].BaseObject.GetType();

                    Tm.TraceInformation(Tm.TraceFm, "Type: {0}", type.ToString());

                    itemList = posh.GetBaseObjectList<System.Diagnostics.Process>(psObjects);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return itemList;
        }

        /// <summary>
        /// Wraps the value in single quotes so PowerShell reads it as literal text with no variable
        /// expansion. For example, O'Neil becomes 'O''Neil'.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var strb = new System.Text.StringBuilder("'");

            foreach (char ch in value)
            {
                // Every single-quote variant closes a single-quoted string, so each is doubled.
                if (ch == '\'' || ch == '\u2018' || ch == '\u2019' || ch == '\u201A' || ch == '\u201B')
                {
                    // The quote character is appended here and again below, which doubles it.
                    strb.Append(ch);
                }

                strb.Append(ch);
            }

            return strb.Append("'").ToString();
        }
    }

  
}
