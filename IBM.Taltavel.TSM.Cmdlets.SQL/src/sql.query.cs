/*
 * Implements Get-DpSqlPrivateInfo, which picks an internal operation by Name and takes its
 * arguments from the FunctionParams hashtable. Only PiPruneLog is handled. It reads a log file
 * path and a retention period, fills an ISqlContext, and asks the SQL capability manager to prune
 * that log file. Any other Name falls through the switch, and the cmdlet does nothing and writes
 * no error.
 */
#region Namespace

using Valmebex.Cmdlets.Base;
using System;
using System.Management;
using System.Management.Automation;
using System.Security.Permissions; 
using System.Management.Automation.Runspaces;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Manager.Sql;
using System.Collections;
using Capability.Implementations.Sql;
#endregion


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    #region G1
    [Cmdlet(VerbsCommon.Get, "DpSqlPrivateInfo")]
    public class GetDpSqlPrivateInfo : SQLBaseCmdlet
    {
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }


        /// <summary>
        /// Keys are read per operation; PiPruneLog reads PiParamLogFile and
        /// PiParamLogRetentionDays.
        /// </summary>
        [Parameter(Mandatory = false, Position = 1)]
        [ValidateNotNull]
        public Hashtable FunctionParams { get; set; }


        protected override void ProcessRecord()
        {
            string funcname = "Get-DpSqlPrivateInfo";
            try
            {
                base.ProcessRecord();
                // C# string switches match exactly and case-sensitively, so "pipruneLog" or any
                // unknown name silently does nothing.
                switch (Name)
                {
                    case "PiPruneLog":
                        {
                            HandlePruneLog();
                        }
                        break;
                    
                    
                }
              
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(
                                    ex,
                                    funcname,
                                    ErrorCategory.WriteError,
                                    null
                                   ));
            }
        }
        #region Private Info Handlers
        /// <summary>
        /// Builds a context with the log file and retention days and calls PruneLogFile. Its own
        /// catch reports failures under the name HandlePruneLog, so they do not reach the outer
        /// catch in ProcessRecord.
        /// </summary>
        private void HandlePruneLog()
        {
            try
            {
                // Both values are read with as string, so a missing key or a non-string value,
                // such as an integer in the hashtable, becomes null rather than throwing.
                string logfile = FunctionParams["PiParamLogFile"] as string;
                string logretdays = FunctionParams["PiParamLogRetentionDays"] as string;

                ICapabilityManagerSql _CapabilityManager = (ICapabilityManagerSql)CapabilityManagerSqlFactory.CreatePosh();
                _CapabilityManager.TraceMMC = new Action<Object>(TraceCallback);

                ISqlContext context = ((ISqlContext)GetContext());
                context.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);
                ((IContext)context).LogFile = logfile;
                int retDays = 0;
                // TryParse fails on null, empty or non-numeric text and the retention falls back
                // to 60 days. For example, "30" gives 30 and "abc" gives 60, while "-5" parses and
                // is passed on as -5.
                if (!Int32.TryParse(logretdays,out retDays))
                {
                    retDays = 60;
                }
                context.LogRetentionDays = retDays;
                //call into logapi to prune log file
                int ret = _CapabilityManager.PruneLogFile(context);
                // PruneLogFile signals failure through its return value, and a nonzero value is
                // reported using the context's status.
                if (ret != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
                
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(
                                ex,
                                "HandlePruneLog",
                                ErrorCategory.WriteError,
                                null
                               ));
            }
        }
        #endregion
    }

    #endregion

}
