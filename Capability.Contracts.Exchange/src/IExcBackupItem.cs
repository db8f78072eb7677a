/*
 * One database row from GetAllExcDbInfo; every field, including the GUID and logging setting, is
 * text.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcBackupItem
    {
        string DbName { get; set; }
        string Status { get; set; }
        string Replica { get; set; }
        string CircularLogging { get; set; }
        string Recovery { get; set; }
        string Guid { get; set; }
    }
}
