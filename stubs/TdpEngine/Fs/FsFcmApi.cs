// Stand-in for the native half of FsEngine (the file-system snapshot engine, FsFcmApi, its status
// object CStatus and the Module1 functions CapabilityManagerFileSystem calls), over the stand-in
// engine of Core/Engine.cs: volumes are folders fs/<volume>/ under VALMEBEX_HOME.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;
using TdpStandIn;

/// <summary>The native API object; the engine reads slot 0 as its CStatus*.</summary>
internal unsafe struct FsFcmApi
{
    internal CStatus* Status;
    internal IntPtr Session;
}

/// <summary>The native status object: forwards status records to the session's listener.</summary>
internal struct CStatus
{
    internal IntPtr Session;
}

/// <summary>One status record: kind (0 begin, 1 object done, 2 end), object index and total.</summary>
public struct statusData_s
{
    public int kind;
    public int objectIndex;
    public int objectTotal;
}

internal unsafe partial class Module1
{
    /// <summary>The password callback the engine installed.</summary>
    internal static TSMLoginInfoCheck TsmPwdCallback;

    static Session S(FsFcmApi* api) { return api == null ? null : Native.Get(api->Session); }

    internal static FsFcmApi* Construct(FsFcmApi* api)
    {
        api->Session = Native.Open(Workload.Fs);
        api->Status = (CStatus*)@new((ulong)sizeof(CStatus));
        api->Status->Session = api->Session;
        return api;
    }

    internal static void ResetCancel(FsFcmApi* api)
    {
        var s = S(api);
        if (s != null) s.Cancel = false;
    }

    internal static void Destruct(FsFcmApi* api)
    {
        delete(api->Status);
        api->Status = null;
        Native.Close(ref api->Session);
    }

    internal static int ReportStatus(CStatus* status, statusData_s data)
    {
        var s = Native.Get(status->Session);
        if (s == null || s.Progress == null) return 0;
        s.Progress(data.kind, null, data.objectIndex, data.objectTotal);
        return 0;
    }

    internal static int SetArgs(FsFcmApi* api, int argc, IntPtr* argv) { return api == null ? Session.RcNotInit : Native.SetArgs(api->Session, argc, argv); }

    internal static void SetCallbacks(FsFcmApi* api, CommonTaskStatus status)
    {
        var s = S(api);
        if (s != null)
            s.Progress = status == null ? null : (Action<int, string, int, int>)((kind, name, index, total) => status(new CommonTaskStatusDetails
            {
                Type = kind == 0 ? CommonStatusType.beginStatus : kind == 1 ? CommonStatusType.progressStatus : CommonStatusType.endStatus,
                ObjectName = name, ObjectIndex = (uint)index, ObjectTotal = (uint)total,
            }));
    }

    internal static void Cancel(FsFcmApi* api)
    {
        var s = S(api);
        if (s != null) s.Cancel = true;
    }

    internal static int PruneLog(string logFile, int days, List<string> messages) { return Native.PruneLog(logFile, days, messages); }

    internal static int ProcessCommand(FsFcmApi* api) { return api == null ? Session.RcNotInit : Native.Run(api->Session); }

    internal static List<string> GetMessages(FsFcmApi* api) { return api == null ? new List<string>() : Native.Messages(api->Session); }

    static string GB(long bytes) { return (bytes / 1073741824.0).ToString("0.######", CultureInfo.InvariantCulture); }

