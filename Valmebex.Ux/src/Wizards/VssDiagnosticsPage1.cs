/*
 * Presents a wizard page where the user checks the volumes to test, next to a collapsible panel
 * that lists the providers, writers or snapshots that DpVssDiagnostics returns for the IComputer
 * given to the constructor. On first activation SetActiveAsync stores the platform in the wizard
 * context, runs InitializePage, loads volumes and then providers, collapses the panel and starts
 * _timer. Each Update*Async load sets _refreshIsInProgress, which ConfigureNextButton and
 * IsOkayToContinue read, so Next is enabled only when no load is running and at least one volume
 * is checked. IsOkayToContinue passes the checked volume paths and the resync choice on through
 * WizardForm.Context after a Yes/No warning, and buttonCopyInfo_Click copies the visible lists to
 * the clipboard as padded text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Vss;
using Valmebex.Resources.Images;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// Class for System Information Wizard Page 1
    /// </summary>
    public partial class VssDiagnosticsPage1 : Wizards.WizardPageBase
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="icomputer"></param>
        public VssDiagnosticsPage1(IComputer icomputer)
        {
            // IComputer must be assigned before DpVssDiagnostics is built from it; a null computer
            // counts as the local node in _isLocalNode.
            IComputer = icomputer;
            _dpVssDiagnostics = new DpVssDiagnostics(IComputer);
            
            _isLocalNode = (IComputer == null || IComputer.IsLocalComputer);

            // InitializeComponent has to run before NlsAdjustments, because NlsAdjustments resizes
            // and moves controls that only exist once the designer code has created them.
            InitializeComponent();
            NlsAdjustments();
        }

        // Define the event to display message in process
        /// <summary>
        /// Delegate of the Start TaskProcessing data.
        /// </summary>
        /// <param name="sender">The sender name.</param>
        /// <param name="e">The event arguments.</param>
        public delegate void TaskProcessing(object sender, EventArgs e);

        /// <summary>
        /// Event for start the task processing.
        /// </summary>
        public event TaskProcessing StartTaskProcessing;

        /// <summary>
        /// True while one of the Update*Async loads runs; ConfigureNextButton and IsOkayToContinue
        /// both read it to block moving on mid-load, and each load clears it in its finally block.
        /// </summary>
        private bool _refreshIsInProgress;
        private DpVssDiagnostics _dpVssDiagnostics;
        private bool _isLocalNode;
        /// <summary>
        /// Makes SetActiveAsync load only on the first activation; later activations keep the
        /// existing lists and the user's checked volumes.
        /// </summary>
        private bool _dataIsLoaded;

        #region NLS fixes

        /// <summary>
        ///   Various NLS cleanups that cannot be done/done properly in the Visual Studio Forms Editor
        /// </summary>
        private void NlsAdjustments()
        {
            // The three-letter Windows UI language name is lowercased, so "FRA" and "fra" both
            // match the checks below; any other language keeps the designer layout unchanged.
            string language = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();

            if (language.Equals("fra"))
            {
                // French, Spanish and German each widen the resync checkbox (360, 400 and 360
                // pixels) and bring the info button to the front, so it draws above any control
                // the wider checkbox now overlaps.
                checkBoxResyncLunTests.Width = 360;
                buttonSystemInformation.BringToFront();
            }
            else if (language.Equals("esp"))
            {
                checkBoxResyncLunTests.Width = 400;
                buttonSystemInformation.BringToFront();
            }
            else if (language.Equals("deu"))
            {
                checkBoxResyncLunTests.Width = 360;
                buttonSystemInformation.BringToFront();
                // German also makes the resync label taller (56 pixels) and moves the info panel
                // to (19, 225).
                labelResyncLunTests.Height = 56;
                panelSystemInformation.Location = new System.Drawing.Point(19, 225);
            }
        }
        #endregion

        /// <summary>
        /// Action done when page became active       
        /// </summary>
        /// <returns>task</returns>
        public override async System.Threading.Tasks.Task SetActiveAsync()
        {
            // The whole load sequence runs only once, and its steps are awaited one after another
            // rather than run together.
            if (!_dataIsLoaded)
            {
                // Stores the platform string in the shared wizard context before any load starts.
                WizardForm.Context["platform"] = StringUtils.GetPlatform();
                // InitializePage sets buttonSystemInformation.Tag to false, which the UpdatePanel
                // call below depends on, so it must run first.
                await InitializePage();

                await UpdateVolumesAsync();
                await UpdateProvidersAsync();
                // With Tag false, UpdatePanel hides the info panel, sets the button text to the
                // show label and flips Tag to true, so the page opens with the panel collapsed.
                UpdatePanel();

                // _timer is started once here; timer1_Tick stops it and raises
                // StartTaskProcessing.
                _timer.Enabled = true;
                _timer.Start();

                _dataIsLoaded = true;

                // Runs after the loads so Next reflects the loaded volumes: it is enabled only if
                // a volume is already checked.
                ConfigureNextButton();
            }
        }

        /// <summary>
        /// Checks whether [is okay to continue] [the specified result].
        /// </summary>
        /// <param name="result">Reference to the dialog result which would be returned if we canceled.</param>
        /// <returns>True if it is okay to continue.</returns>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool okayToContinue = false;
            // While a list is loading the method returns false and leaves the wizard context
            // untouched.
            if (!_refreshIsInProgress)
            {
                var volumeString = string.Empty;
                var firstOne = true;
                // Joins the VolumePath of each checked row with commas, in list order; for example
                // checked rows "C:\" and "E:\" give "C:\,E:\".
                foreach (ListViewItem item in listViewVolumes.Items)
                {
                    if (item.Checked)
                    {
                        var volume = item.Tag as VssVolume;
                        if (firstOne)
                        {
                            volumeString += volume.VolumePath;
                            firstOne = false;
                        }
                        else
                        {
                            volumeString += "," + volume.VolumePath;
                        }
                    }
                }
                // Both context values are written even when nothing is checked, so the context
                // then holds an empty volume string and the current resync choice.
                WizardForm.Context["VssVolumesToTest"] = volumeString;
                WizardForm.Context["PerformResyncTest"] = checkBoxResyncLunTests.Checked ? "Yes" : "No";
                // An empty string means no volume was checked, so the method returns false without
                // asking anything.
                okayToContinue = (!string.IsNullOrEmpty(volumeString));
                if (okayToContinue)
                {
                    DialogResult response;
                    // Any answer other than Yes keeps the user on this page.
                    response = MessageHandler.DisplayQuestionYesNo(FmString.VssTestCascadeDeletionWarning, FmString.Warning);
                    if (response != DialogResult.Yes)
                    {
                        okayToContinue = false;
                    }
                }
            }
            return okayToContinue;
        }

        #region Private API Methods

        /// <summary>
        /// Initialize the page
        /// </summary>
        /// <returns>task</returns>
        private async System.Threading.Tasks.Task InitializePage()
        {
            using (new Tm_EnterExit())
            {
                try
                {
                    // AddStrip appends the hard-drive bitmap to imageList1, the small image list
                    // of listViewVolumes whose rows use ImageIndex 0.
                    imageList1.Images.AddStrip(FmImage.HardDrive.ToBitmap());
                    // Tag holds the state the next UpdatePanel call applies: false means that call
                    // hides the panel, true means it shows it.
                    buttonSystemInformation.Tag = false;

                    panelSystemInformation.Visible = true;
                    listViewVolumes.Enabled = true;
                    listViewVolumes.CheckBoxes = true;
                    labelWhichVolumesToTest.Text = FmString.WhichVolumesToTest;

                    // The resync label and checkbox start hidden and are shown only when the OS
                    // and license checks below both pass.
                    labelResyncLunTests.Visible = false;
                    checkBoxResyncLunTests.Visible = false;

                    OperatingSystem os = Environment.OSVersion;

                    // && binds tighter than ||, so the test reads Major > 6 or (Major 6 and Minor
                    // at least 2): version 6.1 fails, while 6.2 and 10.0 pass.
                    if (os.Platform == PlatformID.Win32NT &&
                        (os.Version.Major > 6 || os.Version.Major == 6 && os.Version.Minor >= 2))
                    {
                        // OemLayer is built for the selected computer and refreshed before
                        // FcmLicenseInstalled is read.
                        var oemLayer = new OemLayer(IComputer);
                        await oemLayer.RefreshAsync();
                        if (oemLayer.FcmLicenseInstalled)
                        {
                            labelResyncLunTests.Visible = true;
                            checkBoxResyncLunTests.Visible = true;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure is traced and swallowed, so the page still shows; the resync
                    // controls stay hidden if the failure came before they were made visible.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Define the Columns for the list view box Volumes
        /// </summary>
        public void ColumnHeadersVolumes()
        {
            // Each ColumnHeaders* method clears rows and columns before adding new ones, so
            // calling it again replaces the layout rather than appending columns.
            listViewVolumes.Items.Clear();
            listViewVolumes.View = View.Details;
            List<ColumnHeader> allHeaders = new List<ColumnHeader>
            {
                new ColumnHeader {Text = FmString.VolumePath, Width = 100},
                new ColumnHeader {Text = FmString.VolumeName, Width = 300}
            };
            listViewVolumes.Columns.Clear();
            listViewVolumes.Columns.AddRange(allHeaders.ToArray());
        }

        /// <summary>
        /// Define the Columns for the list view box Providers
        /// </summary>
        public void ColumnHeadersProviders()
        {
            // These four columns must match the row text plus three subitems that
            // RefreshDataProviders adds, and the count of 4 that buttonCopyInfo_Click checks.
            listViewVssResults.Items.Clear();
            listViewVssResults.View = View.Details;
            List<ColumnHeader> allHeaders = new List<ColumnHeader>
            {
                new ColumnHeader {Text = FmString.Type, Width = 50},
                new ColumnHeader {Text = FmString.Version, Width = 50},
                new ColumnHeader {Text = FmString.Name, Width = 200},
                new ColumnHeader {Text = FmString.Id, Width = 300},
            };
            listViewVssResults.Columns.Clear();
            listViewVssResults.Columns.AddRange(allHeaders.ToArray());
        }

        /// <summary>
        /// Define the Columns for the list view box Writers
        /// </summary>
        public void ColumnHeadersWriters()
        {
            // listViewVssResults is shared by providers, writers and snapshots, so switching views
            // rebuilds its columns; these four match RefreshDataWriters and the copy check for 4
            // subitems.
            listViewVssResults.Items.Clear();
            listViewVssResults.View = View.Details;
            List<ColumnHeader> allHeaders = new List<ColumnHeader>
            {
                new ColumnHeader {Text = FmString.Name, Width = 150},
                new ColumnHeader {Text = FmString.State, Width = 150},
                new ColumnHeader {Text = FmString.LastError, Width = 150},
                new ColumnHeader {Text = FmString.Id, Width = 150}
            };
            listViewVssResults.Columns.Clear();
            listViewVssResults.Columns.AddRange(allHeaders.ToArray());
        }

        /// <summary>
        /// Define the Columns for the list view box Snapshots
        /// </summary>
        public void ColumnHeadersSnapshots()
        {
            // Five columns, matching the row text plus four subitems of RefreshDataSnapshots and
            // the copy check for 5.
            listViewVssResults.Items.Clear();
            listViewVssResults.Columns.Clear();
            listViewVssResults.View = View.Details;
            List<ColumnHeader> allHeaders = new List<ColumnHeader>
            {
                new ColumnHeader {Text = FmString.Created, Width = 150},
                new ColumnHeader {Text = FmString.OriginalVolume, Width = 150},
                new ColumnHeader {Text = FmString.ShadowCopyVolume, Width = 150},
                new ColumnHeader {Text = FmString.Provider, Width = 150},                
                new ColumnHeader {Text = FmString.Attributes, Width = 150}
            };
            listViewVssResults.Columns.AddRange(allHeaders.ToArray());
        }

        /// <summary>
        /// Publish the collections of Volumes
        /// </summary>
        /// <param name="items">aggregated data</param>
        public void RefreshDataVolumes(VssVolumeList items)
        {
            // A null list is traced and thrown before the view is touched; an empty list simply
            // leaves the view empty.
            if (items == null)
            {
                Tm.TraceError(Tm.TraceFm, 0, "RefreshDataVolumes - Throwing null argument exception");
                throw new ArgumentNullException("RefreshDataVolumes");
            }

            // Old rows are removed first, so the view shows only the new list.
            listViewVolumes.Items.Clear();
            foreach (VssVolume item in items)
            {
                // populate the view with Column 1
                var listViewItem = new ListViewItem();
                // The VssVolume goes in Tag so IsOkayToContinue can read VolumePath from checked
                // rows; Text fills the first column and one subitem the second, giving each row 2
                // subitems.
                listViewItem.Tag = item;
                listViewItem.Text = item.VolumePath;
                listViewItem.UseItemStyleForSubItems = false;
                listViewItem.ImageIndex = 0;

                listViewItem.SubItems.Add(item.VolumeName);

                listViewVolumes.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Publish the collections of Providers
        /// </summary>
        /// <param name="items">aggregated data</param>
        public void RefreshDataProviders(VssProviderList items)
        {
            // clean the list
            listViewVssResults.Items.Clear();
            
            // Each provider becomes one row: Type as the row text, then Version, Name and Id, for
            // 4 subitems in all; Tag keeps the VssProvider.
            foreach (VssProvider item in items)
            {
                // populate the view with Column 1
                var listViewItem = new ListViewItem();
                listViewItem.Tag = item;
                listViewItem.Text = item.Type;
                listViewItem.UseItemStyleForSubItems = false;
                listViewItem.ImageIndex = 0;

                // populate the view with Column 2
                listViewItem.SubItems.Add(item.Version);

                // populate the view with Column 3
                listViewItem.SubItems.Add(item.Name);

                //populate the view with Column 4
                listViewItem.SubItems.Add(item.Id);

                listViewVssResults.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Publish the collections of Writers
        /// </summary>
        /// <param name="items">aggregated data</param>
        public void RefreshDataWriters(VssWriterList items)
        {
            // clean the list
            listViewVssResults.Items.Clear();

            // The writer's Name is the row text and State, LastError and Id follow, for 4
            // subitems; the placeholder from UpdateWritersAsync sets only Name, so its message
            // shows in the first column.
            foreach (VssWriter item in items)
            {
                // populate the view with Column 0
                var listViewItem = new ListViewItem();
                listViewItem.Tag = item;
                listViewItem.Text = item.Name;
                listViewItem.UseItemStyleForSubItems = false;
                listViewItem.ImageIndex = 0;

                // populate the view with Column 1
                listViewItem.SubItems.Add(item.State);

                // populate the view with Column 2
                listViewItem.SubItems.Add(item.LastError);

                //populate the view with Column 3
                listViewItem.SubItems.Add(item.Id);

                listViewVssResults.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Publish the collections of Snaphots
        /// </summary>
        /// <param name="items">aggregated data</param>
        public void RefreshDataSnapshots(VssSnapshotList items)
        {
            // clean the list
            listViewVssResults.Items.Clear();

            // CreationTime is the row text, followed by four more subitems; the placeholder from
            // UpdateSnapshotsAsync sets only CreationTime, so its message shows in the first
            // column.
            foreach (VssSnapshot item in items)
            {
                // populate the view with Column 0
                var listViewItem = new ListViewItem();
                listViewItem.Tag = item;
                listViewItem.Text = item.CreationTime;
                listViewItem.UseItemStyleForSubItems = false;
                listViewItem.ImageIndex = 0;

                // populate the view with Column 1
                listViewItem.SubItems.Add(item.OriginalVolume);

                // populate the view with Column 2
                listViewItem.SubItems.Add(item.ShadowCopyVolume);

                // populate the view with Column 3
                listViewItem.SubItems.Add(item.Provider);

                // populate the view with Column 4
                listViewItem.SubItems.Add(item.Attributes);

                listViewVssResults.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// View Handler - called when Page Load
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">args</param>
        private void ConfigPage1_Load(object sender, EventArgs e)
        {
        }

        #endregion

        #region System Handlers - Events

        /// <summary>
        /// Created with the page; SetActiveAsync starts it after the first load.
        /// </summary>
        private Timer _timer = new Timer();
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping and disabling first means each start yields one raise of
            // StartTaskProcessing rather than one per interval.
            _timer.Stop();
            _timer.Enabled = false;
            // Fire off the event to Display message in the dialog process
            StartTaskProcessing(sender, e);
        }
        private void buttonSystemInformation_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Each click toggles the info panel, using the state kept in
            // buttonSystemInformation.Tag.
            UpdatePanel();
        }
                
        private void UpdatePanel()
        {
            // Tag true shows the panel and offers hide; Tag false hides it and offers show; each
            // call flips Tag, so successive calls alternate.
            var retVal = (bool)buttonSystemInformation.Tag;
            if (retVal)
            {
                panelSystemInformation.Visible = true;
                buttonSystemInformation.Text = FmString.HideVSSInformation;
                buttonSystemInformation.Tag = false;
            }
            else
            {
                panelSystemInformation.Visible = false;
                buttonSystemInformation.Text = FmString.ShowVSSInformation;
                buttonSystemInformation.Tag = true;
            }
        }

        /// <summary>
        /// Handler passed by the hosting form for reload previously loaded page (by BP request)
        /// </summary>
        /// <param name="sender">button ReRun</param>
        /// <param name="e">args</param>
        private async void buttonReRun_Click(object sender, EventArgs e)
        {
            // Only InitializePage runs again here: the resync controls and the OS and license
            // checks are redone, but the volume and VSS lists are not reloaded.
            Tm.TrackUx();
            await InitializePage();
        }
        #endregion
        private async void radioButtonProviders_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for both the radio button being cleared and the one being set;
            // the Checked test makes only the newly selected one load.
            if (radioButtonProviders.Checked)
            {
                await UpdateProvidersAsync();
            }
        }
        private async void radioButtonWriters_CheckedChanged(object sender, EventArgs e)
        {
            // Writers are fetched anew on each selection; nothing is cached between switches.
            if (radioButtonWriters.Checked)
            {
                await UpdateWritersAsync();
            }
        }
        private async void radioButtonSnapshots_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSnapshots.Checked)
            {
                await UpdateSnapshotsAsync();
            }
        }

        #region Background Worker and Its Helper Methods

        /// <summary>
        /// Each Update*Async has the same shape: set the busy flag and wait cursor, rebuild the
        /// columns, refresh Next, await the data layer, replace an empty result with one message
        /// row, then clear the flag and refresh Next in finally.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateVolumesAsync()
        {
            using (new Tm_EnterExit())
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    ColumnHeadersVolumes();
                    // The flag is set before ConfigureNextButton so Next stays disabled for the
                    // whole fetch.
                    _refreshIsInProgress = true;

                    ConfigureNextButton();
                    VssVolumeList volumeList = await _dpVssDiagnostics.GetVolumeListAsync();
                    // An empty result gets one placeholder volume whose VolumeName carries the
                    // no-volumes message, so the list shows text instead of nothing.
                    if (volumeList.Count == 0)
                    {
                        // Delete the items created by dp layer.
                        volumeList.Clear();

                        // Add one item in the fm layer to show the message.
                        volumeList.Add(new VssVolume() { VolumeName = FmString.NoVolumesDetected });

                        // Disable the next button
                        if (WizardForm != null)
                        {
                            // With no volumes, the wizard buttons switch to the middle state
                            // without Next.
                            WizardForm.SetButtons(WizardFormBase.WizardButtonsState.MiddleNoNext);
                        }
                    }

                    RefreshDataVolumes(volumeList);
                }
                catch (Exception ex)
                {
                    // Errors are traced and swallowed; the view then keeps no rows, since the
                    // column reset above already cleared them.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    // finally clears the flag even after an error, so Next is not left blocked.
                    _refreshIsInProgress = false;
                    ConfigureNextButton();
                }
            }
        }

        private async System.Threading.Tasks.Task UpdateProvidersAsync()
        {
            using (new Tm_EnterExit())
            {
                try
                {
                    _refreshIsInProgress = true;
                    Cursor.Current = Cursors.WaitCursor;

                    // while updating this list disable interactive buttons right away
                    radioButtonWriters.Enabled = false;
                    // The other two view buttons are disabled so another list load cannot start
                    // during this fetch; finally enables them again.
                    radioButtonSnapshots.Enabled = false;

                    ColumnHeadersProviders();
                    ConfigureNextButton();
                    VssProviderList providerList = await _dpVssDiagnostics.GetProviderListAsync();
                    // An empty provider list becomes one row whose Name holds the message; it
                    // shows in the third column because Type is not set.
                    if (providerList.Count == 0)
                    {
                        // Delete the items created by dp layer.
                        providerList.Clear();

                        // Add one item in the fm layer to show the message.
                        providerList.Add(new VssProvider() { Name = FmString.NoProvidersDetected });
                    }
                    RefreshDataProviders(providerList);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    _refreshIsInProgress = false;
                    radioButtonWriters.Enabled = true;
                    radioButtonSnapshots.Enabled = true;
                    ConfigureNextButton();
                }
            }
        }

        private async System.Threading.Tasks.Task UpdateWritersAsync()
        {
            using (new Tm_EnterExit())
            {
                try
                {
                    _refreshIsInProgress = true;
                    Cursor.Current = Cursors.WaitCursor;

                    ColumnHeadersWriters();
                    // while updating this list disable interactive buttons right away
                    radioButtonProviders.Enabled = false;
                    radioButtonSnapshots.Enabled = false;

                    ConfigureNextButton();
                    VssWriterList writerList = await _dpVssDiagnostics.GetWriterListAsync();
                    if (writerList.Count == 0)
                    {
                        // Delete the items created by dp layer.
                        writerList.Clear();

                        // Add one item in the fm layer to show the message.
                        writerList.Add(new VssWriter() { Name = FmString.NoWritersDetected });
                    }
                    RefreshDataWriters(writerList);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    _refreshIsInProgress = false;
                    radioButtonProviders.Enabled = true;
                    radioButtonSnapshots.Enabled = true;
                    ConfigureNextButton();
                }
            }
        }

        private async System.Threading.Tasks.Task UpdateSnapshotsAsync()
        {
            using (new Tm_EnterExit())
            {
                try
                {
                    _refreshIsInProgress = true;
                    Cursor.Current = Cursors.WaitCursor;
                    radioButtonProviders.Enabled = false;

                    // while updating this list disable interactive buttons right away
                    radioButtonWriters.Enabled = false;

                    ColumnHeadersSnapshots();
                    ConfigureNextButton();

                    VssSnapshotList snapshotList = await _dpVssDiagnostics.GetSnapshotListAsync();
                    // Same empty-list handling; the message goes in CreationTime, the first column
                    // of the snapshot view.
                    if (snapshotList.Count == 0)
                    {
                        // Delete the items created by dp layer.
                        snapshotList.Clear();

                        // Add one item in the fm layer to show the message.
                        snapshotList.Add(new VssSnapshot() { CreationTime = FmString.NoSnapshotsDetected });
                    }
                    RefreshDataSnapshots(snapshotList);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    _refreshIsInProgress = false;
                    radioButtonProviders.Enabled = true;
                    radioButtonWriters.Enabled = true;
                    ConfigureNextButton();
                }
            }
        }

        #endregion
        #region Buttons Events

        private void listViewVolumes_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
             // Checking or unchecking a volume re-evaluates Next at once.
             ConfigureNextButton();
        }

        private void ConfigureNextButton()
        {
            bool itemSelected = false;
            // During a refresh the loop is skipped, so Next stays disabled whatever is checked.
            if (!_refreshIsInProgress)
            {
                // Next is enabled as soon as one checked row is found; for rows unchecked,
                // checked, unchecked the loop stops at the second.
                foreach (ListViewItem tempItem in listViewVolumes.Items)
                {
                    if (tempItem != null && tempItem.Checked)
                    {
                        itemSelected = true;
                        break;
                    }
                }
            }

            if (!itemSelected)
            {
                WizardForm.IsEnabledButtonNext = false;
                return;
            }

            WizardForm.IsEnabledButtonNext = true;
        }

        private void buttonCopyInfo_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Copy contents of SystemInformation list view
            // to the clipboard for users to paste into an email
            // or document
            var builder = new System.Text.StringBuilder();

            // Get the Volumes list first.
            builder.AppendLine();
            // Each column except the last is padded to 20 characters; longer text is not cut, so
            // it pushes the following columns right, while "C:\" becomes "C:\" followed by 17
            // spaces.
            builder.Append(FmString.VolumePath.PadRight(20));
            builder.AppendLine(FmString.VolumeName);
            builder.AppendLine("-------------------------------------------------------------------------------------");
            // Rows whose subitem count differs from the expected 2 are written as blank lines.
            foreach (ListViewItem item in listViewVolumes.Items)
            {
                // If the item has been "populated"
                if (2 == item.SubItems.Count)
                {
                    // Add in column order
                    builder.Append(item.SubItems[0].Text.PadRight(20));
                    builder.Append(item.SubItems[1].Text);
                }
                builder.AppendLine();
            }
            builder.AppendLine();

            // Get the VSS data.
            if (radioButtonProviders.Checked)
            {
                // Only the VSS list of the selected radio button is copied, with headers matching
                // the columns ColumnHeaders* built for it.
                builder.AppendLine();
                builder.Append(FmString.Type.PadRight(20));
                builder.Append(FmString.Version.PadRight(20));
                builder.Append(FmString.Name.PadRight(20));
                builder.AppendLine(FmString.Id);
                builder.AppendLine("-------------------------------------------------------------------------------------");
                foreach (ListViewItem item in listViewVssResults.Items)
                {
                    // The counts 4, 4 and 5 must track the subitems each RefreshData* adds, or
                    // rows copy as blank lines.
                    if (4 == item.SubItems.Count)
                    {
                        // Add in column order
                        builder.Append(item.SubItems[0].Text.PadRight(20));
                        builder.Append(item.SubItems[1].Text.PadRight(20));
                        builder.Append(item.SubItems[2].Text.PadRight(20));
                        builder.Append(item.SubItems[3].Text);
                    }
                    builder.AppendLine();
                }
                builder.AppendLine();
            }
            else if (radioButtonWriters.Checked)
            {
                builder.AppendLine();
                builder.Append(FmString.Name.PadRight(20));
                builder.Append(FmString.State.PadRight(20));
                builder.Append(FmString.LastError.PadRight(20));
                builder.AppendLine(FmString.Id);
                builder.AppendLine("-------------------------------------------------------------------------------------");
                foreach (ListViewItem item in listViewVssResults.Items)
                {
                    if (4 == item.SubItems.Count)
                    {
                        // Add in column order
                        builder.Append(item.SubItems[0].Text.PadRight(20));
                        builder.Append(item.SubItems[1].Text.PadRight(20));
                        builder.Append(item.SubItems[2].Text.PadRight(20));
                        builder.Append(item.SubItems[3].Text);
                    }
                    builder.AppendLine();
                }
                builder.AppendLine();
            }
            else if (radioButtonSnapshots.Checked)
            {
                builder.AppendLine();
                builder.Append(FmString.Created.PadRight(20));
                builder.Append(FmString.OriginalVolume.PadRight(20));
                builder.Append(FmString.ShadowCopyVolume.PadRight(20));
                builder.Append(FmString.Provider.PadRight(20));
                builder.AppendLine(FmString.Attributes);
                builder.AppendLine("-------------------------------------------------------------------------------------");
                foreach (ListViewItem item in listViewVssResults.Items)
                {
                    if (5 == item.SubItems.Count)
                    {
                        // Add in column order
                        builder.Append(item.SubItems[0].Text.PadRight(20));
                        builder.Append(item.SubItems[1].Text.PadRight(20));
                        builder.Append(item.SubItems[2].Text.PadRight(20));
                        builder.Append(item.SubItems[3].Text.PadRight(20));
                        builder.Append(item.SubItems[4].Text);
                    }
                    builder.AppendLine();
                }
                builder.AppendLine();
            }
            // The text replaces the clipboard contents; it is never empty because the volume
            // headers are always written.
            Clipboard.SetText(builder.ToString());
         }
        #endregion

        private void checkBoxResyncLunTests_CheckedChanged(object sender, EventArgs e)
        {
            // Checking asks for confirmation and anything but Yes clears the box again; that
            // change raises CheckedChanged once more with Checked false, so no second question
            // appears.
            if (checkBoxResyncLunTests.Checked)
            {
                DialogResult response;
                response = MessageHandler.DisplayQuestionYesNo(FmString.PerformResyncLunTestYESNO, FmString.Warning);
                if (response != DialogResult.Yes)
                {
                    checkBoxResyncLunTests.Checked = false;
                }
            }
        }

        #region Page Designer Code Anchor

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns imageList1, then lets the base class
            // release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button buttonSystemInformation;
        private System.Windows.Forms.Panel panelSystemInformation;
        private System.Windows.Forms.ListView listViewVolumes;
        private System.Windows.Forms.Button buttonCopyInfo;
        private System.Windows.Forms.ListView listViewVssResults;
        private System.Windows.Forms.RadioButton radioButtonWriters;
        private System.Windows.Forms.RadioButton radioButtonProviders;
        private System.Windows.Forms.RadioButton radioButtonSnapshots;
        private System.Windows.Forms.Label labelVSS;

        #endregion
        #endregion

        /// <summary>
        /// Texts and positions come from the resource file through ApplyResources, and event
        /// handlers are wired here; radioButtonProviders.Checked is set before its CheckedChanged
        /// handler is attached, so building the page does not start a provider load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VssDiagnosticsPage1));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonSystemInformation = new System.Windows.Forms.Button();
            this.panelSystemInformation = new System.Windows.Forms.Panel();
            this.labelVSS = new System.Windows.Forms.Label();
            this.radioButtonSnapshots = new System.Windows.Forms.RadioButton();
            this.radioButtonWriters = new System.Windows.Forms.RadioButton();
            this.radioButtonProviders = new System.Windows.Forms.RadioButton();
            this.listViewVssResults = new System.Windows.Forms.ListView();
            this.buttonCopyInfo = new System.Windows.Forms.Button();
            this.listViewVolumes = new System.Windows.Forms.ListView();
            this.labelWhichVolumesToTest = new System.Windows.Forms.Label();
            this.checkBoxResyncLunTests = new System.Windows.Forms.CheckBox();
            this.labelResyncLunTests = new System.Windows.Forms.Label();
            this.panelSystemInformation.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // buttonSystemInformation
            // 
            resources.ApplyResources(this.buttonSystemInformation, "buttonSystemInformation");
            this.buttonSystemInformation.Name = "buttonSystemInformation";
            this.buttonSystemInformation.UseVisualStyleBackColor = true;
            this.buttonSystemInformation.Click += new System.EventHandler(this.buttonSystemInformation_Click);
            // 
            // panelSystemInformation
            // 
            resources.ApplyResources(this.panelSystemInformation, "panelSystemInformation");
            this.panelSystemInformation.BackColor = System.Drawing.SystemColors.Control;
            this.panelSystemInformation.Controls.Add(this.labelVSS);
            this.panelSystemInformation.Controls.Add(this.radioButtonSnapshots);
            this.panelSystemInformation.Controls.Add(this.radioButtonWriters);
            this.panelSystemInformation.Controls.Add(this.radioButtonProviders);
            this.panelSystemInformation.Controls.Add(this.listViewVssResults);
            this.panelSystemInformation.Controls.Add(this.buttonCopyInfo);
            this.panelSystemInformation.Name = "panelSystemInformation";
            // 
            // labelVSS
            // 
            resources.ApplyResources(this.labelVSS, "labelVSS");
            this.labelVSS.Name = "labelVSS";
            // 
            // radioButtonSnapshots
            // 
            resources.ApplyResources(this.radioButtonSnapshots, "radioButtonSnapshots");
            this.radioButtonSnapshots.Name = "radioButtonSnapshots";
            this.radioButtonSnapshots.UseVisualStyleBackColor = true;
            this.radioButtonSnapshots.CheckedChanged += new System.EventHandler(this.radioButtonSnapshots_CheckedChanged);
            // 
            // radioButtonWriters
            // 
            resources.ApplyResources(this.radioButtonWriters, "radioButtonWriters");
            this.radioButtonWriters.Name = "radioButtonWriters";
            this.radioButtonWriters.UseVisualStyleBackColor = true;
            this.radioButtonWriters.CheckedChanged += new System.EventHandler(this.radioButtonWriters_CheckedChanged);
            // 
            // radioButtonProviders
            // 
            resources.ApplyResources(this.radioButtonProviders, "radioButtonProviders");
            this.radioButtonProviders.Checked = true;
            this.radioButtonProviders.Name = "radioButtonProviders";
            this.radioButtonProviders.TabStop = true;
            this.radioButtonProviders.UseVisualStyleBackColor = true;
            this.radioButtonProviders.CheckedChanged += new System.EventHandler(this.radioButtonProviders_CheckedChanged);
            // 
            // listViewVssResults
            // 
            resources.ApplyResources(this.listViewVssResults, "listViewVssResults");
            this.listViewVssResults.CausesValidation = false;
            this.listViewVssResults.FullRowSelect = true;
            this.listViewVssResults.HideSelection = false;
            this.listViewVssResults.MultiSelect = false;
            this.listViewVssResults.Name = "listViewVssResults";
            this.listViewVssResults.UseCompatibleStateImageBehavior = false;
            this.listViewVssResults.View = System.Windows.Forms.View.Details;
            // 
            // buttonCopyInfo
            // 
            resources.ApplyResources(this.buttonCopyInfo, "buttonCopyInfo");
            this.buttonCopyInfo.Name = "buttonCopyInfo";
            this.buttonCopyInfo.UseVisualStyleBackColor = true;
            this.buttonCopyInfo.Click += new System.EventHandler(this.buttonCopyInfo_Click);
            // 
            // listViewVolumes
            // 
            resources.ApplyResources(this.listViewVolumes, "listViewVolumes");
            this.listViewVolumes.CheckBoxes = true;
            this.listViewVolumes.FullRowSelect = true;
            this.listViewVolumes.HideSelection = false;
            this.listViewVolumes.MultiSelect = false;
            this.listViewVolumes.Name = "listViewVolumes";
            this.listViewVolumes.SmallImageList = this.imageList1;
            this.listViewVolumes.UseCompatibleStateImageBehavior = false;
            this.listViewVolumes.View = System.Windows.Forms.View.Details;
            this.listViewVolumes.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewVolumes_ItemChecked);
            // 
            // labelWhichVolumesToTest
            // 
            resources.ApplyResources(this.labelWhichVolumesToTest, "labelWhichVolumesToTest");
            this.labelWhichVolumesToTest.Name = "labelWhichVolumesToTest";
            // 
            // checkBoxResyncLunTests
            // 
            resources.ApplyResources(this.checkBoxResyncLunTests, "checkBoxResyncLunTests");
            this.checkBoxResyncLunTests.Name = "checkBoxResyncLunTests";
            this.checkBoxResyncLunTests.UseVisualStyleBackColor = true;
            this.checkBoxResyncLunTests.CheckedChanged += new System.EventHandler(this.checkBoxResyncLunTests_CheckedChanged);
            // 
            // labelResyncLunTests
            // 
            resources.ApplyResources(this.labelResyncLunTests, "labelResyncLunTests");
            this.labelResyncLunTests.Name = "labelResyncLunTests";
            // 
            // VssDiagnosticsPage1
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelResyncLunTests);
            this.Controls.Add(this.checkBoxResyncLunTests);
            this.Controls.Add(this.labelWhichVolumesToTest);
            this.Controls.Add(this.listViewVolumes);
            this.Controls.Add(this.buttonSystemInformation);
            this.Controls.Add(this.panelSystemInformation);
            this.Name = "VssDiagnosticsPage1";
            this.Load += new System.EventHandler(this.ConfigPage1_Load);
            this.panelSystemInformation.ResumeLayout(false);
            this.panelSystemInformation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label labelWhichVolumesToTest;
        private System.Windows.Forms.CheckBox checkBoxResyncLunTests;
        private System.Windows.Forms.Label labelResyncLunTests;

        /// <summary>
        /// Gets/Sets the FM object for the selected node.
        /// </summary>
        public IComputer IComputer { get; set; }
    }
}
