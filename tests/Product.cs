using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;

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

        static readonly BlockingCollection<Action> WindowsWork = StartWindowsThread();

        static BlockingCollection<Action> StartWindowsThread()
        {
            var work = new BlockingCollection<Action>();
            new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            return work;
        }

        /// <summary>
        /// Runs a test's windows on the one thread all tests with windows share: Mono's WinForms hands every
        /// await's continuation to the thread that made the first control, and a window on another thread
        /// would wait for them for ever.
        /// </summary>
        public static void OnWindowsThread(Action test)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                WindowsWork.Add(() =>
                {
                    try { test(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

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
