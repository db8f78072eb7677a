using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Common
{
    /// <summary>
    /// Language look-ups in the FmString resources and date, time and number formatting.
    /// </summary>
    public static class I18N
    {
        /// <summary>
        /// The text of a resource key written "FmString.Key" (the prefix in any letter case) or "Key"; null when there is none.
        /// </summary>
        public static string NlsLookupFmString(string key)
        {
            var name = key.StartsWith("FmString.", StringComparison.OrdinalIgnoreCase) ? key.Substring("FmString.".Length) : key;
            return FmString.ResourceManager.GetString(name, FmString.Culture);
        }

        /// <summary>
        /// The text of FmString key in the language with the three-letter Windows name (e.g. "CHS").
        /// </summary>
        public static string NlsLookupString(string key, string threeLetterLanguage)
        {
            var culture = CultureInfo.GetCultures(CultureTypes.SpecificCultures).FirstOrDefault(c =>
                string.Equals(c.ThreeLetterWindowsLanguageName, threeLetterLanguage, StringComparison.OrdinalIgnoreCase));
            return FmString.ResourceManager.GetString(key, culture ?? CultureInfo.InvariantCulture);
        }

        public static string GetThreeLetterWindowsLanguageNameForUI()
        {
            return CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName;
        }

        public static bool EnglishLocale()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en";
        }

        /// <summary>
        /// The installer transform of a language: its Windows LCID, e.g. "1033.mst" for "ENU".
        /// </summary>
        public static string GetMsiTransform(string threeLetterLanguage)
        {
            var culture = CultureInfo.GetCultures(CultureTypes.SpecificCultures).FirstOrDefault(c =>
                string.Equals(c.ThreeLetterWindowsLanguageName, threeLetterLanguage, StringComparison.OrdinalIgnoreCase));
            return (culture == null ? 1033 : culture.LCID) + ".mst";
        }

        public static string GetFixedWidthFontName(ref int fontSize)
        {
            return "Courier New";
        }

        /// <summary>
        /// The culture's short date pattern with one-letter fields doubled ("M/d/yyyy" gives "MM/dd/yyyy").
        /// </summary>
        private static string GetPaddedShortDatePattern()
        {
            return Pad(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        /// <summary>
        /// The padded short date pattern with a two-digit year ("MM/dd/yy").
        /// </summary>
        public static string GetPaddedShortShortDatePattern()
        {
            return Regex.Replace(GetPaddedShortDatePattern(), "y+", "yy");
        }

        public static string GetShortDatePattern()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public static string GetPaddedShortDate(DateTime date)
        {
            return date.ToString(GetPaddedShortDatePattern());
        }

        /// <summary>
        /// 24-hour "HH:mm", the form schtasks takes.
        /// </summary>
        public static string GetPaddedShortTime(DateTime time)
        {
            return time.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        public static string GetPaddedShortDateTime(DateTime dateTime)
        {
            return GetPaddedShortDate(dateTime) + " " + dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The time from start's time of day to end's as "HH:mm", over midnight if end is earlier.
        /// </summary>
        public static string GetPaddedShortTimeSpan(DateTime start, DateTime end)
        {
            var span = end.TimeOfDay - start.TimeOfDay;
            if (span < TimeSpan.Zero)
            {
                span += TimeSpan.FromDays(1);
            }
            return string.Format("{0:00}:{1:00}", (int)span.TotalHours, span.Minutes);
        }

        public static string GetSystemLongDateTimeFormat(DateTime dateTime)
        {
            return dateTime.ToLongDateString() + " " + dateTime.ToLongTimeString();
        }

        /// <summary>
        /// A number held as text, formatted for the culture with (decimals) or without fractions;
        /// null when it is not a number.
        /// </summary>
        public static string FormatStringBasedNumber(string value, bool decimals)
        {
            double number;
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
            {
                return null;
            }
            return number.ToString(decimals ? "N2" : "N0", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A date in the workload's DATEFORMAT (1 MM/DD/YYYY, 2 DD-MM-YYYY, 3 YYYY-MM-DD,
        /// 4 DD.MM.YYYY, 5 YYYY.MM.DD, 6 YYYY/MM/DD, 7 DD/MM/YYYY).
        /// </summary>
        public static string GetNlsShortDateFormat(NlsSettings nls, DateTime date)
        {
            string[] patterns = { "MM/dd/yyyy", "dd-MM-yyyy", "yyyy-MM-dd", "dd.MM.yyyy", "yyyy.MM.dd", "yyyy/MM/dd", "dd/MM/yyyy" };
            return date.ToString(patterns[Code(nls?.DateFormat, nls?.DefaultDateFormat, patterns.Length)], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time in the workload's TIMEFORMAT without seconds (1 HH:mm, 2 HH,mm, 3 HH.mm, 4 hh:mmtt).
        /// </summary>
        public static string GetNlsShortTimeFormat(NlsSettings nls, DateTime time)
        {
            string[] patterns = { "HH:mm", "HH,mm", "HH.mm", "hh:mmtt" };
            return time.ToString(patterns[Code(nls?.TimeFormat, nls?.DefaultTimeFormat, patterns.Length)], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time in the workload's TIMEFORMAT with seconds (1 HH:mm:ss, 2 HH,mm,ss, 3 HH.mm.ss, 4 hh:mm:sstt).
        /// </summary>
        public static string GetNlsLongTimeFormat(NlsSettings nls, DateTime time)
        {
            string[] patterns = { "HH:mm:ss", "HH,mm,ss", "HH.mm.ss", "hh:mm:sstt" };
            return time.ToString(patterns[Code(nls?.TimeFormat, nls?.DefaultTimeFormat, patterns.Length)], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The format number (from 1) as an index; the default one when it is empty or unknown.
        /// </summary>
        private static int Code(string value, string defaultValue, int count)
        {
            int code;
            if (!int.TryParse(value, out code) || code < 1 || code > count)
            {
                if (!int.TryParse(defaultValue, out code) || code < 1 || code > count)
                {
                    Tm.TraceInformation(Tm.TraceFm, "NLS format '{0}' unknown, using 1", value);
                    code = 1;
                }
            }
            return code - 1;
        }

        private static string Pad(string pattern)
        {
            return Regex.Replace(pattern, "M+|d+|H+|h+|m+|s+", m => m.Value.Length == 1 ? m.Value + m.Value : m.Value);
        }
    }

    /// <summary>
    /// A workload's language and its DATEFORMAT/TIMEFORMAT/NUMBERFORMAT codes, with the language defaults.
    /// </summary>
    public class NlsSettings
    {
        public string ThreeLetterLanguage { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string NumberFormat { get; set; }
        public string DefaultDateFormat { get; set; }
        public string DefaultTimeFormat { get; set; }
        public string DefaultNumberFormat { get; set; }
    }
}
