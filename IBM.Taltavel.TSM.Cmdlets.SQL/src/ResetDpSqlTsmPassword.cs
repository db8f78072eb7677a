/*
 * Changes the node password through the SQL capability manager. It copies the node name and
 * options file into the context. Unless Private or Force is given, it prompts with masked input
 * for any password that is missing. The old, new and verify values are then passed to SetTsmPswd,
 * and its return code decides whether an error is reported.
 */
using System;
using System.Management.Automation;
using Capability.Manager.Sql;
using Capability.Contracts.Sql;
using Valmebex.Common;
using System.Security;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    [Cmdlet(VerbsCommon.Reset, "DpSqlTsmPassword")]
    public class ResetDpSqlTsmPassword : BaseCmdletSQLG1
    {

        /// <summary>
        /// The parameter that accept the old password
        /// </summary>
        [Parameter(Position = 0, Mandatory = false,
               ValueFromPipeline = true,
               ValueFromPipelineByPropertyName = true)]
        [Alias("OldPw")]
        public string OldPassword { get; set; }

        /// <summary>
        /// The parameter that accept the new password
        /// </summary>
        [Parameter(Position = 1, Mandatory = false,
               ValueFromPipeline = true,
               ValueFromPipelineByPropertyName = true)]
        [Alias("NewPw")]
        public string NewPassword { get; set; }

        /// <summary>
        /// The parameter that will accept the password for verification
        /// </summary>
        [Parameter(Position = 2, Mandatory = false,
               ValueFromPipeline = true,
               ValueFromPipelineByPropertyName = true)]
        [Alias("VerifyPw")]
        public string VerifyPassword { get; set; }

        /// <summary>
        /// Copied into context.TsmNodename only when non-empty.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string TsmNode { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string TsmOptFile { 
            // The stored path is resolved through GetResolvedPathFromPS on every read, so the
            // check and the copy below both see the resolved value.
            get
            {
                return GetResolvedPathFromPS(_tsmOptFile);
            }
            set
            {
                _tsmOptFile = value;
            }
        }
        private string _tsmOptFile;

        /// <summary>
        /// Fills the context, gathers any missing passwords in interactive mode and submits the
        /// change.
        /// </summary>
        protected override void ProcessRecord()
        {
            string LocalCommandId = "Reset-DpSqlTsmPassword";
            try
            {
                base.ProcessRecord();
                ICapabilityManagerSql manager = CapabilityManagerSqlFactory.CreatePosh();
                manager.TraceMMC = TraceCallback;

                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;
                if (!string.IsNullOrEmpty(TsmNode))
                {
                    context.TsmNodename = TsmNode;
                }
                if (!string.IsNullOrEmpty(TsmOptFile))
                {
                    context.TsmOptFile = TsmOptFile;
                }

                // Prompting happens only when neither Private nor Force is set; in those modes the
                // bound values are used as they are, even if empty.
                if (!this.Private.IsPresent && !this.Force.IsPresent)  // interactive mode
                {

                    // A null, empty or whitespace-only old password triggers a masked prompt.
                    if (string.IsNullOrWhiteSpace(OldPassword))
                    {
                        string value = string.Empty;
                        Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletInputPassword"),
                            value, "TSM"));
                        SecureString result = Host.UI.ReadLineAsSecureString();
                        // The secure input is turned into a plain string because the context takes
                        // string passwords.
                        OldPassword = result.ConvertToUnsecureString();
                    }

                    // When the new password is missing, both the new password and its confirmation
                    // are prompted for, and any VerifyPassword given on the command line is
                    // replaced.
                    if (string.IsNullOrWhiteSpace(NewPassword))
                    {
                        string value = string.Empty;
                        Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletInputNewPassword"),
                            value, "TSM"));
                        SecureString result = Host.UI.ReadLineAsSecureString();
                        Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletConfirmPassword"),
                            value, "TSM"));
                        SecureString result2 = Host.UI.ReadLineAsSecureString();
                        NewPassword = result.ConvertToUnsecureString();
                        VerifyPassword = result2.ConvertToUnsecureString();
                    }
                    else if (string.IsNullOrWhiteSpace(VerifyPassword))
                    {
                        // Only the confirmation is missing here, so only it is prompted for.
                        string value = string.Empty;
                        Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletConfirmPassword"),
                            value, "TSM"));
                        SecureString result2 = Host.UI.ReadLineAsSecureString();
                        VerifyPassword = result2.ConvertToUnsecureString();
                    }
                }
                // All three values reach the engine, which compares the new password with its
                // confirmation.
                context.TsmPassword = OldPassword;
                context.newTsmPwd = NewPassword;
                context.confirmTsmPwd = VerifyPassword;

                ISqlStatus status;
                // The decision uses the status returned by SetTsmPswd, while HandleErrorReporting
                // still works from the context.
                status = manager.SetTsmPswd(context);
                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception exc)
            {
                // Any exception, including one raised during prompting, becomes a non-terminating
                // error.
                WriteError(new ErrorRecord(exc, LocalCommandId, ErrorCategory.ReadError, null));
            }

        }
    }
}
