// Stand-in for the native half of DpSqlEngine (the SQL backup engine, TdpSqlApi, and the Module1
// functions CapabilityManagerSql calls), over the stand-in engine of Core/Engine.cs: SQL instances
// are folders sql/<instance>/<database>/ under VALMEBEX_HOME.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using TdpStandIn;

/// <summary>The native API object: slot 0 status, slot 1 the session handle.</summary>
internal struct TdpSqlApi
{
    internal IntPtr Status;
    internal IntPtr Session;
}

internal enum backupNode_s { backupNodeDp_s, backupNodeNetP_s, backupNodeMix_s }

internal unsafe partial class Module1
{
    static Session S(TdpSqlApi* api) { return api == null ? null : Native.Get(api->Session); }
    static string MB(long bytes) { return (bytes / 1048576.0).ToString("F2", CultureInfo.InvariantCulture); }

    internal static unsafe TdpSqlApi* Construct(TdpSqlApi* api)
    {
        api->Status = IntPtr.Zero;
        api->Session = Native.Open(Workload.Sql);
        return api;
    }

    internal static unsafe void Destruct(TdpSqlApi* api) { Native.Close(ref api->Session); }

    internal static unsafe int SetArgs(TdpSqlApi* api, int argc, IntPtr* argv) { return api == null ? Session.RcNotInit : Native.SetArgs(api->Session, argc, argv); }

    internal static unsafe void SetCallbacks(TdpSqlApi* api, CommonTaskStatus status, TSMLoginInfoCheck password, InterativeWithEngine interactive)
    {
        var s = S(api);
        if (s == null) return;
        s.Progress = status == null ? null : (Action<int, string, int, int>)((kind, name, index, total) => status(new CommonTaskStatusDetails
        {
            Type = kind == 0 ? CommonStatusType.beginStatus : kind == 1 ? CommonStatusType.progressStatus : CommonStatusType.endStatus,
            ObjectName = name, ObjectIndex = (uint)index, ObjectTotal = (uint)total,
        }));
        s.Interactive = interactive == null ? null : (Func<string, string>)(m => { var r = ""; interactive(m, ref r); return r; });
    }

    internal static unsafe void Cancel(TdpSqlApi* api)
    {
        var s = S(api);
        if (s != null) s.Cancel = true;
    }

    internal static unsafe int ProcessCommand(TdpSqlApi* api) { return api == null ? Session.RcNotInit : Native.Run(api->Session); }

    internal static unsafe List<string> GetMessages(TdpSqlApi* api) { return api == null ? new List<string>() : Native.Messages(api->Session); }

    internal static unsafe int PruneLog(string logFile, int days, List<string> messages) { return Native.PruneLog(logFile, days, messages); }

    internal static unsafe int HandleQuerySqlResult(TdpSqlApi* api, List<ISqlBackupItem> items)
    {
        var rc = ProcessCommand(api);
        foreach (var r in rc == 0 ? S(api).Rows : new List<string[]>())
        {
            items.Add(new SqlBackupItem
            {
                DbName = r[0], SpaceAllocated = MB(long.Parse(r[1])), SpaceUsed = MB(long.Parse(r[1])), LogAllocated = MB(long.Parse(r[2])), LogUsed = MB(long.Parse(r[2])),
                SpaceUsedInMB = MB(long.Parse(r[1])), LogUsedInMB = MB(long.Parse(r[2])), SqlDatabaseStatus = "Online", SqlDatabaseOptions = "",
                DbIsSystemDatabase = new[] { "master", "model", "msdb", "tempdb" }.Contains(r[0].ToLowerInvariant()),
            });
        }
        return rc;
    }

