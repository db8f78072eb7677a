/*
 * Draws two bar charts of recent activity and handles the console actions on them. The period and
 * the zoomed chart are kept in the FmCharts object on the shown node rather than in the control,
 * and Initialize reads them back. RefreshStatus fetches the activity for that period and those
 * computers into _activities and redraws both panes from it. A mouse click records the selected
 * chart, which ToggleZoom uses to show one chart alone, while ReviewActivity and SaveChart work on
 * the same data and image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dp.Client;
using Microsoft.ManagementConsole;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Reporting;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using ZedGraph;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// The dashboard of a computer (or, in group mode, of the computers ticked in the group view):
    /// the tasks completed and the data backed up and restored over the chosen period, from the
    /// activity history. The selection actions save a chart, zoom one chart and list the activity.
    /// </summary>
    public class StatusControl : UserControl, IFormViewControl
    {
        private const string TasksChart = "Tasks";
        private const string DataChart = "Data";
        /// <summary>
        /// Hours for each entry of the period list, matched by position; index 2 (168 hours, seven
        /// days) is the default.
        /// </summary>
        private static readonly int[] PeriodHours = { 1, 24, 24 * 7, 24 * 30, 24 * 60, 24 * 90, 24 * 180, 24 * 365 };

        private FormView _formView;
        private readonly ComboBox _period = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Name = "comboBoxPeriod" };
        private readonly ZedGraphControl _chart = new ZedGraphControl { Dock = DockStyle.Fill, Name = "chartStatus", IsShowContextMenu = false };
        private readonly Dictionary<string, GraphPane> _panes = new Dictionary<string, GraphPane>();
        private List<IDpActivity> _activities = new List<IDpActivity>();
        private string _selectedChart = TasksChart;
        /// <summary>
        /// 1 while a refresh is running and 0 otherwise; it is set atomically so that a second
        /// RefreshStatus returns at once.
        /// </summary>
        private int _refreshing;

        public bool GroupMode { get; set; }

        public StatusControl()
        {
            _period.Items.AddRange(new object[]
            {
                FmString.StatusSummaryForTheLastHour, FmString.StatusSummaryForTheLast24Hours, FmString.StatusSummaryForTheLast7Days,
                FmString.StatusSummaryForTheLast30Days, FmString.StatusSummaryForTheLast60Days, FmString.StatusSummaryForTheLast90Days,
                FmString.StatusSummaryForTheLast180Days, FmString.StatusSummaryForTheLastYear
            });
            _period.SelectedIndex = 2;
            _period.SelectionChangeCommitted += (sender, e) =>
            {
                // The chosen position maps to hours, which are stored on the node before the
                // forced refresh reads them.
                Charts.PeriodHours = PeriodHours[_period.SelectedIndex];
                RefreshStatus(true);
            };

            AddChartArea(TasksChart, FmString.ThisChartShowsTheNumberOfTasksCompleted, FmString.Succeeded, FmString.Warnings, FmString.Failed);
            AddChartArea(DataChart, FmString.DataTransferActivityInGB, FmString.BackupActivity, FmString.RestoreActivity);
            _chart.MouseDown += (sender, e) =>
            {
                var pane = _chart.MasterPane.FindPane(e.Location);
                if (pane != null)
                    _selectedChart = _panes.First(p => p.Value == pane).Key;
            };

            Controls.Add(_chart);
            Controls.Add(_period);
            Dock = DockStyle.Fill;
        }

        private void AddChartArea(string name, string title, params string[] series)
        {
            var pane = new GraphPane(new RectangleF(0, 0, 600, 300), title, string.Empty, string.Empty);
            pane.XAxis.Type = AxisType.Date;
            // Task bars stack, so a column shows its total task count split by status, while data
            // bars stand side by side.
            pane.BarSettings.Type = name == TasksChart ? BarType.Stack : BarType.Cluster;
            Color[] colors = { Color.ForestGreen, Color.Orange, Color.Firebrick };
            for (int i = 0; i < series.Length; i++)
                pane.AddBar(series[i], new PointPairList(), name == TasksChart ? colors[i] : colors[i * 2]);
            _panes[name] = pane;
        }

        /// <summary>
        /// The settings kept on the node shown (a fresh set for a node that has none).
        /// </summary>
        private FmCharts Charts
        {
            get
            {
                var node = _formView == null ? null : _formView.ScopeNode as FmScopeNode;
                if (node == null)
                    return new FmCharts();
                // The first read on a node with no settings creates them and keeps them there;
                // with no node, each read returns a new FmCharts, so nothing written through it is
                // kept.
                return node.Charts ?? (node.Charts = new FmCharts());
            }
        }

        public void Initialize(FormView view)
        {
            _formView = view;
            int index = Array.IndexOf(PeriodHours, Charts.PeriodHours);
            // A stored period that is not in PeriodHours falls back to seven days.
            _period.SelectedIndex = index < 0 ? 2 : index;
            ShowZoom();
        }

        public void OnShow()
        {
            if (_formView == null)
                return;
            var selection = _formView.SelectionData;
            // Points the console's selection at the chart and rebuilds the actions; each action's
            // last argument is the tag string that HandleAction switches on.
            selection.Update(_chart, false, null, null);
            selection.DisplayName = FmString.Charts;
            selection.ActionsPaneItems.Clear();
            selection.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(FmString.SaveToFile, FmString.SaveACopyOfTheChart, 0, "SaveChart"));
            // This label reflects the current zoom state, which is why ToggleZoom calls OnShow
            // again.
            selection.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(Charts.ZoomedChart == null ? FmString.ZoomIn : FmString.ZoomOut, FmString.ZoomInOrOutOfTheChart, 0, "ToggleZoom"));
            selection.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(FmString.Review, FmString.ReviewActivityDetails, 0, "ReviewActivity"));
        }

        public void OnHide()
        {
        }

        public void HandleAction(string action)
        {
            switch (action)
            {
                case "SaveChart":
                    SaveChart();
                    break;
                case "ToggleZoom":
                    ToggleZoom();
                    break;
                case "ReviewActivity":
                    ReviewActivity();
                    break;
            }
        }

        /// <summary>
        /// The dashboard's period may have changed in the properties: the charts follow it.
        /// </summary>
        public void HandleRefreshPeriodUpdate()
        {
            Initialize(_formView);
            RefreshStatus(true);
        }

        /// <summary>
        /// Reads the activity of the period and redraws the charts; a refresh already running is
        /// left to finish. Without force the activity already read is drawn again.
        /// </summary>
        public async void RefreshStatus(bool force)
        {
            // Exchange sets the flag and returns its old value, so only a caller that found 0 goes
            // on; an overlapping request is dropped, not queued.
            if (Interlocked.Exchange(ref _refreshing, 1) == 1)
                return;
            try
            {
                // Activity is read again when forced or when none is held yet; an empty result
                // means the next unforced call reads again.
                if (force || _activities.Count == 0)
                {
                    var summary = new ActivitySummary { IComputerList = GetComputers() };
                    DateTime end = DateTime.Now;
                    // The window ends now and starts PeriodHours earlier, 168 hours before now for
                    // the default. A null list becomes empty, and progress texts go only to the
                    // trace.
                    _activities = await summary.GetCombinedActivityListAsync(end.AddHours(-Charts.PeriodHours), end, CancellationToken.None,
                                                                              new Progress<string>(s => Tm.TraceInformation(Tm.TraceFm, s)))
                                  ?? new List<IDpActivity>();
                }
                DrawCharts();
            }
            catch (Exception ex)
            {
                // A failed read is only traced: the charts keep what they showed, and the flag is
                // still cleared in finally.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                _refreshing = 0;
            }
        }

        private List<IComputer> GetComputers()
        {
            if (!GroupMode)
            {
                var node = _formView == null ? null : _formView.ScopeNode as ComputerScopeNode;
                // Outside a group, this is the node's computer, or the local computer when the
                // view is not on a computer node.
                return new List<IComputer> { node == null ? ComputerManager.GetLocalComputerIComputer() : node.MyIComputer };
            }
            // In a group the dashboard sits on a tab page of the group's view.
            var group = Parent == null || Parent.Parent == null ? null : Parent.Parent.Parent as GroupStatusControl;
            // Without the group control the list is empty, and selected entries that resolve to no
            // computer are dropped.
            return group == null ? new List<IComputer>()
                : group.GetSelectedComputers().Select(ComputerManager.GetIComputer).Where(c => c != null).ToList();
        }

        /// <summary>
        /// One column per day (per hour for the last 24 hours): tasks by their status, and GB
        /// backed up and restored.
        /// </summary>
        private void DrawCharts()
        {
            // Both the 1-hour and the 24-hour periods count as hourly.
            bool hourly = Charts.PeriodHours <= 24;
            foreach (GraphPane pane in _panes.Values)
                foreach (CurveItem curve in pane.CurveList)
                    curve.Clear();
            // Each activity falls into the slot of its day, or of its hour for hourly periods:
            // 14:37 on a day goes to that day at 14:00. Slots are drawn oldest first, and a slot
            // with no activity gets no point.
            foreach (var slot in _activities.GroupBy(a => hourly ? a.TimeStamp.Date.AddHours(a.TimeStamp.Hour) : a.TimeStamp.Date).OrderBy(g => g.Key))
            {
                double x = new XDate(slot.Key);
                _panes[TasksChart].CurveList[0].AddPoint(x, slot.Count(a => a.StatusType == DpStatusType.Success));
                _panes[TasksChart].CurveList[1].AddPoint(x, slot.Count(a => a.StatusType == DpStatusType.Warnings));
                _panes[TasksChart].CurveList[2].AddPoint(x, slot.Count(a => a.StatusType == DpStatusType.Errors));
                // Bytes from backup types go to the first data series, and every other activity
                // type goes to the second.
                _panes[DataChart].CurveList[0].AddPoint(x, Gigabytes(slot.Where(a => IsBackup(a.ActivityType))));
                _panes[DataChart].CurveList[1].AddPoint(x, Gigabytes(slot.Where(a => !IsBackup(a.ActivityType))));
            }
            ShowZoom();
        }

        private static bool IsBackup(DpActivityType type)
        {
            return type == DpActivityType.Backup || type == DpActivityType.BackupVss || type == DpActivityType.BackupLegacy;
        }

        private static double Gigabytes(IEnumerable<IDpActivity> activities)
        {
            // Bytes are summed as doubles, divided by 2^30 and rounded to three places:
            // 1,610,612,736 bytes gives 1.5.
            return Math.Round(activities.Sum(a => (double)a.Bytes) / (1024.0 * 1024 * 1024), 3);
        }

        public void SaveChart()
        {
            var dialog = new SaveFileDialog { Filter = "PNG (*.png)|*.png", DefaultExt = "png", FileName = FmString.Dashboard };
            // Saves the panes as they are shown now, so a zoomed view saves only one chart.
            if (_formView.ScopeNode.SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                _chart.MasterPane.GetImage().Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Shows the chart last clicked alone, or both charts again.
        /// </summary>
        public void ToggleZoom()
        {
            // When not zoomed, this zooms to the chart last clicked (Tasks if none has been
            // clicked); when zoomed, it restores both charts.
            Charts.ZoomedChart = Charts.ZoomedChart == null ? _selectedChart : null;
            ShowZoom();
            OnShow();
        }

        private void ShowZoom()
        {
            // The panes persist in _panes, and only the displayed list is rebuilt, so zooming
            // keeps their points.
            _chart.MasterPane.PaneList.Clear();
            foreach (var pane in _panes)
                if (Charts.ZoomedChart == null || pane.Key == Charts.ZoomedChart)
                    _chart.MasterPane.Add(pane.Value);
            using (Graphics graphics = _chart.CreateGraphics())
                _chart.MasterPane.SetLayout(graphics, PaneLayout.SingleColumn);
            _chart.AxisChange();
            _chart.Invalidate();
        }

        /// <summary>
        /// Lists the activity the charts are drawn from.
        /// </summary>
        public void ReviewActivity()
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            // Rows are newest first and show only these seven fields of each activity.
            grid.DataSource = _activities.OrderByDescending(a => a.TimeStamp)
                                         .Select(a => new { a.TimeStamp, a.ComputerName, a.DpTypeName, a.ActivityType, a.StatusType, a.Bytes, a.Status })
                                         .ToList();
            var form = new Form { Text = FmString.ReviewActivityDetails, Size = new Size(900, 500), StartPosition = FormStartPosition.CenterParent };
            form.Controls.Add(grid);
            // Shown modally through the console; the rows are those last read, not read again.
            _formView.ScopeNode.SnapIn.Console.ShowDialog(form);
        }
    }
}
