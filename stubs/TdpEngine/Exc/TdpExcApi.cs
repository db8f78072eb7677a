// Stand-in for the native half of DpExcEngine (the Exchange backup engine TdpExcApi, with the
// Exchange server it reaches, and the native heap), over the stand-in engine of Core/Engine.cs:
// Exchange servers are folders exchange/<server>/<database>/ under VALMEBEX_HOME, mailboxes are
// <database>/mailboxes/<alias>/; a database holding a file ".recovery" is the recovery database,
// one holding ".dismounted" is dismounted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using TdpStandIn;

internal unsafe struct TdpExcApi
{
    /// <summary>The password callback the engine installed.</summary>
    internal static long m_TsmPwdCallbackAddress;

    internal IntPtr Session;

    Session S { get { return Native.Get(Session); } }

    internal static TdpExcApi* Construct(TdpExcApi* api)
    {
        api->Session = Native.Open(Workload.Exc);
        return api;
    }

    internal void Destruct() { Native.Close(ref Session); }

    internal int SetArgs(int argc, IntPtr* argv) { return Native.SetArgs(Session, argc, argv); }

    internal void SetCallbacks(CommonTaskStatus status)
    {
        var s = S;
        if (s != null)
            s.Progress = status == null ? null : (Action<int, string, int, int>)((kind, name, index, total) => status(new CommonTaskStatusDetails
            {
                Type = kind == 0 ? CommonStatusType.beginStatus : kind == 1 ? CommonStatusType.progressStatus : CommonStatusType.endStatus,
                ObjectName = name, ObjectIndex = (uint)index, ObjectTotal = (uint)total,
            }));
    }

    internal void Cancel()
    {
        var s = S;
        if (s != null) s.Cancel = true;
    }

    internal int ProcessCommand() { return Native.Run(Session); }
    internal int MountBackup() { return Native.Run(Session); }
    internal int MountBackup_Remote() { return Native.Run(Session); }
    internal int UnmountBackup() { return Native.Run(Session); }
    internal int UnmountBackup_Remote() { return Native.Run(Session); }
    internal List<string> GetMessages() { return Native.Messages(Session); }

    internal static int PruneLog(string logFile, int days, List<string> messages) { return Native.PruneLog(logFile, days, messages); }

    /// <summary>A cfg option belongs to a property when its upper-case stem starts the property's name.</summary>
    static bool Names(string option, string property)
    {
        var stem = option.TrimEnd("abcdefghijklmnopqrstuvwxyz".ToCharArray());
        return option.Equals(property, StringComparison.OrdinalIgnoreCase) || stem.Length > 3 && property.StartsWith(stem, StringComparison.OrdinalIgnoreCase);
    }

