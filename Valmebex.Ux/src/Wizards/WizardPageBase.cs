using System.Windows.Forms;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Base of a wizard page hosted by WizardFormBase. The form shows the page under its Name,
    /// moves to NextPage on Next, and asks IsOkayToContinue(Async) before Next and Finish. The
    /// defaults do nothing and always allow continuing.
    /// </summary>
    public class WizardPageBase : UserControl
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>Text of this page's step label on the left of the wizard.</summary>
        public string Step { get; set; }

        /// <summary>Key of the page Next goes to.</summary>
        public string NextPage { get; set; }

        public WizardFormBase WizardForm { get; set; }

        /// <summary>While true, Previous does nothing.</summary>
        public bool Cancel { get; set; }

        public virtual void SetActive()
        {
        }

        public virtual System.Threading.Tasks.Task SetActiveAsync()
        {
            return System.Threading.Tasks.Task.FromResult(0);
        }

        public virtual bool IsOkayToContinue(ref DialogResult result)
        {
            return true;
        }

        public virtual System.Threading.Tasks.Task<bool> IsOkayToContinueAsync()
        {
            return System.Threading.Tasks.Task.FromResult(true);
        }

        public virtual void OnNext()
        {
        }

        public virtual void OnPrevious()
        {
        }

        /// <summary>False keeps the wizard open.</summary>
        public virtual bool OnFinish()
        {
            return true;
        }

        public virtual void OnCancel()
        {
        }
    }
}