    internal static int HandleQueryComponentResult(FsFcmApi* api, List<IFsComponent> components)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        components.Clear();
        foreach (var r in s.Rows)
        {
            components.Add(new FsComponent
            {
                VolumeName = r[0], VolumeSizeUsed = GB(long.Parse(r[1]) + long.Parse(r[2])), VolumeSize = GB(long.Parse(r[1]) + long.Parse(r[2])),
                VolumeGUID = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(r[4]))).ToString(), ServerName = Environment.MachineName,
            });
        }
        return 0;
    }

    internal static int HandleQueryBackupResult(FsFcmApi* api, List<IFsBackup> backups)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        foreach (var b in s.Backups)
            backups.Add(new FsBackup
            {
                VolumeName = b.Object, ObjectName = b.Id, BackupDate = b.Date, BackupSize = GB(b.Bytes), BackupLocation = b.Location == "TSM" ? "Srv" : b.Location, BackupState = b.Active ? "Active" : "Inactive",
                MgmtClass = b.MgmtClass, MountedAs = b.MountedAs, ServerName = b.Server, Restorable = true, InstantRestorable = b.Location == "TSM" ? "No" : "Yes",
                CompressionStatus = "No", EncryptionStatus = "No", DeduplicationStatus = "No",
            });
        return 0;
    }

    internal static int HandleManagedCapacityResult(FsFcmApi* api, ICommonManagedCapacity capacity, bool detailed)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        capacity.Total = (ulong)s.Backups.Sum(b => b.Bytes);
        if (detailed)
            foreach (var g in s.Backups.GroupBy(b => b.Object)) capacity.ManagedCapacity.Add(new CommonManagedCapacityItem { Name = g.Key, Bytes = (ulong)g.Sum(b => b.Bytes) });
        return 0;
    }

    internal static int HandleQueryConfigResult(FsFcmApi* api, IFsConfigFile config)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        Func<string, string> v = n => s.Rows.Where(r => r[0].Equals(n, StringComparison.OrdinalIgnoreCase)).Select(r => r[1] == "" ? null : r[1]).FirstOrDefault();
        config.Name = v("NAME");
        config.BackupDestination = v("BACKUPDESTination"); config.CapacityInfoInterval = v("CAPACITYINFOINTerval"); config.CapacityInfoLocation = v("CAPACITYINFOLOCation");
        config.LastPruneDate = v("LASTPRUNEDate"); config.DateFormat = v("DATEformat"); config.Language = v("LANGuage"); config.LocalDsmAgentNode = v("LOCALDSMAgentnode");
        config.LogFile = v("LOGFile"); config.LogPrune = v("LOGPrune"); config.NumberFormat = v("NUMBERformat"); config.PostSnapshotCmd = v("POSTSNapshotcmd");
        config.PreSnapshotCmd = v("PRESNapshotcmd"); config.RemoteDsmAgentNode = v("REMOTEDSMAgentnode"); config.TimeFormat = v("TIMEformat"); config.JITEnabled = v("IMPORTVSSSNAPSHOTSONLYWhenneeded");
        config.VssPolicyList = s.VssPolicies().Select(p => (ITsmFcmVssBindingInfo)new TsmFcmVssBindingInfo { Server = p[0], Component = p[1], BackupType = p[2], BackupDestination = p[3], Policy = p[4] }).ToList();
        return 0;
    }

    internal static int HandleConnectionResult(FsFcmApi* api, ITsmConnectionInfo info)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        var r = s.Connection();
        info.Nodename = r[0]; info.ServerNetworkHostName = r[1]; info.TsmApiVersion = info.ServerVersion = r[2]; info.ServerName = r[3]; info.ServerType = r[4];
        info.CompressionMode = r[5]; info.TsmApiConfigFile = r[6]; info.DomainName = info.ActivePolicySet = "STANDARD"; info.DefaultMgmtClass = "DEFAULT";
        return 0;
    }

    internal static int HandleVssPolicyResult(FsFcmApi* api, List<ITsmFcmVssBindingPolicy> policies)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        policies.AddRange(s.Rows.Select((p, i) => (ITsmFcmVssBindingPolicy)new TsmFcmVssBindingPolicy
        {
            Server = p[0], Component = p[1], BackupType = p[2], BackupDestination = p[3], Policy = p[4], SequenceNumber = i.ToString(),
        }));
        return 0;
    }

    internal static void FillNewPolicy(FsFcmApi* api, ITsmFcmPolicyInfo policy)
    {
        var r = S(api)?.Rows.LastOrDefault();
        if (r != null) { policy.PolicyName = r[0]; policy.PolicyVersions = r[1]; policy.PolicyDays = r[2]; }
    }

    internal static int FillPolicies(FsFcmApi* api, List<ITsmFcmPolicyInfo> policies)
    {
        var s = S(api);
        if (s == null) return Session.RcNotInit;
        policies.AddRange(s.Rows.Select(r => (ITsmFcmPolicyInfo)new TsmFcmPolicyInfo { PolicyName = r[0], PolicyVersions = r[1], PolicyDays = r[2] }));
        return 0;
    }
}
