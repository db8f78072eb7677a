using Capability.Contracts.Common;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// Kinds of status object the SQL cmdlets tell apart by Type: the engine reports each file it
    /// works on as a progress status.
    /// </summary>
    internal static class StatusDetailsObjectType
    {
        public const CommonStatusType TSO_File = CommonStatusType.progressStatus;
    }
}
