/*
 * Shows the availability groups of the page's SQL Server instance and lets the user change the
 * group's automated backup preference and each replica's backup priority, and, when a marker file
 * is present, fail over to a secondary replica. On first activation the page loads the group names
 * through a SqlServerManager. It then submits a refresh task whose background step reads the
 * preference and replica properties, whose UI step binds them, and whose completion step records a
 * baseline and recomputes dirtiness. Dirtiness comes from comparing the grid and the preference
 * combo against that baseline. The shared flags _refreshIsInProgress and _failoverIsInProgress
 * decide which controls UpdateControls and the RefreshControls methods enable, and they lock
 * editing while a task is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using fm.PowerShellSupport;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.SQL.Objects;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesAlwaysOnPreferences : FcmPropertiesUserControl
    {
        /// <summary>
        /// Created in InitializePage. Every query, save and primary-replica lookup on this page
        /// goes through it, so handlers that run before InitializePage hit a null reference, and
        /// their catch blocks trace it.
        /// </summary>
        private SqlServerManager _sqlMgr;
        
        /// <summary>
        /// The getter does not return a stored flag. It recomputes dirtiness through
        /// SettingsChanged, writes the result to FmPropertyPage.IsDirty, and as a side effect
        /// replaces the Preferred column text when the page is dirty.
        /// </summary>
        private bool PageIsDirty
        {
            get
            {
                FmPropertyPage.IsDirty = SettingsChanged();
                // ResetPreferredReplicaColumn reads FmPropertyPage.IsDirty, so it has to run after
                // the assignment above, not before it.
                this.ResetPreferredReplicaColumn();
                return FmPropertyPage.IsDirty;
            }

            set
            {
                FmPropertyPage.IsDirty = value;
                this.ResetPreferredReplicaColumn();
                // Apply stays disabled while a refresh or failover task runs even when there are
                // pending edits. The failover path also sets _refreshIsInProgress.
                FmPropertySheet.ApplyButtonEnabled = value && !_refreshIsInProgress;
            }
        }

        /// <summary>
        /// The flag is kept on FmPropertyPage, so SetActiveAsync loads the page only on its first
        /// activation.
        /// </summary>
        private bool PageIsInitialized
        {
            get { return FmPropertyPage.IsInitialized; }
            set { FmPropertyPage.IsInitialized = value; }
        }

        /// <summary>
        /// False for both a null list and an empty list. It gates nearly every control's Enabled or
        /// ReadOnly state.
        /// </summary>
        private bool HasAvailabilityGroups
        {
            get { return _availabilityGroups != null && 0 != _availabilityGroups.Count; }
        }

        /// <summary>
        /// Group names for _currentSqlInstance, bound through a BindingSource to
        /// comboBoxAvailabilityGroup.
        /// </summary>
        private List<string> _availabilityGroups = new List<string>();
        /// <summary>
        /// Baseline of (group name, server instance, backup priority) for each grid row, in grid
        /// order. It stays null until the first refresh completes, and it is replaced after a
        /// successful save or a group switch.
        /// </summary>
        private List<Tuple<string, string, int>> _agItemListInitial;
        /// <summary>
        /// Combo index captured when the group combo gains focus. It is used to put the old group
        /// back on Cancel or on failed validation, and to save pending edits against it.
        /// </summary>
        private int _agComboIndex;
        /// <summary>
        /// True from the moment a refresh or failover task is submitted until its completion
        /// callback runs. While it is set, controls and Apply are locked and GetSelectedReplica
        /// returns null.
        /// </summary>
        private bool _refreshIsInProgress;
        /// <summary>
        /// Set only around a failover task. In failover mode it also locks editing on the primary.
        /// </summary>
        private bool _failoverIsInProgress;
        /// <summary>
        /// Tells RefreshInformationBackgroundWorkComplete to take a new baseline even though one
        /// already exists, because the grid now shows another group.
        /// </summary>
        private bool _agSelectionChangeInProgress;
        /// <summary>
        /// Dirtiness as it stood when the group combo got focus. It decides whether a selection
        /// change prompts about pending changes.
        /// </summary>
        private bool _pageWasDirtyWhenAgSelected;
        /// <summary>
        /// Baseline preference value (for example "Secondary" or "None") used by SettingsChanged.
        /// It is not the display text.
        /// </summary>
        private string _agBackupPreferenceInitial;
        /// <summary>
        /// Fixed at construction from the property sheet. Availability group queries are scoped to
        /// it.
        /// </summary>
        private string _currentSqlInstance;

        /// <summary>
        /// Failover mode is on only when this marker file exists in the snap-in folder. It is
        /// checked once per page instance, when the field is initialized.
        /// </summary>
        private bool _hasFailoverSupport =
            System.IO.File.Exists(Files.PathCombine(Folders.FmSnapinFolder,"ShowFailoverButtonInAlwaysOnPreferences.txt"));

        public UserPropertiesAlwaysOnPreferences(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
            // InitializeComponent runs first so the controls exist before any state is read.
            _currentSqlInstance = FmPropertySheet.InstanceName;
        }

        public override async Task SetActiveAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Loads only once per page, and never while a refresh is already running. Later
                // activations keep the data already shown.
                if (!_refreshIsInProgress && !PageIsInitialized)
                {
                    await InitializePage();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Loads the group list and then starts the first refresh. Exceptions are traced, not
        /// rethrown, so a failed load leaves the page marked initialized and it is not retried on
        /// reactivation.
        /// </summary>
        private async Task InitializePage()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Set before the first await, so a second SetActiveAsync arriving while the
                // refresh is pending does not start a second load.
                PageIsInitialized = true;
                textBoxInformation.TabStop = false;
                textBoxInformation.Text = string.Empty;
                textBoxInformation.Visible = false;
                comboBoxBackupPreferences.DropDownWidth = 250;
    
                // Brackets the SqlServerManager refresh so the property sheet can show that an
                // operation is running.
                FmPropertySheet.StartAsyncOperation(FmString.AlwaysOnPreferences);
                IComputer computer = ScopeNodeManager.GetIComputer(FmPropertySheet.MyComputerScopeNode);
                _sqlMgr = new SqlServerManager(computer);
                await _sqlMgr.RefreshAsync();
                FmPropertySheet.EndAsyncOperation();

                _availabilityGroups = _sqlMgr.GetAvailabilityGroups(_currentSqlInstance);

                // Binding a non-empty list makes the combo select its first group, which
                // StartAsyncRefreshInformationTask then reads.
                var bindingSource = new BindingSource();
                bindingSource.DataSource = _availabilityGroups;
                this.comboBoxAvailabilityGroup.DataSource = bindingSource;

                // With no groups, UpdateControls puts the page into its disabled state. Otherwise
                // the replicas and preference of the first group are fetched.
                if (_availabilityGroups == null || _availabilityGroups.Count == 0)
                {
                    this.UpdateControls();
                }
                else
                {
                    this.StartAsyncRefreshInformationTask();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Compares the grid's current values with the baseline position by position, so a changed
        /// row order counts as a change. Example: baseline [(AG1,SRV1,50),(AG1,SRV2,50)] and an
        /// edit of SRV2 to 30 make the second tuple differ, so the result is true. When the rows
        /// match, the selected preference value is compared with _agBackupPreferenceInitial. If the
        /// baseline is still null, accessing Count throws, the exception is traced and false is
        /// returned.
        /// </summary>
        private bool SettingsChanged()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool settingsChanged = false;

            try
            {
                var agItemList = GetCurrentAgItemValues();

                // A different row count counts as changed without comparing any elements.
                settingsChanged = _agItemListInitial.Count != agItemList.Count;
                if (!settingsChanged)
                {
                    for (int ii = 0; ii < _agItemListInitial.Count; ++ii)
                    {
                        // Group and server must match first. The priority is then compared, and
                        // any mismatch falls through to mark the settings as changed.
                        if (_agItemListInitial[ii].Item1.Equals(agItemList[ii].Item1)
                            && _agItemListInitial[ii].Item2.Equals(agItemList[ii].Item2))
                        {
                            if (_agItemListInitial[ii].Item3.Equals(agItemList[ii].Item3))
                            {
                                continue;
                            }
                        }
                        settingsChanged = true;
                        break;
                    }
                }

                // A missing selection or a null value leaves the result false, so the preference
                // alone cannot mark the page dirty then.
                if (!settingsChanged)
                {
                    var tuple = comboBoxBackupPreferences.SelectedItem as Tuple<string, string>;
                    if (tuple != null)
                    {
                        var backupPreference = tuple.Item2;
                        if (backupPreference != null)
                        {
                            settingsChanged = !backupPreference.Equals(_agBackupPreferenceInitial);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return settingsChanged;
        }

        /// <summary>
        /// Reads the objects bound to the grid rows rather than the cell text, so it sees
        /// priorities as committed to each row's object. Rows without an
        /// AvailabilityReplicaProperties item are skipped. If no group is selected, ToString on the
        /// null SelectedItem throws, and the list collected so far is returned.
        /// </summary>
        private List<Tuple<string,string,int>> GetCurrentAgItemValues()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var agItemList = new List<Tuple<string, string, int>>();
            try
            {
                foreach (DataGridViewRow row in dataGridViewAvailabilityReplicas.Rows)
                {
                    var ar = row.DataBoundItem as AvailabilityReplicaProperties;
                    if (ar != null)
                    {
                        var item = new Tuple<string, string, int>(
                            comboBoxAvailabilityGroup.SelectedItem.ToString(),
                            ar.ServerInstance,
                            ar.BackupPriority);

                        agItemList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return agItemList;
        }

        /// <summary>
        /// Called on Apply. With no groups it
        /// returns true and saves nothing. A false result keeps the caller from moving on. After
        /// saving, a refresh reloads the Preferred column that dirtiness replaced.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            Tm.TraceReturn(Tm.TraceFm);
            Tm.TraceEnter(Tm.TraceFm);
            bool isOkayToContinue = true;
            try
            {
                // An empty group combo means nothing can be edited, so the method returns true
                // without validating.
                bool hasItems = comboBoxAvailabilityGroup.Items.Count > 0;
                if (hasItems)
                {
                    // Saving and refreshing happen only after validation passes. SavePageCfgData
                    // shows its own error on failure and does not change the returned value.
                    isOkayToContinue = ValidateParameters();
                    if (isOkayToContinue)
                    {
                        this.SavePageCfgData();
                        this.StartAsyncRefreshInformationTask();
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return isOkayToContinue;
        }

        /// <summary>
        /// True when the group's primary replica is this page's instance, compared without regard
        /// to case, so "SRV1\INST" matches "srv1\inst". Any exception yields false, which
        /// RefreshControlsFailoverSupport treats as not primary, so editing stays locked.
        /// </summary>
        private bool OnPrimaryReplica()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool onPrimary = false;
            try
            {
                string ag = comboBoxAvailabilityGroup.SelectedItem.ToString();
                var primaryReplica = _sqlMgr.GetAvailabilityGroupPrimaryReplica(_currentSqlInstance, ag);
                onPrimary = _currentSqlInstance.Equals(primaryReplica, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return onPrimary;
        }

        /// <summary>
        /// Writes the selected preference and the grid's priorities for the selected group. The
        /// writes go to that group's primary replica, looked up here, not to _currentSqlInstance.
        /// </summary>
        private void SavePageCfgData()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                string agName = comboBoxAvailabilityGroup.SelectedItem.ToString();
                var nameSelected = comboBoxBackupPreferences.SelectedItem as Tuple<string, string>;
                string preferenceValue = nameSelected.Item2;
                var sqlInstance = _sqlMgr.GetAvailabilityGroupPrimaryReplica(_currentSqlInstance, agName);
                // Both setters run even if the first one fails, because their results are only
                // combined afterwards.
                bool setPreferenceOk = _sqlMgr.SetAutomatedBackupPreference(sqlInstance, agName, preferenceValue);
                var newReplicaPriorities = GetReplicaBackupPriorities();
                bool setReplicaPrioritiesOk = _sqlMgr.SetReplicaBackupPriorities(sqlInstance, agName, newReplicaPriorities);
                if (!setPreferenceOk || !setReplicaPrioritiesOk)
                {
                    // On failure the baseline is left unchanged, so the page stays dirty and the
                    // edits can be applied again.
                    MessageHandler.DisplayError(FmString.UnableToSetAlwaysOnBackupPreferences, FmString.AlwaysOnPreferences);
                }
                else
                {
                    // After a successful save, the saved values become the new baseline, so the
                    // recomputed PageIsDirty is normally false and Apply is disabled.
                    _agItemListInitial = GetCurrentAgItemValues();
                    _agBackupPreferenceInitial = preferenceValue;
                    PageIsDirty = SettingsChanged();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Ensures user entered valid values on the UserPropertiesAlwaysOnPreferences page
        /// </summary>
        /// <returns>true if the parameters are valid, false otherwise</returns>
        private bool ValidateParameters()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool isValid = true;

            try
            {
                var errorHandler = new ErrorHandler();
                string ag = comboBoxAvailabilityGroup.SelectedItem.ToString();

                // Only failover mode requires the page's instance to be primary. Without it, saves
                // are sent to the primary found in SavePageCfgData.
                if (_hasFailoverSupport)
                {
                    var primaryReplica = _sqlMgr.GetAvailabilityGroupPrimaryReplica(_currentSqlInstance, ag);
                    if (!primaryReplica.Equals(_currentSqlInstance,StringComparison.OrdinalIgnoreCase))
                    {
                        var message = string.Format(FmString.CurrentReplicaIsNotPrimary,
                                                    ag,
                                                    _currentSqlInstance,
                                                    Environment.NewLine);

                        MessageHandler.DisplayInformation(message, FmString.AlwaysOnPreferences);
                        isValid = false;
                    }
                }

                if (isValid)
                {
                    foreach (DataGridViewRow row in dataGridViewAvailabilityReplicas.Rows)
                    {
                        var ar = row.DataBoundItem as AvailabilityReplicaProperties;
                        if (ar != null)
                        {
                            // Accepts 0 through 100 inclusive, so -1 or 101 fails. The scan stops
                            // at the first bad row, so only one message is shown.
                            if (ar.BackupPriority < 0 || ar.BackupPriority > 100)
                            {
                                var message = FmString.BackupPriorityOutOfRange;
                                MessageHandler.DisplayInformation(message, FmString.AlwaysOnPreferences);
                                isValid = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return isValid;
        }

        /// <summary>
        /// Handling the event stops the grid from showing its default error dialog, and setting
        /// ThrowException to false keeps the exception from being raised, for example when a
        /// priority cell gets text that cannot be converted.
        /// </summary>
        private void dataGridViewAvailabilityReplicas_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }

        private void dataGridViewAvailabilityDatabases_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }

        private void comboBoxAvailabilityGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs when focus enters the combo, before the user picks a group. It saves the index to
        /// return to and whether there were unsaved edits at that point.
        /// </summary>
        private void comboBoxAvailabilityGroup_Enter(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                _agComboIndex = comboBoxAvailabilityGroup.SelectedIndex;
                // Reading PageIsDirty recomputes it, which also refreshes the Preferred column
                // text.
                _pageWasDirtyWhenAgSelected = PageIsDirty;                 
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// SelectionChangeCommitted is raised only for selection changes made by the user. The
        /// SelectedIndex assignments below therefore restore or switch groups without starting
        /// another prompt.
        /// </summary>
        private void comboBoxAvailabilityGroup_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                bool refreshInformation = true;

                if (_pageWasDirtyWhenAgSelected)
                {
                    var questionString = string.Format(FmString.AgPendingChanges, Environment.NewLine);
                    var headerText = FmString.SelectAvailabilityGroup;
                    var answer = MessageHandler.DisplayWarningYesNoCancel(questionString, headerText);

                    switch (answer)
                    {
                        case DialogResult.Cancel:
                            // remove selection change
                            comboBoxAvailabilityGroup.SelectedIndex = _agComboIndex;

                            // abort any further processing
                            refreshInformation = false;
                            break;

                        case DialogResult.No:
                            // ignore changes and process selection change
                            refreshInformation = true;
                            break;

                        case DialogResult.Yes:
                            // apply changes, then process selection change
                            refreshInformation = true;
                            // save against the group the pending changes belong to
                            var newAgIndex = comboBoxAvailabilityGroup.SelectedIndex;
                            // Validation, the save and the baseline snapshot all read
                            // comboBoxAvailabilityGroup.SelectedItem. The old group is therefore
                            // selected while they run, and the new one afterwards.
                            comboBoxAvailabilityGroup.SelectedIndex = _agComboIndex;
                            var bOk = ValidateParameters();
                            // Only the validation result decides whether the switch goes ahead. A
                            // save that fails shows its error and then still continues to the new
                            // group.
                            if (bOk)
                            {
                                this.SavePageCfgData();
                                comboBoxAvailabilityGroup.SelectedIndex = newAgIndex;
                            }
                            if (!bOk)
                            {
                                // failed to apply changes - remove selection change
                                comboBoxAvailabilityGroup.SelectedIndex = _agComboIndex;

                                // abort any further processing
                                refreshInformation = false;
                            }
                            break;
                    }
                }

                // The flag makes the completion step take a fresh baseline for the new group
                // instead of comparing it against the old group's values.
                if (refreshInformation)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    _agSelectionChangeInProgress = true;
                    StartAsyncRefreshInformationTask();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// First sets every control to its locked, no-groups state. It then lets the failover-mode
        /// or normal-mode method unlock what applies, and finally sets the group combo and both
        /// grids from the refresh flag and group presence. Call it after any change to the
        /// in-progress flags or the selection.
        /// </summary>
        private void UpdateControls()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                buttonFailover.Visible = _hasFailoverSupport;
                buttonFailover.Enabled = false;

                backupPriorityDataGridViewTextBoxColumn.ReadOnly = true;
                comboBoxAvailabilityGroup.Enabled = false;
                comboBoxBackupPreferences.Enabled = false;
                labelEnterPriority.Enabled = false;
                textBoxInformation.Text = FmString.NoAvailabilityGroupsAreDefined;

                RefreshControlsBasedOnFailoverSupport();

                // This overrides whatever the mode-specific method set, so the group combo is
                // enabled on a non-primary replica too, as long as the page is idle.
                comboBoxAvailabilityGroup.Enabled = !_refreshIsInProgress && HasAvailabilityGroups;
                dataGridViewAvailabilityDatabases.Enabled = !_refreshIsInProgress && this.HasAvailabilityGroups;
                dataGridViewAvailabilityReplicas.Enabled = !_refreshIsInProgress && this.HasAvailabilityGroups;

                if (comboBoxAvailabilityGroup.SelectedItem != null)
                {
                    var ag = comboBoxAvailabilityGroup.SelectedItem.ToString();
                    if (!string.IsNullOrWhiteSpace(ag))
                    {
                        // Looked up synchronously on every UpdateControls call, so the primary
                        // label follows failovers after the refresh.
                        labelPrimaryReplica.Text = _sqlMgr.GetAvailabilityGroupPrimaryReplica(_currentSqlInstance, ag);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Copies the group name and instance into the task data, so the background step does not
        /// need to read the controls.
        /// </summary>
        private void StartAsyncRefreshInformationTask()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var ag = comboBoxAvailabilityGroup.SelectedItem.ToString();
                var asyncData = new AlwaysOnPreferencesData
                    {
                        AgName = ag,
                        SqlInstance = _currentSqlInstance,
                    };

                bool itemsExist = comboBoxAvailabilityGroup.Items.Count > 0;
                if (!itemsExist)
                {
                    this.UpdateControls();
                }
                else
                {
                    var task = new WorkloadTask
                        {
                            Name = "RefreshBackupPreferences",
                            MyData = asyncData,
                            Description = FmString.ObtainingPreferences,
                            BackgroundWork = this.RefreshInformationBackgroundWork,
                            UpdateUI = this.RefreshInformationUpdateUI,
                            BackgroundWorkComplete = this.RefreshInformationBackgroundWorkComplete,
                        };

                    // The flag and the UpdateControls call come before SubmitTask, so the controls
                    // are locked before any callback can run.
                    // RefreshInformationBackgroundWorkComplete clears the flag.
                    _refreshIsInProgress = true;
                    this.UpdateControls();
                    FmPropertySheet.SubmitTask(task);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Without failover support, editing depends only on the page being idle. With it, editing
        /// also requires the page's instance to be primary, and the failover button is
        /// re-evaluated.
        /// </summary>
        private void RefreshControlsBasedOnFailoverSupport()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (!_hasFailoverSupport)
                {
                    this.RefreshControlsNoFailoverSupport();
                }
                else
                {
                    this.RefreshControlsFailoverSupport();
                    this.UpdateFailoverButton();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Fills the task data with the group's preference value and replica properties, without
        /// touching any control. Exceptions are traced and the task is returned as is, so the later
        /// steps still run.
        /// </summary>
        public WorkloadTask RefreshInformationBackgroundWork(WorkloadTask task)
        {
            Tm.TraceReturn(Tm.TraceFm);
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var data = task.MyData as AlwaysOnPreferencesData;
                if (data != null)
                {
                    if (!_hasFailoverSupport)
                    {
                        // Without failover support, the queries go to the group's primary replica.
                        // In failover mode they go to the page's own instance.
                        data.SqlInstance = _sqlMgr.GetAvailabilityGroupPrimaryReplica(data.SqlInstance, data.AgName);
                    }
                    data.BackupPreference = _sqlMgr.GetAutomatedBackupPreferenceName(data.SqlInstance, data.AgName);
                    data.ReplicaPropertyList = this.RefreshReplicaProperties(data.SqlInstance, data.AgName);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Puts the fetched data into the controls: it rebuilds the preference combo with the
        /// stored value selected, and then rebinds the replica grid to the new list.
        /// </summary>
        public void RefreshInformationUpdateUI(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var data = task.MyData as AlwaysOnPreferencesData;
                if (data != null)
                {
                    this.RefreshBackupPreferences(data.BackupPreference);
                    availabilityReplicaPropertiesBindingSource.DataSource = data.ReplicaPropertyList;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs after the refresh. It takes the baseline on the first refresh or after a group
        /// switch, and keeps it after an Apply or failover refresh. Dirtiness is then recomputed
        /// against it. The flags are cleared before UpdateControls so the controls unlock, and the
        /// database grid is loaded last, because GetSelectedReplica returns null while a refresh is
        /// in progress.
        /// </summary>
        public WorkloadTask RefreshInformationBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (_agItemListInitial == null || _agSelectionChangeInProgress)
                {
                    _agItemListInitial = GetCurrentAgItemValues();
                }

                if (_agBackupPreferenceInitial == null || _agSelectionChangeInProgress)
                {
                    var tuple = comboBoxBackupPreferences.SelectedItem as Tuple<string, string>;
                    _agBackupPreferenceInitial = tuple == null ? null : tuple.Item2;                     
                }

                this.PageIsDirty = this.SettingsChanged();
                _agSelectionChangeInProgress = false;
                _refreshIsInProgress = false;
                this.UpdateControls();
                this.HandleAvailabilityReplicaSelectionChanged();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Rebuilds the four preference options as (display text, stored value) pairs and selects
        /// the one whose value matches. Example: "Primary" selects the third option. A null or
        /// unknown value leaves the first option, "Secondary", selected.
        /// </summary>
        private void RefreshBackupPreferences(string backupPreference)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var l = new List<Tuple<string, string>>
                    {
                        new Tuple<string, string>(FmString.PreferSecondaryReplica, "Secondary"),
                        new Tuple<string, string>(FmString.SecondaryReplicaOnly, "SecondaryOnly"),
                        new Tuple<string, string>(FmString.PrimaryReplicaOnly, "Primary"),
                        new Tuple<string, string>(FmString.AnyReplica, "None"),
                    };

                var bindingSource = new BindingSource();
                bindingSource.DataSource = l;
                comboBoxBackupPreferences.DataSource = bindingSource;
                comboBoxBackupPreferences.DisplayMember = "Item1";
                comboBoxBackupPreferences.ValueMember = "Item2";
                // Preselects the first option, which stays selected whenever the loop below finds
                // no match.
                comboBoxBackupPreferences.SelectedIndex = 0;

                foreach (Tuple<string, string> tuple in comboBoxBackupPreferences.Items)
                {
                    if (tuple.Item2.Equals(backupPreference))
                    {
                        comboBoxBackupPreferences.SelectedItem = tuple;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Builds one grid row for each replica of the group. The Preferred text comes from running
        /// the backup-preference query for the group's first database on each replica in turn. A
        /// group with no databases gives an empty list. An exception, for example when the scalar
        /// is not a bool, ends the loop and returns the rows collected so far.
        /// </summary>
        private List<AvailabilityReplicaProperties> RefreshReplicaProperties(string sqlInstance, string availabilityGroup)
        {
            Tm.TraceEnter(Tm.TraceFm);
            var replicaPropertyList = new List<AvailabilityReplicaProperties>();
            try
            {
                var dbList = _sqlMgr.GetAvailabilityDatabases(sqlInstance, availabilityGroup);
                var replicaConnection = _sqlMgr.GetAvailabilityReplicas(sqlInstance, availabilityGroup);
                if (dbList.Count > 0)
                {
                    string database = dbList[0].Item1;
                    // Single quotes in the database name are doubled to fit the T-SQL string
                    // literal, so O'Brien becomes 'O''Brien'.
                    string perferredReplicaQuery
                        = string.Format("SELECT sys.fn_hadr_backup_is_preferred_replica ('{0}');",
                                        (database ?? string.Empty).Replace("'", "''"));

                    string isPreferred = string.Empty;
                    foreach (var replica in replicaConnection)
                    {
                        bool isPreferredReplica = (bool)_sqlMgr.ExecuteScalar(replica.Item1, perferredReplicaQuery);
                        isPreferred = isPreferredReplica ? FmString.Yes : FmString.No;

                        var properties = new AvailabilityReplicaProperties
                        {
                            ServerInstance = replica.Item1,
                            BackupPriority = replica.Item2,
                            Role = replica.Item3,
                            ConnectionState = replica.Item4,
                            RollupSynchronizationState = replica.Item5,
                            AvailabilityMode = replica.Item6,
                            Issues = replica.Item7,
                            Preferred = isPreferred,
                        };
                        replicaPropertyList.Add(properties);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return replicaPropertyList;
        }

        /// <summary>
        /// Replaces the database grid's data with the group's databases as reported by the given
        /// replica instance. It runs synchronously on each replica selection.
        /// </summary>
        private void UpdateDatabaseProperties(string sqlInstance, string availabilityGroup)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var list = _sqlMgr.GetAvailabilityDatabases(sqlInstance, availabilityGroup);
                var databaseProperties = new List<AvailabilityDatabaseProperties>();
                foreach (Tuple<string, string, string, string> tuple in list)
                {
                    var properties = new AvailabilityDatabaseProperties
                    {
                        DatabaseName = tuple.Item1,
                        Replica = tuple.Item2,
                        SynchronizationState = tuple.Item3,
                        Issues = tuple.Item4,
                    };
                    databaseProperties.Add(properties);
                }
                availabilityDatabasePropertiesBindingSource.DataSource = databaseProperties;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Editing is allowed whenever the page is idle and has groups, whichever replica is
        /// primary, because saves are redirected to the primary.
        /// </summary>
        private void RefreshControlsNoFailoverSupport()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                backupPriorityDataGridViewTextBoxColumn.ReadOnly =
                    _refreshIsInProgress || !this.HasAvailabilityGroups;

                comboBoxAvailabilityGroup.Enabled =
                    !_refreshIsInProgress && this.HasAvailabilityGroups;

                comboBoxBackupPreferences.Enabled =
                    !_refreshIsInProgress && this.HasAvailabilityGroups;

                labelEnterPriority.Enabled = !_refreshIsInProgress && this.HasAvailabilityGroups;

                textBoxInformation.Text = string.Empty;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// On the primary, each control also waits for any failover to finish. Off the primary,
        /// editing is locked and the explanation appears only while a replica row is selected. The
        /// group combo is left for UpdateControls to set.
        /// </summary>
        private void RefreshControlsFailoverSupport()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                bool onPrimaryReplica = OnPrimaryReplica();
                if (onPrimaryReplica)
                {
                    labelEnterPriority.Enabled = !_refreshIsInProgress && !_failoverIsInProgress && this.HasAvailabilityGroups;
                    backupPriorityDataGridViewTextBoxColumn.ReadOnly = _refreshIsInProgress || _failoverIsInProgress || !this.HasAvailabilityGroups;
                    comboBoxBackupPreferences.Enabled = !_refreshIsInProgress && !_failoverIsInProgress && this.HasAvailabilityGroups;
                    comboBoxAvailabilityGroup.Enabled = !_refreshIsInProgress && !_failoverIsInProgress && this.HasAvailabilityGroups;
                    textBoxInformation.Text = string.Empty;
                }
                else
                {
                    backupPriorityDataGridViewTextBoxColumn.ReadOnly = true;
                    comboBoxBackupPreferences.Enabled = false;
                    bool replicaSelected = dataGridViewAvailabilityReplicas.SelectedRows.Count > 0;
                    labelEnterPriority.Enabled = false;
                    textBoxInformation.Text = replicaSelected 
                        ? FmString.ChangesCanOnlyBeSavedWhenCurrentReplicaIsPrimary
                        : string.Empty;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Collects (server instance, priority) pairs in grid order, as passed to
        /// SetReplicaBackupPriorities, from the rows' bound objects.
        /// </summary>
        private List<Tuple<string,int>> GetReplicaBackupPriorities()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var l = new List<Tuple<string, int>>();
            try
            {
                foreach (DataGridViewRow row in dataGridViewAvailabilityReplicas.Rows)
                {
                    var ar = row.DataBoundItem as AvailabilityReplicaProperties;
                    if (ar != null)
                    {
                        var tuple = new Tuple<string, int>(ar.ServerInstance, ar.BackupPriority);
                        l.Add(tuple);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceReturn(Tm.TraceFm);
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return l;
        }

        private void dataGridViewAvailabilityReplicas_SelectionChanged(object sender, EventArgs e)
        {
            this.HandleAvailabilityReplicaSelectionChanged();
        }

        /// <summary>
        /// Loads the selected replica's databases and then re-evaluates all controls, which
        /// includes the failover button. Nothing is loaded during a refresh, because
        /// GetSelectedReplica returns null then.
        /// </summary>
        private void HandleAvailabilityReplicaSelectionChanged()
        {
            Tm.TraceEnter(Tm.TraceFm);
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var ag = comboBoxAvailabilityGroup.SelectedItem.ToString();
                var replica = this.GetSelectedReplica();
                if (replica != null)
                {
                    this.UpdateDatabaseProperties(replica.ServerInstance, ag);
                }

                this.UpdateControls();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Disables the failover button as a side effect. UpdateFailoverButton, reached through
        /// UpdateControls, enables it again when allowed. Returns null while a refresh runs or when
        /// no row is selected.
        /// </summary>
        private AvailabilityReplicaProperties GetSelectedReplica()
        {
            Tm.TraceEnter(Tm.TraceFm);
            AvailabilityReplicaProperties properties = null;
            try
            {
                buttonFailover.Enabled = false;
                if (!_refreshIsInProgress && dataGridViewAvailabilityReplicas.SelectedRows.Count > 0)
                {
                    var row = dataGridViewAvailabilityReplicas.SelectedRows[0];
                    properties = row.DataBoundItem as AvailabilityReplicaProperties;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return properties;
        }

        /// <summary>
        /// Enabled only in failover mode, on an idle page, with a row whose role is "Secondary"
        /// selected.
        /// </summary>
        private void UpdateFailoverButton()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (_hasFailoverSupport)
                {
                    buttonFailover.Enabled = false;
                    if (!_refreshIsInProgress)
                    {
                        buttonFailover.Enabled = this.IsSecondaryReplicaSelected();
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Checks the first selected row's Role for "Secondary", ignoring case. No selection or no
        /// bound object gives false.
        /// </summary>
        private bool IsSecondaryReplicaSelected()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool byUser = false;
            try
            {
                if (dataGridViewAvailabilityReplicas.SelectedRows.Count > 0)
                {
                    var row = dataGridViewAvailabilityReplicas.SelectedRows[0];
                    var replica = row.DataBoundItem as AvailabilityReplicaProperties;

                    if (replica != null && replica.Role.Equals("Secondary", StringComparison.CurrentCultureIgnoreCase))
                    {
                        byUser = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return byUser;
        }

        /// <summary>
        /// Same check as IsSecondaryReplicaSelected, but for the role "Primary".
        /// </summary>
        private bool IsPrimaryReplicaSelected()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool byUser = false;
            try
            {
                if (dataGridViewAvailabilityReplicas.SelectedRows.Count > 0)
                {
                    var row = dataGridViewAvailabilityReplicas.SelectedRows[0];
                    var replica = row.DataBoundItem as AvailabilityReplicaProperties;

                    if (replica != null&& replica.Role.Equals("Primary", StringComparison.CurrentCultureIgnoreCase))
                    {
                        byUser = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return byUser;
        }

        /// <summary>
        /// Builds a PowerShell failover command for the selected replica and submits it as a task.
        /// The server instance is split at its first backslash: "SQL01\AGINST" gives server "SQL01"
        /// and instance "AGINST", and a name without a backslash uses the instance "Default".
        /// </summary>
        private void buttonFailover_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string agName = comboBoxAvailabilityGroup.SelectedItem.ToString();
                string server = string.Empty;
                string instance = string.Empty;
                if (dataGridViewAvailabilityReplicas.SelectedRows.Count > 0)
                {
                    var row = dataGridViewAvailabilityReplicas.SelectedRows[0];
                    var replica = row.DataBoundItem as AvailabilityReplicaProperties;

                    if (replica != null)
                    {
                        int sliceAt = replica.ServerInstance.IndexOf('\\');
                        if (-1 == sliceAt)
                        {
                            server = replica.ServerInstance;
                            instance = "Default";
                        }
                        else
                        {
                            server = replica.ServerInstance.Substring(0, sliceAt);
                            instance = replica.ServerInstance.Substring(sliceAt + 1);
                        }
                    }

                    bool doIt = true;

                    // Only the exact, case-sensitive value "Synchronized" skips the confirmation.
                    // Any other state asks first, and No cancels the failover.
                    bool chkIsAlreadySynced = replica.RollupSynchronizationState.Equals("Synchronized");

                    if (!chkIsAlreadySynced)
                    {
                        var message = string.Format(FmString.UnsynchronizedDatabases, server);
                        var dialogHeader = string.Format(FmString.FailoverTo, server);

                        var answer = MessageHandler.DisplayWarningYesNo(message, dialogHeader);
                        if (answer == DialogResult.No)
                            doIt = false;
                    }
                    if (doIt)
                    {
                        // The script loads the sqlps module and runs Switch-SqlAvailabilityGroup
                        // on the group's provider path under the chosen server, with
                        // -AllowDataLoss (a forced failover) and -Force (no prompt). Single quotes
                        // are doubled because the path is a single-quoted PowerShell string, so
                        // Sales'AG becomes Sales''AG.
                        var scriptBlock = string.Format(@"ipmo sqlps;Switch-SqlAvailabilityGroup -Path 'SQLSERVER:\Sql\{0}\{1}\AvailabilityGroups\{2}' -AllowDataLoss -Force",
                            server.Replace("'", "''"),
                            instance.Replace("'", "''"),
                            agName.Replace("'", "''"));
                        Tm.TraceInformation(Tm.TraceFm, string.Format("About to failover using: {0}", scriptBlock));

                        this.FailoverViaPowerShell(scriptBlock,server);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Submits the script as a task with no UI step. Both flags are set before submitting, so
        /// editing, the group combo and the failover button stay locked until
        /// FailoverBackgroundWorkComplete clears them.
        /// </summary>
        private void FailoverViaPowerShell(string scriptBlock, string replica)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var asyncData = new AlwaysOnPreferencesData
                    {
                        powershellCommand = scriptBlock
                    };

                var task = new WorkloadTask
                {
                    Name = "SwitchSqlAvailabilityGroup",
                    MyData = asyncData,
                    Description = string.Format(FmString.FailingOverTo, replica),
                    BackgroundWork = this.FailoverBackgroundWork,
                    UpdateUI = null,
                    BackgroundWorkComplete = this.FailoverBackgroundWorkComplete,
                };

                _failoverIsInProgress = true;
                _refreshIsInProgress = true;
                this.UpdateControls();
                FmPropertySheet.SubmitTask(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs the script held in the task data. Exceptions are traced, and the task is returned
        /// either way, so the completion step always refreshes.
        /// </summary>
        public WorkloadTask FailoverBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                var data = task.MyData as AlwaysOnPreferencesData;
                var ps = new PoSh();

                ps.RunScriptBlockString(data.powershellCommand);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// The flags are cleared before the refresh starts, and the refresh then sets
        /// _refreshIsInProgress again. The refresh reloads roles and preferred replicas after the
        /// failover and keeps the existing baseline.
        /// </summary>
        public WorkloadTask FailoverBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                _refreshIsInProgress = false;
                _failoverIsInProgress = false;
                this.StartAsyncRefreshInformationTask();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Any preference change, including the ones made while RefreshBackupPreferences rebuilds
        /// the list, recomputes dirtiness and the Apply button state.
        /// </summary>
        private void comboBoxBackupPreferences_SelectedIndexChanged(object sender, EventArgs e)
        {
            PageIsDirty = SettingsChanged();
        }

        /// <summary>
        /// Recomputes dirtiness after each committed cell edit, which in practice means the
        /// priority column, the only editable one.
        /// </summary>
        private void dataGridViewAvailabilityReplicas_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            PageIsDirty = SettingsChanged();
        }

        /// <summary>
        /// The information box is shown only while it holds non-blank text. InitializePage starts
        /// it hidden and empty.
        /// </summary>
        private void textBoxInformation_TextChanged(object sender, EventArgs e)
        {
            textBoxInformation.Visible = !string.IsNullOrWhiteSpace(textBoxInformation.Text);
        }

        /// <summary>
        /// While the page is dirty, every Preferred cell shows a click-Apply prompt, because the
        /// stored yes/no values describe the saved settings, not the pending edits. The values
        /// return only on the next refresh. Invalidate repaints the grid so the new text appears.
        /// </summary>
        private void ResetPreferredReplicaColumn()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (FmPropertyPage.IsDirty)
                {
                    foreach (DataGridViewRow row in dataGridViewAvailabilityReplicas.Rows)
                    {
                        var ar = row.DataBoundItem as AvailabilityReplicaProperties;
                        if (ar != null)
                        {
                            ar.Preferred = FmString.ClickApplyToUpdate;
                        }
                    }
                    dataGridViewAvailabilityReplicas.Invalidate();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
