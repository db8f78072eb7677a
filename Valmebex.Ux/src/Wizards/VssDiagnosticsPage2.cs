/*
 * Runs VSS snapshot tests on each volume named in the wizard context and lists one result row per
 * test. SetActiveAsync reads the comma-separated volume list and the resync flag. It skips all
 * work when the list equals the one last tested. Otherwise it clears the old rows and runs the
 * persistent, non-persistent and, when asked, resync tests in that order. AddResult turns each
 * returned issue into a row and folds it into Failed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dp.Client;
using Dp.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Second page of the VSS diagnostics wizard: runs the snapshot tests on the volumes page 1
    /// put in the context ("VssVolumesToTest", "PerformResyncTest") and lists each result. Failed
    /// is true once any test reported an error; the wizard then keeps Next disabled.
    /// </summary>
    public class VssDiagnosticsPage2 : WizardPageBase
    {
        private readonly DpVssDiagnostics _dpVssDiagnostics;
        private readonly ListView listViewResults;
        private string _testedVolumes;

        public bool Failed { get; private set; }

        public VssDiagnosticsPage2(IComputer icomputer)
        {
            _dpVssDiagnostics = new DpVssDiagnostics(icomputer);
            listViewResults = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, Name = "listViewResults" };
            listViewResults.Columns.Add(FmString.SnapshotTests, 200);
            listViewResults.Columns.Add(FmString.Summary, 120);
            listViewResults.Columns.Add(FmString.Resolution, 300);
            Controls.Add(listViewResults);
        }

        /// <summary>
        /// Tests again only when the volume selection changed since the last run.
        /// </summary>
        public override async System.Threading.Tasks.Task SetActiveAsync()
        {
            // A missing key counts as an empty volume list.
            var volumes = WizardForm.Context.ContainsKey("VssVolumesToTest") ? WizardForm.Context["VssVolumesToTest"] : string.Empty;
            var resync = WizardForm.Context.ContainsKey("PerformResyncTest") && WizardForm.Context["PerformResyncTest"] == "Yes";
            // Only the volume text is compared, so changing just the resync flag does not rerun.
            // _testedVolumes starts null, so the first visit always runs, even with no volumes.
            if (volumes == _testedVolumes)
                return;

            _testedVolumes = volumes;
            Failed = false;
            listViewResults.Items.Clear();
            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.MiddlePending);
            // Empty entries are dropped, so C:,,D: tests C: and D:.
            foreach (var volume in volumes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    AddResult(volume, await _dpVssDiagnostics.TestPersistentSnapshotAsync(volume));
                    AddResult(volume, await _dpVssDiagnostics.TestNonPersistentSnapshotAsync(volume));
                    if (resync)
                        AddResult(volume, await _dpVssDiagnostics.TestResyncSnapshotAsync(volume));
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                    // An exception skips the remaining tests of that volume only. It is listed as
                    // a failure and the next volume is still tested.
                    AddResult(volume, new IssueInfo { Issue = ex.Message, Severity = IssueInfo.IssueSeverity.Error });
                }
            }
        }

        private void AddResult(string volume, IssueInfo issue)
        {
            // No issue means passed, and a warning is listed without failing. Any other severity
            // fails.
            var failed = issue != null && issue.Severity != IssueInfo.IssueSeverity.Warning;
            // Once set, Failed stays true until a rerun for a new volume list resets it.
            Failed |= failed;
            var item = new ListViewItem(issue == null || string.IsNullOrEmpty(issue.Issue) ? volume : volume + " - " + issue.Issue);
            item.SubItems.Add(failed ? FmString.Failed : issue != null ? FmString.Warning : FmString.Passed);
            item.SubItems.Add(issue == null ? string.Empty : issue.Resolution);
            listViewResults.Items.Add(item);
        }
    }
}
