using System;
using System.Diagnostics;
using System.IO;

namespace Valmebex.Tests
{
    /// <summary>
    /// Runs the product as a user does: through the start script at the root, in a home folder of the test's own.
    /// </summary>
    public static class Product
    {
        public static readonly string Root = FindRoot();

        static Product()
        {
            // Mono's event log and registry keep their entries in folders of the test run's own, read once per
            // process; the product's log and source are made there as the installer makes them.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + NewHome());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewHome());
            System.Diagnostics.EventLog.CreateEventSource("FlashCopyManager", "FlashCopyManagerMMC");
        }

        public static string Bin => Path.Combine(Root, "bin");

        static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public static string NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "valmebex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        public static (int ExitCode, string Output) Start(string home, params string[] args)
        {
            var psi = new ProcessStartInfo("bash", Quote(Path.Combine(Root, "start.sh")) + " " + string.Join(" ", Array.ConvertAll(args, Quote)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.Environment["VALMEBEX_HOME"] = home;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output + err.Result);
            }
        }
    }
}
