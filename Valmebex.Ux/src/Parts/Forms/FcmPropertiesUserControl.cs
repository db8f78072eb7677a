/*
 * Base class for property pages hosted in a property sheet. It holds the sheet, the page's
 * initialized and dirty flags, and the node id. Its activation and validation hooks default to
 * doing nothing and allowing the sheet to continue, and subclasses override them. It also forwards
 * a password check callback to a WorkloadTask.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Valmebex.Ux.Parts.Forms
{
    using System;

    using Valmebex.Tasks;

    using Capability.Contracts.Common;

    using Dp.Client;

    using Valmebex.Diagnostics.Tracing;

    using Valmebex.Resources.Messages;

    public class FcmPropertiesUserControl : UserControl
    {
        /// <summary>
        /// Each page instance creates its own WorkloadTask.
        /// </summary>
        public WorkloadTask _workloadTask = new WorkloadTask();
        
        public FormProperties FmPropertySheet { get; set; }

        public FmPropertyPageInfo FmPropertyPage { get; set; }

        public Guid NodeInstanceId { get; set; }

        /// <summary>
        /// This constructor leaves FmPropertySheet and FmPropertyPage null; pages that touch them
        /// must use the sheet constructor.
        /// </summary>
        public FcmPropertiesUserControl()
        {
            
        }

        public FcmPropertiesUserControl(FormProperties sheet)
        {
            FmPropertySheet = sheet;
            // A new page starts as neither initialized nor dirty.
            FmPropertyPage = new FmPropertyPageInfo {IsInitialized = false, IsDirty = false};
        }

        public virtual void SetActive()
        {
        }

        public virtual bool IsOkayToContinue()
        {
            DialogResult result = DialogResult.OK;
            // Starts the ref overload with OK, so overrides of either form apply.
            return IsOkayToContinue(ref result);
        }

        public virtual bool IsOkayToContinue(ref DialogResult result)
        {
            bool returnValue = true;
            return returnValue;
        }

        /// <summary>
        /// Task.Delay(0) is already complete, so the async defaults finish synchronously.
        /// </summary>
        public virtual async Task SetActiveAsync()
        {
            // Just added so that the compiler won't give errors
            await Task.Delay(0);
        }

        public virtual async Task<bool> IsOkayToContinueAsync()
        {
            // Just added so that the compiler won't give errors
            await Task.Delay(0);
            bool returnValue = true;
            return returnValue;
        }

        public int CallbackTSMPwdCheck(PasswordCheckType checkType,
                                   string       strNodeName,
                                   ref string   strPwd)
   {
      int numRetCode = 0;

      try
      {
         numRetCode = _workloadTask.CallbackTSMPwdCheck(checkType,
                                               strNodeName,
                                               ref strPwd);
      }
      catch (Exception ex)
      {
         // On an exception the trace is written and the method returns 0, the initial value.
         Tm.TraceException(Tm.TraceFm, ex);
      }

      return (numRetCode);
   }
        
    }
}
