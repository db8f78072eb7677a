/*
 * Shows and edits the automatic pruning settings (an on/off flag and a number of days to keep) for
 * two history logs. On the local node it reads and writes them through RegistryUtils and prunes
 * through XmlUtils; on a remote node it calls CapabilityManagerMmcPS with the computer name and
 * credential fetched in the constructor. The Load handler clears FmPropertyPage.IsInitialized, and
 * SetActiveAsync then loads values once through InitializePageAsync, which also fills the
 * read-only file name and location boxes from the installed components. IsOkayToContinueAsync
 * writes all four values back only for an initialized page, and each prune button saves and prunes
 * one log. HandleControls keeps each retention spinner enabled in step with its checkbox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Capability.Manager.Mmc;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.ManagedCapacity;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Valmebex.Xml;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserLogSettings : FcmPropertiesUserControl
    {
        /// <summary>
        /// Set true only while SetActiveAsync awaits InitializePageAsync, so an activation that
        /// arrives during that await does not start a second load.
        /// </summary>
        private bool _refreshIsInProgress;
        /// <summary>
        /// Assigned only for a remote node and passed to every CapabilityManagerMmcPS call; it
        /// stays null for the local node.
        /// </summary>
        private string _computerName;
        /// <summary>
        /// Filled alongside _computerName for a remote node and sent with each remote load, save
        /// and prune call.
        /// </summary>
        private System.Management.Automation.PSCredential _psCredential;
        /// <summary>
        /// Overwritten in the constructor: it is true only when the sheet has a scope node that
        /// reports itself as the local computer. Every other case takes the remote branches below.
        /// </summary>
        private bool _isLocalNode = true;

        // -------------------------------------------------------------------
        // constructor
        // ------------------------------------------------------------------- 
        public UserLogSettings(FormProperties sheet)
            : base(sheet)
        {
            // -----------------
            // remote situation

            _isLocalNode = FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;

            // The credential and computer name are both looked up by the scope node's instance id,
            // before any control exists.
            if (!_isLocalNode)
            {
                _psCredential = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computerName = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }

            // Must run before the next two calls, which read and change controls that
            // InitializeComponent creates.
            InitializeComponent();
            // Applied after the designer's resource-based sizes are set, so the widening is added
            // to the sizes loaded from resources.
            this.NlsAdjustments();
            // Both checkboxes start checked and visible. If this changes their state, the
            // CheckedChanged handlers wired in InitializeComponent call HandleControls.
            // InitializePageAsync later replaces these values with the stored ones.
            this.EnableAutomaticPruningCheckboxes();
        }

        /// <summary>
        /// Widens the four path text boxes by 30 pixels, widens both prune buttons by 25 pixels and
        /// moves them 5 pixels right, leaving heights and Y unchanged. Size and Location are
        /// structs, so each one is replaced with a new value instead of being changed in place.
        /// </summary>
        private void NlsAdjustments()
        {
            // -----------------
            // text box widths

            int textBoxesBy = 30;

            this.textBoxManagedCapacityHistoryFilename.Size = new System.Drawing.Size(this.textBoxManagedCapacityHistoryFilename.Size.Width + textBoxesBy, this.textBoxManagedCapacityHistoryFilename.Size.Height);
            this.textBoxManagedCapacityHistoryLocation.Size = new System.Drawing.Size(this.textBoxManagedCapacityHistoryLocation.Size.Width + textBoxesBy, this.textBoxManagedCapacityHistoryLocation.Size.Height);
            this.textBoxScheduleActivityHistoryFilename.Size = new System.Drawing.Size(this.textBoxScheduleActivityHistoryFilename.Size.Width + textBoxesBy, this.textBoxScheduleActivityHistoryFilename.Size.Height);
            this.textBoxScheduleActivityHistoryLocation.Size = new System.Drawing.Size(this.textBoxScheduleActivityHistoryLocation.Size.Width + textBoxesBy, this.textBoxScheduleActivityHistoryLocation.Size.Height);

            // -----------------
            // button widths

            int buttonsLenBy = 25;
            // Example: a button 100 wide at X = 300 ends up 125 wide at X = 305.
            int buttonsPosBy = 5;

            this.buttonPruneManagedCapacityHistory.Size = new System.Drawing.Size(this.buttonPruneManagedCapacityHistory.Size.Width + buttonsLenBy, this.buttonPruneManagedCapacityHistory.Size.Height);
            this.buttonPruneManagedCapacityHistory.Location = new System.Drawing.Point(this.buttonPruneManagedCapacityHistory.Location.X + buttonsPosBy, this.buttonPruneManagedCapacityHistory.Location.Y);

            this.buttonPruneScheduledActivityHistory.Size = new System.Drawing.Size(this.buttonPruneScheduledActivityHistory.Size.Width + buttonsLenBy, this.buttonPruneScheduledActivityHistory.Size.Height);
            this.buttonPruneScheduledActivityHistory.Location = new System.Drawing.Point(this.buttonPruneScheduledActivityHistory.Location.X + buttonsPosBy, this.buttonPruneScheduledActivityHistory.Location.Y);
        }

        /// <summary>
        /// Runs each time the control loads. It marks the page uninitialized so that the next
        /// SetActiveAsync loads values again. Until then IsOkayToContinueAsync returns true without
        /// writing anything.
        /// </summary>
        private void UserLogSettings_Load(object sender, EventArgs e)
        {
            // ----------------------------------------------------------
            // initialization must occur before an owning page can apply

            this.FmPropertyPage.IsInitialized = false;
            // Apply stays off until SetActiveAsync has finished its pass.
            this.FmPropertySheet.ApplyButtonEnabled = false;
        }

        // -------------------------------------------------------------------
        // Method...: EnableAutomaticPruningCheckboxes
        // Purpose..: Check and show the automatic pruning checkboxes.
        // ------------------------------------------------------------------- 
        private void EnableAutomaticPruningCheckboxes()
        {
            // These values are defaults only; InitializePageAsync overwrites the checked state
            // from the registry or from the remote configuration.
            this.checkBoxPruneManagedCapacityHistory.Checked = true;
            this.checkBoxPruneManagedCapacityHistory.Visible = true;

            this.checkBoxScheduledActivityHistory.Checked = true;
            this.checkBoxScheduledActivityHistory.Visible = true;
        }

        /// <summary>
        /// Assigned to CapabilityManagerMmcPS.TraceMMC so that messages from remote calls go to the
        /// Fm trace. The "as" cast passes null for any message that is not a string.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        // -------------------------------------------------------------------
        // Method...: SetActiveAsync
        // Purpose..: Initialize the page once when it becomes active.
        // ------------------------------------------------------------------- 
        public override async Task SetActiveAsync()
        {
            // Apply is disabled for the whole activation and turned back on at the end, whether
            // the load ran, was skipped or failed.
            this.FmPropertySheet.ApplyButtonEnabled = false;

            // If a load is already awaiting, this call skips straight to re-enabling Apply.
            if (this._refreshIsInProgress == false)
            {
                // After a successful load the page counts as initialized, so later activations
                // skip reloading until Load resets the flag.
                if (!this.FmPropertyPage.IsInitialized)
                {
                    FmPropertyPageInfo page = this.FmPropertyPage;

                    // -------------------
                    // allow only one pass

                    this._refreshIsInProgress = true;

                    // InitializePageAsync returns false after a remote load whose exception was
                    // caught and traced. In that case the page stays uninitialized, so its
                    // default values are not saved.
                    page.IsInitialized = await this.InitializePageAsync();
                    // Cleared after the load, so a later activation can retry when IsInitialized
                    // is still false.
                    this._refreshIsInProgress = false;
                }
            }

            this.FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Returns true without saving when the page was never initialized, so values that were
        /// never loaded are not written. Otherwise it validates and then saves all four values. The
        /// local path always returns true; the remote path returns false when the save call reports
        /// a nonzero RC.
        /// </summary>
        public override async Task<bool> IsOkayToContinueAsync()
        {
            bool okayToContinue = true;

            if (!this.FmPropertyPage.IsInitialized)
            {
                return okayToContinue;
            }

            // ParametersAreValid currently returns true in every case, so the save branch always
            // runs for an initialized page.
            okayToContinue = this.ParametersAreValid();

            if (okayToContinue)
            {
                if (this._isLocalNode)
                {
                    // ------------------------------------------
                    // the IsOkayToContinueAsync method is invoked when the user
                    // attempts to leave the control with unsaved changes - the command
                    // button handlers do not invoke this method

                    RegistryUtils registryUtils = new RegistryUtils();

                    // Both flags and both day counts are written together, unlike the prune
                    // buttons, which each write only their own log.
                    registryUtils.PruningEnabledManagedCapacityHistory = checkBoxPruneManagedCapacityHistory.Checked;
                    registryUtils.PruningEnabledScheduledTaskHistory = checkBoxScheduledActivityHistory.Checked;

                    // The spinner maximum is 9999 from the designer, so the decimal value fits the
                    // int and uint casts used here and below.
                    registryUtils.DaysToKeepManagedCapacityHistory = (int)this.numericUpDownManagedCapacityHistory.Value;
                    registryUtils.DaysToKeepScheduledHistory = (int)this.numericUpDownScheduledActivityHistory.Value;
                }
                else
                {
                    // One call sends both logs' flags and day counts to the remote computer.
                    CapabilityManagerMmcPS capabilityManagerMmcPS = new CapabilityManagerMmcPS();

                    capabilityManagerMmcPS.TraceMMC = this.TraceCallback;

                    // Shows the busy state for the duration of the remote save; EndAsyncOperation
                    // below clears it.
                    this.FmPropertySheet.StartAsyncOperation(FmString.SavingConfigurationInformation);

                    Capability.Contracts.Common.IStatus status = await capabilityManagerMmcPS.SetMmcLoggingConfigAsync(
                        this._computerName,
                        this._psCredential,
                        checkBoxPruneManagedCapacityHistory.Checked, (uint)this.numericUpDownManagedCapacityHistory.Value,
                        checkBoxScheduledActivityHistory.Checked, (uint)this.numericUpDownScheduledActivityHistory.Value);

                    // RC 0 counts as success. Any other value blocks leaving the page and shows
                    // the returned messages.
                    if (status.RC != 0)
                    {
                        okayToContinue = false;
                        // All status messages are joined with newlines into a single error dialog.
                        MessageHandler.DisplayError((string.Join("\n", status.Messages)), null);
                    }

                    this.FmPropertySheet.EndAsyncOperation();
                }
            }

            return okayToContinue;
        }

        // -------------------------------------------------------------------
        // Method...: InitializePageAsync
        // Purpose..: Initialize the page.
        // ------------------------------------------------------------------- 
        private async Task<bool> InitializePageAsync()
        {
            // Stays false unless the end of the method is reached. The remote catch returns it
            // unchanged.
            bool success = false;

            // ---------------------------
            // Everything is a local call

            if (this._isLocalNode)
            {
	            // Only folder creation is guarded here. A failure is traced and the local load
	            // goes on to fill the controls.
	            try
	            {
	                // ----------------------
	                // In case we need them :-)
	
	                if (!Directory.Exists(Folders.FmSnapinManagedCapacityFolder))
	                {
	                    Directory.CreateDirectory(Folders.FmSnapinManagedCapacityFolder);
	                }
	
	                if (!Directory.Exists(Folders.FmSnapinSchedulerFolder))
	                {
	                    Directory.CreateDirectory(Folders.FmSnapinSchedulerFolder);
	                }
	            }
	            catch (Exception ex)
	            {
	                Tm.TraceException(Tm.TraceFm, ex);
	            }
	
	            // The managed capacity file list depends on what is installed locally, in the
	            // order SQL Server, Exchange, file system. For example, with SQL Server and the
	            // file-system licence present, the box shows
	            // "ManagedCapacityHistorySql.xml,ManagedCapacityHistoryFs.xml".
	            DpSqlServerManager sql = new DpSqlServerManager();
	            DpExchangeManager exc = new DpExchangeManager();
	
	            List<string> files = new List<string>();
	
	            if (sql.IsInstalled)
	            {
	                files.Add("ManagedCapacityHistorySql.xml");
	            }
	
	            if (exc.IsInstalled)
	            {
	                files.Add("ManagedCapacityHistoryExc.xml");
	            }
	
	            OemLayer oemLayer = new OemLayer();
	
	            if (oemLayer.FcmLicenseInstalled)
	            {
	                files.Add("ManagedCapacityHistoryFs.xml");
	            }
	
	            // Shows an empty string when none of the three components is found.
	            textBoxManagedCapacityHistoryFilename.Text = string.Join(",", files);
	            textBoxManagedCapacityHistoryLocation.Text = Folders.FmSnapinManagedCapacityFolder;
	
	            textBoxScheduleActivityHistoryFilename.Text = ("ScheduledTaskHistory.xml");
	            textBoxScheduleActivityHistoryLocation.Text = Folders.FmSnapinSchedulerFolder;
	
	            // The stored flags and day counts become the control values. Changing a checkbox
	            // here fires CheckedChanged, which calls HandleControls.
	            RegistryUtils registryUtils = new RegistryUtils();
	
	            this.checkBoxPruneManagedCapacityHistory.Checked = registryUtils.PruningEnabledManagedCapacityHistory;
	            this.checkBoxScheduledActivityHistory.Checked = registryUtils.PruningEnabledScheduledTaskHistory;
	
	            // NumericUpDown.Value throws if the stored number lies outside the control's
	            // Minimum and Maximum range (the maximum is 9999).
	            numericUpDownManagedCapacityHistory.Value = registryUtils.DaysToKeepManagedCapacityHistory;
	            numericUpDownScheduledActivityHistory.Value = registryUtils.DaysToKeepScheduledHistory;
            }


            // ---------------------------
            // We have a remote computer :)

            else
            {
	            // The outer finally ends the busy state on every remote exit, including the early
	            // return from the inner catch.
	            try
	            {
	                try
	                {
	                    this.FmPropertySheet.StartAsyncOperation(FmString.LoadingConfigurationInformation);
	
		                // These defaults (empty folder, pruning on, 60 days for each log) stay in
		                // effect when GetMmcLoggingConfigAsync returns null.
		                string  managedCapacityHistoryFolder  = string.Empty;

		                bool    automaticPruningManagedCapacityHistory  = true;
		                uint    retentionDaysManagedCapacityHistory     = 60;

		                bool    automaticPruningScheduledActivityHistory  = true;
		                uint    retentionDaysScheduledActivityHistory     = 60;

			            // -------------------
		                // Fetch Current FCM Data
		
		                CapabilityManagerMmcPS capabilityManagerMmcPS = new CapabilityManagerMmcPS();
		
		                capabilityManagerMmcPS.TraceMMC = this.TraceCallback;
		
		                // Reads the remote computer's logging configuration in one call before the
		                // inventory is checked.
		                ActivityHistory activityHistory = await capabilityManagerMmcPS.GetMmcLoggingConfigAsync(this._computerName, this._psCredential);
		
		                if (activityHistory != null)
		                {
		                    managedCapacityHistoryFolder = activityHistory.FcmSnapinInstallationPath;
		                    
		                    automaticPruningManagedCapacityHistory  = System.Convert.ToBoolean(activityHistory.AutomaticPruningManagedCapacityHistory);
		                    retentionDaysManagedCapacityHistory     = activityHistory.RetentionDaysManagedCapacityHistory;

		                    automaticPruningScheduledActivityHistory  = System.Convert.ToBoolean(activityHistory.AutomaticPruningScheduledActivityHistory);
		                    retentionDaysScheduledActivityHistory     = activityHistory.RetentionDaysScheduledActivityHistory;
		                }
		                    
		                // Both locations are the fixed subfolders "ManagedCapacity" and
		                // "ScheduledTasks" under the installation path reported by the remote
		                // configuration.
		                string managedCapacityHistoryLocation = Files.PathCombine(managedCapacityHistoryFolder, "ManagedCapacity");
		                string scheduleActivityFileLocation   = Files.PathCombine(managedCapacityHistoryFolder, "ScheduledTasks");
		
		                textBoxManagedCapacityHistoryLocation.Text = managedCapacityHistoryLocation;
	
		                textBoxScheduleActivityHistoryFilename.Text = ("ScheduledTaskHistory.xml");
		                textBoxScheduleActivityHistoryLocation.Text = scheduleActivityFileLocation;
		
		                // -------------------
		                // Fetch Current Inventory Data
		
		                List<string> files = new List<string>();
		
		                // The OEM layer and both managers are built for the remote computer and
		                // refreshed before their installation flags are read.
		                IComputer computer  = ScopeNodeManager.GetIComputer(this.FmPropertySheet.MyComputerScopeNode);
		                
		                OemLayer oemLayer = new OemLayer(computer);
		                    await oemLayer.RefreshAsync();
		
		                // The remote list is built in the order file system, SQL Server, Exchange,
		                // which differs from the local order.
		                if (oemLayer.FcmLicenseInstalled)
		                {
		                    files.Add("ManagedCapacityHistoryFs.xml");
		                }
		
		                DpSqlServerManager sqlServerManager = new DpSqlServerManager(computer);
		                    await sqlServerManager.RefreshAsync();
		
		                // A refresh error is shown to the user, but loading continues and the
		                // installation flag is still checked.
		                if (!string.IsNullOrEmpty(sqlServerManager.ErrorMessage))
		                {
		                    MessageHandler.DisplayError(sqlServerManager.ErrorMessage);
		                }
		
		                if (sqlServerManager.IsInstalled)
		                {
		                    files.Add("ManagedCapacityHistorySql.xml");
		                }
		
		                DpExchangeManager exchangeManager = new DpExchangeManager(computer);
		                    await exchangeManager.RefreshAsync();
		
		                if (!string.IsNullOrEmpty(exchangeManager.ErrorMessage))
		                {
		                    MessageHandler.DisplayError(exchangeManager.ErrorMessage);
		                }
		
		                if (exchangeManager.IsInstalled)
		                {
		                    files.Add("ManagedCapacityHistoryExc.xml");
		                }
		
		                // As in the local case, an empty list gives an empty box.
		                textBoxManagedCapacityHistoryFilename.Text = string.Join(",", files);
		
		
		                // -------------------
		                // Set Current FCM Values
	
		                this.checkBoxPruneManagedCapacityHistory.Checked  = automaticPruningManagedCapacityHistory;
		                // The checkboxes and spinners are set only after all inventory awaits have
		                // finished, so a failure above leaves the earlier defaults from the
		                // constructor in place.
		                this.checkBoxScheduledActivityHistory.Checked     = automaticPruningScheduledActivityHistory;
		
		                this.numericUpDownManagedCapacityHistory.Value = retentionDaysManagedCapacityHistory;
		                // A value outside the spinner range throws here and is caught below, which
		                // leaves the page uninitialized.
		                this.numericUpDownScheduledActivityHistory.Value = retentionDaysScheduledActivityHistory;
	                }
	                catch (Exception exception)
	                {
	                    // The exception is only traced. Returning false makes SetActiveAsync leave
	                    // IsInitialized false, and text boxes already filled keep their values.
	                    Tm.TraceException(Tm.TraceFm, exception);
	                    return success;
	                }
	            }
	            finally
	            {
	                this.FmPropertySheet.EndAsyncOperation();
	            }
            }

            // A caught remote failure returns false above, so only a completed load gets here.
            success = true;

            
            // -------------------------
            // any page can do this now
            
            this.HandleControls(); // now that values are loaded, check controls to gray 

            // Reached only after HandleControls has matched the spinner states to the loaded
            // checkboxes.
            return success;
        }

        // -------------------------------------------------------------------
        // Method...: HandleControls
        // Purpose..: enable or gray the retention controls per pruning choice
        // ------------------------------------------------------------------- 
        private void HandleControls()
        {
            // Each spinner and its label (label2 and label5) are enabled only while the matching
            // checkbox is checked. A disabled spinner keeps its value, and the save and prune
            // paths still send it.
            this.numericUpDownManagedCapacityHistory.Enabled        = this.checkBoxPruneManagedCapacityHistory.Checked;
            this.label2.Enabled                                     = this.checkBoxPruneManagedCapacityHistory.Checked;

            this.numericUpDownScheduledActivityHistory.Enabled = this.checkBoxScheduledActivityHistory.Checked;
            this.label5.Enabled = this.checkBoxScheduledActivityHistory.Checked;
        }

        // -------------------------------------------------------------------
        // Method...: buttonPruneManagedCapacityHistory_Click
        // Purpose..: Save the settings and prune the managed capacity history.
        // ------------------------------------------------------------------- 
        private async void buttonPruneManagedCapacityHistory_ClickAsync(object sender, EventArgs e)
        {
            // This handler is async void, so no exception can reach its caller. The outer catch
            // traces and shows anything thrown, on both paths.
            Tm.TrackUx();

            try
            {
                // Locally, only this log's flag and day count are written, and they are written
                // before the prune call, which takes no arguments.
                if (this._isLocalNode)
                {
                    RegistryUtils registryUtils = new RegistryUtils();

                    registryUtils.PruningEnabledManagedCapacityHistory = this.checkBoxPruneManagedCapacityHistory.Checked;

                    registryUtils.DaysToKeepManagedCapacityHistory = (int)this.numericUpDownManagedCapacityHistory.Value;

                    // -----------------------
                    // Remove unwanted entries

                    XmlUtils xmlUtils = new XmlUtils();

                    xmlUtils.PruneManagedCapacityHistory();

                    MessageHandler.DisplayInformation(FmString.LogEntriesHaveBeenPruned);
                }
                else
                {
                    CapabilityManagerMmcPS capabilityManagerMmcPS = new CapabilityManagerMmcPS();

                    capabilityManagerMmcPS.TraceMMC = this.TraceCallback;

                    // The inner finally clears the busy state even when the remote call throws.
                    // The exception then reaches the outer catch.
                    this.FmPropertySheet.StartAsyncOperation(FmString.PruningManagedCapacityHistory);
                    try
                    {

                    // The remote call receives this log's pruning flag and days with the prune
                    // request. Any exception, including from the await, ends the busy state and
                    // is traced and shown by the catch below.
                    Capability.Contracts.Common.IStatus status = await capabilityManagerMmcPS.PruneManagedCapacityHistoryAsync(this._computerName, this._psCredential, checkBoxPruneManagedCapacityHistory.Checked, (uint)this.numericUpDownManagedCapacityHistory.Value);

                    // RC 0 means the prune succeeded. Otherwise all returned messages are shown
                    // together.
                    if (status.RC == 0)
                    {
                        MessageHandler.DisplayInformation(FmString.LogEntriesHaveBeenPruned);
                    }
                    else
                    {
                        MessageHandler.DisplayError((string.Join("\n", status.Messages)), null);
                    }

                    }
                    finally
                    {
                        this.FmPropertySheet.EndAsyncOperation();
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
                MessageHandler.DisplayError(exception.Message);
            }
        }

        // -------------------------------------------------------------------
        // Method...: buttonPruneScheduledActivityHistory_Click
        // Purpose..: Save the settings and prune the scheduled activity history.
        // ------------------------------------------------------------------- 
        private async void buttonPruneScheduledActivityHistory_ClickAsync(object sender, EventArgs e)
        {
            // Mirrors the managed capacity handler, but acts only on the scheduled activity log's
            // checkbox, spinner and registry values.
            Tm.TrackUx();

            try
            {
                if (this._isLocalNode)
                {
                    RegistryUtils registryUtils = new RegistryUtils();

                    registryUtils.PruningEnabledScheduledTaskHistory = this.checkBoxScheduledActivityHistory.Checked;

                    registryUtils.DaysToKeepScheduledHistory = (int)this.numericUpDownScheduledActivityHistory.Value;

                    // -----------------------
                    // Remove unwanted entries

                    XmlUtils xmlUtils = new XmlUtils();

                    // Called only after both registry values for this log have been written.
                    xmlUtils.PruneScheduledTaskHistory();

                    MessageHandler.DisplayInformation(FmString.LogEntriesHaveBeenPruned);
                }
                else
                {
                    CapabilityManagerMmcPS capabilityManagerMmcPS = new CapabilityManagerMmcPS();

                    // The busy state is cleared in the finally below, whatever the outcome of the
                    // remote call.
                    this.FmPropertySheet.StartAsyncOperation(FmString.PruningScheduledActivityHistory);
                    try
                    {

                    Capability.Contracts.Common.IStatus status = await capabilityManagerMmcPS.PruneScheduledActivityHistoryAsync(this._computerName, this._psCredential, checkBoxScheduledActivityHistory.Checked, (uint)this.numericUpDownScheduledActivityHistory.Value);

                    // A nonzero RC shows the returned messages joined with newlines instead of the
                    // success message.
                    if (status.RC == 0)
                    {
                        MessageHandler.DisplayInformation(FmString.LogEntriesHaveBeenPruned);
                    }
                    else
                    {
                        MessageHandler.DisplayError((string.Join("\n", status.Messages)), null);
                    }

                    }
                    finally
                    {
                        this.FmPropertySheet.EndAsyncOperation();
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
                MessageHandler.DisplayError(exception.Message);
            }
        }

        // -------------------------------------------------------------------
        // Method...: ParametersAreValid
        // Purpose..: Validate then return.
        // ------------------------------------------------------------------- 
        private bool ParametersAreValid()
        {
            // The method has no checks and returns true in every case; IsOkayToContinueAsync
            // treats this result as the gate for saving.
            bool parametersAreValid = true;

            return parametersAreValid;
        }

        /// <summary>
        /// HandleControls resets both groups, so either checkbox change brings the spinner and
        /// label states back in step with both checkboxes.
        /// </summary>
        private void checkBoxScheduledActivityHistory_CheckedChanged(object sender, EventArgs e)
        {
            Tm.TrackUx();

            this.HandleControls();
        }

        /// <summary>
        /// Also fires when the constructor or InitializePageAsync sets Checked to a different
        /// value, not only on user clicks.
        /// </summary>
        private void checkBoxPruneManagedCapacityHistory_CheckedChanged(object sender, EventArgs e)
        {
            Tm.TrackUx();

            this.HandleControls();
        }
    }
}
