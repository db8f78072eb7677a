// Stand-in for Windows' Task Scheduler command-line tool (schtasks.exe) and the Task Scheduler service
// behind it: the subset this project calls. Each task is one file under <VALMEBEX_HOME>/Tasks holding its
// Task 1.2 XML and its run state (the /rp password is not kept).
//   schtasks /create [/f] [/rl highest|limited] /tn name /tr command [/ru user [/rp pwd]] [/sd date] [/st HH:mm]
//            /sc minute|hourly|daily|weekly|monthly|once [/mo n|first..fourth|last|lastday] [/ri min] [/du HHHH:MM]
//            [/d days] [/m months]
//   schtasks /query [/v /fo csv] [/tn name]    the 28 verbose columns, as Windows Vista and later print them
//   schtasks /query /xml [/tn name]            each task's XML after a "<!-- \name -->" line
//   schtasks /run /tn name                     starts the task and returns
//   schtasks /change /enable|/disable /tn name
//   schtasks /delete /tn name [/f]
//   schtasks /service                          the scheduler: runs each enabled task when its time comes; it
//                                              records its process id in <VALMEBEX_HOME>/Services/schedule
// A task runs its command (a .cmd or .bat through the cmd stand-in beside this program) and records the
// exit code as its Last Result.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SchTasks
{
    /// <summary>
    /// Acts as both schtasks.exe and the Task Scheduler service on a Unix host. Main reads the
    /// switches into a map and dispatches on the first one. Each operation loads task files through
    /// All and Find and writes them back through Save. /run launches this same program with /exec
    /// through /bin/sh, so Exec runs the action apart from the caller. Service polls the store and
    /// launches due tasks the same way. Neither /exec nor /service is a switch of the Windows tool.
    /// </summary>
    class Program
    {
        static readonly XNamespace Ns = "http://schemas.microsoft.com/windows/2004/02/mit/task";
        static readonly string Bin = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        static readonly string[] DayNames = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        static readonly string[] MonthNames = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12).ToArray();
        static readonly string[] Weeks = { "FIRST", "SECOND", "THIRD", "FOURTH", "LAST" };
        const int NeverRun = 267011;

        static string Home
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
                return string.IsNullOrEmpty(home) ? Bin : home;
            }
        }

        static string Store
        {
            get
            {
                string dir = Path.Combine(Home, "Tasks");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        static int Main(string[] args)
        {
            var opts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                string key = args[i].TrimStart('/', '-').ToLowerInvariant();
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("/");
                opts[key] = hasValue ? args[++i] : "";
            }
            string op = args.Length > 0 ? args[0].TrimStart('/', '-').ToLowerInvariant() : "query";
            opts.TryGetValue("tn", out string name);
            try
            {
                switch (op)
                {
                    case "create": return Create(opts, name);
                    case "query": return Query(opts, name);
                    case "run": return Success("Attempted to run the scheduled task \"{0}\".", Start(Find(name)));
                    case "exec": return Exec(Find(name));
                    case "service": return Service();
                    case "change":
                        XElement task = Find(name);
                        if (opts.ContainsKey("enable") || opts.ContainsKey("disable"))
                        {
                            task.Element(Ns + "Task").Element(Ns + "Settings").SetElementValue(Ns + "Enabled", opts.ContainsKey("enable") ? "true" : "false");
                        }
                        Save(task);
                        return Success("The parameters of scheduled task \"{0}\" have been changed.", Name(task));
                    case "delete":
                        task = Find(name);
                        // Deletes at once whether or not /f was given, whereas schtasks on Windows
                        // asks for confirmation unless /f is present.
                        File.Delete((string)task.Attribute("File"));
                        return Success("The scheduled task \"{0}\" was successfully deleted.", Name(task));
                }
                throw new ArgumentException("Invalid argument/option - '" + args[0] + "'.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: {0}", ex.Message);
                return 1;
            }
        }

        static int Success(string format, string name)
        {
            Console.WriteLine("SUCCESS: " + format, name);
            return 0;
        }

        // ---- the task store ----

        static string Name(XElement task) => ((string)task.Element(Ns + "Task").Element(Ns + "RegistrationInfo").Element(Ns + "URI")).TrimStart('\\');

        static IEnumerable<XElement> All()
        {
            foreach (string file in Directory.GetFiles(Store, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                XElement task = XElement.Load(file);
                task.SetAttributeValue("File", file);
                yield return task;
            }
        }

        static XElement Find(string name)
        {
            XElement task = All().FirstOrDefault(t => Name(t).Equals((name ?? "").TrimStart('\\'), StringComparison.OrdinalIgnoreCase));
            if (task == null)
            {
                throw new FileNotFoundException("The system cannot find the file specified.");
            }
            return task;
        }

        static string FileOf(string name)
        {
            return Path.Combine(Store, new string(name.Select(c => char.IsLetterOrDigit(c) || " _.-".IndexOf(c) >= 0 ? c : '_').ToArray()) + ".xml");
        }

        // Written to a temporary file and moved, so a reader never sees half a file.
        static void Save(XElement task)
        {
            string file = (string)task.Attribute("File") ?? FileOf(Name(task));
            var copy = new XElement(task);
            copy.SetAttributeValue("File", null);
            copy.Save(file + ".tmp");
            File.Delete(file);
            File.Move(file + ".tmp", file);
        }

        // ---- /create ----

        static int Create(Dictionary<string, string> o, string name)
        {
            if (string.IsNullOrEmpty(name) || !o.ContainsKey("tr") || !o.ContainsKey("sc"))
            {
                throw new ArgumentException("Invalid syntax. Mandatory option is missing.");
            }
            if (All().Any(t => Name(t).Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                if (!o.ContainsKey("f"))
                {
                    throw new IOException("Cannot create a file when that file already exists.");
                }
                File.Delete((string)Find(name).Attribute("File"));
            }
            DateTime start = o.ContainsKey("sd") ? DateTime.Parse(o["sd"], CultureInfo.CurrentCulture) : DateTime.Today;
            start = start.Date + (o.ContainsKey("st") ? TimeSpan.Parse(o["st"], CultureInfo.InvariantCulture) : DateTime.Now.TimeOfDay);
            string sc = o["sc"].ToLowerInvariant();
            o.TryGetValue("mo", out string mo);
            mo = string.IsNullOrEmpty(mo) ? "1" : mo.ToUpperInvariant();
            o.TryGetValue("d", out string d);
            o.TryGetValue("m", out string m);

            var trigger = new XElement(Ns + (sc == "once" || sc == "minute" || sc == "hourly" ? "TimeTrigger" : "CalendarTrigger"));
            string interval = sc == "minute" ? "PT" + mo + "M" : sc == "hourly" ? "PT" + mo + "H" : o.ContainsKey("ri") ? "PT" + o["ri"] + "M" : null;
            if (interval != null)
            {
                var repetition = new XElement(Ns + "Repetition", new XElement(Ns + "Interval", interval));
                if (o.ContainsKey("du"))
                {
                    string[] hm = o["du"].Split(':');
                    repetition.Add(new XElement(Ns + "Duration", string.Format("PT{0}H{1}M", int.Parse(hm[0]), hm.Length > 1 ? int.Parse(hm[1]) : 0)));
                }
                repetition.Add(new XElement(Ns + "StopAtDurationEnd", "false"));
                trigger.Add(repetition);
            }
            trigger.Add(new XElement(Ns + "StartBoundary", start.ToString("yyyy-MM-ddTHH:mm:ss")), new XElement(Ns + "Enabled", "true"));
            switch (sc)
            {
                case "daily":
                    trigger.Add(new XElement(Ns + "ScheduleByDay", new XElement(Ns + "DaysInterval", int.Parse(mo))));
                    break;
                case "weekly":
                    trigger.Add(new XElement(Ns + "ScheduleByWeek", DaysOfWeek(d ?? DayNames[(int)start.DayOfWeek]), new XElement(Ns + "WeeksInterval", int.Parse(mo))));
                    break;
                case "monthly":
                    int week = Array.IndexOf(Weeks, mo);
                    if (week >= 0)
                    {
                        trigger.Add(new XElement(Ns + "ScheduleByMonthDayOfWeek",
                            new XElement(Ns + "Weeks", new XElement(Ns + "Week", week == 4 ? "Last" : (week + 1).ToString())),
                            DaysOfWeek(d ?? "MON"), Months(m, start.Month, 1)));
                    }
                    else
                    {
                        bool lastDay = mo == "LASTDAY";
                        trigger.Add(new XElement(Ns + "ScheduleByMonth",
                            new XElement(Ns + "DaysOfMonth", (lastDay ? "Last" : d ?? "1").Split(',').Select(x => new XElement(Ns + "Day", x.Trim()))),
                            Months(m, start.Month, lastDay ? 1 : int.Parse(mo))));
                    }
                    break;
                case "once":
                case "minute":
                case "hourly":
                    break;
                default:
                    throw new ArgumentException("Invalid value for /SC option.");
            }

            string tr = o["tr"].Trim();
            string command = tr, arguments = "";
            if (tr.StartsWith("\""))
            {
                int end = tr.IndexOf('"', 1);
                command = tr.Substring(1, end - 1);
                arguments = tr.Substring(end + 1).Trim();
            }
            o.TryGetValue("ru", out string ru);
            bool system = string.IsNullOrEmpty(ru) || ru.Equals("system", StringComparison.OrdinalIgnoreCase);
            string highest = o.ContainsKey("rl") && o["rl"].Equals("highest", StringComparison.OrdinalIgnoreCase) ? "HighestAvailable" : "LeastPrivilege";
            var task = new XElement("StandInTask",
                new XAttribute("LastRunTime", ""), new XAttribute("LastResult", NeverRun), new XAttribute("Running", "false"),
                new XElement(Ns + "Task", new XAttribute("version", "1.2"),
                    new XElement(Ns + "RegistrationInfo",
                        new XElement(Ns + "Date", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                        new XElement(Ns + "Author", Environment.UserName),
                        new XElement(Ns + "URI", "\\" + name)),
                    new XElement(Ns + "Triggers", trigger),
                    new XElement(Ns + "Principals", new XElement(Ns + "Principal", new XAttribute("id", "Author"),
                        new XElement(Ns + "UserId", system ? "S-1-5-18" : ru),
                        new XElement(Ns + "LogonType", system ? "ServiceAccount" : "Password"),
                        new XElement(Ns + "RunLevel", highest))),
                    new XElement(Ns + "Settings",
                        new XElement(Ns + "Enabled", "true"),
                        new XElement(Ns + "ExecutionTimeLimit", "PT72H")),
                    new XElement(Ns + "Actions", new XAttribute("Context", "Author"),
                        new XElement(Ns + "Exec", new XElement(Ns + "Command", command), new XElement(Ns + "Arguments", arguments)))));
            Save(task);
            return Success("The scheduled task \"{0}\" has successfully been created.", name);
        }

        static XElement DaysOfWeek(string days)
        {
            IEnumerable<string> names = days == "*" ? DayNames : days.Split(',').Select(x => DayNames.First(n => n.StartsWith(x.Trim(), StringComparison.OrdinalIgnoreCase)));
            return new XElement(Ns + "DaysOfWeek", names.Select(n => new XElement(Ns + n)));
        }

        // The months named in /m, else every n-th month from the start month.
        static XElement Months(string months, int startMonth, int every)
        {
            IEnumerable<string> names = string.IsNullOrEmpty(months) || months == "*"
                ? MonthNames.Where((n, i) => (i + 13 - startMonth) % every == 0)
                : months.Split(',').Select(x => MonthNames.First(n => n.StartsWith(x.Trim(), StringComparison.OrdinalIgnoreCase)));
            return new XElement(Ns + "Months", names.Select(n => new XElement(Ns + n)));
        }

        // ---- /query ----

        static int Query(Dictionary<string, string> o, string name)
        {
            List<XElement> tasks = string.IsNullOrEmpty(name) ? All().ToList() : new List<XElement> { Find(name) };
            if (o.ContainsKey("xml"))
            {
                Console.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-16\"?>");
                Console.WriteLine("<Tasks>");
                foreach (XElement task in tasks)
                {
                    Console.WriteLine("<!-- \\{0} -->", Name(task));
                    Console.WriteLine(task.Element(Ns + "Task").ToString());
                }
                Console.WriteLine("</Tasks>");
                return 0;
            }
            // Prints the verbose CSV list whatever /v and /fo say; schtasks on Windows prints a
            // table without them. Columns such as Logon Mode, Start In, Idle Time and Power
            // Management are fixed text here, where Windows reports each task's own settings.
            Console.WriteLine(Csv("HostName", "TaskName", "Next Run Time", "Status", "Logon Mode", "Last Run Time", "Last Result", "Author",
                "Task To Run", "Start In", "Comment", "Scheduled Task State", "Idle Time", "Power Management", "Run As User",
                "Delete Task If Not Rescheduled", "Stop Task If Runs X Hours and X Mins", "Schedule", "Schedule Type", "Start Time",
                "Start Date", "End Date", "Days", "Months", "Repeat: Every", "Repeat: Until: Time", "Repeat: Until: Duration",
                "Repeat: Stop If Still Running"));
            foreach (XElement task in tasks)
            {
                XElement t = task.Element(Ns + "Task");
                XElement trigger = t.Element(Ns + "Triggers").Elements().First();
                XElement exec = t.Element(Ns + "Actions").Element(Ns + "Exec");
                bool enabled = (bool)t.Element(Ns + "Settings").Element(Ns + "Enabled");
                DateTime start = DateTime.Parse((string)trigger.Element(Ns + "StartBoundary"), CultureInfo.InvariantCulture);
                DateTime? next = enabled ? NextRun(trigger, DateTime.Now) : null;
                string lastRun = (string)task.Attribute("LastRunTime");
                string user = (string)t.Element(Ns + "Principals").Element(Ns + "Principal").Element(Ns + "UserId");
                string toRun = ((string)exec.Element(Ns + "Command") + " " + (string)exec.Element(Ns + "Arguments")).Trim().Replace('/', '\\');
                string[] schedule = Schedule(trigger);
                Console.WriteLine(Csv(Environment.MachineName, "\\" + Name(task),
                    next.HasValue ? next.Value.ToString("G") : "N/A",
                    (string)task.Attribute("Running") == "true" ? "Running" : enabled ? "Ready" : "Disabled",
                    "Interactive/Background", string.IsNullOrEmpty(lastRun) ? "N/A" : DateTime.Parse(lastRun, CultureInfo.InvariantCulture).ToString("G"),
                    (string)task.Attribute("LastResult"), (string)t.Element(Ns + "RegistrationInfo").Element(Ns + "Author"),
                    toRun, "N/A", "N/A", enabled ? "Enabled" : "Disabled", "Disabled", "Stop On Battery Mode, No Start On Batteries",
                    user == "S-1-5-18" ? "SYSTEM" : user, "Disabled", "72:00:00", "Scheduling data is not available in this format.",
                    schedule[0], start.ToLongTimeString(), start.ToShortDateString(), "N/A", schedule[1], schedule[2],
                    HoursMinutes((string)trigger.Element(Ns + "Repetition")?.Element(Ns + "Interval")), "None",
                    HoursMinutes((string)trigger.Element(Ns + "Repetition")?.Element(Ns + "Duration")), "Disabled"));
            }
            return 0;
        }

        static string Csv(params string[] fields) => string.Join(",", fields.Select(f => "\"" + f + "\""));

        static string HoursMinutes(string duration)
        {
            if (duration == null)
            {
                return "Disabled";
            }
            TimeSpan span = XmlConvert.ToTimeSpan(duration);
            return string.Format("{0} Hour(s), {1} Minute(s)", (int)span.TotalHours, span.Minutes);
        }

        // Schedule Type, Days and Months columns.
        static string[] Schedule(XElement trigger)
        {
            string Join(XElement list) => list == null ? "" : string.Join(", ", list.Elements().Select(e => e.Name.LocalName.Substring(0, 3).ToUpperInvariant()));
            XElement by;
            if (trigger.Name.LocalName == "TimeTrigger")
            {
                string interval = (string)trigger.Element(Ns + "Repetition")?.Element(Ns + "Interval");
                return new[] { interval == null ? "One Time Only" : interval.EndsWith("H") ? "One Time Only, Hourly" : "One Time Only, Minute", "N/A", "N/A" };
            }
            if ((by = trigger.Element(Ns + "ScheduleByDay")) != null)
            {
                return new[] { "Daily", string.Format("Every {0} day(s)", (string)by.Element(Ns + "DaysInterval")), "N/A" };
            }
            if ((by = trigger.Element(Ns + "ScheduleByWeek")) != null)
            {
                return new[] { "Weekly", Join(by.Element(Ns + "DaysOfWeek")), string.Format("Every {0} week(s)", (string)by.Element(Ns + "WeeksInterval")) };
            }
            if ((by = trigger.Element(Ns + "ScheduleByMonth")) != null)
            {
                return new[] { "Monthly", string.Join(", ", by.Element(Ns + "DaysOfMonth").Elements().Select(e => e.Value == "Last" ? "32" : e.Value)), Join(by.Element(Ns + "Months")) };
            }
            by = trigger.Element(Ns + "ScheduleByMonthDayOfWeek");
            string week = (string)by.Element(Ns + "Weeks").Element(Ns + "Week");
            return new[] { "Monthly", (week == "Last" ? "LAST" : Weeks[int.Parse(week) - 1]) + " " + Join(by.Element(Ns + "DaysOfWeek")), Join(by.Element(Ns + "Months")) };
        }

        // ---- when a task runs ----

        static bool IsDay(XElement trigger, DateTime start, DateTime day)
        {
            bool In(XElement list, string n) => list.Elements(Ns + n).Any();
            XElement by;
            if ((by = trigger.Element(Ns + "ScheduleByDay")) != null)
            {
                return (day - start.Date).Days % (int)by.Element(Ns + "DaysInterval") == 0;
            }
            if ((by = trigger.Element(Ns + "ScheduleByWeek")) != null)
            {
                return (day - start.Date.AddDays(-(int)start.DayOfWeek)).Days / 7 % (int)by.Element(Ns + "WeeksInterval") == 0
                    && In(by.Element(Ns + "DaysOfWeek"), DayNames[(int)day.DayOfWeek]);
            }
            bool lastWeek = day.AddDays(7).Month != day.Month;
            if ((by = trigger.Element(Ns + "ScheduleByMonth")) != null)
            {
                return In(by.Element(Ns + "Months"), MonthNames[day.Month - 1])
                    && by.Element(Ns + "DaysOfMonth").Elements().Any(e => e.Value == "Last" ? day.AddDays(1).Month != day.Month : int.Parse(e.Value) == day.Day);
            }
            by = trigger.Element(Ns + "ScheduleByMonthDayOfWeek");
            string week = (string)by.Element(Ns + "Weeks").Element(Ns + "Week");
            return In(by.Element(Ns + "Months"), MonthNames[day.Month - 1]) && In(by.Element(Ns + "DaysOfWeek"), DayNames[(int)day.DayOfWeek])
                && (week == "Last" ? lastWeek : int.Parse(week) == (day.Day - 1) / 7 + 1);
        }

        // The first run of the trigger at or after from; null when there is none.
        static DateTime? NextRun(XElement trigger, DateTime from)
        {
            DateTime start = DateTime.Parse((string)trigger.Element(Ns + "StartBoundary"), CultureInfo.InvariantCulture);
            XElement repetition = trigger.Element(Ns + "Repetition");
            TimeSpan? interval = repetition == null ? (TimeSpan?)null : XmlConvert.ToTimeSpan((string)repetition.Element(Ns + "Interval"));
            TimeSpan? duration = repetition?.Element(Ns + "Duration") == null ? (TimeSpan?)null : XmlConvert.ToTimeSpan((string)repetition.Element(Ns + "Duration"));
            DateTime? Repeat(DateTime b)
            {
                if (b >= from || interval == null)
                {
                    return b >= from ? b : (DateTime?)null;
                }
                long step = interval.Value.Ticks;
                DateTime next = b + TimeSpan.FromTicks(((from - b).Ticks + step - 1) / step * step);
                return duration == null || next < b + duration.Value ? next : (DateTime?)null;
            }
            if (trigger.Name.LocalName == "TimeTrigger")
            {
                return Repeat(start);
            }
            DateTime? best = null;
            DateTime first = interval == null ? from.Date : from.Date - (duration ?? TimeSpan.FromDays(1));
            for (DateTime day = first < start.Date ? start.Date : first; day <= from.Date.AddYears(2); day = day.AddDays(1))
            {
                DateTime b = day + start.TimeOfDay;
                if (best.HasValue && b > best.Value)
                {
                    break;
                }
                DateTime? next;
                if (b >= start && IsDay(trigger, start, day) && (next = Repeat(b)).HasValue && (!best.HasValue || next < best))
                {
                    best = next;
                }
            }
            return best;
        }

        // Starts "schtasks /exec" for the task apart from this process (its output going nowhere), so the
        // caller does not wait for the task.
        static string Start(XElement task)
        {
            var psi = new ProcessStartInfo("/bin/sh", "-c 'exec \"$0\" \"$@\" </dev/null >/dev/null 2>&1 &'") { UseShellExecute = false };
            psi.Arguments += string.Format(" \"{0}\" \"{1}\" /exec /tn \"{2}\"", Process.GetCurrentProcess().MainModule.FileName, typeof(Program).Assembly.Location, Name(task));
            Process.Start(psi).WaitForExit();
            return Name(task);
        }

        // Runs the task's command and records when it ran and its exit code.
        static int Exec(XElement task)
        {
            XElement exec = task.Element(Ns + "Task").Element(Ns + "Actions").Element(Ns + "Exec");
            string command = (string)exec.Element(Ns + "Command");
            string arguments = (string)exec.Element(Ns + "Arguments");
            if (command.EndsWith(".cmd", StringComparison.OrdinalIgnoreCase) || command.EndsWith(".bat", StringComparison.OrdinalIgnoreCase))
            {
                arguments = string.Format("/c \"{0}\" {1}", command, arguments);
                command = Path.Combine(Bin, "cmd.exe");
            }
            task.SetAttributeValue("Running", "true");
            task.SetAttributeValue("LastRunTime", DateTime.Now.ToString("s"));
            Save(task);
            int rc;
            try
            {
                // The working directory is the command's own folder. Windows starts a task that
                // has no Start In folder in its system32 folder.
                var psi = new ProcessStartInfo(command, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(command) };
                using (Process p = Process.Start(psi))
                {
                    p.WaitForExit();
                    rc = p.ExitCode;
                }
            }
            catch (Exception)
            {
                // Any failure to start the command is recorded as 2 here, where Windows records an
                // HRESULT as the Last Result.
                rc = 2;
            }
            task = Find(Name(task));
            task.SetAttributeValue("Running", "false");
            task.SetAttributeValue("LastResult", rc);
            Save(task);
            return rc;
        }

        // The scheduler: every few seconds it starts each enabled task whose time has come since the last look.
        // The service records its process id where the service-manager stand-in looks, and stops when
        // the record no longer holds it (ServiceController.Stop).
        static int Service()
        {
            string record = Path.Combine(Home, "Services", "schedule");
            string id = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(record));
            File.WriteAllText(record, id);
            DateTime since = DateTime.Now;
            while (File.Exists(record) && File.ReadAllText(record).Trim() == id)
            {
                // Tasks are checked only every five seconds, so a run can start up to about five
                // seconds after its time. A time that fell in the gap is still caught, because
                // since reaches back to the previous look.
                Thread.Sleep(5000);
                DateTime now = DateTime.Now;
                foreach (XElement task in All().ToList())
                {
                    XElement t = task.Element(Ns + "Task");
                    DateTime? next = NextRun(t.Element(Ns + "Triggers").Elements().First(), since);
                    if ((bool)t.Element(Ns + "Settings").Element(Ns + "Enabled") && next.HasValue && next.Value <= now)
                    {
                        Start(task);
                    }
                }
                since = now.AddTicks(1);
            }
            return 0;
        }
    }
}
