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
        IndividualwithVSSOtherFile,

        // The restore form's and the restore task's names. A mixed (VSS and legacy) choice comes
        // after the plain ones; for a VSS row it turns into the plain choice four below it.
        BackupHomeDir = AllFile,
        All2Dir = AllFile,
        NoRelocate = AllFile,
        AllLogfiletoOneDir = LogFile,
        AlllogFile = LogFile,
        RelocateLocal = LogFile,
        AllfiletoSeLocation = OtherFile,
        AllAll = OtherFile,
        RelocateCopyLocal = OtherFile,
        AllEach = Individual,
        NoRelocateToVss = Individual,
        LegacyOnlyHome = IndividualwithVSSNo,
        MixedModeNoRelocateToVss = IndividualwithVSSNo,
        VSSLegacyAllfiletoOneDir = IndividualwithVSSAllFile,
        MixedModeRelocateVssFilesOnly = IndividualwithVSSAllFile,
        VSSLegacyLogfiletoOneDir = IndividualwithVSSLogFile,
        MixedModeRelocateVssFilesToSubDir = IndividualwithVSSLogFile,
        VSSLegacyAllfiletoSeLocation = IndividualwithVSSOtherFile,
        MixedModeCopyRelocateVssFilesOnly = IndividualwithVSSOtherFile
    }
}
