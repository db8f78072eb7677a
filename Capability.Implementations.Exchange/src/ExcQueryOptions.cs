/*
 * Holds query settings as a mutable set of properties behind IExcQueryOptions; a new instance
 * starts with both flags false and every string option empty.
 */
using Capability.Contracts.Exchange;
namespace Capability.Implementations.Exchange
{
    public class ExcQueryOptions : IExcQueryOptions
    {
        public bool Active { get; set; }
        public bool All { get; set; }
        public string ConfigFile { get; set; }
        public string FromExcServer { get; set; }
        public string LogFile { get; set; }
        public string LogPrune { get; set; }
        public string NodeName { get; set; }
        public string TSMOptFile { get; set; }
        public string TSMPassword { get; set; }

        /// <summary>
        /// Each string is set to an empty string rather than left null, so reading an option that
        /// was never assigned yields an empty string and not null.
        /// </summary>
        public ExcQueryOptions()
        {
            this.Active = false;
            this.All = false;
            this.ConfigFile = "";
            this.FromExcServer = "";
            this.LogFile = "";
            this.LogPrune = "";
            this.NodeName = "";
            this.TSMOptFile = "";
            this.TSMPassword = "";
        }
    }
}
