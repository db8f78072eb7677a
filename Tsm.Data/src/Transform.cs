/*
 * Turns colon-separated text output into a DataSet holding one table whose columns are all
 * strings. The text is split on newlines and scanned twice with the same State machine.
 * CreateTableTsm must run first: it takes column names from the first record after the line
 * containing "8000I". FillTableTsm then rescans from that marker and turns each
 * blank-line-separated record into a row, stopping at a line containing "8002I".
 */
using System;
using System.Linq;
using System.Data;

namespace Tsm.Data
{
    public class Transform
    {
        /// <summary>
        /// Scan phases shared by both passes. DONE has no case, so once it is reached every
        /// remaining line is ignored.
        /// </summary>
        private enum State
        {
            START = 0,
            GET_COLUMNS,
            PROCESS_COLUMNS,
            DONE
        };
        

        /// <summary>
        /// The returned rows are plain strings; no type conversion is done.
        /// </summary>
        public DataSet TsmDataToDataSet(string tsmData)
        {
            DataSet ds = new DataSet("TsmDataSet");
            DataTable dt = new DataTable("TsmDataTable");

            ds.Tables.Add(dt);

            CreateTableTsm(dt, tsmData);

            FillTableTsm(dt, tsmData);
            
            // clear changes from columns
            dt.AcceptChanges();

            return ds;
        }


        private Int32 CreateTableTsm(DataTable dt, String strOutput)
        {
            char[] delimiters = new char[] { '\n' };
            string[] tsmLines = strOutput.Split(delimiters);

            string strColumn = "", strLine = "";
            int skipLines = 0;
            int colonIndex = 0;
            State state = State.START;

            foreach (string s in tsmLines)
            {
                strLine = s.Trim();

                if (skipLines > 0)
                {
                    skipLines--;
                    continue;
                }

                switch (state)
                {
                    case State.START:

                        // The marker line is consumed here, and skipLines also drops the line that
                        // follows it.
                        if (s.Contains("8000I"))
                        {
                            state = State.GET_COLUMNS;
                            skipLines++;
                        }
                        
                        break;

                    case State.GET_COLUMNS:

                        // The first blank line ends discovery, so only keys in the first record
                        // become columns.
                        if (strLine.Length == 0)
                        {
                            state = State.DONE;
                            break;
                        }

                        // Only the first colon splits name from value, so "Ratio: 1:2" gives the
                        // column "Ratio".
                        colonIndex = s.IndexOf(":");

                        // This rejects lines with no colon and lines that start with one.
                        if (colonIndex != -1 && colonIndex > 0)
                        {
                            strColumn = s.Substring(0, colonIndex);
                            strColumn = strColumn.Trim();

                            var dtCol = new DataColumn();
                            dtCol.DataType = System.Type.GetType("System.String");
                            dtCol.ColumnName  = strColumn;

                            // A name repeated within the first record makes Columns.Add throw
                            // DuplicateNameException.
                            dt.Columns.Add(dtCol);

                        }
                        break;
                }

            }

            return dt.Columns.Count;
        }

        private Int32 FillTableTsm(DataTable dt, String strOutput)
        {
            // One pending row is filled line by line and is added only when its record ends.
            DataRow row = dt.NewRow();

            char[] delimiters = new char[] { '\n' };
            string[] tsmLines = strOutput.Split(delimiters);

            string strColumn = "", strValue = "",  strLine = "";
            int skipLines = 0;
            int colonIndex = 0;
            State state = State.START;

            foreach (string s in tsmLines)
            {
                strLine = s.Trim();

                if (skipLines > 0)
                {
                    skipLines--;
                    continue;
                }

                switch (state)
                {
                    case State.START:

                        if (s.Contains("8000I"))
                        {
                            state = State.PROCESS_COLUMNS;
                            skipLines++;
                        }

                        break;

                    case State.PROCESS_COLUMNS:

                        // This is tested before the blank-line check, so a record still pending
                        // here is left to the final add below.
                        if (s.Contains("8002I"))
                        {
                            state = State.DONE;
                            break;
                        }

                        if (strLine.Length == 0)
                        {
                            // new row if not already empty
                            if (row.ItemArray.Length > 0 && row.ItemArray[0] != DBNull.Value)
                            {
                                dt.Rows.Add(row);
                                row = dt.NewRow();
                            }
                            break;
                        }

                        colonIndex = s.IndexOf(":");

                        if (colonIndex != -1 && colonIndex > 0)
                        {
                            strColumn = s.Substring(0, colonIndex);
                            strColumn = strColumn.Trim();

                            strValue = s.Substring(colonIndex + 1);
                            strValue = strValue.Trim();

                            // A key that CreateTableTsm did not see makes this indexer throw
                            // ArgumentException.
                            row[strColumn] = strValue;

                        }
                        break;
                }

            }

            // add the last row if the output did not end with a blank line
            if (row.ItemArray.Length > 0 && row.ItemArray[0] != DBNull.Value)
            {
                dt.Rows.Add(row);
            }

            // The count includes every row in dt, not only those added by this call.
            return dt.Rows.Count;
        }
    }
}
