// Stand-in for Windows' service manager as System.ServiceProcess's ServiceController shows it (Mono's own
// throws NotImplementedException): the members this project calls. Unsigned, so Mono loads it from bin/;
// inside pwsh .NET's own System.ServiceProcess takes its place by name.
// A service is running while <VALMEBEX_HOME>/Services/<name> holds its record: the id of the process that
// is the service while that process lives (the Task Scheduler service "schedule" is `schtasks /service`,
// which records itself there), or nothing for a service started here and not stopped since.
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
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

        string Record
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
                return Path.Combine(string.IsNullOrEmpty(home) ? Path.GetDirectoryName(typeof(ServiceController).Assembly.Location) : home,
                                    "Services", ServiceName.ToLowerInvariant());
            }
        }

        /// <summary>Read from the record each time.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (!File.Exists(Record))
                    return ServiceControllerStatus.Stopped;
                string pid = File.ReadAllText(Record).Trim();
                return pid.Length == 0 || IsAlive(int.Parse(pid)) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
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

        /// <summary>The status is read afresh by each call of Status, so nothing is kept to refresh.</summary>
        public void Refresh()
        {
        }

        public void Start()
        {
            if (ServiceName.Equals(Scheduler, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.': the Task Scheduler runs as `schtasks /service`.");
            if (Status == ServiceControllerStatus.Stopped)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Record));
                File.WriteAllText(Record, string.Empty);
            }
        }

        public void Stop()
        {
            File.Delete(Record);
        }
    }
}
