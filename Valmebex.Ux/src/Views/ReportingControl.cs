/*
 * Shows a list of five fixed reports beside a ReportViewer inside an MMC form view, and fills the
 * viewer with report data for the computers this control is scoped to. Selecting a report redraws
 * it from any data already cached in its ReportItem. A Refresh from the action pane, the context
 * menu or a double-click fetches fresh data asynchronously, with progress on the status strip and
 * cancellation through the same action. The ReportingDisplayPeriod user setting drives both the
 * time window and the activity label. RefreshReport, HandleAction and UpdateActions keep
 * _refreshInProgress, _cancelSource and the Refresh action's label and Tag in step. Initialize
 * must run before the action-pane methods, and OnShow and OnHide switch whether the control
 * publishes its actions.
 */
#pragma warning disable 1591

namespace Valmebex.Ux.Views
{
    using Dp.Client;
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Model;
    using Valmebex.Reporting;
    using Valmebex.Resources.Messages;
    using Valmebex.Ux.BaseClasses;
    using Valmebex.Ux.Properties;
    using Microsoft.Reporting.WinForms;
    using Valmebex.Oem;
    using Microsoft.ManagementConsole;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public sealed partial class ReportingControl : Valmebex.Ux.Parts.BaseClasses.FmUserControl, IFormViewControl
    {
        /// <summary>
        /// Chooses where GetSelectedIComputers takes its computers: false uses the computer of this
        /// control's own scope node, true uses the computers selected in the enclosing
        /// GroupStatusControl.
        /// </summary>
        private bool _groupMode;
        /// <summary>
        /// While true, UpdateActions does nothing, so a hidden control stops publishing items into
        /// the shared actions pane; OnHide sets it and OnShow clears it.
        /// </summary>
        private bool _inBackground;
        /// <summary>
        /// Column headers built by PopulateReportList; their order (Name, Description, LastRefresh)
        /// fixes the sub-item index that UpdateLastRefreshTime writes to.
        /// </summary>
        private List<ColumnHeader> ColumnHeaders { get; set; }
        /// <summary>
        /// Data source handed to the local report; RefreshReport creates a new one on each call and
        /// names it after the dataset the chosen report definition expects.
        /// </summary>
        private ReportDataSource _rds;
        private FmFormView _reportingFormsView;
        /// <summary>
        /// Copy of the actions pane items the host view held when Initialize ran.
        /// </summary>
        private ActionsPaneItem[] _parentActionsPaneItems;
        /// <summary>
        /// The one action-pane entry this control adds; its DisplayName switches between Refresh
        /// and Cancel refresh, and its Tag holds "Refresh" or "CancelRefresh", the same strings
        /// HandleAction accepts.
        /// </summary>
        private Microsoft.ManagementConsole.Action _actionRefresh;
        /// <summary>
        /// A single separator instance, so ClearLocalActionMenuItems can find and remove exactly
        /// the item that UpdateActions inserted.
        /// </summary>
        private ActionSeparator _actionSeparator = new ActionSeparator();
        /// <summary>
        /// True from the start of RefreshReport until its cleanup; while it is set, selection
        /// changes skip reloading and a further Refresh request is ignored.
        /// </summary>
        private bool _refreshInProgress;
        /// <summary>
        /// Replaced at the start of each report fetch; HandleAction("CancelRefresh") cancels the
        /// current one, so it is null until a first refresh has started.
        /// </summary>
        private CancellationTokenSource _cancelSource;

        public bool GroupMode
        {
            get { return _groupMode; }
            set { _groupMode = value; }
        }

        public FmScopeNode MyScopeNode
        {
            get
            {
                // Null until Initialize has supplied the form view; the cast requires the view's
                // scope node to be an FmScopeNode.
                return _reportingFormsView == null ? null : (FmScopeNode)_reportingFormsView.ScopeNode;
            }
        }

        public bool InBackground
        {
            get { return _inBackground; }
            set { _inBackground = value; }
        }

        #region "Constructor Support"

        public ReportingControl()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Must come first, because InitializePage and PopulateReportList work on the controls
            // that InitializeComponent creates.
            this.InitializeComponent();
            this.InitializePage();

            this.Dock = DockStyle.Fill;

            this.PopulateReportList();

            // The last argument is the Tag "Refresh", which HandleAction treats as a request to
            // start a refresh; the third argument is an image index into the host's image list.
            this._actionRefresh = new Microsoft.ManagementConsole.Action(Resources.Messages.FmString.Refresh, Resources.Messages.FmString.RefreshTheReport, 25, "Refresh");

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Called with the host's form view. It stores the view so that selection data and action
        /// items can be published, then publishes this control's Refresh action through
        /// UpdateActions.
        /// </summary>
        public void Initialize(FormView view)
        {
            Tm.TraceEnter(Tm.TraceFm);

            this._reportingFormsView = (FmFormView)view;
            // ToArray takes a snapshot, so the items this control inserts later do not change it.
            this._parentActionsPaneItems = this._reportingFormsView.SelectionData.ActionsPaneItems.ToArray();
            this.UpdateActions();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Resets the status strip to its idle state: no information text, no progress bar, and an
        /// activity label that names the configured reporting period.
        /// </summary>
        private void InitializePage()
        {
            // Clear the information
            toolStripLabelInformation.Text = string.Empty;

            // Hide the progress bar
            this.toolStripProgressBar1.Visible = false;

            Valmebex.Ux.Parts.Forms.UserReportingSettings.Period period = GetRefreshPeriod();
            this.toolStripLabelActivity.Text = GetRefreshPeriodLabelActivity(period);
          }
        #endregion

        #region "Populate Report List"
        /// <summary>
        /// Builds three columns and five report rows. Each row keeps its ReportItem in Tag, so
        /// later code can map a selected row back to the Key that RefreshReport switches on. Any
        /// exception is traced and swallowed, which can leave the list partly filled.
        /// </summary>
        private void PopulateReportList()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                this.ColumnHeaders = new List<ColumnHeader>();

                ColumnHeader Columnname = new ColumnHeader();
                Columnname.Text = Resources.Messages.FmString.Name;
                Columnname.Width = 200;
                this.ColumnHeaders.Add(Columnname);

                ColumnHeader ColumnDescription = new ColumnHeader();
                ColumnDescription.Text = Resources.Messages.FmString.Description;
                ColumnDescription.Width = 300;
                this.ColumnHeaders.Add(ColumnDescription);

                ColumnHeader ColumnLastRefresh = new ColumnHeader();
                ColumnLastRefresh.Text = Resources.Messages.FmString.LastRefresh;
                ColumnLastRefresh.Width = 500;
                this.ColumnHeaders.Add(ColumnLastRefresh);

                // Key values must match the case labels in RefreshReport, or the row loads no
                // report. Every row starts with no data, so selecting a row before its first
                // refresh rebinds nothing.
                List<ReportItem> reportList = new List<ReportItem>()
                { 
                    new ReportItem() { Key = "ActivitySummary", Name = Resources.Messages.FmString.DataProtectionActivitySummary, Description = Resources.Messages.FmString.ActivitySummaryDescription, LastRefresh = Resources.Messages.FmString.ClickRefresh, DataSource = null },
                    new ReportItem() { Key = "Daily", Name = Resources.Messages.FmString.DataProtectionActivity, Description = Resources.Messages.FmString.ProvidesStatusInformationForTheLastDays, LastRefresh = Resources.Messages.FmString.ClickRefresh, DataSource = null },
                    new ReportItem() { Key = "Licensing", Name = Resources.Messages.FmString.Licensing, Description = Resources.Messages.FmString.ProvidesInformationOnWhichLicensesAreInstalled, LastRefresh = Resources.Messages.FmString.ClickRefresh, DataSource = null },
                    new ReportItem() { Key = "HistoricalCapacity", Name = Resources.Messages.FmString.HistoricalManagedCapacity, Description = Resources.Messages.FmString.ProvidesInformationOnManagedCapacityOverTime, LastRefresh = Resources.Messages.FmString.ClickRefresh, DataSource = null },
                    new ReportItem() { Key = "InstalledSoftware",  Name = Resources.Messages.FmString.InstalledSoftware, Description = Resources.Messages.FmString.ProvidesInformationOnInstalledSoftware, LastRefresh = Resources.Messages.FmString.ClickRefresh, DataSource = null }
                };

                // Clearing items and columns first lets a repeated call rebuild the list instead
                // of appending duplicates.
                this.listViewReportList.Items.Clear();
                this.listViewReportList.Columns.Clear();
                this.listViewReportList.Columns.AddRange(this.ColumnHeaders.ToArray());

                foreach (ReportItem rpt in reportList)
                {
                    var item = new ListViewItem();
                    item.Tag = rpt;
                    item.ImageIndex = 0;
                    item.Text = rpt.Name;
                    // Sub-item 0 is the row text, so Description lands at index 1 and LastRefresh
                    // at index 2.
                    item.SubItems.Add(rpt.Description);
                    item.SubItems.Add(rpt.LastRefresh);
                    this.listViewReportList.Items.Add(item);
                }

                // Select the first report.
                if (listViewReportList.Items.Count > 0)
                {
                    // Makes a report current from the start; Select moves focus to the list.
                    listViewReportList.Items[0].Selected = true;
                    listViewReportList.Select();
                }

                // Stop the report viewer sound on error messages.
                ReportViewerMessages rvm = new ReportViewerMessages();
                this.reportViewer1.Messages = rvm;

                // In some cases a error occurs because the report server returns a null reference indicatig there is no outline availalbe. So don't bother to display it.
                this.reportViewer1.ShowDocumentMapButton = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Copies the ReportItem's current LastRefresh text into the third column of every row
        /// whose Key matches, and skips rows whose Tag is not a ReportItem. RefreshReport calls it
        /// twice per fetch: once to show the in-progress text and once to show the completion time.
        /// </summary>
        private void UpdateLastRefreshTime(string key)
        {
            foreach (ListViewItem lvi in this.listViewReportList.Items)
            {
                ReportItem ri = lvi.Tag as ReportItem;
                if (ri != null)
                {
                    if (ri.Key == key)
                    {
                        lvi.SubItems[2].Text = ri.LastRefresh;
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Fires on both selection and deselection, and acts only when a row is selected. It
        /// republishes the selection to the host and then redraws the chosen report through
        /// RefreshReport(true), so switching reports does not fetch data again. The handler is
        /// async void, so exceptions are traced here and nothing above it observes them.
        /// </summary>
        private async void listViewReportList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (this.listViewReportList.SelectedItems.Count > 0)
            {
                try
                {
                    // During a refresh the change is ignored. The running fetch finishes for the
                    // row it started with, and the newly selected row loads only on a later
                    // selection or refresh.
                    if (!this._refreshInProgress)
                    {
                        var item = this.listViewReportList.SelectedItems[0];
      
                        if (this._reportingFormsView != null)
                        {
                            this._reportingFormsView.SelectionData.Update(this.GetSelectedItems(), false, null, null);
                            this._reportingFormsView.SelectionData.DisplayName = item.Text;
                            this._reportingFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.reporting);
                        }

                        await RefreshReport(true);
                        UpdateActions();
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// With MultiSelect off, the result is either empty or a single row name followed by a
        /// newline.
        /// </summary>
        private string GetSelectedItems()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ListViewItem item in this.listViewReportList.SelectedItems)
            {
                sb.Append(item.Text + "\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Called after the reporting period setting changes. It relabels the activity text from
        /// the new period, then fetches fresh data for the selected report, because cached data
        /// covers the old time window.
        /// </summary>
        internal async Task HandleRefreshPeriodUpdate()
        {
            Tm.TraceEnter(Tm.TraceFm);
            Valmebex.Ux.Parts.Forms.UserReportingSettings.Period period = GetRefreshPeriod();
            this.toolStripLabelActivity.Text = GetRefreshPeriodLabelActivity(period);
            await RefreshReport(false);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs on the UI thread, because Progress&lt;string&gt; posts to the synchronization
        /// context captured when RefreshReport created it. The count before the first '/' in
        /// progressText is added to itemsComplete and shown as a percentage of itemsTotal. Example:
        /// itemsComplete 0, itemsTotal 4 and "2/5" give 2 / 4 * 100 = 50. If that part is not a
        /// number, itemsComplete stays as it was passed.
        /// </summary>
        private void UpdateProgress(double itemsComplete, double itemsTotal, string progressText, string message)
        {
            Tm.TraceInformation(Tm.TraceUx, string.Format("{0} : {1}", message, progressText));

            double itemCompleted = 0;
            if (double.TryParse(progressText.Split('/')[0], out itemCompleted))
            {
                // Update progress bar through progress bar value range of 0 - 100.
                itemsComplete += itemCompleted;
            }

            // itemsComplete is a by-value parameter, so the addition does not carry over between
            // calls. Each update is measured from RefreshReport's local, which stays 0.
            this.toolStripProgressBar1.Value = (Int32)((itemsComplete / itemsTotal) * 100);
        }

        /// <summary>
        /// Loads the selected report's definition into the viewer. When useCachedData is false it
        /// also awaits fresh data; when true it reuses the ReportItem's existing DataSource. During
        /// the call the status strip shows progress and the Refresh action reads Cancel refresh.
        /// The cleanup at the end runs even if loading failed, because every exception inside the
        /// try is traced and swallowed. With no selection, the method only clears the host's
        /// selection data.
        /// </summary>
        public async Task RefreshReport(bool useCachedData) 
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Set before UpdateActions so that the action pane shows Cancel refresh while the
            // fetch runs.
            this._refreshInProgress = true;
            this.UpdateActions();
            if (this.listViewReportList.SelectedItems.Count <= 0)
            {
                if (this._reportingFormsView != null)
                {
                    this._reportingFormsView.SelectionData.Clear();
                }
            }
            else
            {
                Action<string> progressValue = null;

                // The fixed 0 to 100 range matches the percentage that UpdateProgress computes.
                this.toolStripProgressBar1.Visible = true;
                this.toolStripProgressBar1.Step = 1;
                this.toolStripProgressBar1.Minimum = 0;
                this.toolStripProgressBar1.Maximum = 100;
                this.toolStripProgressBar1.Style = ProgressBarStyle.Blocks;
                this.toolStripProgressBar1.Value = this.toolStripProgressBar1.Minimum;
                double itemsComplete = 0;
                double itemsTotal = 0;

                var item = this.listViewReportList.SelectedItems[0];

                try
                {
                    ReportItem ri = item.Tag as ReportItem;
                    Valmebex.Ux.Parts.Forms.UserReportingSettings.Period period = GetRefreshPeriod();
                    this.toolStripLabelActivity.Text = GetRefreshPeriodLabelActivity(period);

                    // GetStartAndEndTime overwrites both values, deriving them from the current
                    // time and the period setting.
                    System.DateTime startTime = DateTime.MinValue;
                    System.DateTime endTime = DateTime.Now;
                    GetStartAndEndTime(ref startTime, ref endTime);

                    // The delegate captures the local variables, not their current values, so it
                    // sees itemsTotal as it is assigned further down, once the computer list is
                    // known.
                    progressValue = delegate(string s)
                    {
                        this.UpdateProgress(itemsComplete, itemsTotal, s, "Activity");
                    };

                    IProgress<string> progress = new Progress<string>(progressValue);

                    // Each refresh gets a new source; HandleAction("CancelRefresh") cancels
                    // whichever one is current.
                    this._cancelSource = new CancellationTokenSource();

                    // Reset discards the previous report definition and data, so each case below
                    // must load its own definition, and the data source list is rebuilt from
                    // scratch.
                    this.reportViewer1.Reset();
                    this._rds = new ReportDataSource();
                    this._rds.Value = this.ReportBindingSource;

                    this.reportViewer1.LocalReport.DataSources.Clear();
                    this.reportViewer1.LocalReport.DataSources.Add(this._rds);

                    List<IComputer> computerList = GetSelectedIComputers();
                    // Each computer is one unit of progress. For example, three computers give
                    // itemsTotal 3, so progress text starting "1/" shows (int)(1 / 3 * 100) = 33
                    // percent.
                    itemsTotal = computerList == null ? 1 : (int)computerList.Count();

                    // Each case names the data source, creates the matching report, hands it the
                    // computers and loads its definition. Only when useCachedData is false does it
                    // mark the row in progress, await data for the window and stamp the row with
                    // the completion time. A key with no case loads nothing and leaves DataSource
                    // as it was.
                    switch (ri.Key)
                    {
                        case "Daily":
                            this._rds.Name = "DpActivity";
                            ActivityReport rp2 = new ActivityReport();
                            rp2.IComputerList = computerList;
                            rp2.LoadReport(this.reportViewer1.LocalReport);
                            if (!useCachedData)
                            {
                                ri.LastRefresh = Resources.Messages.FmString.RefreshInProgress;
                                UpdateLastRefreshTime(ri.Key);
                                // The await resumes on the UI thread, so the row updates and
                                // binding that follow can touch controls directly.
                                ri.DataSource = await rp2.GetDataSource(startTime, endTime, this._cancelSource.Token, progress);
                                ri.LastRefresh = I18N.GetSystemLongDateTimeFormat(System.DateTime.Now);
                                UpdateLastRefreshTime(ri.Key);
                            }

                            break;

                        case "ActivitySummary":

                            this._rds.Name = "ActivitySummary";

                            ActivitySummary rbs1 = new ActivitySummary();
                            rbs1.IComputerList = computerList;
                            // This report gets the time window as display text: start and end
                            // dates, or the end date alone when the window has no start.
                            rbs1.DateRange = GetDateRangeString(startTime, endTime);
                            rbs1.LoadReport(this.reportViewer1.LocalReport);
                            if (!useCachedData)
                            {
                                ri.LastRefresh = Resources.Messages.FmString.RefreshInProgress;
                                UpdateLastRefreshTime(ri.Key);
                                ri.DataSource = await rbs1.GetDataSource(startTime, endTime, this._cancelSource.Token, progress);
                                ri.LastRefresh = I18N.GetSystemLongDateTimeFormat(System.DateTime.Now);
                                UpdateLastRefreshTime(ri.Key);
                            }

                            break;

                        case "Licensing":

                            // The period label is blanked for this report, but startTime and
                            // endTime are still passed to GetDataSource.
                            this.toolStripLabelActivity.Text = string.Empty;
                            this._rds.Name = "LicenseStatus";
                            LicenseReport rp3 = new LicenseReport();
                            rp3.IComputerList = computerList;
                            rp3.LoadReport(this.reportViewer1.LocalReport);
                            if (!useCachedData)
                            {
                                ri.LastRefresh = Resources.Messages.FmString.RefreshInProgress;
                                UpdateLastRefreshTime(ri.Key);
                                ri.DataSource = await rp3.GetDataSource(startTime, endTime, this._cancelSource.Token, progress);
                                ri.LastRefresh = I18N.GetSystemLongDateTimeFormat(System.DateTime.Now);
                                UpdateLastRefreshTime(ri.Key);
                            }

                            break;

                        case "HistoricalCapacity":
                            this._rds.Name = "ManagedCapacity";
                            ManagedCapacityReport rp4 = new ManagedCapacityReport();
                            rp4.IComputerList = computerList;
                            // Like ActivitySummary, this report shows the window as text built by
                            // GetDateRangeString.
                            rp4.DateRange = GetDateRangeString(startTime, endTime);
                            rp4.LoadReport(this.reportViewer1.LocalReport);
 
                            if (!useCachedData)
                            {
                                ri.LastRefresh = Resources.Messages.FmString.RefreshInProgress;
                                UpdateLastRefreshTime(ri.Key);
                                ri.DataSource = await rp4.GetDataSource(startTime, endTime, this._cancelSource.Token, progress);
                                ri.LastRefresh = I18N.GetSystemLongDateTimeFormat(System.DateTime.Now);
                                UpdateLastRefreshTime(ri.Key);
                            }

                            break;

                        case "InstalledSoftware":

                            // As for Licensing, the period label is blanked.
                            this.toolStripLabelActivity.Text = string.Empty;

                            this._rds.Name = "SoftwarePackage";
                            SoftwareReport rp5 = new SoftwareReport();
                            rp5.IComputerList = computerList;
                            rp5.LoadReport(this.reportViewer1.LocalReport);
                            if (!useCachedData)
                            {
                                ri.LastRefresh = Resources.Messages.FmString.RefreshInProgress;
                                UpdateLastRefreshTime(ri.Key);
                                ri.DataSource = await rp5.GetDataSource(startTime, endTime, this._cancelSource.Token, progress);
                                ri.LastRefresh = I18N.GetSystemLongDateTimeFormat(System.DateTime.Now);
                                UpdateLastRefreshTime(ri.Key);
                            }

                            break;
                    }

                    // A cached report whose data was never fetched has a null DataSource, so the
                    // binding is left unchanged and the viewer's RefreshReport is not called.
                    if (ri.DataSource != null)
                    {
                        this.ReportBindingSource.DataSource = ri.DataSource;
                        // Passing true signals a schema change as well as new items, so bound
                        // consumers re-read the item properties when one report's data replaces
                        // another's.
                        this.ReportBindingSource.ResetBindings(true);
                        this.reportViewer1.RefreshReport();
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }

            // Cleanup after the try clears the flag, hides the progress bar, switches the action
            // back to Refresh through UpdateActions and resets its Tag, whether the fetch
            // succeeded, failed or was cancelled.
            this._refreshInProgress = false;

            this.toolStripProgressBar1.Visible = false;
            this.UpdateActions();

            this._actionRefresh.Tag = "Refresh";
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Never returns null. Outside group mode the list has one entry for this control's scope
        /// node; in group mode it has one entry per name selected in the GroupStatusControl. Any
        /// exception is traced and the list built so far is returned, which may be empty.
        /// </summary>
        List<IComputer> GetSelectedIComputers()
        {
            List<IComputer> computerList = new List<IComputer>();

            try
            {
                if (!GroupMode)
                {
                    IComputer icomputer = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetIComputer(MyScopeNode);
                    computerList.Add(icomputer);
                }
                else
                {
                    // Get the current selection in the work area.
                    List<string> computerSelection = ((GroupStatusControl)Parent.Parent.Parent).GetSelectedComputers();
  
                    foreach (string selection in computerSelection)
                    {            
                        IComputer icomputer = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetIComputer(selection);
                        computerList.Add(icomputer);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return computerList;
        }

        /// <summary>
        /// Ignores the incoming values: endTime becomes now and startTime comes from the
        /// ReportingDisplayPeriod setting. A missing or unparsable setting leaves NoLimit, which
        /// gives startTime DateTime.MinValue. A numeric string that names no defined member falls
        /// to the default case, a one-day window. For example, Last7Days gives the seven days
        /// ending now.
        /// </summary>
        private void GetStartAndEndTime(ref DateTime startTime, ref DateTime endTime)
        {
            Valmebex.Ux.Parts.Forms.UserReportingSettings.Period period = Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.NoLimit;

            try
            {
                string displayPeriod = Settings.Default.ReportingDisplayPeriod;
                period = (Valmebex.Ux.Parts.Forms.UserReportingSettings.Period)Enum.Parse(typeof(Valmebex.Ux.Parts.Forms.UserReportingSettings.Period), displayPeriod);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            startTime = System.DateTime.Now.AddDays(-30);  // Default 30 days.
            endTime = System.DateTime.Now;

            if (period != null)
            {
                switch (period)
                {
                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.LastHour:
                        startTime = System.DateTime.Now.AddHours(-1);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last24Hours:
                        startTime = System.DateTime.Now.AddDays(-1);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last7Days:
                        startTime = System.DateTime.Now.AddDays(-7);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last30Days:
                        startTime = System.DateTime.Now.AddDays(-30);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last60Days:
                        startTime = System.DateTime.Now.AddDays(-60);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last90Days:
                        startTime = System.DateTime.Now.AddDays(-90);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last180Days:
                        startTime = System.DateTime.Now.AddDays(-180);
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.NoLimit:
                        startTime = System.DateTime.MinValue;
                        break;

                    default:
                        startTime = System.DateTime.Now.AddDays(-1);  // Default 1 day.
                        break;
                }
            }
        }

        /// <summary>
        /// Parses ReportingDisplayPeriod as a Period member name or number. Enum.Parse without an
        /// ignoreCase argument is case-sensitive, so a null, empty or unknown name is traced and
        /// the method returns Last24Hours.
        /// </summary>
        private Valmebex.Ux.Parts.Forms.UserReportingSettings.Period GetRefreshPeriod()
        {
            Valmebex.Ux.Parts.Forms.UserReportingSettings.Period period = Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last24Hours;

            if (period != null)
            {
                try
                {
                    string displayPeriod = Settings.Default.ReportingDisplayPeriod;
                    period = (Valmebex.Ux.Parts.Forms.UserReportingSettings.Period)Enum.Parse(typeof(Valmebex.Ux.Parts.Forms.UserReportingSettings.Period), displayPeriod);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }

            return period;
        }

        /// <summary>
        /// Maps the period to its localized activity label; values outside the named members get
        /// the 24-hour text. If a resource lookup throws, the exception is traced and null is
        /// returned.
        /// </summary>
        private string GetRefreshPeriodLabelActivity(Valmebex.Ux.Parts.Forms.UserReportingSettings.Period period)
        {
            string refreshPeriod = null;

            try
            {
                switch (period)
                {
                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.LastHour:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLastHour;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last24Hours:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast24Hours;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last7Days:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast7Days;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last30Days:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast30Days;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last60Days:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast60Days;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last90Days:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast90Days;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.Last180Days:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast180Days;
                        break;

                    case Valmebex.Ux.Parts.Forms.UserReportingSettings.Period.NoLimit:
                        refreshPeriod = Resources.Messages.FmString.AllActivity;
                        break;

                    default:
                        refreshPeriod = Resources.Messages.FmString.ActivityForTheLast24Hours;
                        break;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return refreshPeriod;
        }

        /// <summary>
        /// Builds a report's date-range text in the current culture's short date format. It gives
        /// "start - end", or only the end date when startTime is DateTime.MinValue, as it is for
        /// NoLimit.
        /// </summary>
        private string GetDateRangeString(DateTime startTime, DateTime endTime)
        {
            string dateRange = null;

            if (DateTime.MinValue == startTime)
            {
                // NoLimit setting or if start time has not yet been set, use the current time as the start point.
                dateRange = string.Format("{0}", endTime.ToShortDateString());
            }
            else
            {
                dateRange = string.Format("{0} - {1}", startTime.ToShortDateString(), endTime.ToShortDateString());
            }

            return dateRange;
        }
        #endregion

        #region Context Menu Item Logic
        /// <summary>
        /// Rebuilds the menu on every opening, so the single Refresh item is always new and
        /// handlers never pile up on it. The item is always enabled; a click during a refresh is
        /// absorbed by HandleAction, which ignores Refresh while one is running.
        /// </summary>
        private void contextMenuStrip_Reporting_Opening(object sender, CancelEventArgs e)
        {
            this.contextMenuStrip_Reporting.Items.Clear();

            var itemRefresh = new ToolStripMenuItem();
            itemRefresh.Name = "toolStripMenuItemRefresh";
            itemRefresh.Text = Resources.Messages.FmString.Refresh;
            itemRefresh.Click += new EventHandler(contextMenuStrip_Reporting_Click);
            itemRefresh.Enabled = true;

            this.contextMenuStrip_Reporting.Items.Add(itemRefresh);
        }

        /// <summary>
        /// Requests a fresh fetch through the same path as the action pane's Refresh.
        /// </summary>
        private async void contextMenuStrip_Reporting_Click(object sender, EventArgs e)
        {
            await this.HandleAction("Refresh");
        }
        #endregion

        #region Double Click Events
        /// <summary>
        /// A double-click on a row requests a fresh fetch of the selected report, the same as the
        /// context menu's Refresh.
        /// </summary>
        private async void listViewReportList_DoubleClick(object sender, EventArgs e)
        {
            await this.HandleAction("Refresh");
        }
        #endregion

        /// <summary>
        /// Shows the separator before the information label only while that label has text, so an
        /// empty label leaves no lone divider.
        /// </summary>
        private void toolStripLabelInformation_TextChanged(object sender, EventArgs e)
        {
            this.toolStripSeparatorInformation.Visible = this.toolStripLabelInformation.Text.Length > 0;
        }

        /// <summary>
        /// Called when the view becomes visible again; clearing _inBackground first is what lets
        /// UpdateActions republish the Refresh action.
        /// </summary>
        internal void OnShow()
        {
            this._inBackground = false;
            this.UpdateActions();
        }

        /// <summary>
        /// Republishes selection data and this control's actions, but only while visible and after
        /// Initialize. Local items are removed first, so repeated calls never duplicate them. The
        /// two inserts at index 0 leave Refresh first, then the separator, then the host's items.
        /// The label follows _refreshInProgress, and Enabled is restored here after a cancel has
        /// disabled it.
        /// </summary>
        private void UpdateActions()
        {
            if (!this._inBackground && this._reportingFormsView != null)
            {
                this._reportingFormsView.SelectionData.Update(this.GetSelectedItems(), false, null, null);

                this._reportingFormsView.SelectionData.DisplayName = Resources.Messages.FmString.Reports;
                this.ClearLocalActionMenuItems();

                // Separate out the added action pane items from the parent.
                this._reportingFormsView.SelectionData.ActionsPaneItems.Insert(0, this._actionSeparator);

                // Add the refresh action item.
                this._reportingFormsView.SelectionData.ActionsPaneItems.Insert(0, this._actionRefresh);

                string itemDisplayName = this._refreshInProgress ? Resources.Messages.FmString.CancelRefresh : Resources.Messages.FmString.Refresh;
                this._actionRefresh.DisplayName = itemDisplayName;
                this._actionRefresh.Enabled = true;

                this._reportingFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.reporting);
            }
        }

        /// <summary>
        /// Removes this control's items before marking it hidden, so the host's pane stops offering
        /// Refresh; UpdateActions then stays inert until OnShow.
        /// </summary>
        internal void OnHide()
        {
            this.ClearLocalActionMenuItems();
            this._inBackground = true;
        }

        /// <summary>
        /// Removes the Refresh action and the separator from the host's actions pane when they are
        /// present; items that are already absent are skipped. It dereferences _reportingFormsView
        /// without a check, so Initialize must have run.
        /// </summary>
        private void ClearLocalActionMenuItems()
        {
            List<Microsoft.ManagementConsole.Action> actions = new List<Microsoft.ManagementConsole.Action>
            {
                this._actionRefresh
            };

            foreach (Microsoft.ManagementConsole.Action actionItems in actions)
            {
                if (actionItems != null && this._reportingFormsView.SelectionData.ActionsPaneItems.Contains(actionItems))
                {
                    this._reportingFormsView.SelectionData.ActionsPaneItems.Remove(actionItems);
                }
            }

            if (this._reportingFormsView.SelectionData.ActionsPaneItems.Contains(this._actionSeparator))
            {
                this._reportingFormsView.SelectionData.ActionsPaneItems.Remove(this._actionSeparator);
            }
        }

        /// <summary>
        /// Handles the action strings "Refresh" and "CancelRefresh"; any other string does nothing.
        /// Refresh is ignored while a refresh runs. Otherwise the Tag reads CancelRefresh for the
        /// duration, and RefreshReport's cleanup resets it to Refresh.
        /// </summary>
        internal async Task HandleAction(string action)
        {
            switch (action)
            {
                case "Refresh":
                    if (this._refreshInProgress)
                    {
                        break;
                    }

                    this._actionRefresh.Tag = "CancelRefresh";
                    await this.RefreshReport(false);
                    break;

                case "CancelRefresh":
                    // Cancelling signals the token handed to GetDataSource. The action stays
                    // disabled and relabelled until RefreshReport's cleanup calls UpdateActions,
                    // which re-enables it. _cancelSource is null before any refresh has started,
                    // so this case assumes one has.
                    this._cancelSource.Cancel();
                    this._actionRefresh.DisplayName= Resources.Messages.FmString.CancelingInProgress;
                    this._actionRefresh.Enabled = false;
                    this._actionRefresh.Tag = "Refresh";
                    break;
            }
        }
    }
}
#pragma warning restore 1591
