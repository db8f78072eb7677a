// Stand-in for the native backup engine's object lifetime and log API (see Engine.cs): each native
// API object holds a GC handle to its Session; argv arrives as native UTF-16 strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace TdpStandIn
{
    internal static unsafe class Native
    {
        public static IntPtr Open(Workload kind) { return GCHandle.ToIntPtr(GCHandle.Alloc(new Session(kind))); }

        public static Session Get(IntPtr handle) { return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target as Session; }

        public static void Close(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero) GCHandle.FromIntPtr(handle).Free();
            handle = IntPtr.Zero;
        }

        public static int SetArgs(IntPtr handle, int argc, IntPtr* argv)
        {
            var s = Get(handle);
            if (s == null) return Session.RcNotInit;
            var args = new List<string>();
            for (int i = 0; i < argc; i++) args.Add(Marshal.PtrToStringUni(argv[i]));
            return s.Parse(args);
        }

        public static int Run(IntPtr handle)
        {
            var s = Get(handle);
            if (s == null) return Session.RcNotInit;
            var rc = s.Run();
            var log = s.Opt("logfile") ?? s.CfgValue("logfile");
            if (!string.IsNullOrEmpty(log))
            {
                log = Path.Combine(Path.GetDirectoryName(s.ConfigFile), log);
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                File.AppendAllLines(log, s.Messages.Count == 0 ? new[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + string.Join(" ", s.Words) + " rc=" + rc }
                    : s.Messages.ConvertAll(m => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + m));
            }
            return rc;
        }

        public static List<string> Messages(IntPtr handle)
        {
            var s = Get(handle);
            return s == null ? new List<string>() : new List<string>(s.Messages);
        }

        /// <summary>The log API: drops the entries of a log file older than the given days.</summary>
        public static int PruneLog(string logFile, int days, List<string> messages)
        {
            if (string.IsNullOrEmpty(logFile) || !File.Exists(logFile)) { messages.Add("The log file " + logFile + " was not found."); return Session.RcNotFound; }
            var keep = new List<string>();
            bool drop = false;
            DateTime d;
            foreach (var l in File.ReadAllLines(logFile))
            {
                if (l.Length >= 19 && DateTime.TryParseExact(l.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) drop = d < DateTime.Now.AddDays(-days);
                if (!drop) keep.Add(l);
            }
            File.WriteAllLines(logFile, keep);
            messages.Add(string.Format("The log file {0} was pruned: {1} lines kept.", logFile, keep.Count));
            return Session.RcOk;
        }
    }
}
