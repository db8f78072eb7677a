// Stand-in for Windows' service manager as System.ServiceProcess's ServiceController shows it (Mono's own
// throws NotImplementedException): the members this project calls. Unsigned, so Mono loads it from bin/;
// inside pwsh .NET's own System.ServiceProcess takes its place by name.
// A service is installed when <VALMEBEX_HOME>/Services/<name> exists (the Task Scheduler service "schedule"
// always is), and running while that record holds "Running" (started here and not stopped since) or the id
// of a process that lives: "schedule" is `schtasks /service`, which records its own id there, so it is not
// started here, and its loop ends when Stop overwrites the id.
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class ServiceController
    {
        const string Scheduler = "schedule";

        public ServiceController()
        {
        }

        public ServiceController(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Invalid value '" + name + "' for parameter 'name'.");
            ServiceName = name;
        }

        public string ServiceName { get; set; }

        bool IsScheduler => ServiceName.Equals(Scheduler, StringComparison.OrdinalIgnoreCase);

        string Record
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
                return Path.Combine(string.IsNullOrEmpty(home) ? Path.GetDirectoryName(typeof(ServiceController).Assembly.Location) : home,
                                    "Services", ServiceName.ToLowerInvariant());
            }
        }

        /// <summary>Read from the record each time; a service not installed throws, as Windows' does.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (!File.Exists(Record) && !IsScheduler)
                    throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
                string state = File.Exists(Record) ? File.ReadAllText(Record).Trim() : string.Empty;
                bool running = int.TryParse(state, out int pid) ? IsAlive(pid) : state == "Running";
                return running ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        static bool IsAlive(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Status is read afresh each time, so nothing is kept to refresh.</summary>
        public void Refresh()
        {
        }

        public void Start()
        {
            if (IsScheduler)
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.': it runs as `schtasks /service`.");
            if (Status == ServiceControllerStatus.Stopped)
                File.WriteAllText(Record, "Running");
        }

        public void Stop()
        {
            if (Status == ServiceControllerStatus.Running)
                File.WriteAllText(Record, "Stopped");
        }
    }
}
