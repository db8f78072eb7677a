/*
 * Records retention settings for managed-capacity history through RegistryUtils, then calls
 * XmlUtils.PruneManagedCapacityHistory. Any exception is caught and reported as a non-terminating
 * PowerShell error instead of stopping the pipeline.
 */
using System;
using System.Management.Automation;
using Valmebex.Diagnostics.Tracing;
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using Valmebex.Xml;
using Valmebex.Common;
using Valmebex.Resources.Messages;

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    [Cmdlet(VerbsCommon.Clear, "FcmMmcManagedCapacityHistory")]
    public class ClearFcmMmcManagedCapacityHistory : MMCBaseCmdlet
    {
        
        /// <summary>
        /// When -RetentionDays is omitted, retention defaults to 60 days.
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
            const string cmdletName = "Clear-FcmMmcManagedCapacityHistory";
            try
            {
                base.ProcessRecord();
                RegistryUtils regUtils = new RegistryUtils();
                // The switch is inverted: leaving out -NoAutomaticPruning stores true, and
                // supplying it stores false.
                regUtils.PruningEnabledManagedCapacityHistory = !NoAutomaticPruning;
                // The uint is cast to int. Under the default unchecked conversion, a value above
                // 2147483647 would wrap to a negative number.
                regUtils.DaysToKeepManagedCapacityHistory = (int)RetentionDays;

                XmlUtils xmlUtils = new XmlUtils();
                xmlUtils.PruneManagedCapacityHistory();
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }

        }
    }
}
