// Stand-in for Windows' command interpreter (cmd.exe): runs "cmd /c <batch file>" for the batch lines
// this project writes (chcp, set, %var%/%errorlevel%, if ... equ|neq|lss|leq|gtr|geq|== ..., exit [/b],
// pushd/popd, echo, rem, 2>&1, quoted-path or bare-name commands). A bare name runs <this folder>/<name>.exe
// if it exists, else the command on PATH; powershell runs pwsh. The exit code is the last errorlevel.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Cmd
{
    class Program
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        static readonly Dictionary<string, string> Vars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Stack<string> Dirs = new Stack<string>();
        static string _dir = Directory.GetCurrentDirectory();
        static int _errorLevel;

        static int Main(string[] args)
        {
            // Only a batch file after /c is run here, while cmd takes any command line after /c
            // and opens an interactive shell when given no arguments.
            if (args.Length < 2 || !args[0].Equals("/c", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: cmd /c <batch file>");
                return 1;
            }
            foreach (System.Collections.DictionaryEntry e in Environment.GetEnvironmentVariables())
            {
                Vars[(string)e.Key] = (string)e.Value;
            }
            // Lines are never echoed here, while cmd echoes each batch line until echo off.
            foreach (string line in File.ReadAllLines(args[1], Encoding.Default))
            {
                int? exit = Run(Expand(line.Trim().TrimStart('@')));
                if (exit.HasValue)
                {
                    return exit.Value;
                }
            }
            return _errorLevel;
        }

        // %% gives %, %name% the variable's value (empty when unset), %errorlevel% the last exit code.
        static string Expand(string line)
        {
            // Batch parameters such as %1 stay as written, and %name:~0,3% gives empty text, while
            // cmd substitutes the argument or the substring.
            return Regex.Replace(line, @"%%|%([A-Za-z_][^%\s=]*)%", m =>
                m.Value == "%%" ? "%" :
                m.Groups[1].Value.Equals("errorlevel", StringComparison.OrdinalIgnoreCase) ? _errorLevel.ToString() :
                Vars.TryGetValue(m.Groups[1].Value, out string v) ? v : "");
        }

        // Runs one expanded line; returns the exit code when the line ends the script.
        static int? Run(string line)
        {
            string word = Regex.Match(line, @"^[^\s.]*").Value.ToLowerInvariant();
            string rest = line.Substring(word.Length).Trim();
            Match m;
            switch (word)
            {
                case "":
                case "rem":
                case "::":
                    return null;
                case "echo":
                    if (!Regex.IsMatch(rest, "^(on|off)$", RegexOptions.IgnoreCase))
                    {
                        Console.WriteLine(line.Length > 4 && line[4] == '.' ? line.Substring(5) : rest);
                    }
                    return null;
                case "chcp":
                    // Unlike chcp, this only prints the number given and leaves the code page
                    // unchanged.
                    Console.WriteLine("Active code page: {0}", rest);
                    _errorLevel = 0;
                    return null;
                case "set":
                    rest = rest.Trim('"');
                    int eq = rest.IndexOf('=');
                    if (eq > 0)
                    {
                        Vars[rest.Substring(0, eq)] = rest.Substring(eq + 1);
                    }
                    return null;
                case "exit":
                    m = Regex.Match(rest, @"^(/b\s*)?(-?\d+)?", RegexOptions.IgnoreCase);
                    return m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : _errorLevel;
                case "pushd":
                    string dir = Path.Combine(_dir, rest.Trim('"'));
                    if (!Directory.Exists(dir))
                    {
                        Console.Error.WriteLine("The system cannot find the path specified.");
                        _errorLevel = 1;
                        return null;
                    }
                    Dirs.Push(_dir);
                    _dir = Path.GetFullPath(dir);
                    return null;
                case "popd":
                    if (Dirs.Count > 0)
                    {
                        _dir = Dirs.Pop();
                    }
                    return null;
                case "if":
                    m = Regex.Match(rest, @"^(?<i>/i\s+)?(?<not>not\s+)?(?<a>""[^""]*""|[^\s=]+)\s*(?<op>==|(equ|neq|lss|leq|gtr|geq)\s)\s*(?<b>""[^""]*""|[^\s=]+)\s+(?<cmd>.*)$", RegexOptions.IgnoreCase);
                    // Here == compares numbers when both sides parse, so 01==1 holds, while cmd
                    // compares == as text; if exist and if errorlevel lines do nothing here.
                    if (m.Success && Compare(m.Groups["a"].Value, m.Groups["op"].Value.Trim().ToLowerInvariant(), m.Groups["b"].Value, m.Groups["i"].Success) != m.Groups["not"].Success)
                    {
                        return Run(m.Groups["cmd"].Value);
                    }
                    return null;
            }
            Start(line);
            return null;
        }

        static bool Compare(string a, string op, string b, bool ignoreCase)
        {
            int c = long.TryParse(a, out long x) && long.TryParse(b, out long y) ? x.CompareTo(y)
                : string.Compare(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            switch (op)
            {
                case "==":
                case "equ": return c == 0;
                case "neq": return c != 0;
                case "lss": return c < 0;
                case "leq": return c <= 0;
                case "gtr": return c > 0;
                default: return c >= 0;
            }
        }

        // Runs a program; its exit code becomes the errorlevel (9009 when it cannot be found).
        static void Start(string line)
        {
            bool merge = Regex.IsMatch(line, @"\s2>&1");
            line = Regex.Replace(line, @"\s2>&1", "");
            Match m = Regex.Match(line, @"^(""(?<exe>[^""]*)""|(?<exe>\S+))\s*(?<args>.*)$");
            string exe = m.Groups["exe"].Value;
            string args = m.Groups["args"].Value;
            var psi = new ProcessStartInfo { UseShellExecute = false, WorkingDirectory = _dir };
            string name = exe.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? exe.Substring(0, exe.Length - 4) : exe;
            if (name.Equals("powershell", StringComparison.OrdinalIgnoreCase))
            {
                // pwsh on Linux rejects -WindowStyle; it runs in the script's folder.
                args = string.Format("-WorkingDirectory \"{0}\" {1}", _dir, Regex.Replace(args, @"-WindowStyle\s+\S+\s*", "", RegexOptions.IgnoreCase));
                string root = Bin;
                while (root != null && !File.Exists(Path.Combine(root, ".config", "dotnet-tools.json")))
                {
                    root = Path.GetDirectoryName(root);
                }
                exe = root == null ? "pwsh" : "dotnet";
                args = root == null ? args : "pwsh " + args;
                psi.WorkingDirectory = root ?? _dir;
            }
            else if (name.IndexOfAny(new[] { '/', '\\' }) < 0 && File.Exists(Path.Combine(Bin, name + ".exe")))
            {
                exe = Path.Combine(Bin, name + ".exe");
            }
            else if (Regex.IsMatch(exe, @"\.(cmd|bat)$", RegexOptions.IgnoreCase))
            {
                // The batch file runs as a child and this script goes on after it, while cmd never
                // returns from a batch file started without call.
                args = string.Format("/c \"{0}\" {1}", exe, args);
                exe = typeof(Program).Assembly.Location;
            }
            psi.FileName = exe;
            psi.Arguments = args;
            psi.RedirectStandardOutput = psi.RedirectStandardError = merge;
            foreach (var v in Vars)
            {
                psi.EnvironmentVariables[v.Key] = v.Value;
            }
            try
            {
                Console.Out.Flush();
                using (Process p = Process.Start(psi))
                {
                    if (merge)
                    {
                        p.OutputDataReceived += (s, e) => { if (e.Data != null) Console.WriteLine(e.Data); };
                        p.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.WriteLine(e.Data); };
                        p.BeginOutputReadLine();
                        p.BeginErrorReadLine();
                    }
                    p.WaitForExit();
                    _errorLevel = p.ExitCode;
                }
            }
            catch (Exception)
            {
                Console.Error.WriteLine("'{0}' is not recognized as an internal or external command,", exe);
                Console.Error.WriteLine("operable program or batch file.");
                _errorLevel = 9009;
            }
        }
    }
}
