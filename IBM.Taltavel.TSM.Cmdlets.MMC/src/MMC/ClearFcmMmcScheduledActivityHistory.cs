/*
 * Stores retention settings for scheduled-task history via RegistryUtils, then calls XmlUtils to
 * prune that history. Any exception is turned into a non-terminating error, so one failing call
 * does not end the pipeline.
 */
using System;
using System.Management.Automation;
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using Valmebex.Xml;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    [Cmdlet(VerbsCommon.Clear, "FcmMmcScheduledActivityHistory")]
    public class ClearFcmMmcScheduledActivityHistory : MMCBaseCmdlet
    {
        /// <summary>
        /// Retention falls back to 60 days when the parameter is not given.
        /// </summary>
        uint retentionDays = 60;

        [Parameter(Mandatory = false)]
        public SwitchParameter NoAutomaticPruning;

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public uint RetentionDays
        {
            get { return retentionDays; }
            set { retentionDays = value; }
        }



        protected override void ProcessRecord()
        {
            const string cmdletName = "Clear-FcmMmcScheduledActivityHistory";
            try
            {
                base.ProcessRecord();
                RegistryUtils regUtils = new RegistryUtils();
                // Inverts the switch, so pruning stays enabled unless -NoAutomaticPruning is
                // passed.
                regUtils.PruningEnabledScheduledTaskHistory = !NoAutomaticPruning;
                regUtils.DaysToKeepScheduledHistory = (int)RetentionDays;

                XmlUtils xmlUtils = new XmlUtils();
                xmlUtils.PruneScheduledTaskHistory();
            }
            catch (Exception ex)
            {
                // The cmdlet name serves as the error identifier, with category WriteError and no
                // target object.
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }

        }
    }
}
