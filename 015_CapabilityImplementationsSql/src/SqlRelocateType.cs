using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Valmebex.Common;

namespace Capability.Implementations.Sql
{
    /// <summary>
    /// How database files are relocated on restore; the VSS values split Individual further by
    /// which files are moved.
    /// </summary>
    public enum SqlRelocateType
    {
        AllFile,
        LogFile,
        OtherFile,
        Individual,
        IndividualwithVSSNo,
        IndividualwithVSSAllFile,
        IndividualwithVSSLogFile,
        IndividualwithVSSOtherFile
    }
}
