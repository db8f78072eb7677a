using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;

namespace Valmebex.Common
{
    /// <summary>
    /// Quoting, escaping and password masking for the command lines and cmdlets the product builds.
    /// </summary>
    public class StringUtils
    {
        private static readonly Regex PsPasswordOption = new Regex(@"^(\s*-\w*Password\s+)\S.*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex TsmNodePassword = new Regex(@"^(\s*(register|update)\s+node\s+\S+\s+)(?!\S*=)\S+", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        private static readonly Regex TsmPasswordOption = new Regex(@"(-(pa|password|tsmp[a-z]*)=)(""[^""]*""|\S+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Wraps text in double quotes, unless it already is.
        /// </summary>
        public static string Quoted(string text)
        {
            text = text ?? string.Empty;
            return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text : "\"" + text + "\"";
        }

        /// <summary>
        /// Quotes text that itself holds quotes, escaping them as \" (schtasks /tr "\"c:\x.cmd\"").
        /// </summary>
        public static string EscapeQuoted(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Escapes text for a batch-file line before it is quoted: % doubles, " becomes \".
        /// </summary>
        public static string BatchEscapeQuoted(string text)
        {
            return (text ?? string.Empty).Replace("%", "%%").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Removes one leading and one trailing double quote.
        /// </summary>
        public static string UnQuote(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            if (text.StartsWith("\""))
            {
                text = text.Substring(1);
            }
            return text.EndsWith("\"") ? text.Substring(0, text.Length - 1) : text;
        }

        /// <summary>
        /// The first run of digits in text, or defaultValue when there is none ("2 Hour(s)" gives "2").
        /// </summary>
        public static string ExtractNumber(string text, string defaultValue)
        {
            var match = Regex.Match(text ?? string.Empty, @"\d+");
            return match.Success ? match.Value : defaultValue;
        }

        public static bool ExistsInArray(string[] values, string value)
        {
            return values != null && values.Contains(value);
        }

        public static string GetPlatform()
        {
            return Environment.Is64BitOperatingSystem ? "x64" : "x86";
        }

        /// <summary>
        /// Splits a mount pair "name=location" or "name(objectId)=location", quotes allowed.
        /// </summary>
        public static bool SplitUpMountComponent(string component, ref string name, ref string objectId, ref string mountLocation)
        {
            var match = Regex.Match(UnQuote((component ?? string.Empty).Trim()), @"^\s*(?<name>[^=(]+?)\s*(\((?<id>[^)]*)\))?\s*=\s*(?<loc>.+?)\s*$");
            if (!match.Success)
            {
                return false;
            }
            name = UnQuote(match.Groups["name"].Value);
            objectId = match.Groups["id"].Value;
            mountLocation = UnQuote(match.Groups["loc"].Value);
            return true;
        }

        /// <summary>
        /// Copy of a cmdlet's argument list with the value of every -...Password option masked.
        /// </summary>
        public static List<string> MaskPasswordInCmdletForDisplay(List<string> cmdlet)
        {
            return cmdlet.Select(arg => arg == null ? null : PsPasswordOption.Replace(arg, "$1******")).ToList();
        }

        /// <summary>
        /// Masks the node passwords of register/update node commands and -pa=/-tsmpassword= options.
        /// </summary>
        public static string RemoveTsmPwdFromCmd(string command)
        {
            if (string.IsNullOrEmpty(command))
            {
                return command;
            }
            return TsmPasswordOption.Replace(TsmNodePassword.Replace(command, "$1********"), "$1********");
        }

        /// <summary>
        /// Quotes the values of a cmdlet's argument list for PowerShell. The first element (the
        /// cmdlet) and switches stay as they are; in "-Name value" elements and positional
        /// elements each comma-separated part that needs it is single-quoted.
        /// </summary>
        public List<string> AddPsQuote(List<string> cmdlet)
        {
            var quoted = new List<string>();
            for (int i = 0; i < cmdlet.Count; i++)
            {
                var arg = cmdlet[i];
                if (i == 0 || string.IsNullOrEmpty(arg))
                {
                    quoted.Add(arg);
                }
                else if (arg.StartsWith("-"))
                {
                    int space = arg.IndexOf(' ');
                    quoted.Add(space < 0 ? arg : arg.Substring(0, space + 1) + AddPsQuote(arg.Substring(space + 1).Trim()));
                }
                else
                {
                    quoted.Add(AddPsQuote(arg));
                }
            }
            return quoted;
        }

        /// <summary>
        /// Quotes one value for PowerShell ('a b' , 'it''s'); a value already quoted or a
        /// PowerShell expression ($x, @{...}, (...)) is left alone.
        /// </summary>
        public string AddPsQuote(string value)
        {
            if (string.IsNullOrEmpty(value) || "'\"$@(".IndexOf(value[0]) >= 0)
            {
                return value;
            }
            return string.Join(",", value.Split(',').Select(part =>
                part.Length > 0 && "'\"".IndexOf(part[0]) < 0 && part.IndexOfAny(" \t'`$;(){}@&|<>#\"".ToCharArray()) >= 0
                    ? "'" + part.Replace("'", "''") + "'"
                    : part));
        }
    }

    public static class StringUtilsEx
    {
        /// <summary>
        /// <see cref="StringUtils.Quoted"/> as an extension: path.Quoted().
        /// </summary>
        public static string Quoted(this string text)
        {
            return StringUtils.Quoted(text);
        }

        public static string ConvertToUnsecureString(this SecureString secureString)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException(nameof(secureString));
            }
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }

    /// <summary>
    /// Memory sizes for display.
    /// </summary>
    public class Conversions
    {
        /// <summary>
        /// Bytes as text to "n,nnn MB".
        /// </summary>
        public string GetMbStringFromString(string bytes)
        {
            return ToMb(bytes, 1024 * 1024);
        }

        /// <summary>
        /// Kilobytes as text to "n,nnn MB".
        /// </summary>
        public string GetMbStringFromKbString(string kiloBytes)
        {
            return ToMb(kiloBytes, 1024);
        }

        private static string ToMb(string value, double divisor)
        {
            double number;
            return double.TryParse(value, out number) ? string.Format("{0:N0} MB", number / divisor) : value;
        }
    }
}
