/*
 * Builds a four-page wizard for creating a scheduled task on a computer. The constructor looks up
 * a scope node from the given instance id and attaches it to the form. RefreshAsync then sets the
 * window title and fills the form's shared Context with starting values for the pages to read and
 * overwrite. It also creates the pages, links them through NextPage names, registers them and
 * shows the first. Create the wizard with the constructor, then call RefreshAsync before using
 * Form.
 */
using Dp.Client;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Wizards;
using System;
using System.Threading.Tasks;

namespace Valmebex.Ux.Parts.Wizards
{
    class LocalSchedulerWizard
    {
        public WizardFormBase Form
        {
            get
            {
                return _wizardForm;
            }
        }

        /// <summary>
        /// The form is created when the field is initialized, so Form is never null, even when the
        /// constructor returns early for an empty id.
        /// </summary>
        private WizardFormBase _wizardForm = new WizardFormBase(WizardFormBase.WizardType.Scheduler);
        private LocalSchedulerPage1 _page1;
        private LocalSchedulerPage2 _page2;
        private LocalSchedulerPage3 _page3;
        private LocalSchedulerPage4 _page4;

        public LocalSchedulerWizard(Guid nodeInstanceId)
        {
            FmScopeNode myComputerScopeNode;

            // The id is checked against Guid.Empty rather than null, since Guid is a value type
            // and cannot be null.
            Guid emptyGuid = Guid.Empty;
            // Check to see if the Guid is valid (not empty).
            if (emptyGuid.CompareTo(nodeInstanceId) == 0)
            {
                Valmebex.Diagnostics.Tracing.Tm.TraceError(Valmebex.Diagnostics.Tracing.Tm.TraceFm, -1, "Error NodeInstanceId is empty when starting schedule wizard");
                // Returning here leaves MyComputerScopeNode unset on the form, while the wizard
                // object itself still exists.
                return;
            }

            myComputerScopeNode = ScopeNodeManager.GetScopeNode(nodeInstanceId);
            _wizardForm.MyComputerScopeNode = myComputerScopeNode;
        }

        public async System.Threading.Tasks.Task RefreshAsync(string computerName)
        {
            OemLayer oemLayer = new OemLayer();

            // The title joins the brand, the localized title and the computer name with " - ", so
            // a computerName of "HOST1" gives "<brand> - <title> - HOST1".
            _wizardForm.Text = oemLayer.BrandName + " - " + Resources.Messages.FmString.LocalSchedulerWizardWindowTitle + " - " + computerName;

            // Each key starts as the string "init", except "change" and "runas", which start as
            // the string "false", so every value is a string.
            _wizardForm.Context.Add("taskName", "init");
            _wizardForm.Context.Add("originalTaskName", "init");
            _wizardForm.Context.Add("taskFilename", "init");
            _wizardForm.Context.Add("description", "init");
            _wizardForm.Context.Add("trigger", "init");
            _wizardForm.Context.Add("schedulePeriod", "init");
            _wizardForm.Context.Add("repeatEvery", "init");
            _wizardForm.Context.Add("startDate", "init");
            _wizardForm.Context.Add("startTime", "init");
            _wizardForm.Context.Add("commandFileContents", "init");
            _wizardForm.Context.Add("days", "init");
            _wizardForm.Context.Add("change", "false");
            _wizardForm.Context.Add("scheduleType", "init");
            _wizardForm.Context.Add("runas", "false");
            _wizardForm.Context.Add("username", "init");
            _wizardForm.Context.Add("password", "init");
            _wizardForm.Context.Add("cmdType", "init");

            // Only page1 starts visible. Each NextPage string must match a key later passed to
            // AddPage for navigation to find the page.
            _page1 = new LocalSchedulerPage1()
            {
                Name = "page1",
                Visible = true,
                Title = Resources.Messages.FmString.CreateAScheduledTask,
                Description = Resources.Messages.FmString.HelpsYouToAutomateDataProtection,
                Step = Resources.Messages.FmString.CreateAScheduledTask,
                WizardForm = _wizardForm,
                NextPage = "page2"
            };

            _page2 = new LocalSchedulerPage2()
            {
                Name = "page2",
                Visible = false,
                Title = Resources.Messages.FmString.ScheduleTiming,
                Description = Resources.Messages.FmString.HelpsYouToSpecifyWhenTasksShouldBeRun,
                Step = Resources.Messages.FmString.ScheduleTiming,
                WizardForm = _wizardForm,
                NextPage = "page3"
            };

            _page3 = new LocalSchedulerPage3()
            {
                Name = "page3",
                Visible = false,
                Title = Resources.Messages.FmString.DefineTheScheduledTask,
                Description = Resources.Messages.FmString.ProvidesAWayToEnterItemInformation,
                Step = Resources.Messages.FmString.DefineTheScheduledTask,
                WizardForm = _wizardForm,
                NextPage = "page4"
            };

            // NextPage on the last page points back to page1, so the chain of pages forms a loop.
            _page4 = new LocalSchedulerPage4()
            {
                Name = "page4",
                Visible = false,
                Title = Resources.Messages.FmString.Summary,
                Description = Resources.Messages.FmString.ProvidesAWayToReviewTheScheduledSettings,
                Step = Resources.Messages.FmString.Finish,
                WizardForm = _wizardForm,
                NextPage = "page1"
            };

            // The keys used here are the same names given to each page's Name and used in the
            // NextPage links.
            _wizardForm.AddPage("page1", _page1);
            _wizardForm.AddPage("page2", _page2);
            _wizardForm.AddPage("page3", _page3);
            _wizardForm.AddPage("page4", _page4);

            // The current page and labels are set before the first page is shown, so the form
            // starts on page1.
            _wizardForm.CurrentPage = _page1;
            _wizardForm.UpdateLabels();

            await _wizardForm.ShowPageAsync("page1");
        }
    }
}