    internal static unsafe int HandleQueryFileGroupResult(TdpSqlApi* api, List<ISqlBackupItemGroupFile> items)
    {
        var rc = ProcessCommand(api);
        foreach (var r in rc == 0 ? S(api).Rows : new List<string[]>())
            foreach (var f in Directory.GetFiles(r[4], "*", SearchOption.AllDirectories))
            {
                var rel = f.Substring(r[4].Length + 1);
                var group = f.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase) ? "" : rel.Contains(Path.DirectorySeparatorChar) ? rel.Split(Path.DirectorySeparatorChar)[0] : "PRIMARY";
                items.Add(new SqlBackupItemGroupFile
                {
                    DbName = r[0], GroupName = group, LogicalName = Path.GetFileNameWithoutExtension(f), PhysicalName = f,
                    SpaceUsedInMB = MB(new FileInfo(f).Length), FileIsPrimary = group == "PRIMARY", FileAllowBackup = true,
                });
            }
        return rc;
    }

    internal static unsafe backupNode_s GetBackupNode(TdpSqlApi* api)
    {
        var n = (S(api)?.Opt("querynode") ?? "DP").ToUpperInvariant();
        return n == "ALWAYSON" ? backupNode_s.backupNodeNetP_s : n == "BOTH" ? backupNode_s.backupNodeMix_s : backupNode_s.backupNodeDp_s;
    }

    /// <summary>Runs "query tsm" once; the AlwaysOn node holds no backups here.</summary>
    internal static unsafe int HandleQueryTsmResult(TdpSqlApi* api, List<ISqlRestoreItem> items, bool fileInfo, bool fileInfoMountWait, bool dateFilter, DateTime? from, DateTime? to, backupNode_s node)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        if (node == backupNode_s.backupNodeNetP_s) return 0;
        var rc = s.Run();
        if (rc != 0) return rc;
        var found = s.Backups.Where(b => !dateFilter || (from == null || b.Date >= from) && (to == null || b.Date <= to)).ToList();
        if (Session.TypeOf(s.Words.ElementAtOrDefault(3), Workload.Sql) == "Types")
        {
            foreach (var g in found.GroupBy(b => b.Server + "\\" + b.Object))
            {
                Func<string, bool, int> n = (t, a) => g.Count(b => b.Type == t && b.Active == a);
                items.Add(new SqlRestoreItem
                {
                    Id = Guid.NewGuid(), Name = g.First().Object, SqlServerName = g.First().Server, State = "", BackupSizeKBMB = "",
                    ActiveFullBackupCount = n("Full", true), InactiveFullBackupCount = n("Full", false), ActiveCopyFullBackupCount = n("CopyFull", true), InactiveCopyFullBackupCount = n("CopyFull", false),
                    ActiveDiffBackupCount = n("Diff", true), InactiveDiffBackupCount = n("Diff", false), ActiveLogBackupCount = n("Log", true), InactiveLogBackupCount = n("Log", false),
                    ActiveGroupBackupCount = n("Group", true), InactiveGroupBackupCount = n("Group", false), ActiveFileBackupCount = n("File", true), InactiveFileBackupCount = n("File", false),
                    ActiveSetBackupCount = n("Set", true), InactiveSetBackupCount = n("Set", false),
                });
            }
            return 0;
        }
        foreach (var b in found)
        {
            TDPBackupLocation loc; TDPBackupMethod method; TDPBackupType type;
            var files = Directory.GetFiles(b.DataDir, "*", SearchOption.AllDirectories);
            long log = files.Where(f => f.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase)).Sum(f => new FileInfo(f).Length);
            var item = new SqlRestoreItem
            {
                Id = Guid.NewGuid(), Name = b.Object, SqlServerName = b.Server, ObjectId = b.Id, MgmtClass = b.MgmtClass, State = b.Active ? "Active" : "Inactive",
                Backuplocation = Enum.TryParse(b.Location, true, out loc) ? loc : TDPBackupLocation.INVALID, BackuplocationUI = b.Location,
                BackupMethod = Enum.TryParse(b.Method, true, out method) ? method : TDPBackupMethod.INVALID, BackupMethodUI = b.Method,
                BackupType = Enum.TryParse(b.Type, true, out type) ? type : TDPBackupType.NumTypes, BackupTypeUI = b.Type,
                Date = b.Date, Time = b.Date, BackupDate = b.Date.ToString(CultureInfo.CurrentCulture), BackupSize = b.Bytes.ToString(),
                BackupSizeKBMB = b.Bytes < 1048576 ? (b.Bytes / 1024.0).ToString("F2", CultureInfo.InvariantCulture) + " KB" : MB(b.Bytes) + " MB",
                DataSpaceAllocated = MB(b.Bytes - log), DataSpaceUsed = MB(b.Bytes - log), LogSpaceAllocated = MB(log), LogSpaceUsed = MB(log),
                DataSpaceAllocatedByte = (b.Bytes - log).ToString(), DataSpaceUsedByte = (b.Bytes - log).ToString(), LogSpaceAllocatedByte = log.ToString(), LogSpaceUsedByte = log.ToString(),
                MountedAs = b.MountedAs, Stripes = "1", CompressionStatus = "No", EncryptionStatus = "No", DeduplicationStatus = "No", SqlCompressionStatus = "No", SqlChecksumStatus = "No",
            };
            if (fileInfo)
            {
                item.BackupFileLoc = files.Select(f => new SqlFileLoc
                {
                    ParentId = item.Id, LogicName = Path.GetFileNameWithoutExtension(f), PhysicalName = Path.GetFileName(f), PhysicalPath = Path.GetDirectoryName(Path.Combine(s.SourceRoot(b.Server), b.Object, f.Substring(b.DataDir.Length + 1))),
                    filetype = f.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase) ? SqlFileType.LogFile : SqlFileType.DataFile, FileSpaceUsedByte = new FileInfo(f).Length.ToString(),
                    GroupLogicName = f.Substring(b.DataDir.Length + 1).Contains(Path.DirectorySeparatorChar) ? f.Substring(b.DataDir.Length + 1).Split(Path.DirectorySeparatorChar)[0] : "PRIMARY",
                }).ToList();
                item.BackupGroupInfo = item.BackupFileLoc.Where(f => f.filetype == SqlFileType.DataFile).GroupBy(f => f.GroupLogicName)
                    .Select(g => new SqlGroupInfo { ParentId = item.Id, GroupLogicName = g.Key, bGroupIsPrimary = g.Key == "PRIMARY", SpaceUsedByte = g.Sum(f => long.Parse(f.FileSpaceUsedByte)).ToString() }).ToList();
            }
            items.Add(item);
        }
        return 0;
    }

    internal static unsafe int HandleQueryTdpResult(TdpSqlApi* api, List<ISqlCfgItem> items)
    {
        var rc = ProcessCommand(api);
        foreach (var r in rc == 0 ? S(api).Rows : new List<string[]>()) items.Add(new SqlCfgItem { ConfigName = r[0], ConfigValue = r[1] });
        return rc;
    }

    internal static unsafe int HandleManagedCapacityResult(TdpSqlApi* api, ICommonManagedCapacity capacity)
    {
        var rc = ProcessCommand(api);
        if (rc != 0) return rc;
        var s = S(api);
        capacity.Total = (ulong)s.Backups.Sum(b => b.Bytes);
        if (s.Has("detailed"))
            foreach (var g in s.Backups.GroupBy(b => b.Object)) capacity.ManagedCapacity.Add(new CommonManagedCapacityItem { Name = g.Key, Bytes = (ulong)g.Sum(b => b.Bytes) });
        return 0;
    }

    internal static unsafe void FillNewPolicy(TdpSqlApi* api, ITsmFcmPolicyInfo policy)
    {
        var r = S(api)?.Rows.LastOrDefault();
        if (r != null) { policy.PolicyName = r[0]; policy.PolicyVersions = r[1]; policy.PolicyDays = r[2]; }
    }

    internal static unsafe int FillPolicies(TdpSqlApi* api, List<ITsmFcmPolicyInfo> policies)
    {
        var rc = ProcessCommand(api);
        foreach (var r in rc == 0 ? S(api).Rows : new List<string[]>()) policies.Add(new TsmFcmPolicyInfo { PolicyName = r[0], PolicyVersions = r[1], PolicyDays = r[2] });
        return rc;
    }

    internal static unsafe int HandleSqlInformationResult(TdpSqlApi* api, ISqlContext context, ISqlInformation info)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        info.SqlServerName = s.Server;
        info.SqlProductTitle = "SQL Server";
        info.SqlServerVersionMajor = info.SqlServerVersionMinor = info.SqlServerVersionBuild = "0";
        info.SqlIsClustered = "No";
        info.SqlVSSWriterName = "SqlServerWriter";
        info.SqlVSSWriterStatus = "Online";
        info.SqlVSSSelectedComponent = string.Join(",", s.Sources("*"));
        info.LocalDSMAgentNode = s.CfgValue("localdsmagentnode") ?? "";
        info.RemoteDSMAgentNode = s.CfgValue("remotedsmagentnode") ?? "";
        return 0;
    }

    internal static unsafe int HandleConnectionResult(TdpSqlApi* api, ITsmConnectionInfo info)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        Fill(s.Connection(), info);
        return 0;
    }

    internal static void Fill(string[] r, ITsmConnectionInfo info)
    {
        info.Nodename = r[0]; info.ServerNetworkHostName = r[1]; info.TsmApiVersion = info.ServerVersion = r[2]; info.ServerName = r[3]; info.ServerType = r[4];
        info.CompressionMode = r[5]; info.TsmApiConfigFile = r[6]; info.DomainName = info.ActivePolicySet = "STANDARD"; info.DefaultMgmtClass = "DEFAULT";
    }

    internal static unsafe string GetLastBackupId(TdpSqlApi* api) { return S(api)?.LastBackupId ?? ""; }

    internal static unsafe void CopyTsmFileElem(TsmFileElem* target, TsmFileElem* source) { Buffer.MemoryCopy(source, target, sizeof(TsmFileElem), sizeof(TsmFileElem)); }
}
