/*
 * Implements the Mount-DpSqlBackup and Dismount-DpSqlBackup cmdlets. Each one builds an
 * ISqlContext from the base cmdlet's context and hands it to an SQL capability manager obtained
 * from CapabilityManagerSqlFactory.CreatePosh. Each ProcessRecord calls base.ProcessRecord first,
 * then attaches the trace callback and the unmanaged status callback, and then makes a single
 * mount or unmount call. A nonzero Status.RC after that call goes to HandleErrorReporting. An
 * exception anywhere in the sequence is written as a non-terminating error, so the pipeline moves
 * on to the next record.
 */
#region Namespace

using System;

using System.Management.Automation;
using System.Security.Permissions; 

using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Manager.Sql;
using Capability.Implementations.Sql;


using Microsoft.Win32;
using Valmebex.Cmdlets.Base;

#endregion

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
   [Cmdlet(VerbsData.Mount,"DpSqlBackup")]
    public class MountDpSqlBackup : CmdletBase_CommonMountBackup 
    {

        /// <summary>
        /// Copied into context.QueryNodeType only when it is non-empty. ValidateSet limits it to Dp
        /// or AlwaysOn.
        /// </summary>
        [Parameter]
        [ValidateSet("Dp", "AlwaysOn")]
        public string QueryNode { get; set; }

        /// <summary>
        /// Mount only: copied into context.FromServer when supplied, otherwise the base context's
        /// value is left alone.
        /// </summary>
        [Parameter]
        [ValidateNotNullOrEmpty]
        public string FromSqlServer { get; set; }
  
        #region Get my instance of a type specific  context
        /// <summary>
        /// Wraps the base context in a SqlContext and overlays the optional parameters. If setting
        /// them throws, the error is written against ConfigFile and the partly filled context is
        /// still returned, so the mount still runs.
        /// </summary>
        protected ISqlContext GetContext()
        {

            ISqlContext context = new SqlContext(base.GetContext());

            try
            {

                if (!String.IsNullOrEmpty(QueryNode))
                    context.QueryNodeType = QueryNode;

                if (!String.IsNullOrEmpty(FromSqlServer))
                    context.FromServer = FromSqlServer;
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(
                        ex,
                        "GetContext",
                        ErrorCategory.InvalidArgument,
                        ConfigFile
               ));
            }

            return context;
        }
        #endregion


        protected override void ProcessRecord()
        {

            string funcname = "Mount-DpSqlBackup";
            try 
            {
                base.ProcessRecord();

                ICapabilityManagerSql _CapabilityManager = (ICapabilityManagerSql)CapabilityManagerSqlFactory.CreatePosh();
                _CapabilityManager.TraceMMC = new Action<Object>(this.TraceCallback);

                ISqlContext context = ((ISqlContext)GetContext());
                // The status callback is attached before MountSqlBackup so that status reported
                // from unmanaged code during the mount reaches this cmdlet.
                context.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);
                  _CapabilityManager.MountSqlBackup(context);
                // A failed mount is reported through the return code, not an exception, so it is
                // routed to HandleErrorReporting here rather than to the catch below.
                if (context.Status.RC != 0)
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
            }
            catch (Exception ex)
            {
                // Exceptions from the factory, the context or the mount call end up here as a
                // ReadError with an empty target object.
                WriteError(new ErrorRecord(
                                    ex,
                                    funcname,
                                    ErrorCategory.ReadError,
                                     ""
                                   ));
            }
        }
    }


    [Cmdlet(VerbsData.Dismount, "DpSqlBackup")]
    public class DismountDpSqlBackup : CmdletBase_CommonUnmountBackup
    {
        [Parameter]
        [ValidateSet("Dp", "AlwaysOn")]
        public string QueryNode { get; set; }

        // Override ProcessRecord in Dismount-DpSqlBackup Cmdlet
        protected override void ProcessRecord()
        {
            string funcname = "Dismount-DpSqlBackup";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerSql _CapabilityManager = (ICapabilityManagerSql)CapabilityManagerSqlFactory.CreatePosh();
                _CapabilityManager.TraceMMC = new Action<Object>(this.TraceCallback);

                // Unlike mount, the context is built inline and only QueryNode is overlaid,
                // because this cmdlet has no FromSqlServer parameter.
                ISqlContext context = new SqlContext(base.GetContext());

                context.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);

                if (!String.IsNullOrEmpty(QueryNode))
                    context.QueryNodeType = QueryNode;

                // Same pattern as mount: the callbacks are set first, and the outcome is read from
                // context.Status.RC afterwards.
                _CapabilityManager.UnmountSqlBackup(context);

                if (context.Status.RC != 0)
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(
                                    ex,
                                    funcname,
                                    ErrorCategory.ReadError,
                                     ""
                                   ));
            }
        }
    }
}
