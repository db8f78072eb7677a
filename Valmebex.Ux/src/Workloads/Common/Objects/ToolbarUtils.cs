/*
 * Provides two toolbar actions. The first shows a date/time picker and writes the chosen point in
 * time into a text box carried in the clicked button's Tag. The second wraps a command in a script
 * header and footer from ScheduleManager, fills the scheduler wizard's context with default
 * values, and shows the wizard modally over the first window handle found for the current process.
 * Win32Window lets that raw handle be passed to ShowDialog as the owner. Any exception in the
 * wizard path is traced, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using static Dp.Client.DpCommon;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Scheduler;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.Wizards;
using Valmebex.Ux.Workloads.Common.Forms;

namespace Valmebex.Ux.Workloads.Common.Objects
{
    /// <summary>
    /// Class which implements actions for the toolstrip items
    /// </summary>
    public class ToolbarUtils
    {
        /// <summary>
        /// User selected a toolstrip button, make sure point-in-time is selected before processing command
        /// </summary>
        /// <param name="workloadHostControl">Current workload host control</param>
        /// <param name="sender">Toolstripbutton selected</param>
        public void GetDateTime(WorkloadHostControl workloadHostControl, object sender)
        {
            // Precondition: sender is a ToolStripButton whose Tag holds the ToolStripTextBox that
            // receives the result.
            ToolStripButton btn = sender as ToolStripButton; 
            ToolStripTextBox textBox = btn.Tag as ToolStripTextBox;
            
            FormSelectDateTime frm = new FormSelectDateTime();

            // Only an OK result changes the text box; any other result leaves its text and Tag as
            // they were.
            DialogResult result = workloadHostControl._selectableItemsFormsView.ScopeNode.SnapIn.Console.ShowDialog(frm);
            if (result == DialogResult.OK)
            {
                DateTime pit;

                // If either part is missing, the text and Tag are both cleared, so a null Tag
                // means no point in time is set.
                if (frm.Date == null || frm.Time == null)
                {
                    textBox.Text = string.Empty;
                    textBox.Tag = null;
                    return;
                }
                // Takes the calendar day from Date and the hour, minute and second from Time,
                // dropping any milliseconds.
                pit = new DateTime(frm.Date.Value.Year, frm.Date.Value.Month, frm.Date.Value.Day, frm.Time.Value.Hour, frm.Time.Value.Minute, frm.Time.Value.Second);
                // The text uses the culture's short date and time formats, which may hide seconds,
                // while Tag keeps the full DateTime for later use.
                textBox.Text = pit.ToShortDateString() + " " + pit.ToShortTimeString();
                textBox.Tag = pit;
            }
        }

        /// <summary>
        /// Runs the scheduler wizard
        /// </summary>
        /// <param name="command">Command to execute when scheduled task is invoked</param>
        /// <param name="workloadType">Type of workload this is for (ex. Exchange)</param>
        /// <param name="icomputer">Computer associated with this command (if any)</param>
        public async Task RunScheduleWizard(string command, WorkloadType workloadType, IComputer icomputer)
        {
            Tm.TrackUx();
            try
            {
                ScheduleManager scheduleManager = new ScheduleManager(icomputer);

                // define some default values
                string taskName = "Scheduled Command";
                // The command filename is derived by ScheduleManager from the default task name.
                string taskFilename = scheduleManager.GetCmdFilename(taskName);
                string description = "This scheduled command will ...";
                
                StringBuilder fileData = new StringBuilder();
                // The script is built as header, then command, then footer; the builder returned
                // by each helper is the one used for the next step.
                fileData = scheduleManager.GetScheduledPsScriptHeader(fileData);
                // A null command throws here, the outer catch traces it, and no wizard appears.
                fileData.Append(command.ToString());
                fileData = scheduleManager.GetScheduledPsScriptFooter(fileData);
                
                Guid nodeInstanceId = Guid.Empty;
                // With no computer, Guid.Empty and an empty server name are passed to the wizard.
                if (icomputer != null) { nodeInstanceId = icomputer.NodeInstanceId; };

                LocalSchedulerWizard schedulerWizard = new LocalSchedulerWizard(nodeInstanceId);
                
                string serverName = icomputer == null ? string.Empty : icomputer.Name;
                await schedulerWizard.RefreshAsync(serverName);

                // fill in the default values
                schedulerWizard.Form.Context["taskName"] = taskName;
                schedulerWizard.Form.Context["taskFilename"] = taskFilename;
                schedulerWizard.Form.Context["description"] = description;
                schedulerWizard.Form.Context["commandFileContents"] = fileData.ToString();
                schedulerWizard.Form.Context["change"] = "false"; /* Native console commands shouldn't have this option show */
                schedulerWizard.Form.Context["cmdType"] = "POSHCmd";

                // Get the parent window handle so that we can set the scheduler form on top of it.
                Win32Window window = null;
                // Failure to find a window is only traced; window then stays null and the wizard
                // is shown with no explicit owner.
                try
                {
                    FormScreenShot frmScreenShot = new FormScreenShot();
                    List<Tuple<IntPtr, Rectangle>> hwnds = frmScreenShot.GetHwndListForCurrentProcess();

                    if (hwnds != null && hwnds.Count > 0)
                    {
                        // The first handle in the returned list is used as the owner.
                        window = new Win32Window(hwnds[0].Item1);
                    }
                }
                catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }

                DialogResult wizardResult = schedulerWizard.Form.ShowDialog(window);

                // The outcome is only logged, and the method completes the same way for either
                // result.
                if (wizardResult == DialogResult.OK)
                {
                    Tm.TraceInformation(Tm.TraceFm, "OK was selected from the scheduling wizard");
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "OK was not selected from the scheduling wizard");
                }
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
        }

        /// <summary>
        /// Wraps a raw window handle as an IWin32Window so it can be passed to Form.ShowDialog as
        /// the owner.
        /// </summary>
        public class Win32Window : IWin32Window
        {
            private IntPtr _handle = IntPtr.Zero;

            public Win32Window(IntPtr handle)
            {
                _handle = handle;
            }

            public IntPtr Handle
            {
                get { return _handle; }
            }
        }
    }
}
