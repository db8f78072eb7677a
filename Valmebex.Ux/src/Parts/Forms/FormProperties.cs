/*
 * Builds a property-sheet dialog entirely in code and tracks its pages by key, showing one page at
 * a time as the list selection changes. A page is recorded as shown the first time it is
 * displayed, and only those pages take part when OK or Apply asks each page whether it may
 * continue. A counter of outstanding operations drives the status line, the busy bar and the
 * cursor. SubmitTask uses the same counter while it runs a WorkloadTask's work on the thread pool
 * and then its UpdateUI step back on the dialog's thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// Property sheet: a list of pages on the left, the selected page on the right, OK/Cancel/Apply
    /// below and a status line. Derived sheets add their pages on load with AddPage and a list item
    /// whose Tag is the page key, then call SetInitialPage. OK and Apply ask every page that has
    /// been shown IsOkayToContinue (sync, then async), as a page that was never shown has loaded
    /// nothing to store; a page that refuses is shown and the sheet stays open.
    /// </summary>
    public class FormProperties : Form
    {
        private readonly Dictionary<string, FcmPropertiesUserControl> _pages = new Dictionary<string, FcmPropertiesUserControl>();
        /// <summary>
        /// Pages displayed at least once; entries are added in ShowPageAsync and never removed, so
        /// a page stays in the OK/Apply check after the user leaves it.
        /// </summary>
        private readonly HashSet<FcmPropertiesUserControl> _shownPages = new HashSet<FcmPropertiesUserControl>();
        /// <summary>
        /// The visible page; ShowPageAsync hides it before showing another and ignores a reselect
        /// of the same page.
        /// </summary>
        private FcmPropertiesUserControl _currentPage;
        /// <summary>
        /// Number of StartAsyncOperation calls not yet ended; for example, two starts and one end
        /// still leave the busy bar and cursor on.
        /// </summary>
        private int _asyncOperations;

        protected ListView listView1;
        private Panel panelPages;
        private Panel panelButtons;
        private Button buttonOk;
        private Button buttonCancel;
        private Button buttonApply;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripProgressBar toolStripProgressBar1;

        /// <summary>Key of the page shown first; the first listed page when unset or unknown.</summary>
        public string InitialPage { get; set; }

        public string InstanceName { get; set; }

        public FmScopeNode MyComputerScopeNode { get; set; }

        public FmScopeNode LogFilesScopeNode { get; set; }

        public WorkloadHostControl WorkloadHostControl { get; set; }

        public DpCommon.WorkloadType WorkloadType { get; set; }

        public FormProperties FmParentForm
        {
            get { return this; }
        }

        public string StatusLabel
        {
            get { return toolStripStatusLabel1.Text; }
            set { toolStripStatusLabel1.Text = value; }
        }

        public bool ApplyButtonEnabled
        {
            get { return buttonApply.Enabled; }
            set { buttonApply.Enabled = value; }
        }

        public FormProperties()
        {
            // The order of these images is what GetImageIndex counts on: index 0 is Settings, 1
            // StorageDevice, 2 Lock, and so on up to 12 for Gear.
            var images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            foreach (var icon in new[] { FmImage.Settings, FmImage.StorageDevice, FmImage.Lock, FmImage.Schedule, FmImage.Performance, FmImage.Tools, FmImage.Users, FmImage.Globe, FmImage.Reporting, FmImage.WebPage, FmImage.Computer, FmImage.Dbs, FmImage.Gear })
                images.Images.Add(icon);

            listView1 = new ListView { Dock = DockStyle.Left, Width = 170, View = View.List, MultiSelect = false, HideSelection = false, ShowItemToolTips = true, SmallImageList = images, Name = "listView1" };
            listView1.SelectedIndexChanged += listView1_SelectedIndexChanged;
            panelPages = new Panel { Dock = DockStyle.Fill, Name = "panelPages" };
            buttonOk = new Button { Text = "OK", Anchor = AnchorStyles.Top | AnchorStyles.Right, Name = "buttonOk" };
            buttonCancel = new Button { Text = FmString.Cancel, Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            // OK has no DialogResult, so it closes the sheet only when its click handler sets one
            // after the pages agree; Cancel closes directly through its DialogResult and
            // CancelButton.
            buttonApply = new Button { Text = FmString.ApplyShortcut, Anchor = AnchorStyles.Top | AnchorStyles.Right, Enabled = false, Name = "buttonApply" };
            buttonOk.Click += buttonOk_Click;
            buttonApply.Click += buttonApply_Click;
            panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 36, Name = "panelButtons" };
            panelButtons.Controls.AddRange(new Control[] { buttonOk, buttonCancel, buttonApply });
            panelButtons.Resize += (s, e) => LayoutButtons();
            toolStripStatusLabel1 = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            toolStripProgressBar1 = new ToolStripProgressBar { Style = ProgressBarStyle.Marquee, Visible = false };
            statusStrip1 = new StatusStrip();
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel1, toolStripProgressBar1 });

            SuspendLayout();
            // Docking is laid out from the last added control back, so statusStrip1 takes the
            // bottom edge, panelButtons sits above it, listView1 takes the left and panelPages
            // fills the rest; changing the add order changes this stacking.
            Controls.Add(panelPages);
            Controls.Add(listView1);
            Controls.Add(panelButtons);
            Controls.Add(statusStrip1);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(584, 490);
            ResumeLayout(false);
        }

        private void LayoutButtons()
        {
            // Places the buttons right to left with 6-pixel gaps; with a 584-wide panel and
            // 75-wide buttons, Apply lands at x 503, Cancel at 422 and OK at 341.
            var x = panelButtons.ClientSize.Width - 6;
            foreach (var button in new[] { buttonApply, buttonCancel, buttonOk })
            {
                x -= button.Width;
                button.Location = new Point(x, 6);
                x -= 6;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Pages are added and the initial item selected before base.OnLoad raises the Load
            // event, so Load handlers already see the pages.
            OnFormPropertiesLoad();
            base.OnLoad(e);
        }

        /// <summary>
        /// Called when the sheet loads; derived sheets add their pages here.
        /// </summary>
        protected virtual void OnFormPropertiesLoad()
        {
        }

        /// <summary>
        /// Registers a page under a key (a later page with the same key replaces it); the page stays
        /// hidden until its list item is selected.
        /// </summary>
        public void AddPage(string key, FcmPropertiesUserControl page)
        {
            FcmPropertiesUserControl old;
            if (_pages.TryGetValue(key, out old))
                panelPages.Controls.Remove(old);

            page.FmPropertySheet = this;
            // An existing page state is kept; only a page without one gets a fresh
            // FmPropertyPageInfo.
            if (page.FmPropertyPage == null)
                page.FmPropertyPage = new FmPropertyPageInfo();
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            _pages[key] = page;
            panelPages.Controls.Add(page);
        }

        public int GetImageIndex(string key)
        {
            // Tests run in order and the first match wins, so "TSMPWD" gets 2 (Lock), not 1; a
            // null or unmatched key gets 0 (Settings).
            key = key ?? string.Empty;
            if (key.EndsWith("PWD")) return 2;
            if (key.StartsWith("TSM")) return 1;
            if (key.StartsWith("POLICY")) return 3;
            if (key.EndsWith("CAPACITY") || key.EndsWith("LICENSING") || key.EndsWith("PERFORMANCE")) return 4;
            if (key.EndsWith("DIAGNOSTICS") || key.EndsWith("DIAGNOSIS")) return 5;
            if (key.EndsWith("LOGIN")) return 6;
            if (key.EndsWith("REGIONAL")) return 7;
            if (key.EndsWith("LOGGING") || key == "REPORTING") return 8;
            if (key == "FAVORITELINKS") return 9;
            if (key == "DASHBOARD") return 10;
            if (key.StartsWith("ALWAYSON")) return 11;
            if (key.EndsWith("BACKUP") || key.EndsWith("CUSTOMIZE")) return 12;
            return 0;
        }

        /// <summary>
        /// Selects the list item of InitialPage, or the first item; selecting shows the page.
        /// </summary>
        public void SetInitialPage()
        {
            // The first item is kept as a fallback and is replaced by the item whose Tag equals
            // InitialPage, where the loop stops.
            ListViewItem initial = null;
            foreach (ListViewItem item in listView1.Items)
            {
                if (initial == null || (item.Tag as string) == InitialPage)
                    initial = item;
                if ((item.Tag as string) == InitialPage)
                    break;
            }

            // Selecting the item raises SelectedIndexChanged, which shows its page; an empty list
            // selects nothing.
            if (initial != null)
                initial.Selected = true;
        }

        private async void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the old item is deselected, before the new one is
            // selected; that pass has nothing to show.
            if (listView1.SelectedItems.Count == 0)
                return;

            // The handler is async void, so a failure from a page's activation is traced here
            // instead of reaching the message loop.
            try
            {
                await ShowPageAsync(listView1.SelectedItems[0].Tag as string);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async Task ShowPageAsync(string key)
        {
            FcmPropertiesUserControl page;
            // An unknown key or the page already shown is a no-op, so SetActive is not run again
            // when the same item is reselected.
            if (key == null || !_pages.TryGetValue(key, out page) || page == _currentPage)
                return;

            Tm.TraceInformation(Tm.TraceFm, "showing property page {0}", key);
            if (_currentPage != null)
                _currentPage.Visible = false;
            _currentPage = page;
            // The page counts as shown before SetActive runs, so it is checked on OK or Apply even
            // if its activation fails.
            _shownPages.Add(page);
            page.Visible = true;
            page.SetActive();
            await page.SetActiveAsync();
        }

        /// <summary>
        /// Asks each shown page in turn; the first page that refuses is shown and false returned.
        /// </summary>
        private async Task<bool> ApplyPagesAsync()
        {
            foreach (var pair in _pages)
            {
                if (!_shownPages.Contains(pair.Value))
                    continue;
                // The async check runs only when the synchronous one passes; the first refusing
                // page stops the loop, and later pages are not asked.
                if (!pair.Value.IsOkayToContinue() || !await pair.Value.IsOkayToContinueAsync())
                {
                    Tm.TraceInformation(Tm.TraceFm, "property page {0} is not okay to continue", pair.Key);
                    // Selecting only the refusing page's item raises SelectedIndexChanged, which
                    // brings that page into view.
                    foreach (ListViewItem item in listView1.Items)
                        item.Selected = (item.Tag as string) == pair.Key;
                    return false;
                }
            }

            return true;
        }

        private async void buttonOk_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Assigning DialogResult on a modal form closes it, so a refusal leaves the sheet open
            // on the refusing page.
            if (await ApplyPagesAsync())
                DialogResult = DialogResult.OK;
        }

        private async void buttonApply_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Apply is turned off after a successful apply; a page must enable it again.
            if (await ApplyPagesAsync())
                ApplyButtonEnabled = false;
        }

        /// <summary>
        /// Shows the text in the status line with a busy bar until the matching EndAsyncOperation.
        /// </summary>
        public void StartAsyncOperation(string text)
        {
            _asyncOperations++;
            UpdateStatusBarInfo(text);
            Cursor = Cursors.AppStarting;
        }

        public void EndAsyncOperation()
        {
            // Extra EndAsyncOperation calls cannot drive the count below zero.
            if (_asyncOperations > 0)
                _asyncOperations--;
            if (_asyncOperations == 0)
            {
                EndStatusBarInfo();
                Cursor = Cursors.Default;
            }
        }

        public void UpdateStatusBarInfo(string text)
        {
            StatusLabel = text;
            toolStripProgressBar1.Visible = true;
        }

        public void EndStatusBarInfo()
        {
            StatusLabel = string.Empty;
            toolStripProgressBar1.Visible = false;
        }

        /// <summary>
        /// Runs a page's task off the console thread: BackgroundWork, then BackgroundWorkComplete,
        /// then UpdateUI back on this thread; the status line shows its description meanwhile.
        /// </summary>
        public async void SubmitTask(WorkloadTask task)
        {
            StartAsyncOperation(task.Description);
            try
            {
                // BackgroundWork and BackgroundWorkComplete both run on the thread pool, in that
                // order, and a null delegate is skipped; UpdateUI runs after the await, back on
                // the dialog's thread.
                await Task.Run(() =>
                {
                    task.BackgroundWork?.Invoke(task);
                    task.BackgroundWorkComplete?.Invoke(task);
                });
                task.UpdateUI?.Invoke(task);
            }
            catch (Exception ex)
            {
                // If a background step throws, UpdateUI is skipped and the exception is only
                // traced.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // Reached on success and on failure alike, because the catch does not rethrow, so each
            // StartAsyncOperation here is matched by one end.
            EndAsyncOperation();
        }
    }
}
