/*
 * Implements the Reset-DpExcTsmPassword PowerShell cmdlet, which changes the TSM password through
 * the Exchange capability manager. ProcessRecord runs the base processing, wraps the base context
 * in an Exchange context and applies the node and option-file parameters when they are given.
 * Unless Private or Force is set, it prompts for any missing old or new password. It then passes
 * both passwords in the context to SetTsmPswd and reports a nonzero return code or any exception
 * as a PowerShell error.
 */
using System;
using System.Management.Automation;
using System.Security;

using Valmebex.Cmdlets.Base;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Reset, "DpExcTsmPassword")]
    public class ResetDpExcTsmPassword : CmdletBase_CommonResetTSMPassword
    {
        /// <summary>
        /// Get IContext from base.
        /// </summary>
        /// <returns>Input Context</returns>
        private IExcContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Builds a fresh Exchange context from the base context on each call, so values set on
            // it do not reach the base.
            IExcContext inContext = new ExcContext(base.GetContext());
            Tm.TraceInformation(Tm.TraceFm, String.Format("Context -> {0}", inContext));
            Tm.TraceReturn(Tm.TraceFm);
            return inContext;
        }

        protected override void ProcessRecord()
        {
            string cmdletName = "Reset-DpExcTsmPassword";

            try
            {
                // The base processing runs before the capability manager and context are created.
                base.ProcessRecord();

                ICapabilityManagerExc capManager = CapabilityManagerExcFactory.CreatePosh();

                IExcContext context = GetContext();
                // Fill extended parameters
                if (!String.IsNullOrEmpty(base.TsmNode)) context.TsmNodename = TsmNode;
                if (!String.IsNullOrEmpty(base.TsmOptFile)) context.TsmOptFile = TsmOptFile;
                // With Private or Force present, no prompting happens, and OldPassword and
                // NewPassword go into the context exactly as bound, even if empty.
                if (!(Private.IsPresent || Force.IsPresent))
                {
                    String userName;
                    SecureString securePwd;
                    String pwd1, pwd2;
                    SecureString securePwd1, securePwd2;

                    // The old password is read once, with no confirmation; the prompt gets an
                    // empty user name and the literal "TSM".
                    if (String.IsNullOrWhiteSpace(this.OldPassword))
                    {
                        userName = String.Empty;
                        base.Host.UI.WriteLine(String.Format(I18N.NlsLookupFmString("FmString.CmdletInputPassword"), userName, "TSM"));
                        securePwd = Host.UI.ReadLineAsSecureString();
                        this.OldPassword = securePwd.ConvertToUnsecureString();
                    }

                    if (String.IsNullOrWhiteSpace(this.NewPassword))
                    {
                        userName = String.Empty;
                        pwd1 = null;
                        pwd2 = null;
                        // The loop repeats until both entries are equal under String.Compare, for
                        // example "abc" then "abd" prompts again; it has no retry limit.
                        do
                        {
                            base.Host.UI.WriteLine(String.Format(I18N.NlsLookupFmString("FmString.CmdletInputNewPassword"), userName, "TSM"));
                            securePwd1 = base.Host.UI.ReadLineAsSecureString();
                            base.Host.UI.WriteLine(String.Format(I18N.NlsLookupFmString("FmString.CmdletConfirmPassword"), userName, "TSM"));
                            securePwd2 = base.Host.UI.ReadLineAsSecureString();
                            pwd1 = securePwd1.ConvertToUnsecureString();
                            pwd2 = securePwd2.ConvertToUnsecureString();
                        } while (String.Compare(pwd1, pwd2) != 0);

                        if (pwd1 != null)
                        {
                            this.NewPassword = pwd1;
                        }
                    }

                }
                // Both passwords are copied whether or not prompting took place.
                context.TsmPassword = this.OldPassword;
                context.newTsmPwd = this.NewPassword;


                IExcStatus status = capManager.SetTsmPswd(context);
                // A nonzero RC is reported through HandleErrorReporting as InvalidResult; nothing
                // is thrown.
                if (status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                    // report the error 
                }
            }
            catch (Exception ex)
            {
                ErrorRecord errorRecord;
                // Any exception becomes a non-terminating error, with the cmdlet name as error id,
                // category ReadError and no target object.
                errorRecord = new ErrorRecord(ex, cmdletName, ErrorCategory.ReadError, null);
                WriteError(errorRecord);
            }
        }
    }
}
