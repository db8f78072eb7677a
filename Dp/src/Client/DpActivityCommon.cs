/*
 * Splits log text read from a StreamReader into items: each item is its first line plus the lines
 * after it, up to and including a command boundary. While reading, it notes whether any error or
 * warning message code appears. The returned line lists can be filtered with GetValidItemLines,
 * which keeps lines whose text after the first 20 characters looks like a key and value, and
 * joined back with TextBlockFromLines. Under a chs or cht UI language the full-width colon is
 * rewritten to ": " as lines are read, so the later ": " checks match. Two static helpers map
 * display strings for activity type and status to enums.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using System.Collections.Generic;


namespace Dp.Client 
{
    public class DpActivityCommon {
        /// <summary>
        /// Full-width colon; under a chs or cht UI language it is replaced by _colonSpace in every
        /// line read, including the item line.
        /// </summary>
        private static string _specialChar = '：'.ToString();
        /// <summary>
        /// Read once when the type is initialized, so a later UI language change in the same
        /// process is not seen by this class.
        /// </summary>
        private static string _threeLetterWindowsLanguageName = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
        private static bool _isChsCht = _threeLetterWindowsLanguageName.Equals("chs") || _threeLetterWindowsLanguageName.Equals("cht");
        private static string _colonSpace = ": ";
        /// <summary>
        /// Matches a message code anywhere in a line: one of six three-letter prefixes, four word
        /// characters, then E; with IgnoreCase both "ANS1234E" and "ans1234e" count.
        /// </summary>
        private static string _errorMessagePattern = "(ANS\\w{4}E|ACN\\w{4}E|ACO\\w{4}E|FMX\\w{4}E|FMY\\w{4}E|FMV\\w{4}E)";
        /// <summary>
        /// Same shape as the error pattern but ending in W.
        /// </summary>
        private static string _warningMessagePattern = "(ANS\\w{4}W|ACN\\w{4}W|ACO\\w{4}W|FMX\\w{4}W|FMY\\w{4}W|FMV\\w{4}W)";
        /// <summary>
        /// Matches a colon, optional whitespace and a command word that may be followed by
        /// anything, so "x: backup" and "x:restorefoo" both match.
        /// </summary>
        private static string _newCommandPattern = ":\\s*(query|set|vss backup|vss restore|backup|restore|inactivate)";

        /// <summary>
        /// Built per instance from the static patterns; CultureInvariant keeps case-insensitive
        /// matching independent of the current culture.
        /// </summary>
        private Regex _regexMatchErrorMessages = new Regex(_errorMessagePattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private Regex _regexMatchWarningMessages = new Regex(_warningMessagePattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private Regex _regexMatchNewCommand = new Regex(_newCommandPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Exact, case-sensitive match on the display text; any other string, including null,
        /// returns DpActivityType.None.
        /// </summary>
        public static DpActivityType getType(string type) {
            switch (type) {
                case "VSS Backup":
                    return DpActivityType.BackupVss;
                case "VSS Restore":
                    return DpActivityType.RestoreVss;
                case "Legacy Backup":
                    return DpActivityType.BackupLegacy;
                case "Legacy Restore":
                    return DpActivityType.RestoreLegacy;
                case "Mailbox Restore":
                    return DpActivityType.RestoreImr;
            }
            return DpActivityType.None;
        }

        public static DpStatusType getStatus(string status) {
            switch (status) {
                case "Successful":
                    return DpStatusType.Success;
                case "Errors":
                    return DpStatusType.Errors;
                case "Warnings":
                    return DpStatusType.Warnings;
            }
            // Unknown or null status text falls through to Errors, so an unrecognized status is
            // reported as failed rather than successful.
            return DpStatusType.Errors;
        }
        
        // get lines of data representing an item
        public List<string> GetItemLines(StreamReader r, string item, out bool hasErrorMessages, out bool hasWarningMessages)
        {
            // Returns the item line followed by every line read until the first boundary line,
            // which is included; the reader is left just after it, so calling again reads the next
            // item.
            var itemLines = new List<string>();
            var foundNewCommand = false;
            string nextLine = null;
            // Assigned before the try block so both out values are defined even when reading
            // fails.
            hasErrorMessages = false;
            hasWarningMessages = false;

            try
            {
                // replace the special character with a normal colon and a space
                if (_isChsCht)
                {
                    // A null item throws here only under chs or cht, and the catch then returns an
                    // empty list; otherwise a null item is added as is.
                    item = item.Replace(_specialChar, _colonSpace);
                }

                //First add the item line to the list of item lines
                itemLines.Add(item);

                // Peek returns -1 at end of stream, so the last item ends at end of input when no
                // boundary line follows.
                while (r.Peek() >= 0 && !foundNewCommand)
                {
                    nextLine = r.ReadLine();

                    if (_isChsCht)
                    {
                        // replace the special character with a normal colon and a space
                        nextLine = nextLine.Replace(_specialChar, _colonSpace);
                    }

                    itemLines.Add(nextLine);

                    // only match a message if we haven't already done so
                    if (!hasErrorMessages)
                    {
                        // Once true the flag is not re-evaluated, so one matching line anywhere in
                        // the item is enough.
                        hasErrorMessages = _regexMatchErrorMessages.IsMatch(nextLine);
                    }

                    // only match a message if we haven't already done so
                    if (!hasWarningMessages)
                    {
                        hasWarningMessages = _regexMatchWarningMessages.IsMatch(nextLine);
                    }

                    // The boundary test runs after the line is added, which is why the boundary
                    // line ends up inside this item.
                    if (IsNewCommand(nextLine))
                    {
                        foundNewCommand = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Read or match failures are traced and swallowed; the lines gathered so far and
                // the flags as set so far are returned.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return itemLines;
        }

        // get lines of data representing an item
        public List<string> GetItemLinesV2(StreamReader r, string item, out bool hasErrorMessages, out bool hasWarningMessages)
        {
            // Same as GetItemLines except that the boundary is a line matching the command regex,
            // e.g. one containing ": backup", instead of a line of '=' characters.
            var itemLines = new List<string>();
            var foundNewCommand = false;
            string nextLine = null;
            hasErrorMessages = false;
            hasWarningMessages = false;

            try
            {
                // replace the special character with a normal colon and a space
                if (_isChsCht)
                {
                    item = item.Replace(_specialChar, _colonSpace);
                }

                //First add the item line to the list of item lines
                itemLines.Add(item);

                while (r.Peek() >= 0 && !foundNewCommand)
                {
                    nextLine = r.ReadLine();

                    if (_isChsCht)
                    {
                        // replace the special character with a normal colon and a space
                        nextLine = nextLine.Replace(_specialChar, _colonSpace);
                    }

                    itemLines.Add(nextLine);

                    // only match a message if we haven't already done so
                    if (!hasErrorMessages)
                    {
                        hasErrorMessages = _regexMatchErrorMessages.IsMatch(nextLine);
                    }

                    // only match a message if we haven't already done so
                    if (!hasWarningMessages)
                    {
                        hasWarningMessages = _regexMatchWarningMessages.IsMatch(nextLine);
                    }

                    // A line such as "...: query" both belongs to this item and closes it.
                    if (IsNewCommandV2(nextLine))
                    {
                        foundNewCommand = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return itemLines;
        }

        /// <summary>
        /// Keeps, in order, the lines accepted by the predicate chosen by validLineType; duplicate
        /// lines are kept.
        /// </summary>
        public List<string> GetValidItemLines(List<string> allItemLines, ValidLineType validLineType)
        {
            var validItemLines = new List<string>();

            try
            {
                bool isValidItemLine = false;

                foreach (var itemLine in allItemLines)
                {
                    switch (validLineType)
                    {
                        case ValidLineType.RC:
                            isValidItemLine = validItemLine(itemLine);
                            break;
                        case ValidLineType.NoRC:
                            isValidItemLine = validItemLineNoRc(itemLine);
                            break;
                        default:
                            // Any other ValidLineType value rejects every line, giving an empty
                            // list.
                            isValidItemLine = false;
                            break;
                    }

                    if (isValidItemLine)
                        validItemLines.Add(itemLine);
                }
            }
            catch (Exception e)
            {
                // The predicates catch their own errors, so a null list throwing in foreach is the
                // case that lands here, and it returns an empty list.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return validItemLines;
        }

        /// <summary>
        /// AppendLine adds Environment.NewLine after every line, including the last; an empty list
        /// gives an empty string.
        /// </summary>
        public string TextBlockFromLines(List<string> allItemLines) 
        {
            StringBuilder sb = new StringBuilder();
            foreach (var itemLine in allItemLines) 
            {
                sb.AppendLine(itemLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Accepts a line if, from index 20 on, it contains ": " or "rc = " and starts with neither
        /// '&lt;' nor a message code prefix.
        /// </summary>
        private bool validItemLine(string line)
        {
            // inspect index 20+ for rc = x pattern to eliminate command section of line
            var isValidItemLine = false;

            try
            {
                if (!String.IsNullOrEmpty(line))
                {
                    // Substring throws for lines shorter than 20 characters and the catch turns
                    // that into false, so short lines are always rejected and traced; a line of
                    // exactly 20 gives an empty section and is rejected at the next check.
                    var lineSection = line.Substring(20);

                    if (String.IsNullOrEmpty(lineSection) || (lineSection[0] == '<'))
                    {
                        isValidItemLine = false;
                    }
                    else
                    {
                        if (lineSection.Length > 3)
                        {
                            // A section starting with a message code, such as "ANS1234E text: x",
                            // is rejected even though it contains ": ".
                            if (lineSection.StartsWith("ANS") || lineSection.StartsWith("ACN") || lineSection.StartsWith("ACO") || lineSection.StartsWith("FMX") || lineSection.StartsWith("FMY") || lineSection.StartsWith("FMV"))
                            {
                                isValidItemLine = false;
                                return isValidItemLine;
                            }
                        }

                        // Example: a section "Total bytes: 10" passes, while "done" fails.
                        if (lineSection.Contains(": ") || lineSection.Contains("rc = "))
                        {
                            isValidItemLine = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isValidItemLine = false;
                Tm.TraceException(Tm.TraceFm, e);
            }

            return isValidItemLine;
        }

        /// <summary>
        /// Same as validItemLine except that "rc = " alone does not qualify; only ": " after index
        /// 20 does.
        /// </summary>
        private bool validItemLineNoRc(string line)
        {
            // inspect index 20+ for  x pattern to eliminate command section of line
            var isValidItemLine = false;

            try
            {
                if (!String.IsNullOrEmpty(line))
                {
                    var lineSection = line.Substring(20);

                    if (String.IsNullOrEmpty(lineSection) || (lineSection[0] == '<'))
                    {
                        isValidItemLine = false;
                    }
                    else
                    {
                        if (lineSection.Length > 3)
                        {
                            if (lineSection.StartsWith("ANS") || lineSection.StartsWith("ACN") || lineSection.StartsWith("ACO") || lineSection.StartsWith("FMX") || lineSection.StartsWith("FMY") || lineSection.StartsWith("FMV"))
                            {
                                isValidItemLine = false;
                                return isValidItemLine;
                            }
                        }

                        if (lineSection.Contains(": "))
                        {
                            isValidItemLine = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isValidItemLine = false;
                Tm.TraceException(Tm.TraceFm, e);
            }

            return isValidItemLine;
        }

        /// <summary>
        /// Boundary for GetItemLines: any line containing this run of '=' characters, wherever it
        /// appears in the line.
        /// </summary>
        private static bool IsNewCommand(string line)
        {
            return (line.Contains("============================="));
        }

        /// <summary>
        /// Boundary for GetItemLinesV2; it is an instance method because it uses the instance
        /// regex.
        /// </summary>
        public bool IsNewCommandV2(string line)
        {
            var match = _regexMatchNewCommand.IsMatch(line);
            return match;
        }

        /// <summary>
        /// Traces the text twice in aligned six-wide columns, first each character and then its
        /// UTF-16 code value, so characters that look alike can be told apart; for "a:" the lines
        /// are "a     :     " and "97    58    ".
        /// </summary>
        public void TraceRawLogData(string action)
        {
            var stringActionCharData = new StringBuilder();
            var intActionCharData = new StringBuilder();

            foreach (var singleChar in action)
            {

                stringActionCharData.AppendFormat("{0,-6}", singleChar);             
            }

            Tm.TraceInformation(Tm.TraceFm, stringActionCharData.ToString() + Environment.NewLine);

            foreach (var singleChar in action)
            {
                // Convert.ToInt32 on a char gives its UTF-16 code unit, so a surrogate pair shows
                // as two numbers.
                intActionCharData.AppendFormat("{0,-6}", Convert.ToInt32(singleChar));
            }

            Tm.TraceInformation(Tm.TraceFm, intActionCharData.ToString() + Environment.NewLine);
        }
    }
}
