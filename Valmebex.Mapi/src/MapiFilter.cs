/*
 * Holds the criteria for picking messages out of a mailbox and turns them into two outgoing forms.
 * AddFilterFields appends each set criterion to a caller's StringBuilder as a "Name=value" record
 * ended by the 0x1C character. ToFilterString builds a list of "/MAILBOXFILTER=KIND,value"
 * switches instead. Both read the same public properties, so callers set those first and then call
 * either method; neither method changes the filter. Sizes use -1 to mean "not set", the
 * constructor defaults the date type to received date, and errors in either method are traced or
 * swallowed rather than thrown.
 */
using System;
using System.Globalization;
using System.Text;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Mapi
{
    /// <summary>
    /// Criteria used to select messages from a mailbox
    /// </summary>
    public class MapiFilter : ICloneable
    {
        #region Constants
        /// <summary>
        /// The date type codes are distinct powers of two; AddFilterFields writes whichever value
        /// DateType holds as a plain integer after DateType=.
        /// </summary>
        public const int DATE_CREATED = 1;
        public const int DATE_RECEIVED = 2;
        public const int DATE_SENT = 4;
        public const int DATE_MODIFIED = 8;
        /// <summary>
        /// Marks MinSize and MaxSize as unset; IsMessageFilter treats only this exact value as
        /// unset, while AddFilterFields writes any value above it, so zero counts as a real limit.
        /// </summary>
        public const int SIZE_UNDEFINED = -1;

        /// <summary>
        /// These are the record keys for AddFilterFields: each record is a marker, the value, then
        /// the 0x1C character, so a value that itself contains 0x1C would split its record.
        /// </summary>
        private const string FOLDER_MARKER = "Folder=";
        private const string SUBJECT_MARKER = "Subject=";
        private const string SENDER_MARKER = "Sender=";
        private const string RECIPIENT_MARKER = "Recipient=";
        private const string BODY_MARKER = "Body=";
        private const string CONTENT_MARKER = "Content=";
        private const string ATTACHMENT_MARKER = "Attachment=";
        private const string DATETYPE_MARKER = "DateType=";
        private const string STARTDATE_MARKER = "StartDate=";
        private const string ENDDATE_MARKER = "EndDate=";
        private const string MINSIZE_MARKER = "MinSize=";
        private const string MAXSIZE_MARKER = "MaxSize=";
        #endregion Constants

        /// <summary>
        /// Underlying MAPI folder object
        /// </summary>
        public MailboxFolder FilterFolder { get; set; }

        /// <summary>
        /// Folder Filter String
        /// </summary>
        public string FolderString { get; set; }

        /// <summary>
        /// Local copy of the Subject filter
        /// </summary>
        public string SubjectString { get; set; }

        /// <summary>
        /// Local copy of the Sender filter
        /// </summary>
        public string SenderString { get; set; }

        /// <summary>
        /// Local copy of the Recipient filter
        /// </summary>
        public string RecipientString { get; set; }

        /// <summary>
        /// Local copy of the Body filter
        /// </summary>
        public string BodyString { get; set; }

        /// <summary>
        /// Local copy of the Content filter
        /// </summary>
        public string ContentString { get; set; }

        /// <summary>
        /// Local copy of the Attachment filter
        /// </summary>
        public string AttachmentString { get; set; }

        /// <summary>
        /// Array of of date types to allow developers to refer to them by index
        /// </summary>
        public string[] DateTypeStrings = new [] { "Date Created", "Date Received", "Date Sent", "Date Modified" };

        /// <summary>
        /// Get or set the Date Type that the filter applies to.
        /// </summary>
        public int DateType { get; set; }

        /// <summary>
        /// Local copy of the Start Date Filter.
        /// </summary>
        public string StartDateString { get; set; }
        /// <summary>
        /// Local copy of the End Date filter.
        /// </summary>
        public string EndDateString { get; set; }
        /// <summary>
        /// Local copy of the Minimum Size filter.
        /// </summary>
        public long MinSize { get; set; }
        /// <summary>
        /// Local copy of the Maximum Size filter.
        /// </summary>
        public long MaxSize { get; set; }

        /// <summary>
        /// Default constructor for a MAPIFilter
        /// </summary>
        public MapiFilter()
        {
            // Without these defaults, MinSize and MaxSize would start at 0 and be written out as
            // real size limits.
            DateType = DATE_RECEIVED;
            MinSize = SIZE_UNDEFINED;
            MaxSize = SIZE_UNDEFINED;
        }

        #region ICloneable Members
        /// <summary>
        /// Return a copy of this MapiFilter object.
        /// </summary>
        /// <returns>New MapiFilter object</returns>
        public Object Clone()
        {
            // Copies the properties one by one; DateTypeStrings is not carried over, so the copy
            // gets a fresh default array rather than any changes made to this instance's array.
            return new MapiFilter
            {
                FilterFolder = FilterFolder,
                FolderString = FolderString,
                AttachmentString = AttachmentString,
                BodyString = BodyString,
                ContentString = ContentString,
                DateType = DateType,
                EndDateString = EndDateString,
                StartDateString = StartDateString,
                SenderString = SenderString,
                RecipientString = RecipientString,
                SubjectString = SubjectString,
                MinSize = MinSize,
                MaxSize = MaxSize
            };
        }
        #endregion ICloneable Members

        /// <summary>
        /// Does this filter have any message properties filters set?
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsMessageFilter()
        {
            /* If any of the string fields are not null and not empty, then there must be a
             * message filter active, so return true.
             */

            return
                !(string.IsNullOrEmpty(SubjectString) &&
                  string.IsNullOrEmpty(SenderString) &&
                  string.IsNullOrEmpty(RecipientString) &&
                  string.IsNullOrEmpty(BodyString) &&
                  string.IsNullOrEmpty(ContentString) &&
                  string.IsNullOrEmpty(AttachmentString) &&
                  string.IsNullOrEmpty(StartDateString) &&
                  string.IsNullOrEmpty(EndDateString) &&
                  (MinSize == SIZE_UNDEFINED) &&
                  (MaxSize == SIZE_UNDEFINED));
        }

        /// <summary>
        /// Is any component of the filter defining a Folder filter?
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsFolderFilter() { return !string.IsNullOrEmpty(FolderString); }

        /// <summary>
        /// Appends records in a fixed order: folder, the six text criteria, the date block, then
        /// the sizes. Nothing already in message is cleared, and if an exception escapes a step,
        /// the records appended so far stay in the builder while the remaining ones are skipped.
        /// </summary>
        public void AddFilterFields(StringBuilder message)
        {
            try
            {
                if (!string.IsNullOrEmpty(FolderString))
                {
                    message.Append(FOLDER_MARKER);
                    message.Append(FolderString);
                    message.Append('\x1c');
                }

                if (!string.IsNullOrEmpty(SubjectString))
                {
                    message.Append(SUBJECT_MARKER);
                    message.Append(SubjectString);
                    message.Append('\x1c');
                }

                if (!string.IsNullOrEmpty(SenderString))
                {
                    message.Append(SENDER_MARKER);
                    message.Append(SenderString);
                    message.Append('\x1c');
                }

                if (!string.IsNullOrEmpty(RecipientString))
                {
                    message.Append(RECIPIENT_MARKER);
                    message.Append(RecipientString);
                    message.Append('\x1c');
                }

                if (!string.IsNullOrEmpty(BodyString))
                {
                    message.Append(BODY_MARKER);
                    message.Append(BodyString);
                    message.Append('\x1c');
                }

                if (!string.IsNullOrEmpty(ContentString))
                {
                    message.Append(CONTENT_MARKER);
                    message.Append(ContentString);
                    message.Append('\x1c');
                }

                if (!string.IsNullOrEmpty(AttachmentString))
                {
                    message.Append(ATTACHMENT_MARKER);
                    message.Append(AttachmentString);
                    message.Append('\x1c');
                }

                // The date block runs when at least one of the two date strings is set, and
                // DateType= is written whenever it runs, even if neither date parses.
                if (!(string.IsNullOrEmpty(StartDateString) && string.IsNullOrEmpty(EndDateString)))
                {
                    try
                    {
                        // DateTime.MaxValue stands for "no date" here; further down, only dates
                        // that differ from it are written.
                        var startDate = DateTime.MaxValue;
                        var endDate = DateTime.MaxValue;

                        try
                        {
                            // Parsing tries the current culture first and falls back to the
                            // invariant culture only when that fails; a failure of the fallback
                            // raises FormatException, which the catch below traces.
                            if (!string.IsNullOrEmpty(StartDateString) && !DateTime.TryParse(StartDateString, out startDate))
                                startDate = Convert.ToDateTime(StartDateString, CultureInfo.InvariantCulture);

                            // The trace shows the raw string, the invariant culture's display name
                            // and the parsed date in year-month-day form, which helps compare
                            // input against what was understood.
                            Tm.TraceInformation(Tm.TraceFm, "Start Date: {0,-18}{1,-12}{2:yyyy-MMM-dd}",
                                StartDateString, CultureInfo.InvariantCulture.DisplayName, startDate);
                        }
                        catch (FormatException fe)
                        {
                            Tm.TraceException(Tm.TraceFm, fe);
                        }

                        try
                        {
                            // Unlike the start date, the end date is parsed and traced only when
                            // its string is set.
                            if (!string.IsNullOrEmpty(EndDateString))
                            {
                                if (!DateTime.TryParse(EndDateString, out endDate))
                                    endDate = Convert.ToDateTime(EndDateString, CultureInfo.InvariantCulture);

                                Tm.TraceInformation(Tm.TraceFm, "End Date: {0,-18}{1,-12}{2:yyyy-MMM-dd}",
                                    EndDateString, CultureInfo.InvariantCulture.DisplayName, endDate);
                            }
                        }
                        catch (FormatException fe)
                        {
                            // Resetting to MaxValue keeps an unparsable end date out of the output
                            // instead of writing whatever TryParse left behind.
                            endDate = DateTime.MaxValue;
                            Tm.TraceException(Tm.TraceFm, fe);
                        }

                        message.Append(DATETYPE_MARKER);
                        message.Append(DateType);
                        message.Append('\x1c');

                        // A fresh en-US format with "/" as the separator fixes the output shape
                        // regardless of the machine's culture, because "/" in the format string is
                        // replaced by DateSeparator.
                        var culture = CultureInfo.CreateSpecificCulture("en-US");
                        var myDateTimeFormat = culture.DateTimeFormat;
                        myDateTimeFormat.DateSeparator = "/";

                        if (startDate != DateTime.MaxValue)
                        {
                            message.Append(STARTDATE_MARKER);
                            // The time uses a 24-hour clock, so five past nine in the evening with
                            // seven seconds is written as 21:05:07 after the month/day/year part.
                            message.Append(startDate.ToString("MM/dd/yyyy HH:mm:ss", myDateTimeFormat));
                            message.Append('\x1c');
                        }

                        if (endDate != DateTime.MaxValue)
                        {
                            message.Append(ENDDATE_MARKER);
                            message.Append(endDate.ToString("MM/dd/yyyy HH:mm:ss", myDateTimeFormat));
                            message.Append('\x1c');
                        }
                    }
                    catch (Exception de)
                    {
                        Tm.TraceException(Tm.TraceFm, de);
                    }
                }

                // Zero and any positive size are written; only -1 and below are left out.
                if (MinSize > SIZE_UNDEFINED)
                {
                    message.Append(MINSIZE_MARKER);
                    message.Append(MinSize);
                    message.Append('\x1c');
                }

                if (MaxSize > SIZE_UNDEFINED)
                {
                    // For example, MinSize 500 with MaxSize 100 writes MinSize=500 but drops
                    // MaxSize and traces an error; with MinSize unset at -1, any MaxSize of zero
                    // or more passes.
                    if (MaxSize >= MinSize)
                    {
                        message.Append(MAXSIZE_MARKER);
                        message.Append(MaxSize);
                        message.Append('\x1c');
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Error MaxSize < MinSize");
                    }
                }
            }
            catch (Exception e)
            {
                // Catches anything not handled inside, so callers never see an exception from this
                // method.
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Builds one switch per set criterion, in the same order as AddFilterFields, but produces
        /// no date type or size switches; the returned list is empty when nothing is set.
        /// </summary>
        public System.Collections.Generic.List<string> ToFilterString(NlsSettings nls)
        {
            var result = new System.Collections.Generic.List<string>();
            try
            {

                if (!string.IsNullOrEmpty(FolderString))
                    result.Add("/MAILBOXFILTER=FOLDER," + FolderString);

                if (!string.IsNullOrEmpty(SubjectString))
                    result.Add("/MAILBOXFILTER=SUBJECT," + SubjectString);

                if (!string.IsNullOrEmpty(SenderString))
                    result.Add("/MAILBOXFILTER=SENDER," + SenderString);

                if (!string.IsNullOrEmpty(RecipientString))
                    result.Add("/MAILBOXFILTER=RECIPIENT," + RecipientString);

                if (!string.IsNullOrEmpty(BodyString))
                    result.Add("/MAILBOXFILTER=MESSAGEBODY," + BodyString);

                if (!string.IsNullOrEmpty(ContentString))
                    result.Add("/MAILBOXFILTER=ALLCONTENT," + ContentString);

                if (!string.IsNullOrEmpty(AttachmentString))
                    result.Add("/MAILBOXFILTER=ATTACHMENTNAME," + AttachmentString);

                if (!string.IsNullOrEmpty(StartDateString))
                {
                    try
                    {
                        // Parses with the current culture only, unlike AddFilterFields; an
                        // unparsable start date silently drops its switch through the empty catch.
                        var date = DateTime.Parse(StartDateString);

                        // The NLS helpers render the date and time according to nls; if the parsed
                        // value is DateTime.MaxValue both stay null, and string.Format then writes
                        // the switch with an empty value.
                        var shortDateFormat = date == DateTime.MaxValue ? null : I18N.GetNlsShortDateFormat(nls, date);
                        var shortTimeFormat = date == DateTime.MaxValue ? null : I18N.GetNlsShortTimeFormat(nls, date);

                        // When the helper returns no time text, the switch carries only the date;
                        // otherwise the date and time follow the keyword as two comma-separated
                        // parts.
                        if (shortTimeFormat == null)
                            result.Add(string.Format("/MAILBOXFILTER=STARTDATETIME,{0}", shortDateFormat));
                        else
                            result.Add(string.Format("/MAILBOXFILTER=STARTDATETIME,{0},{1}", shortDateFormat, shortTimeFormat));
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!string.IsNullOrEmpty(EndDateString))
                {
                    try
                    {
                        // Uses the same parsing and formatting as the start date, but produces an
                        // ENDDATETIME switch.
                        var date = DateTime.Parse(EndDateString);
                        var shortDateFormat = date == DateTime.MaxValue ? null : I18N.GetNlsShortDateFormat(nls, date);
                        var shortTimeFormat = date == DateTime.MaxValue ? null : I18N.GetNlsShortTimeFormat(nls, date);

                        if (shortTimeFormat == null)
                            result.Add(string.Format("/MAILBOXFILTER=ENDDATETIME,{0}", shortDateFormat));
                        else
                            result.Add(string.Format("/MAILBOXFILTER=ENDDATETIME,{0},{1}", shortDateFormat, shortTimeFormat));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            // Returns whatever was added before any failure, so a partial list is possible.
            return result;
        }

    }
}
