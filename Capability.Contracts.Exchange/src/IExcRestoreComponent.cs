/*
 * One component to restore, with its own options; a list of these travels in
 * IExcContext.RestoreComponents. The flags are bools, while Recover, StopServicesOnIr and
 * BackupType are kept as text.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcRestoreComponent
    {
        string Component { get; set; }
        string BackupDestination { get; set; }
        bool EraseExistingLogs { get; set; }
        string ExcServer { get; set; }
        string FromExcServer { get; set; }
        bool InstantRestore_NO { get; set; }
        string IntoDB { get; set; }
        bool MountDatabases { get; set; }
        string Object { get; set; }
        string Recover { get; set; }
        string BackupType { get; set; }
        string StopServicesOnIr { get; set; }
        string BackupMethod { get; set; }
    }
}
