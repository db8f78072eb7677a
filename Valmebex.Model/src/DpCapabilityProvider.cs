/*
 * Settable implementation of IDpCapabilityProvider in which every member is an auto-property, so
 * no value is checked or given a default.
 */
using System.Collections.Generic;

namespace Valmebex.Model
{
    public class DpCapabilityProvider : IDpCapabilityProvider
    {
        #region IDpCapabilityProvider Members

        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string OptionFile { get; set; }
        public string ConfigFile { get; set; }
        public string LogFile { get; set; }
        public string TraceFile { get; set; }
        public string ErrorFile { get; set; }
        /// <summary>
        /// Three setup strings are kept, one per processor architecture, and nothing here chooses
        /// among them.
        /// </summary>
        public string SetupX64 { get; set; }
        public string SetupX86 { get; set; }
        public string SetupIA64 { get; set; }
        /// <summary>
        /// None of the four lists is created here, so each is null until assigned and must be
        /// checked before iterating.
        /// </summary>
        public List<string> Services { get; set; }
        public List<string> PossiblePeers { get; set; }
        public List<ICapability> Capabilities { get; set; }
        public List<IActionType> ActionTypes { get; set; }

        #endregion
    }
}
