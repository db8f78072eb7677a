using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;

namespace Capability.Contracts.Mmc
{
    /// <summary>
    /// The MMC manager as the console calls it: a null computer list and credential mean the local
    /// computer.
    /// </summary>
    public interface ICapabilityManagerMmc
    {
        Action<object> TraceMMC { get; set; }

        Task<IFcmMmcComputerInformation> GetFcmMmcComputerInformationAsync(List<string> computerNames, PSCredential credential);
    }
}
