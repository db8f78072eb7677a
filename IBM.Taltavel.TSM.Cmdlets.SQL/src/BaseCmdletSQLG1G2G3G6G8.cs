/*
 * Adds restore-related parameters on top of the base SQL cmdlet and layers them onto the context
 * that the base GetContext returns. Non-empty strings overwrite context fields, and list
 * parameters are appended to context lists created on demand. Relocate and To are paired by index
 * into Relocatefiles. A mismatched pair aborts with a terminating InvalidArgument error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Capability.Manager.Sql;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Valmebex.Resources.Messages;
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class BaseCmdletSQLG1G2G3G6G8 : BaseCmdletSQLG1G2G3G6
    {
        /// <summary>
        /// Copied into context.FromServer only when non-empty.
        /// </summary>
        [ValidateNotNullOrEmpty()]
        [Parameter(Mandatory = false)]
        public string FromSqlServer;

        /// <summary>
        /// Limited to "Dp" or "AlwaysOn" and copied into context.QueryNodeType.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        [ValidateSet("Dp", "AlwaysOn")]
        public string QueryNode;

        /// <summary>
        /// Always copied as a boolean into bDBOonly, so its absence writes false.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter DBOonly;

        /// <summary>
        /// Gets or sets the database name into which you want to restore database objects.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string IntoDBName;

        /// <summary>
        /// Paired by position with To. Both must be given and hold the same number of values.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string[] Relocate;

        /// <summary>
        /// The target of each Relocate entry at the same index.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string[] To;

        /// <summary>
        /// Gets or sets the relocated directory on the target server.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string RelocateDir;

        /// <summary>
        /// Appended to context.ObjectNames, which is created if it is null.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string[] ObjectNames { get; set; }

        /// <summary>
        /// Fills the base context first and then adds this class's parameters.
        /// </summary>
        internal ISqlContext GetContext()
        {
            var context = base.GetContext();
            try
            {
                if (!string.IsNullOrEmpty(FromSqlServer))
                {
                    context.FromServer = FromSqlServer;
                }
                if ((ObjectNames != null) && (ObjectNames.Count() > 0))
                {
                    if (context.ObjectNames == null)
                    {
                        context.ObjectNames = new List<string>();
                    }
                    context.ObjectNames.AddRange(ObjectNames);
                }
                if (!string.IsNullOrEmpty(QueryNode))
                {
                    context.QueryNodeType = QueryNode;
                }
                context.bDBOonly = DBOonly.IsPresent;
                if (!string.IsNullOrEmpty(IntoDBName))
                {
                    context.RestoreIntoNewDB = IntoDBName;
                }
                // For example, Relocate a,b with To x,y gives the pairs (a,x) and (b,y). Relocate
                // a,b with To x falls to the else branch and throws.
                if ((Relocate != null) && (To != null) && (Relocate.Count() > 0) && (To.Count() > 0) && (Relocate.Count() == To.Count()))
                {
                    if (context.Relocatefiles == null)
                    {
                        context.Relocatefiles = new List<Tuple<string, string>>();
                    }
                    for (int i = 0; i < Relocate.Count(); i++)
                    {
                        context.Relocatefiles.Add(new Tuple<string, string>(Relocate[i], To[i]));
                    }
                } 
                else if ((Relocate != null) || (To != null))
                {
                    // user issued -Relocate or -To without the other parameter, or with a different count
                    // throw an exception
                    throw new PSArgumentException("Relocate and To must be specified together with the same number of values.");
                }
                if (!string.IsNullOrEmpty(RelocateDir))
                {
                    context.RelocateDir = RelocateDir;
                }
            }
            catch (PSArgumentException ex)
            {
                // ThrowTerminatingError stops the whole pipeline, so the caller never receives the
                // context.
                this.ThrowTerminatingError(new ErrorRecord(ex, "GetContext", ErrorCategory.InvalidArgument, null));
            }
            catch (Exception ex)
            {
                // Other failures are reported as a non-terminating error and the partly filled context
                // is still returned. A mismatched Relocate/To pair is reported as a terminating error
                // instead.
                this.WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, ConfigFile));
            }
            // After a non-terminating error this returns a context filled only up to the failing
            // step.
            return context;
        }
    }
}
