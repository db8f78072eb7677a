// Stand-in for the native backup engine under DpSqlEngine, DpExcEngine and FsEngine (the unmanaged
// halves of those C++/CLI assemblies) and for the backup server it talks to; neither can be had here.
// It takes the argv the engines build, parses it like the command-line clients do, and works on
// folders under VALMEBEX_HOME (unset: the folder of this assembly):
//   sql/<instance>/<database>/      a database: root files are group PRIMARY, sub-folders are file
//                                   groups, *.ldf files are the log
//   exchange/<server>/<database>/   a database: its files, and mailboxes/<alias>/ inside
//   fs/<volume>/                    a volume
//   tsm/<node>/<sql|exc|fs>/<server>/<object>/<backupId>/  one backup: the copied files under data/
//                                   and backup.meta (type, method, location, date, state, class, size)
//   tsm/policies.txt, tsm/nodes.txt policies (name versions days) and node passwords (node password)
// The same code answers the command-line clients tdpsqlc, tdpexcc and fcmcli (Cli/Program.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TdpStandIn
{
    internal enum Workload { Sql, Exc, Fs }

    /// <summary>One backup held by the stand-in backup server.</summary>
    internal sealed class Backup
    {
        public string Dir, Id, Server, Object, Type, Method, Location, MgmtClass, MountedAs;
        public DateTime Date;
        public bool Active = true;
        public long Bytes;

        public string DataDir { get { return Path.Combine(Dir, "data"); } }

        public static Backup Load(string dir)
        {
            var m = File.ReadAllLines(Path.Combine(dir, "backup.meta")).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            Func<string, string> v = k => m.ContainsKey(k) ? m[k] : "";
            return new Backup
            {
                Dir = dir, Id = Path.GetFileName(dir), Server = v("server"), Object = v("object"), Type = v("type"), Method = v("method"),
                Location = v("location"), MgmtClass = v("mgmtclass"), MountedAs = v("mountedas"), Active = v("state") != "I",
                Date = DateTime.ParseExact(v("date"), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind), Bytes = long.Parse(v("bytes")),
            };
        }

        public void Save()
        {
            File.WriteAllLines(Path.Combine(Dir, "backup.meta"), new[] { "server=" + Server, "object=" + Object, "type=" + Type, "method=" + Method,
                "location=" + Location, "date=" + Date.ToString("o"), "state=" + (Active ? "A" : "I"), "mgmtclass=" + MgmtClass, "bytes=" + Bytes, "mountedas=" + MountedAs });
        }
    }

    /// <summary>
    /// One native API object: the parsed command line, its messages and what the last command
    /// computed, which the engine's fill functions read afterwards.
    /// </summary>
    internal sealed class Session
    {
        public const int RcOk = 0, RcSyntax = 400, RcAuth = 401, RcNotFound = 404, RcExists = 409, RcCancel = 415, RcNotInit = 500, RcPolicy = 2003;
        static readonly string[] Verbs = { "query", "backup", "restore", "inactivate", "delete", "mount", "unmount", "set", "create", "copy", "update", "insert", "changetsmpassword", "restoremailbox" };

        public readonly Workload Kind;
        public readonly List<string> Words = new List<string>();
        public readonly List<KeyValuePair<string, string>> Options = new List<KeyValuePair<string, string>>();
        public List<string> Messages = new List<string>();
        public bool Initialized;
        public volatile bool Cancel;
        /// <summary>Progress: (status 0 begin / 1 object done / 2 end, object name, index, total).</summary>
        public Action<int, string, int, int> Progress;
        public Func<string, string> Interactive;
        public List<Backup> Backups = new List<Backup>();
        public List<string[]> Rows = new List<string[]>();
        public string LastBackupId;
        /// <summary>The command's verb and the backups it made or restored from, for its activity log entry.</summary>
        string verb;
        readonly List<Backup> Done = new List<Backup>();

        public Session(Workload kind) { Kind = kind; }

        public static string Root
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
                return string.IsNullOrEmpty(home) ? Path.GetDirectoryName(typeof(Session).Assembly.Location) : home;
            }
        }

        /// <summary>Takes a command line; a token in quotes (as AddQuote writes) loses them.</summary>
        public int Parse(IEnumerable<string> argv)
        {
            Words.Clear(); Options.Clear(); Messages.Clear(); Initialized = true;
            foreach (var raw in argv)
            {
                var a = raw ?? "";
                if (a.Length > 1 && a[0] == '"' && a[a.Length - 1] == '"') a = a.Substring(1, a.Length - 2).Replace("\\\"", "\"");
                if (a.StartsWith("/") || a.StartsWith("-"))
                {
                    var p = a.Substring(1).Split(new[] { '=' }, 2);
                    Options.Add(new KeyValuePair<string, string>(p[0].ToLowerInvariant(), p.Length > 1 ? p[1] : null));
                }
                else if (a.Length > 0) Words.Add(a);
            }
            return RcOk;
        }

        /// <summary>Matches an option by its full name or an abbreviation of at least four letters.</summary>
        public bool Has(string name) { return Options.Any(o => Abbr(o.Key, name)); }
        public string Opt(string name, string def = null)
        {
            foreach (var o in Options) if (Abbr(o.Key, name)) return o.Value ?? "";
            return def;
        }
        static bool Abbr(string given, string name) { return given == name || (given.Length >= 4 && name.StartsWith(given, StringComparison.OrdinalIgnoreCase)); }
        static bool Word(string given, string name) { return given != null && given.Length > 0 && name.StartsWith(given, StringComparison.OrdinalIgnoreCase); }
        string W(int i) { return i < Words.Count ? Words[i] : null; }
        int Fail(int rc, string msg, params object[] args) { Messages.Add(string.Format(msg, args)); return rc; }

        // ---------------------------------------------------------------- places and settings

        string Wl { get { return Kind == Workload.Sql ? "sql" : Kind == Workload.Exc ? "exc" : "fs"; } }
        static string Safe(string s) { return s.Replace('\\', '_').Replace('/', '_'); }

        /// <summary>The client's install folder, where its option and configuration files are by default.</summary>
        string Home { get { return Path.Combine(Root, Kind == Workload.Sql ? "TDPSql" : Kind == Workload.Exc ? "TDPExchange" : "FlashCopyManager"); } }
        public string OptFile { get { return Opt("tsmoptfile", Path.Combine(Home, "dsm.opt")); } }
        public string ConfigFile { get { return Opt("configfile", Path.Combine(Home, Kind == Workload.Sql ? "tdpsql.cfg" : Kind == Workload.Exc ? "tdpexc.cfg" : "fcm.xml")); } }

        /// <summary>A NAME value line of a text option file, by full name or abbreviation.</summary>
        static string FileOption(string path, string name)
        {
            if (!File.Exists(path)) return null;
            foreach (var l in File.ReadAllLines(path))
            {
                var t = l.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length == 2 && Abbr(t[0].ToLowerInvariant(), name)) return t[1].Trim();
            }
            return null;
        }

        public string Node
        {
            get { return Opt("tsmnode") ?? FileOption(OptFile, "nodename") ?? Environment.MachineName + "_" + Wl.ToUpperInvariant(); }
        }

        public string CfgValue(string name)
        {
            if (Kind != Workload.Fs) return FileOption(ConfigFile, name);
            var x = LoadXml();
            var e = x.Root.Element("VSSWRITER").Elements().FirstOrDefault(el => el.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));
            return e == null || e.Value == "" ? null : e.Value;
        }

        /// <summary>The server whose data is worked on: SQL instance, Exchange server; FS has one.</summary>
        public string Server
        {
            get
            {
                var s = Kind == Workload.Sql ? (Opt("sqlserver") ?? CfgValue("sqlserver")) : Kind == Workload.Exc ? Opt("excserver") : null;
                return string.IsNullOrEmpty(s) ? Environment.MachineName : s;
            }
        }

        public string SourceRoot(string server)
        {
            return Kind == Workload.Fs ? Path.Combine(Root, "fs") : Path.Combine(Root, Kind == Workload.Sql ? "sql" : "exchange", Safe(server));
        }

        string CatalogRoot { get { return Path.Combine(Root, "tsm", Safe(Node), Wl); } }

        /// <summary>
        /// Shell-style wildcard: '*' and '?' against the whole name, ignoring case; a list of
        /// patterns is comma-separated.
        /// </summary>
        public static bool Like(string patterns, string name)
        {
            if (string.IsNullOrEmpty(patterns)) return true;
            foreach (var p in patterns.Split(','))
            {
                var rx = "^" + System.Text.RegularExpressions.Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (System.Text.RegularExpressions.Regex.IsMatch(name, rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return true;
            }
            return false;
        }

        public List<string> Sources(string patterns)
        {
            var root = SourceRoot(Server);
            if (!Directory.Exists(root)) return new List<string>();
            return Directory.GetDirectories(root).Select(Path.GetFileName).Where(n => Like(patterns, n)).OrderBy(n => n).ToList();
        }

        public static long Size(string dir, Func<string, bool> filter = null)
        {
            return !Directory.Exists(dir) ? 0 : Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => filter == null || filter(f)).Sum(f => new FileInfo(f).Length);
        }

        public List<Backup> Catalog()
        {
            var root = CatalogRoot;
            if (!Directory.Exists(root)) return new List<Backup>();
            return Directory.GetFiles(root, "backup.meta", SearchOption.AllDirectories).Select(f => Backup.Load(Path.GetDirectoryName(f))).OrderBy(b => b.Date).ThenBy(b => b.Id).ToList();
        }

        // ---------------------------------------------------------------- commands

        /// <summary>Runs the command; an operation on backups leaves an entry in the agent's activity log.</summary>
        public int Run()
        {
            verb = null; Done.Clear();
            var rc = Command();
            if (new[] { "backup", "restore", "restoremailbox", "inactivate", "mount", "unmount" }.Contains(verb) || verb == "delete" && Word(W(1), "backup")) Record(rc);
            return rc;
        }

        /// <summary>
        /// Appends the entry to the agent's XML activity log (TDPSql/tdpsql.log.xml, TDPExchange/tdpexc.log.xml,
        /// FlashCopyManager/fcm.log.xml): time, action, bytes, status, the objects and the messages.
        /// </summary>
        void Record(int rc)
        {
            var file = Path.Combine(Home, Kind == Workload.Sql ? "tdpsql.log.xml" : Kind == Workload.Exc ? "tdpexc.log.xml" : "fcm.log.xml");
            var at = verb == "delete" || verb == "mount" || verb == "unmount" ? 2 : 1;
            var action = verb == "restoremailbox" ? "Mailbox Restore" : verb != "backup" && verb != "restore" ? CultureInfo.InvariantCulture.TextInfo.ToTitleCase(verb + (at == 2 ? " backup" : ""))
                : ((Done.Select(b => b.Method).FirstOrDefault() ?? Opt("backupmethod") ?? CfgValue("backupmethod") ?? (Kind == Workload.Sql ? "Legacy" : "VSS")).Equals("VSS", StringComparison.OrdinalIgnoreCase) ? "VSS " : "Legacy ")
                    + (verb == "backup" ? "Backup" : "Restore");
            var names = Done.Count > 0 ? Done.Select(b => b.Object).Distinct() : (W(at) ?? "").Split(',').Select(n => n.Split('(', '=')[0]);
            var doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("activities"));
            doc.Root.Add(new XElement("activity", new XAttribute("timestamp", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds), new XAttribute("actionType", action),
                new XAttribute("bytes", Done.Sum(b => b.Bytes)), new XAttribute("status", rc == RcOk ? "Successful" : "Errors"), new XAttribute("deduplication", 0), new XAttribute("compression", 0),
                new XElement("components", names.Select(n => new XElement("component", n))), new XElement("text", string.Join("\n", Messages))));
            Directory.CreateDirectory(Home);
            doc.Save(file);
        }

        int Command()
        {
            if (!Initialized) return Fail(RcNotInit, "The engine was not initialized.");
            var v = Verbs.Where(x => x.Equals(W(0), StringComparison.OrdinalIgnoreCase)).ToList();
            if (v.Count == 0) v = Verbs.Where(x => Word(W(0), x)).ToList();
            if (v.Count != 1) return Fail(RcSyntax, "Unknown command: {0}", W(0));
            var sub = W(1);
            verb = v[0];
            try
            {
                switch (v[0])
                {
                    case "query":
                        if (Word(sub, "managedcapacity")) return QueryCapacity();
                        if (Word(sub, "policy")) return QueryPolicy();
                        if (Word(sub, "vsspolicy")) return QueryVssPolicy();
                        if (Word(sub, "tdp") || Word(sub, "config")) return QueryConfig();
                        if (Word(sub, "tsm") && Words.Count == 2) return QueryConnection();
                        if (Word(sub, "tsm") || (Word(sub, "backup") && Kind == Workload.Fs)) return QueryBackups();
                        if (Word(sub, "sql") || Word(sub, "exchange") || Word(sub, "component")) return QuerySources();
                        if (Word(sub, "mailboxhistory")) return QueryMailboxes();
                        break;
                    case "backup": return BackupCmd(sub);
                    case "restore": return RestoreCmd();
                    case "inactivate": return DeleteCmd(1, true);
                    case "delete":
                        if (Word(sub, "backup")) return DeleteCmd(2, false);
                        if (Word(sub, "policy")) return PolicyCmd("delete");
                        if (Word(sub, "vsspolicy")) return VssPolicyCmd("delete");
                        break;
                    case "mount": return MountCmd();
                    case "unmount": return UnmountCmd();
                    case "set": return SetCmd();
                    case "create": case "copy": case "update":
                        if (Word(sub, "vsspolicy")) return VssPolicyCmd(v[0]);
                        if (Word(sub, "policy")) return PolicyCmd(v[0]);
                        break;
                    case "insert": return VssPolicyCmd("insert");
                    case "changetsmpassword": return ChangePassword();
                    case "restoremailbox": return RestoreMailbox();
                }
            }
            catch (IOException e) { return Fail(RcNotFound, e.Message); }
            catch (UnauthorizedAccessException e) { return Fail(RcAuth, e.Message); }
            return Fail(RcSyntax, "Unknown command: {0}", string.Join(" ", Words));
        }

        int CheckPassword()
        {
            var given = Opt("tsmpassword");
            var stored = Nodes().Where(n => n[0].Equals(Node, StringComparison.OrdinalIgnoreCase)).Select(n => n[1]).FirstOrDefault();
            return given != null && stored != null && given != stored ? Fail(RcAuth, "Authentication failure for node {0}.", Node) : RcOk;
        }

        static string NodesFile { get { return Path.Combine(Root, "tsm", "nodes.txt"); } }
        static List<string[]> Nodes() { return File.Exists(NodesFile) ? File.ReadAllLines(NodesFile).Select(l => l.Split(' ')).Where(t => t.Length == 2).ToList() : new List<string[]>(); }

        int ChangePassword()
        {
            if (Words.Count < 3 || W(2) != (W(3) ?? W(2))) return Fail(RcSyntax, "The new passwords do not match.");
            var nodes = Nodes();
            var n = nodes.FirstOrDefault(t => t[0].Equals(Node, StringComparison.OrdinalIgnoreCase));
            if (n != null && n[1] != W(1)) return Fail(RcAuth, "Authentication failure for node {0}.", Node);
            if (n == null) nodes.Add(n = new[] { Node, "" });
            n[1] = W(2);
            Directory.CreateDirectory(Path.GetDirectoryName(NodesFile));
            File.WriteAllLines(NodesFile, nodes.Select(t => t[0] + " " + t[1]));
            Messages.Add("The password was changed.");
            return RcOk;
        }

        /// <summary>Rows: name, data bytes, log bytes, file count, folder.</summary>
        int QuerySources()
        {
            var pattern = W(2) ?? "*";
            var root = SourceRoot(Server);
            if (!Directory.Exists(root) && Server != Environment.MachineName) return Fail(RcNotFound, "Server {0} was not found.", Server);
            foreach (var n in Sources(pattern))
            {
                var d = Path.Combine(root, n);
                Rows.Add(new[] { n, Size(d, f => !IsLog(f)).ToString(), Size(d, IsLog).ToString(), Directory.GetFiles(d, "*", SearchOption.AllDirectories).Length.ToString(), d });
            }
            if (Rows.Count == 0 && pattern != "*") return Fail(RcNotFound, "No match for {0} on {1}.", pattern, Server);
            return RcOk;
        }

        internal static bool IsLog(string f) { return f.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".log", StringComparison.OrdinalIgnoreCase); }

        int QueryConnection()
        {
            var rc = CheckPassword();
            if (rc == RcOk) Rows.Add(Connection());
            return rc;
        }

        /// <summary>Node, server address, version, server name, platform, compression, option file.</summary>
        public string[] Connection()
        {
            return new[] { Node, FileOption(OptFile, "tcpserveraddress") ?? Environment.MachineName, typeof(Session).Assembly.GetName().Version.ToString(),
                FileOption(OptFile, "servername") ?? Path.Combine(Root, "tsm"), Environment.OSVersion.Platform.ToString(), FileOption(OptFile, "compression") ?? "No", OptFile };
        }

        /// <summary>The backup type a command names; SQL Group/File/Log may carry "=names".</summary>
        public static string TypeOf(string word, Workload kind)
        {
            if (string.IsNullOrEmpty(word)) return null;
            var t = word.Split('=')[0];
            foreach (var n in new[] { "Full", "CopyFull", "Copy", "Diff", "DiffFull", "Differential", "Incremental", "Log", "Group", "File", "Set", "CopyClone", "Types" })
                if (t.Equals(n, StringComparison.OrdinalIgnoreCase))
                    return n.StartsWith("Diff") ? (kind == Workload.Sql ? "Diff" : "Differential") : n == "CopyClone" ? "CopyFull" : n;
            return t == "*" ? "*" : null;
        }

        bool Matches(Backup b, string objects, string type)
        {
            var from = Opt(Kind == Workload.Sql ? "fromsqlserver" : Kind == Workload.Exc ? "fromexcserver" : "fromserver");
            var dest = Opt("backupdestination");
            var ids = Opt("object");
            var older = Opt("olderthan");
            return Like(objects, b.Object) && (type == null || type == "*" || type == "Types" || b.Type.Equals(type, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(from) ? Kind != Workload.Sql || Opt("sqlserver") == null || b.Server.Equals(Server, StringComparison.OrdinalIgnoreCase) : Like(from, b.Server))
                && (string.IsNullOrEmpty(dest) || b.Location == "BOTH" || b.Location.Equals(dest, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(ids) || ids.Split(',').Contains(b.Id))
                && (string.IsNullOrEmpty(older) || b.Date <= DateTime.Now.AddDays(-int.Parse(older)));
        }

        int QueryBackups()
        {
            var rc = CheckPassword();
            if (rc != RcOk) return rc;
            var objects = W(2) ?? "*";
            var type = TypeOf(W(3), Kind);
            Backups = Catalog().Where(b => Matches(b, objects, type) && (Has("all") || b.Active)).ToList();
            return RcOk;
        }

        int QueryCapacity()
        {
            var rc = CheckPassword();
            if (rc != RcOk) return rc;
            Backups = Catalog();
            var total = Backups.Sum(b => b.Bytes);
            Messages.Add(string.Format(CultureInfo.InvariantCulture, "Total managed capacity: {0:F2} MB ({1})", total / 1048576.0, total));
            if (Has("detailed"))
                foreach (var g in Backups.GroupBy(b => b.Object))
                    Messages.Add(string.Format("{0}: {1} bytes", g.Key, g.Sum(b => b.Bytes)));
            return RcOk;
        }

        /// <summary>The client's DATEformat and TIMEformat numbers (1 when unset), in which it writes dates and times.</summary>
        static readonly string[] DateFormats = { "MM/dd/yyyy", "dd-MM-yyyy", "yyyy-MM-dd", "dd.MM.yyyy", "yyyy.MM.dd", "yyyy/MM/dd", "dd/MM/yyyy" }, TimeFormats = { "HH:mm:ss", "HH,mm,ss", "HH.mm.ss", "hh:mm:sstt" };
        string Nls(string[] formats, string option) { int n; return formats[int.TryParse(CfgValue(option), out n) && n >= 1 && n <= formats.Length ? n - 1 : 0]; }

        /// <summary>The backup this command means for one object: by id, else the latest one in force at the point in time.</summary>
        Backup Pick(string obj, string type)
        {
            DateTime pit = DateTime.MaxValue;
            string date = Opt("pitdate") ?? Opt("restoredate"), time = Opt("pittime") ?? Opt("restoretime");
            if (Opt("stopat") != null) pit = DateTime.Parse(Opt("stopat"), CultureInfo.CurrentCulture);
            else if (date != null || time != null)
            {
                string df = Nls(DateFormats, "dateformat"), tf = Nls(TimeFormats, "timeformat");
                pit = DateTime.ParseExact((date ?? DateTime.Now.ToString(df, CultureInfo.InvariantCulture)) + " " + (time ?? DateTime.Today.AddSeconds(86399).ToString(tf, CultureInfo.InvariantCulture)),
                    df + " " + tf, CultureInfo.InvariantCulture);
            }
            var c = Catalog().Where(b => b.Object.Equals(obj, StringComparison.OrdinalIgnoreCase) && Matches(b, obj, type) && b.Date <= pit).ToList();
            return (string.IsNullOrEmpty(Opt("object")) && pit == DateTime.MaxValue ? c.Where(b => b.Active) : c).LastOrDefault();
        }

        // ---------------------------------------------------------------- backup

        int BackupCmd(string objects)
        {
            var rc = CheckPassword();
            if (rc != RcOk || objects == null) return rc != RcOk ? rc : Fail(RcSyntax, "Nothing to back up.");
            var typeWord = W(2) ?? "Full";
            var type = TypeOf(typeWord, Kind) ?? (Kind == Workload.Fs ? "Full" : null);
            if (type == null || type == "*" || type == "Types") return Fail(RcSyntax, "Unknown backup type: {0}", typeWord);
            var parts = objects.Split(',').Where(n => n.Length > 0).ToList();
            var names = Kind == Workload.Fs ? parts : Sources(objects);
            var exclude = Opt("excludedb") ?? "";
            names = names.Where(n => exclude == "" || !Like(exclude, n)).ToList();
            foreach (var m in parts.Where(p => p.IndexOfAny(new[] { '*', '?' }) < 0 && !names.Contains(p, StringComparer.OrdinalIgnoreCase) && Kind != Workload.Fs))
                rc = Fail(RcNotFound, "Database {0} was not found on {1}.", m, Server);
            if (names.Count == 0) return rc != RcOk ? rc : Fail(RcNotFound, "No match for {0} on {1}.", objects, Server);
            Progress?.Invoke(0, objects, 0, names.Count);
            for (int i = 0; i < names.Count; i++)
            {
                if (Cancel) return Fail(RcCancel, "The operation was cancelled.");
                var src = Path.Combine(SourceRoot(Server), names[i]);
                if (!Directory.Exists(src)) { rc = Fail(RcNotFound, "{0} {1} was not found.", Kind == Workload.Fs ? "Volume" : "Database", names[i]); continue; }
                var r = BackupOne(names[i], src, type, typeWord);
                if (r != RcOk) rc = r;
                Progress?.Invoke(1, names[i], i + 1, names.Count);
            }
            Progress?.Invoke(2, objects, names.Count, names.Count);
            return rc;
        }

        int BackupOne(string name, string src, string type, string typeWord)
        {
            var lists = typeWord.Contains("=") ? typeWord.Split(new[] { '=' }, 2)[1] : "*";
            Func<string, bool> take = f => true;
            var since = DateTime.MinValue;
            var earlier = Catalog().Where(b => b.Object.Equals(name, StringComparison.OrdinalIgnoreCase) && b.Server.Equals(Server, StringComparison.OrdinalIgnoreCase)).ToList();
            if (type == "Diff" || type == "Differential" || type == "Incremental")
            {
                var basis = earlier.LastOrDefault(b => type == "Incremental" || b.Type == "Full");
                if (basis == null) return Fail(RcNotFound, "{0} has no full backup to base a {1} backup on.", name, type);
                since = basis.Date;
                take = f => File.GetLastWriteTime(f) > since;
            }
            else if (type == "Log") take = IsLog;
            else if (type == "Group" || type == "Set" && Opt("groups") != null) take = f => Like(type == "Set" ? Opt("groups") : lists, Group(src, f));
            else if (type == "File" || type == "Set") take = f => Like(type == "Set" ? Opt("files") : lists, Path.GetFileNameWithoutExtension(f));
            var files = Directory.GetFiles(src, "*", SearchOption.AllDirectories).Where(take).ToList();
            var b = new Backup
            {
                Server = Server, Object = name, Type = type, Date = DateTime.Now,
                Method = Opt("backupmethod") ?? CfgValue("backupmethod") ?? (Kind == Workload.Sql ? "Legacy" : "VSS"),
                Location = (Opt("backupdestination") ?? CfgValue("backupdestination") ?? "TSM").ToUpperInvariant(),
            };
            b.MgmtClass = BoundClass(b);
            var id = b.Date.ToString("yyyyMMddHHmmssfff");
            var dir = Path.Combine(CatalogRoot, Safe(Server), name);
            while (Directory.Exists(Path.Combine(dir, id))) id = (long.Parse(id) + 1).ToString();
            b.Dir = Path.Combine(dir, id); b.Id = id;
            foreach (var f in files)
            {
                var to = Path.Combine(b.DataDir, f.Substring(src.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
                b.Bytes += new FileInfo(f).Length;
            }
            Directory.CreateDirectory(b.DataDir);
            b.Save();
            Done.Add(b);
            LastBackupId = id;
            // The new version puts the older ones of its kind out of force; a full backup all of them.
            foreach (var o in earlier.Where(o => o.Active && o.Location == b.Location && (type == "Full" || o.Type == type) && type != "Log" && type != "Incremental"))
            { o.Active = false; o.Save(); }
            Retain(earlier.Where(o => o.Type == type && o.Location == b.Location).Concat(new[] { b }).ToList());
            Messages.Add(string.Format("Backup of {0} ({1}) completed: {2} files, {3} bytes, id {4}.", name, type, files.Count, b.Bytes, id));
            return RcOk;
        }

        static string Group(string src, string file)
        {
            var rel = file.Substring(src.Length + 1);
            return rel.Contains(Path.DirectorySeparatorChar) ? rel.Split(Path.DirectorySeparatorChar)[0] : "PRIMARY";
        }

        /// <summary>The management class a VSSPOLICY binding gives the backup; DEFAULT without one.</summary>
        string BoundClass(Backup b)
        {
            foreach (var p in VssPolicies())
                if (Like(p[0], b.Server) && Like(p[1], b.Object) && Like(p[2], b.Type) && Like(p[3], b.Location)) return p[4];
            return "DEFAULT";
        }

        /// <summary>Applies the class's policy: versions beyond VERSretain and inactive ones older than DAYSretain go.</summary>
        void Retain(List<Backup> versions)
        {
            var p = Policies().FirstOrDefault(x => x[0].Equals(versions.Last().MgmtClass, StringComparison.OrdinalIgnoreCase));
            if (p == null) return;
            int n, days = 0;
            var gone = versions.OrderByDescending(v => v.Date).Skip(int.TryParse(p[1], out n) ? n : int.MaxValue)
                .Concat(versions.Where(v => !v.Active && int.TryParse(p[2], out days) && v.Date < DateTime.Now.AddDays(-days)));
            foreach (var v in gone.Distinct().ToList()) Directory.Delete(v.Dir, true);
        }

        // ---------------------------------------------------------------- restore, delete, mount

        static void CopyTree(string from, string to)
        {
            foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var t = Path.Combine(to, f.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(t));
                File.Copy(f, t, true);
            }
            Directory.CreateDirectory(to);
        }

        int RestoreCmd()
        {
            var rc = CheckPassword();
            if (rc != RcOk || W(1) == null) return rc != RcOk ? rc : Fail(RcSyntax, "Nothing to restore.");
            var typeWord = W(2);
            var type = typeWord == null ? "Full" : TypeOf(typeWord, Kind);
            if (type == null || type == "*") return Fail(RcSyntax, "Unknown backup type: {0}", typeWord);
            var items = W(1).Split(',').Where(s => s.Length > 0).ToList();
            Progress?.Invoke(0, W(1), 0, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                if (Cancel) return Fail(RcCancel, "The operation was cancelled.");
                var name = items[i].Split('(')[0];
                var id = items[i].Contains("(") ? items[i].Split('(')[1].TrimEnd(')') : null;
                if (id != null) Options.Add(new KeyValuePair<string, string>("object", id));
                var b = Pick(name, type);
                if (id != null) Options.RemoveAt(Options.Count - 1);
                if (b == null) { rc = Fail(RcNotFound, "No {0} backup of {1} was found.", type, name); continue; }
                var into = Kind == Workload.Sql ? Opt("into") : Kind == Workload.Exc ? Opt("intodb") : Opt("into");
                var target = Kind == Workload.Fs ? (into ?? Path.Combine(SourceRoot(Server), name)) : Path.Combine(SourceRoot(Server), into ?? name);
                if (into != null && Kind != Workload.Fs && Directory.Exists(target) && !Has("replace") && !(Kind == Workload.Exc && File.Exists(Path.Combine(target, ".recovery"))))
                { rc = Fail(RcExists, "{0} already exists; restore with /REPLACE to overwrite it.", into); continue; }
                if (!Has("verifyonly")) CopyTree(b.DataDir, Opt("relocatedir") ?? target);
                Messages.Add(string.Format("Restore of {0} ({1}, id {2}) into {3} completed.", name, b.Type, b.Id, target));
                Done.Add(b);
                Progress?.Invoke(1, name, i + 1, items.Count);
            }
            Progress?.Invoke(2, W(1), items.Count, items.Count);
            return rc;
        }

        /// <summary>inactivate &lt;objects&gt; [type] / delete backup &lt;objects&gt; [type]; FS names may carry (id).</summary>
        int DeleteCmd(int at, bool inactivate)
        {
            var rc = CheckPassword();
            if (rc != RcOk || W(at) == null) return rc != RcOk ? rc : Fail(RcSyntax, "No backup named.");
            var type = TypeOf(W(at + 1), Kind);
            var done = 0;
            foreach (var item in W(at).Split(','))
            {
                var ids = item.Contains("(") ? item.Split('(')[1].TrimEnd(')') : null;
                foreach (var b in Catalog().Where(b => Matches(b, item.Split('(')[0], type) && (ids == null || b.Id == ids) && (!inactivate || b.Active)))
                {
                    if (inactivate) { b.Active = false; b.Save(); } else Directory.Delete(b.Dir, true);
                    done++;
                }
            }
            if (done == 0) return Fail(RcNotFound, "No backup of {0} matches.", W(at));
            Messages.Add(string.Format("{0} backups {1}.", done, inactivate ? "inactivated" : "deleted"));
            return RcOk;
        }

        /// <summary>mount backup name[(id)]=target,…: the backup's files appear at target; without an id, the newest full-type backup's.</summary>
        int MountCmd()
        {
            var rc = CheckPassword();
            if (rc != RcOk || string.IsNullOrEmpty(W(2))) return rc != RcOk ? rc : Fail(RcSyntax, "Nothing to mount.");
            foreach (var spec in W(2).Split(','))
            {
                var p = spec.Split(new[] { '=' }, 2);
                var name = p[0].Split('(')[0];
                var id = p[0].Contains("(") ? p[0].Split('(')[1].TrimEnd(')') : null;
                var b = Catalog().Where(x => x.Object.Equals(name, StringComparison.OrdinalIgnoreCase) && (id == null ? x.Active && new[] { "Full", "CopyFull", "Copy" }.Contains(x.Type) : x.Id == id)).LastOrDefault();
                if (b == null || p.Length < 2) { rc = Fail(RcNotFound, "No backup of {0} to mount.", name); continue; }
                if (Directory.Exists(p[1]) && Directory.EnumerateFileSystemEntries(p[1]).Any()) { rc = Fail(RcExists, "{0} is not empty.", p[1]); continue; }
                CopyTree(b.DataDir, p[1]);
                b.MountedAs = p[1]; b.Save();
                Messages.Add(string.Format("Backup {0} of {1} mounted as {2}.", b.Id, name, p[1]));
            }
            return rc;
        }

        int UnmountCmd()
        {
            if (string.IsNullOrEmpty(W(2))) return Fail(RcSyntax, "Nothing to unmount.");
            var rc = RcOk;
            foreach (var t in W(2).Split(','))
            {
                var b = Catalog().FirstOrDefault(x => x.MountedAs == t);
                if (b == null) { rc = Fail(RcNotFound, "{0} is not a mounted backup.", t); continue; }
                if (Directory.Exists(t)) Directory.Delete(t, true);
                b.MountedAs = ""; b.Save();
                Messages.Add(string.Format("{0} unmounted.", t));
            }
            return rc;
        }

        int RestoreMailbox()
        {
            var rc = CheckPassword();
            var aliases = Words.Skip(1).SelectMany(w => w.Split(',')).ToList();
            if (rc != RcOk || aliases.Count == 0) return rc != RcOk ? rc : Fail(RcSyntax, "No mailbox named.");
            foreach (var alias in aliases)
            {
                var b = Catalog().Where(x => Directory.Exists(Path.Combine(x.DataDir, "mailboxes", alias)) && (x.Active || Opt("mailboxrestoredate") != null)
                    && (Opt("mailboxrestoredate") == null || x.Date <= DateTime.Parse(Opt("mailboxrestoredate") + " " + (Opt("mailboxrestoretime") ?? "23:59:59")))).LastOrDefault();
                if (b == null) { rc = Fail(RcNotFound, "No backup holds mailbox {0}.", alias); continue; }
                var dest = Opt("mailboxrestoredestination");
                var target = string.IsNullOrEmpty(dest) ? Path.Combine(SourceRoot(b.Server), b.Object, "mailboxes", alias) : dest.Split(',').Last();
                CopyTree(Path.Combine(b.DataDir, "mailboxes", alias), target);
                Messages.Add(string.Format("Mailbox {0} restored from backup {1} into {2}.", alias, b.Id, target));
            }
            return rc;
        }

        /// <summary>Rows: alias, database, server, backup date.</summary>
        int QueryMailboxes()
        {
            foreach (var b in Catalog())
                foreach (var m in Directory.Exists(Path.Combine(b.DataDir, "mailboxes")) ? Directory.GetDirectories(Path.Combine(b.DataDir, "mailboxes")) : new string[0])
                    Rows.Add(new[] { Path.GetFileName(m), b.Object, b.Server, b.Date.ToString("o") });
            return RcOk;
        }

        // ---------------------------------------------------------------- configuration and policies

        XDocument LoadXml()
        {
            return File.Exists(ConfigFile) ? XDocument.Load(ConfigFile) : new XDocument(new XElement("FlashCopy-Manager", new XElement("VSSWRITER", new XElement("VSSPOLICY"))));
        }

        /// <summary>Rows: option name, value (SQL/Exchange: the NAME value lines; FS: the writer's elements).</summary>
        int QueryConfig()
        {
            if (Kind == Workload.Fs)
            {
                var w = LoadXml().Root.Element("VSSWRITER");
                Rows.Add(new[] { "NAME", (string)w.Attribute("NAME") ?? "" });
                foreach (var e in w.Elements().Where(e => !e.HasElements)) Rows.Add(new[] { e.Name.LocalName, e.Value });
            }
            else if (File.Exists(ConfigFile))
            {
                foreach (var l in File.ReadAllLines(ConfigFile))
                {
                    var t = l.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (t.Length > 0 && !t[0].StartsWith("*") && !t[0].StartsWith("#")) Rows.Add(new[] { t[0], t.Length > 1 ? t[1].Trim() : "" });
                }
                foreach (var d in Kind == Workload.Sql ? SqlDefaults() : new string[0][])
                {
                    var r = Rows.FirstOrDefault(x => x[0].Equals(d[0], StringComparison.OrdinalIgnoreCase));
                    if (r == null) Rows.Add(d); else if (r[1] == "") r[1] = d[1];
                }
            }
            else return Fail(RcNotFound, "The configuration file {0} was not found.", ConfigFile);
            foreach (var r in Rows) Messages.Add(r[0] + " " + r[1]);
            return RcOk;
        }

        /// <summary>The SQL client's settings and their defaults; the date, time and number formats follow the UI language.</summary>
        static string[][] SqlDefaults()
        {
            var lang = CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName;
            var nls = new[] { "DEU415", "ESP715", "FRA713", "ITA735", "JPN611", "KOR712", "PTB715", "CHS611", "CHT611" }.FirstOrDefault(x => x.Substring(0, 3).Equals(lang, StringComparison.OrdinalIgnoreCase)) ?? "ENU111";
            return ("BACKUPDestination=TSM BACKUPMethod=Legacy BUFFErs=3 BUFFERSIze=1024 CAPACITYINFOINTerval= CAPACITYINFOLOCation= DATEformat=" + nls[3]
                + " DIFFESTimate=20 FROMSQLserver= LANGuage=" + lang + " LOCALDSMAgentnode= LASTPRUNEDate= LOGFile=tdpsql.log LOGPrune=60 MOUNTWaitfordata=Yes NUMBERformat=" + nls[5]
                + " REMOTEDSMAgentnode= SQLAUTHentication=INTegrated SQLBUFFErs=0 SQLBUFFERSIze=1024 SQLCOMPression=No SQLCHECKSum=No SQLSERVer=" + Environment.MachineName
                + " STRIPes=1 TIMEformat=" + nls[4] + " IMPORTVSSSNAPSHOTSONLYWhenneeded=Yes ALWAYSONNode= USEALWAYSONnode=No VEBACKUPNode=").Split(' ').Select(d => d.Split('=')).ToArray();
        }

        /// <summary>set NAME=VALUE: the option's line is replaced, or added.</summary>
        int SetCmd()
        {
            var p = (W(1) ?? "").Split(new[] { '=' }, 2);
            if (p.Length < 2 || p[0].Length == 0) return Fail(RcSyntax, "set needs NAME=VALUE.");
            if (Kind == Workload.Fs)
            {
                var x = LoadXml();
                var e = x.Root.Element("VSSWRITER").Elements().FirstOrDefault(el => el.Name.LocalName.Equals(p[0], StringComparison.OrdinalIgnoreCase));
                if (e == null) x.Root.Element("VSSWRITER").AddFirst(e = new XElement(p[0]));
                e.Value = p[1];
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
                x.Save(ConfigFile);
                return RcOk;
            }
            var lines = File.Exists(ConfigFile) ? File.ReadAllLines(ConfigFile).ToList() : new List<string>();
            var i = lines.FindIndex(l => l.Trim().Split(' ', '\t')[0].Equals(p[0], StringComparison.OrdinalIgnoreCase));
            if (i < 0) lines.Add(p[0] + " " + p[1]); else lines[i] = lines[i].Trim().Split(' ', '\t')[0] + " " + p[1];
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            File.WriteAllLines(ConfigFile, lines);
            Messages.Add(string.Format("{0} set to {1}.", p[0], p[1]));
            return RcOk;
        }

        static string PolicyFile { get { return Path.Combine(Root, "tsm", "policies.txt"); } }
        public static List<string[]> Policies() { return File.Exists(PolicyFile) ? File.ReadAllLines(PolicyFile).Select(l => l.Split(' ')).Where(t => t.Length == 3).ToList() : new List<string[]>(); }

        /// <summary>create|copy|update|delete policy name …: policies.txt holds name versions days.</summary>
        int PolicyCmd(string verb)
        {
            var all = Policies();
            var name = W(2);
            var p = all.FirstOrDefault(x => x[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            if (name == null) return Fail(RcSyntax, "No policy named.");
            if (verb == "create" ? p != null : p == null) return Fail(verb == "create" ? RcExists : RcNotFound, "Policy {0} {1}.", name, p != null ? "already exists" : "does not exist");
            var newName = verb == "copy" ? W(3) : verb == "update" ? Opt("newname") : null;
            if (newName != null && all.Any(x => x[0].Equals(newName, StringComparison.OrdinalIgnoreCase))) return Fail(RcExists, "Policy {0} already exists.", newName);
            if (verb == "delete") all.Remove(p);
            else if (verb == "copy") { if (newName == null) return Fail(RcSyntax, "No new policy named."); all.Add(p = new[] { newName, p[1], p[2] }); }
            else
            {
                if (verb == "create") all.Add(p = new[] { name, "NOLIMIT", "NOLIMIT" });
                p[0] = newName ?? p[0]; p[1] = Opt("versretain", p[1]); p[2] = Opt("daysretain", p[2]);
            }
            Rows.Add(p);
            Directory.CreateDirectory(Path.GetDirectoryName(PolicyFile));
            File.WriteAllLines(PolicyFile, all.Select(x => string.Join(" ", x)));
            return RcOk;
        }

        int QueryPolicy()
        {
            Rows = Policies().Where(p => Like(W(2) ?? "*", p[0])).ToList();
            foreach (var r in Rows) Messages.Add(string.Join(" ", r));
            return Rows.Count == 0 && W(2) != null && W(2) != "*" ? Fail(RcNotFound, "Policy {0} does not exist.", W(2)) : RcOk;
        }

        /// <summary>VSSPOLICY bindings: server, component, type, destination, class.</summary>
        public List<string[]> VssPolicies()
        {
            if (Kind != Workload.Fs)
                return File.Exists(ConfigFile) ? File.ReadAllLines(ConfigFile).Select(l => l.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(t => t.Length == 6 && t[0].Equals("VSSPOLICY", StringComparison.OrdinalIgnoreCase)).Select(t => t.Skip(1).ToArray()).ToList() : new List<string[]>();
            return LoadXml().Root.Descendants("POLICY").Select(e => new[] { "SERVER", "COMPONENT", "BACKUPTYPE", "BACKUPDESTINATION", "MGMTCLASS" }.Select(a => (string)e.Attribute(a) ?? "").ToArray()).ToList();
        }

        int QueryVssPolicy() { Rows = VssPolicies(); return RcOk; }

        /// <summary>Insert|Update|DELete VSSpolicy [SERVER^COMPONENT^TYPE^DEST^CLASS] [/SEQnumber=n] on the FS writer file.</summary>
        int VssPolicyCmd(string verb)
        {
            var x = LoadXml();
            var list = x.Root.Element("VSSWRITER").Element("VSSPOLICY") ?? new XElement("VSSPOLICY");
            if (list.Parent == null) x.Root.Element("VSSWRITER").Add(list);
            var all = list.Elements("POLICY").ToList();
            int seq;
            var hasSeq = int.TryParse(Opt("seqnumber"), out seq);
            if ((verb != "insert" || hasSeq) && (!hasSeq || seq < 0 || seq >= all.Count && !(verb == "insert" && seq == all.Count)))
                return Fail(RcNotFound, "No VSS policy with sequence number {0}.", Opt("seqnumber"));
            XElement e = null;
            if (verb != "delete")
            {
                var v = (W(2) ?? "").Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries);
                if (v.Length != 5 || !new[] { "FULL", "COPY", "INCREMENTAL", "DIFFERENTIAL", "*" }.Contains(v[2].ToUpperInvariant()))
                    return Fail(RcPolicy, "Invalid VSS policy: {0}", W(2));
                e = new XElement("POLICY", new XAttribute("SERVER", v[0]), new XAttribute("COMPONENT", v[1]), new XAttribute("BACKUPTYPE", v[2]),
                    new XAttribute("BACKUPDESTINATION", v[3]), new XAttribute("MGMTCLASS", v[4]));
            }
            if (verb == "insert" && (!hasSeq || seq == all.Count)) list.Add(e);
            else if (verb == "insert") all[seq].AddBeforeSelf(e);
            else if (verb == "delete") all[seq].Remove();
            else all[seq].ReplaceWith(e);
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            x.Save(ConfigFile);
            return RcOk;
        }
    }
}
