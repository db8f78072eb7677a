using System;
using System.Data.Common;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Data;

using Valmebex.Diagnostics.Tracing;

namespace fm.PowerShellSupport
{
    public class PoshTransform
    {
        // -------------------------------------------------------------
        // Create functions to convert from Posh Object to C# objects.
        // -------------------------------------------------------------
        public DataSet PoshScriptBlockToDataSet(string scriptBlock)
        {
            DataSet dsOut = null;

            try
            {
                // build PoSh object with data.
                PoSh posh = new PoSh();
                // Any failure while running or parsing is traced and leaves the result null, so
                // callers must check for null.
                string outputResults = posh.RunScriptBlockString(scriptBlock);

                // convert data into DataSet. 
                PoshTransform poshTransform = new PoshTransform();
                dsOut = poshTransform.PoshDataToDataSet(outputResults);

            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return dsOut;
        }

        public DataSet PoshDataToDataSet(string poshData)
        {
            // create table inside dataset
            DataSet ds = new DataSet("PoshDataSet");

            DataTable dt = new DataTable("PoshDataTable");
            ds.Tables.Add(dt);

            // process the columns for each row
            CreateTablePosh(dt, poshData);

            // process the column data values
            FillTablePosh(dt, poshData);

            // Accepting changes marks every added row as Unchanged, so later change tracking sees
            // only edits made after the parse.
            dt.AcceptChanges();

            return ds;
        }

        // strOutput > posh output 
        private int CreateTablePosh(System.Data.DataTable dt, string strOutput)
        {
            char[] cDelim = { '\n' };

            string[] strRows = strOutput.Split(cDelim);

            string strLine = "";
            string colHeaderLine = null;
            int columnCount = 0;
            State theState = State.START;

            // The last element after the split is skipped, since text ending in a newline leaves
            // an empty final piece; if there is no trailing newline, the real last line is lost.
            for (int i = 0; (i < strRows.Length - 1) && (theState != State.DONE); i++)
            {
                string line = strRows[i];
                strLine = line.TrimEnd();

                // columnCount is never raised above zero in this method, so this skip branch does
                // not run.
                if (columnCount > 0)
                {
                    columnCount--;
                    continue;
                }

                switch (theState)
                {
                    case State.START:
                        if (strLine.Length > 0)
                        {
                            theState = State.GET_COLUMNS;
                            // The first non-blank line names the first column, and its key marks
                            // where a repeated record begins.
                            colHeaderLine = AddColumnRecord(dt, line);
                        }
                        break;

                    case State.GET_COLUMNS:
                        // End of header with blank line.
                        if (strLine.Length == 0)
                        {
                            // Check for header repeat. 
                            if (((i + 1) <= (strRows.Length - 1)) && strRows[i + 1].StartsWith(colHeaderLine))
                            {
                                // A blank line followed by a line starting with the first key
                                // means the next record has begun, so the column scan stops there.
                                theState = State.DONE;
                            }
                        }
                        else
                        {
                            // Lines starting with a space are wrapped values, not names, and add
                            // no column.
                            if (line[0] != ' ')
                            {
                                // A column heading
                                AddColumnRecord(dt, line);
                            }
                        }
                        break;

                    case State.PROCESS_COLUMNS:
                        break;

                    default:
                        break;
                }
            }

            return dt.Columns.Count;
        }

        // take a line in ps output from columns section and add column to table schema
        private static string AddColumnRecord(System.Data.DataTable dt, string strLine)
        {
            int i = strLine.IndexOf(":");
            string strKey = null;

            // check for column scheme lines
            if ((i != -1) && (i > 0))
            {
                // obtain column name item > column record
                strKey = strLine.Substring(0, i);
                strKey = strKey.Trim();

                DataColumn dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = strKey;

                // Adding a name that already exists in the table makes DataColumnCollection throw.
                dt.Columns.Add(dc);
            }

            return strKey;
        }

        // now populate the data part of the table
        private int FillTablePosh(System.Data.DataTable dt, string strOutput)
        {
            DataRow dr = null;
            char[] cDelim = { '\n' };
            // Trimming the whole text first removes leading and trailing blank lines, so the final
            // line is real data and is visited too.
            string[] strRows = strOutput.Trim().Split(cDelim);

            string strLine = "";
            string firstCol = null;
            string prevCol = null;
            bool isDone = false;
            int columnCount = 0;
            State theState = State.START;

            // Collect each set entry into a row, and write a new row when the first column repeates.
            for (int i = 0; (i <= strRows.Length - 1) && (theState != State.DONE); i++)
            {
                string line = strRows[i];
                strLine = line.Trim();

                if (columnCount > 0)
                {
                    columnCount--;
                    continue;
                }

                switch (theState)
                {
                    case State.START:
                        if (strLine.Length > 0)
                        {
                            theState = State.PROCESS_COLUMNS;
                            dr = dt.NewRow();
                            firstCol = prevCol = AddDataRecord(dr, line);
                        }
                        break;

                    case State.PROCESS_COLUMNS:
                        if (strLine.Length == 0)
                        {
                            // Check for header repeat. 
                            if ((i == (strRows.Length - 1)) || (((i + 1) <= (strRows.Length - 1)) && strRows[i + 1].StartsWith(firstCol)))
                            {
                                isDone = true;
                            }

                            if (isDone)
                            {
                                // Add row to the table if we have any columns in the row.
                                // sometimes we just get <crlf><crlf> by posh.
                                if ((dr.ItemArray.Length > 0) && (dr.ItemArray[0] != DBNull.Value))
                                {
                                    dt.Rows.Add(dr);

                                    // Get ready for a new row of data.
                                    dr = dt.NewRow();
                                }
                            }
                        }
                        else if (line[0] != ' ')
                        {
                            // A column heading
                            prevCol = AddDataRecord(dr, line);
                        }
                        else
                        {
                            // if the data has <crlf> inside the value, this is a way to put them together
                            dr[prevCol] = dr[prevCol] + line;
                        }
                        break;

                    default:
                        break;
                }
            }

            // The last record has no blank line after it, so it is added here. If only blank lines
            // were seen after the last add, this row can be empty.
            if (dr != null)
            {
                dt.Rows.Add(dr);
            }

            return dt.Rows.Count;
        }

        // take a line in ps output from rows section and add record to data table
        private static string AddDataRecord(System.Data.DataRow dr, string strLine)
        {
            string strKey = null;
            string strVal = null;

            int i = strLine.IndexOf(":");
            if ((i != -1) && (i > 0))
            {
                strKey = strLine.Substring(0, i);
                strKey = strKey.Trim();

                strVal = strLine.Substring(i + 1);
                strVal = strVal.Trim();

                // Setting a key that is not a column makes DataRow throw, so keys must match the
                // columns found in the first record.
                dr[strKey] = strVal;
            }

            return strKey;
        }

        // ------------------------------------
        // local state for processing	
        private enum State { START, GET_COLUMNS, PROCESS_COLUMNS, DONE }
    }
}
