/*
 * Contract for a provider record: an identity, file names, setup strings per architecture, service
 * and peer lists, and the capabilities and action types it offers. It nests ICapability and
 * IActionType, and each of those carries its own list.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public interface IDpCapabilityProvider
    {
        string Id { get; set; }
        string DisplayName { get; set; }

        string OptionFile { get; set; }
        string ConfigFile { get; set; }
        string LogFile { get; set; }
        string TraceFile { get; set; }
        string ErrorFile { get; set; }

        string SetupX64 { get; set; }
        string SetupX86 { get; set; }
        string SetupIA64 { get; set; }

        List<string> Services { get; set; }
        List<string> PossiblePeers { get; set; }

        List<ICapability> Capabilities { get; set; }
        List<IActionType> ActionTypes { get; set; }
    }
}