    internal int HandleQueryTdpResult(IExcConfigFile cfg)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        foreach (var p in typeof(IExcConfigFile).GetProperties().Where(p => p.PropertyType == typeof(string)))
        {
            var r = s.Rows.FirstOrDefault(x => Names(x[0], p.Name));
            if (r != null) p.SetValue(cfg, r[1]);
        }
        return 0;
    }

    internal int SetTdpConfig(IExcConfigFile cfg)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        var lines = File.Exists(s.ConfigFile) ? File.ReadAllLines(s.ConfigFile).ToList() : new List<string>();
        foreach (var p in typeof(IExcConfigFile).GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(cfg) != null))
        {
            var i = lines.FindIndex(l => l.Trim().Length > 0 && Names(l.Trim().Split(' ', '\t')[0], p.Name));
            var line = (i < 0 ? p.Name.ToUpperInvariant() : lines[i].Trim().Split(' ', '\t')[0]) + " " + p.GetValue(cfg);
            if (i < 0) lines.Add(line); else lines[i] = line;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(s.ConfigFile));
        File.WriteAllLines(s.ConfigFile, lines);
        return 0;
    }

    internal int HandleQueryExchangeResult(List<IExcBackupItem> items)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        foreach (var r in s.Rows)
            items.Add(new ExcBackupItem
            {
                DbName = r[0], Status = File.Exists(Path.Combine(r[4], ".dismounted")) ? "Dismounted" : "Mounted", Replica = "No", CircularLogging = "No",
                Recovery = File.Exists(Path.Combine(r[4], ".recovery")) ? "True" : "False", Guid = Guid.NewGuid().ToString(),
            });
        return 0;
    }

    internal int HandleQueryTsmResult(List<IExcRestoreItem> items)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        foreach (var b in s.Backups)
            items.Add(new ExcRestoreItem
            {
                Name = b.Object, DatabaseName = b.Object, Server = b.Server, Type = b.Type.ToUpperInvariant(), BackupMethod = b.Method, BackupLocation = b.Location,
                Date = b.Date, BackupDate = b.Date.ToString(), Size = b.Bytes.ToString(), IsActive = b.Active ? "Active" : "Inactive", ManagementClass = b.MgmtClass,
                ObjectName = b.Id, MountedAs = b.MountedAs, CompressionStatus = "No", EncryptionStatus = "No", DeduplicationStatus = "No", IRSupportedStatus = "No",
                BackupObjectNameSize = new List<Tuple<string, ulong>> { Tuple.Create(b.Object, (ulong)TdpStandIn.Session.Size(b.DataDir, f => !TdpStandIn.Session.IsLog(f))), Tuple.Create("Logs", (ulong)TdpStandIn.Session.Size(b.DataDir, TdpStandIn.Session.IsLog)) },
            });
        return 0;
    }

    internal int HandleManagedCapacityResult(ICommonManagedCapacity capacity)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        capacity.Total = (ulong)s.Backups.Sum(b => b.Bytes);
        if (s.Has("detailed"))
            foreach (var g in s.Backups.GroupBy(b => b.Object)) capacity.ManagedCapacity.Add(new CommonManagedCapacityItem { Name = g.Key, Bytes = (ulong)g.Sum(b => b.Bytes) });
        return 0;
    }

    internal int HandleConnectionResult(ITsmConnectionInfo info)
    {
        var s = S;
        if (s == null || s.Rows.Count == 0) return TdpStandIn.Session.RcNotInit;
        var r = s.Rows[0];
        info.Nodename = r[0]; info.ServerNetworkHostName = r[1]; info.TsmApiVersion = info.ServerVersion = r[2]; info.ServerName = r[3]; info.ServerType = r[4];
        info.CompressionMode = r[5]; info.TsmApiConfigFile = r[6]; info.DomainName = info.ActivePolicySet = "STANDARD"; info.DefaultMgmtClass = "DEFAULT";
        return 0;
    }

    /// <summary>Policies the last policy command listed, created or copied.</summary>
    internal int HandlePolicyResult(List<ITsmFcmPolicyInfo> policies)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        policies.AddRange(s.Rows.Select(r => (ITsmFcmPolicyInfo)new TsmFcmPolicyInfo { PolicyName = r[0], PolicyVersions = r[1], PolicyDays = r[2] }));
        return 0;
    }

    internal int HandleMailboxHistoryResult(List<IExcMailBoxInfoItem> items)
    {
        var s = S;
        if (s == null) return TdpStandIn.Session.RcNotInit;
        items.AddRange(s.Rows.Select(r => (IExcMailBoxInfoItem)new ExcMailBoxInfoItem
        {
            mailboxAlias = r[0], mailboxDisplayName = r[0], databaseName = r[1], serverName = r[2], historyTimestamp = r[3],
        }));
        return 0;
    }

    // ------------------------------------------------ the Exchange server the engine reaches

    /// <summary>The folder of a database of this server, or of the recovery database when name is null.</summary>
    internal string Database(string name)
    {
        var root = S.SourceRoot(S.Server);
        if (name != null) return Path.Combine(root, name);
        return Directory.Exists(root) ? Directory.GetDirectories(root).FirstOrDefault(d => File.Exists(Path.Combine(d, ".recovery"))) : null;
    }

    /// <summary>Marks a database as the recovery database, or drops that mark (and, asked to, its files).</summary>
    internal void SetRecovery(string name, bool recovery, bool deleteFiles)
    {
        var d = Database(name);
        if (d == null || !Directory.Exists(d)) return;
        if (recovery) File.WriteAllText(Path.Combine(d, ".recovery"), "");
        else if (deleteFiles) Directory.Delete(d, true);
        else File.Delete(Path.Combine(d, ".recovery"));
    }

    internal void Mount(string name, bool mount)
    {
        var marker = Path.Combine(Database(name), ".dismounted");
        if (mount) File.Delete(marker); else File.WriteAllText(marker, "");
    }

    /// <summary>Mailboxes of one database, or of every database (database, alias).</summary>
    internal List<Tuple<string, string>> Mailboxes(string database)
    {
        var root = S.SourceRoot(S.Server);
        return (database != null ? new[] { Path.Combine(root, database) } : Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0])
            .Where(d => Directory.Exists(Path.Combine(d, "mailboxes")))
            .SelectMany(d => Directory.GetDirectories(Path.Combine(d, "mailboxes")).Select(m => Tuple.Create(Path.GetFileName(d), Path.GetFileName(m)))).ToList();
    }

    /// <summary>Copies a recovery database mailbox into a folder of another mailbox; returns the folder name.</summary>
    internal string CopyMailbox(string source, string target)
    {
        var rdb = Database(null);
        var from = rdb == null ? null : Path.Combine(rdb, "mailboxes", source);
        var rdbName = rdb == null ? null : Path.GetFileName(rdb);
        var to = Mailboxes(null).FirstOrDefault(m => m.Item2.Equals(target, StringComparison.OrdinalIgnoreCase) && m.Item1 != rdbName);
        if (from == null || !Directory.Exists(from) || to == null) return null;
        var folder = "Recovered Data - " + source + " - " + DateTime.Now.ToString("yyyyMMddHHmmss");
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var t = Path.Combine(Database(to.Item1), "mailboxes", target, folder, f.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(t));
            File.Copy(f, t, true);
        }
        return folder;
    }

    internal string ServerName { get { return S.Server; } }
}

namespace DpExcEngine
{
    /// <summary>The native heap of the engine's C++ runtime.</summary>
    internal static unsafe class NativeHeap
    {
        internal static void* New(ulong size) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)size); }

        internal static void Delete(void* p) { if (p != null) Marshal.FreeHGlobal((IntPtr)p); }
    }
}
