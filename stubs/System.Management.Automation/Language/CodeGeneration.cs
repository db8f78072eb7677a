// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
using System.Text;

namespace System.Management.Automation.Language
{
    public static class CodeGeneration
    {
        // Doubles every single-quote character (straight and typographic), as a PowerShell
        // single-quoted string needs.
        public static string EscapeSingleQuotedStringContent(string value)
        {
            var b = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                b.Append(c);
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                    b.Append(c);
            }
            return b.ToString();
        }
    }
}
