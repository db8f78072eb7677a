/*
 * Lists stored backups as pipeline objects. GetContext turns the bound parameters (name filter,
 * backup type, DAG node, server, All) into a context. ProcessRecord passes that context to the
 * capability manager's GetAllExcBackUps and then either emits the returned items unchanged or maps
 * each one to a summary object, or to a detailed object with -Detailed. Both mapping methods build
 * the object name the same way and fold the per-object byte sizes into megabyte fields. A nonzero
 * status code on the context is reported only after all objects have been written.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    /// <summary>
    /// With no type switch PowerShell binds the default Full set, but the Full switch itself stays
    /// false, so GetContext assigns no BackupType.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DpExcBackup", DefaultParameterSetName = "Full")]
    public class GetDpExcBackup : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        /// <summary>
        /// Builds on the base context and copies in only the parameters that were supplied, so
        /// anything else keeps its base value. An exception is written as an InvalidArgument error
        /// naming ConfigFile, and the partly filled context is still returned and used.
        /// </summary>
        protected IExcContext GetContext()
        {
            IExcContext ctx = new ExcContext(base.GetContext ());

            try
            {
                // Several names are joined with commas, so DB1 and DB2 become "DB1,DB2". Without
                // names the filter is left unset.
                if (Name != null && Name.Length > 0)
                {
                    ctx.RefreshFilterName = string.Join (",", Name);
                }

                if (All.IsPresent == true)
                {
                    ctx.All = true;
                }

                if (string.IsNullOrEmpty(DAGNode) == false)
                {
                    ctx.DAGNode = DAGNode;
                }

                // Each type switch sits in its own parameter set, so at most one is true. With
                // none, BackupType keeps its base value.
                if (Full == true)
                {
                    ctx.BackupType = "Full";
                }
                else
                    if (Differential == true)
                    {
                        ctx.BackupType = "Differential";
                    }
                    else
                        if (Copy == true)
                        {
                            ctx.BackupType = "Copy";
                        }
                        else
                            if (Incremental == true)
                            {
                                ctx.BackupType = "Incremental";
                            }
                if (!string.IsNullOrEmpty(FromExcServer))
                {
                    ctx.ExcServer = FromExcServer;
                }
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.InvalidArgument, ConfigFile));
            }

            return ctx;
        }

        protected override void ProcessRecord()
        {
            string ThisCommandName = "Get-DpExcBackup";

            try
            {
                base.ProcessRecord();

                IExcContext c = GetContext();
                c.commonStatusDelegate = CallbackFromUnmanaged;

                ICapabilityManagerExc icm = CapabilityManagerExcFactory.CreatePosh();

                List<IExcRestoreItem> backups = icm.GetAllExcBackUps(c);

                // When the context's Private flag is set, the items are written as they are and
                // enumerated one by one into the pipeline. Otherwise each item is converted to an
                // output object.
                if (c.Private == true)
                {
                    WriteObject (backups, true);
                }
                else
                {
                    if (Detailed == true)
                    {
                        backups.ForEach(delegate (IExcRestoreItem backup)
                        {
                            WriteObject(GetBackupDetailsObject(backup));
                        }
                        );
                    }
                    else
                    {
                        backups.ForEach(delegate(IExcRestoreItem backup)
                          {
                              WriteObject(GetBackupObject(backup));
                          }
                        );
                    }
                }

                // The code is read from the context's Status after output, so the objects already
                // found are still written when the call reports a failure.
                if ( c.Status.RC != 0)
                {
                    HandleErrorReporting (c, ErrorCategory.NotInstalled);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those from the base processing, become non-terminating
                // errors so the pipeline continues.
                WriteError(new ErrorRecord(ex, ThisCommandName, ErrorCategory.NotInstalled, null));
            }
        }

        /// <summary>
        /// Maps one backup to the detailed output object, which adds encryption, compression,
        /// deduplication, instant-restore support and the mount root to the summary fields.
        /// </summary>
        private FcmExcBackupDetails GetBackupDetailsObject(IExcRestoreItem backup)
        {
            // The object name is trimmed and, when a source copy is recorded, followed by a space
            // and that copy. For example, " DB1 " with copy "X" gives "DB1 X", and the final Trim
            // drops any trailing spaces from the copy value.
            string dbObject = backup.ObjectName.Trim();

            if (string.IsNullOrWhiteSpace(backup.FromDBCopy) == false)
            {
                dbObject = string.Format ("{0} {1}", dbObject, backup.FromDBCopy).Trim();
            }

            // Method, location and type pass through ConvertToCliName to get their command-line
            // form. The other fields are copied unchanged.
            FcmExcBackupDetails fcmbackup = new FcmExcBackupDetails
            {
                BackupClientdeduplicated = backup.DeduplicationStatus,
                BackupCompressed = backup.CompressionStatus,
                BackupCreationDateTime = backup.Date,
                BackupDatabaseName = backup.Name,
                BackupEncryptionType = backup.EncryptionStatus,
                BackupMethod = ExcCmdletUtils.Instance.ConvertToCliName(backup.BackupMethod),
                BackupLocation = ExcCmdletUtils.Instance.ConvertToCliName(backup.BackupLocation),
                BackupObjectState = backup.IsActive,
                BackupObjectType = ExcCmdletUtils.Instance.ConvertToCliName(backup.Type),
                BackupSupportsInstantRestore = backup.IRSupportedStatus,
                DataBackupObjectName = dbObject,
                ExchangeServerName = backup.Server,
                MountPointsRootDirectory = backup.MountedAs
            };

            // 1024 * 1024 is 1,048,576 bytes per megabyte, held as a double so the division below
            // is floating point, not integer.
            double bytestoMbFactor = 1024 * 1024;
            // Now iterate thru each of the backup objects.

            foreach (Tuple<string, UInt64> nameSize in backup.BackupObjectNameSize)
            {
                // Entries named Logs and File fill their own fields, and every other name goes to
                // the data size, so with several other entries the last one wins. For example,
                // 1,572,864 / 1,048,576 = 1.5 MB. Math.Round keeps two decimals and rounds exact
                // midpoints to even.
                if (nameSize.Item1 == "Logs")
                {
                    fcmbackup.LogsBackupObjectSizeMB = Math.Round(nameSize.Item2 / bytestoMbFactor, 2);
                }
                else
                    if (nameSize.Item1 == "File")
                    {
                        fcmbackup.FileBackupObjectSizeMB = Math.Round(nameSize.Item2 / bytestoMbFactor, 2);
                    }
                    else
                    {
                        fcmbackup.DataBackupObjectSizeMB = Math.Round(nameSize.Item2 / bytestoMbFactor, 2);
                    }
            }

            return fcmbackup;
        }

        /// <summary>
        /// Maps one backup to the summary output object, using the same name and size rules as the
        /// detailed mapping but fewer fields.
        /// </summary>
        private FcmExcBackup GetBackupObject(IExcRestoreItem backup)
        {
            string dbObject = backup.ObjectName.Trim();

            if (string.IsNullOrWhiteSpace(backup.FromDBCopy) == false)
            {
                dbObject = string.Format ("{0} {1}", dbObject, backup.FromDBCopy).Trim();
            }

            FcmExcBackup fcmbackup = new FcmExcBackup
            {
                BackupCreationDateTime = backup.Date,
                BackupDatabaseName = backup.Name,
                BackupMethod = ExcCmdletUtils.Instance.ConvertToCliName(backup.BackupMethod),
                BackupLocation = ExcCmdletUtils.Instance.ConvertToCliName(backup.BackupLocation),
                BackupObjectState = backup.IsActive,
                BackupObjectType = ExcCmdletUtils.Instance.ConvertToCliName(backup.Type),
                DataBackupObjectName = dbObject,
                ExchangeServerName = backup.Server
            };

            double bytestoMbFactor = 1024 * 1024;
            // Now iterate thru each of the backup objects.

            foreach (Tuple<string, UInt64> nameSize in backup.BackupObjectNameSize)
            {
                if (nameSize.Item1 == "Logs")
                {
                    fcmbackup.LogsBackupObjectSizeMB = Math.Round(nameSize.Item2 / bytestoMbFactor, 2);
                }
                else
                    if (nameSize.Item1 == "File")
                    {
                        fcmbackup.FileBackupObjectSizeMB = Math.Round(nameSize.Item2 / bytestoMbFactor, 2);
                    }
                    else
                    {
                        fcmbackup.DataBackupObjectSizeMB = Math.Round(nameSize.Item2 / bytestoMbFactor, 2);
                    }
            }

            return fcmbackup;
        }

        private void WriteDetailsObject(IExcRestoreItem backup)
        {
            WriteObject(GetBackupDetailsObject(backup));
        }

        private void WriteOutObject(IExcRestoreItem backup)
        {
            WriteObject(GetBackupObject(backup));
        }



        #region Arguments
        /// <summary>
        /// Names can come from the pipeline directly or by property name. ValidateCount rejects an
        /// empty array when the parameter is given.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true)]
        [ValidateCount(1, Int32.MaxValue)]
        public string[] Name { get; set; }

        [Parameter(ParameterSetName = "Full")]
        public SwitchParameter Full { get; set; }

        [Parameter(ParameterSetName = "Copy")]
        public SwitchParameter Copy { get; set; }

        [Parameter(ParameterSetName = "Incremental")]
        public SwitchParameter Incremental { get; set; }

        [Parameter(ParameterSetName = "Differential")]
        public SwitchParameter Differential { get; set; }

        /// <summary>
        /// Selects the detailed mapping instead of the summary one. It has no effect when the
        /// context is Private.
        /// </summary>
        [Parameter]
        public SwitchParameter Detailed { get; set; }

        /// <summary>
        /// The value may also come from a piped object's FromExcServer or Server property.
        /// </summary>
        [Alias ("Server")]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string FromExcServer { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string DAGNode { get; set; }

        /// <summary>
        /// Sets the context's All flag only when present.
        /// </summary>
        [Parameter]
        public SwitchParameter All { get; set; }

        #endregion
    }
}
