/*
 * Shows and edits the Exchange VSS backup settings on a property sheet page: backup destination,
 * local and remote agent node names, and two Yes/No flags. When the page becomes active,
 * SetActiveAsync runs InitializePageAsync, whose LoadPageCfgDataAsync first calls
 * CheckServerConfig and then reads the configuration into the string fields, which
 * PopulateDisplayUpdateUI copies into the controls. On Apply, IsOkayToContinueAsync validates the
 * controls, SavePageCfgDataAsync writes only the values that differ from those fields, and
 * ApplyChange makes the saved values the new baseline. _refreshIsInProgress and the page's
 * IsInitialized flag keep loading and saving apart.
 */
namespace Valmebex.Ux.Workloads.Exchange.Forms
{
  using System;
  using System.Threading.Tasks;
  using System.Windows.Forms;

  using Dp.Client;
  using Valmebex.Common;
  using Valmebex.Diagnostics.Tracing;
  using Valmebex.Model;
  using Valmebex.Ux.Common;
  using Valmebex.Ux.Parts.Forms;
  using Valmebex.Ux.Parts.Root;
  using Valmebex.Ux.Workloads.Common.Objects;

  using Capability.Contracts.Common;
  using Capability.Contracts.Exchange;
  using Capability.Implementations.Exchange;

  using Tm = Valmebex.Diagnostics.Tracing.Tm;

  /// <summary>
  /// Defines the <see cref="UserPropertiesExchangeVssBackup"/> type.
  /// </summary>
  public partial class UserPropertiesExchangeVssBackup : FcmPropertiesUserControl
  {
    /// <summary>
    /// These strings hold the values last read from or saved to the configuration;
    /// SavePageCfgDataAsync compares the controls against them to decide what to write. They start
    /// empty, so a failed load leaves the display at its defaults.
    /// </summary>
    private string _destination = "";
    private string _localNodeName = "";
    private string _remoteNodeName = "";
    private string _jitEnabled = "";
    private string _stopServices = "";

    /// <summary>
    /// Set for the span of a load, so a second activation does not start another read and
    /// IsOkayToContinueAsync refuses to save meanwhile.
    /// </summary>
    private bool _refreshIsInProgress;
    /// <summary>
    /// Set by CheckServerConfig from the server visibility; it controls whether the destination
    /// must be Local and whether the remote node box is editable.
    /// </summary>
    private bool _isLocalConfigured;
    private bool _isTsmConfigured;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserPropertiesExchangeVssBackup"/> type.
    /// </summary>
    /// <param name="sheet">A FormProperties object.</param>
    public UserPropertiesExchangeVssBackup(FormProperties sheet)
      : base(sheet)
    {
      InitializeComponent();
    }

    private void UserPropertiesExchangeVssBackup_Load(object sender, EventArgs e)
    {
      // Setting Apply button disabled until page is fully initialized
      FmPropertySheet.ApplyButtonEnabled = false;

      // Clearing the flag here makes the first SetActiveAsync perform the load.
      FmPropertyPage.IsInitialized = false;
    }

    /// <summary>
    /// Loads and displays the configuration when the page becomes active, unless a refresh
    /// is already in progress or the page has already been initialized.
    /// </summary>
    /// <returns>A task.</returns>
    public override async System.Threading.Tasks.Task SetActiveAsync()
    {
      // Apply stays off while loading and is turned back on at the end whether or not the load
      // succeeded.
      FmPropertySheet.ApplyButtonEnabled = false;

      if (!this._refreshIsInProgress && !this.FmPropertyPage.IsInitialized)
      {
        this._refreshIsInProgress = true;
        var page = this.FmPropertyPage;

        // IsInitialized takes the load result, so a failed read leaves it false and the next
        // activation tries again.
        page.IsInitialized = await InitializePageAsync();

        this._refreshIsInProgress = false;
      }

      FmPropertySheet.ApplyButtonEnabled = true;
    }

    private async System.Threading.Tasks.Task<bool> InitializePageAsync()
    {
      bool canContinue = false;

      ExcContext context = new ExcContext();
      var tsmData = new TsmData
      {
        Context = context,
        NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
      };

      // A callback is assigned only if the new context does not already carry one.
      if (context.TsmPwdCallbackFunc == null)
        context.TsmPwdCallbackFunc = CallbackTSMPwdCheck;

      canContinue = await LoadPageCfgDataAsync(tsmData);

      // This runs even when the read failed, so the controls then show whatever the fields held
      // before, initially the Local destination and empty node names.
      PopulateDisplayUpdateUI();

      return canContinue;
    }

    /// <summary>
    /// Reads the configuration into the page fields.
    /// </summary>
    /// <param name="tsmData">The data holding the context.</param>
    /// <returns>True if the configuration was read.</returns>
    private async System.Threading.Tasks.Task<bool> LoadPageCfgDataAsync(TsmData tsmData)
    {
      bool canContinue = false;
      Tm.TraceEnter(Tm.TraceFm);
      try
      {
        FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.ObtainingConfigurationInformation);

        string message = string.Empty;

        // This must finish before the controls are filled, because PopulateDisplayUpdateUI uses
        // _isTsmConfigured to enable the remote node box.
        await CheckServerConfig();

        var excContext = tsmData.Context as IExcContext;
        var cmfs = global::Capability.Manager.Exchange.CapabilityManagerExcFactory.Create();
        // A remote computer is reached with its stored credential and name; the local computer, or
        // a missing scope node, uses the local Exchange configuration file path instead.
        if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
        {
          excContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
          excContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
        }
        else
        {
          excContext.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
        }

        // The read runs on a thread-pool thread so the UI stays responsive; the await resumes on
        // the UI thread before the controls are touched.
        var cfgFile = await Task.Run(() => cmfs.GetTdpConfig(excContext));

        // A return code of zero means success; any other code leaves the fields untouched and
        // shows the status messages.
        if (excContext.Status.RC == 0)
        {
          canContinue = true;

          _destination = cfgFile.BackupDestination;
          _localNodeName = cfgFile.LocalDsmAgentNode;
          _remoteNodeName = cfgFile.RemoteDsmAgentNode;
          _jitEnabled = cfgFile.ImportVssSnapshotOnlyWhenNeeded;
          _stopServices = cfgFile.StopServicesOnIr;

          Tm.TraceInformation(Tm.TraceFm, "_destination is {0}", _destination);
          Tm.TraceInformation(Tm.TraceFm, "_localNodeName is {0}", _localNodeName);
          Tm.TraceInformation(Tm.TraceFm, "_remoteNodeName is {0}", _remoteNodeName);
          Tm.TraceInformation(Tm.TraceFm, "_jitEnabled is {0}", _jitEnabled);
          Tm.TraceInformation(Tm.TraceFm, "_stopServices is {0}", _stopServices);
        }
        else
        {
          message = String.Join("\n", excContext.Status.Messages);
          Tm.TraceInformation(Tm.TraceFm, "GetTdpConfig failed RC={0}", excContext.Status.RC);
        }

        // On success the message is empty, which clears any error shown earlier.
        textBoxMessage.Text = message;
        textBoxMessage.Refresh();

        FmPropertySheet.EndAsyncOperation();
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
        // The sheet's async operation is ended here as well, so an exception does not leave it
        // running; canContinue stays false.
        FmPropertySheet.EndAsyncOperation();
      }

      Tm.TraceReturn(Tm.TraceFm);
      return canContinue;
    }

    /// <summary>
    /// Populates the display update UI.
    /// </summary>
    public void PopulateDisplayUpdateUI()
    {
      try
      {
        // Matching ignores case, so a stored "both" selects Both at index 2; empty or unrecognised
        // values fall through to Local at index 0.
        if (String.Compare(_destination, "TSM", true) == 0)
        {
          comboBoxDestination.Text = "TSM";
          // The index must match the position of the same entry among the three items the combo
          // box loads from resources.
          comboBoxDestination.SelectedIndex = 1;
        }
        else if (String.Compare(_destination, "Both", true) == 0)
        {
          comboBoxDestination.Text = "Both";
          comboBoxDestination.SelectedIndex = 2;
        }
        else
        {
          comboBoxDestination.Text = "Local";
          comboBoxDestination.SelectedIndex = 0;
        }

        // DropDownList limits the user to the listed items, so SelectedItem later holds one of
        // them.
        comboBoxDestination.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxDestination.Enabled = true;
        comboBoxDestination.Visible = true;
        comboBoxDestination.BringToFront();
        comboBoxDestination.Focus();

        // local node name
        textBoxLocalNodeName.Text = _localNodeName;
        textBoxLocalNodeName.Enabled = true;

        // remote node name
        textBoxRemoteNodeName.Text = _remoteNodeName;
        // The remote node box is editable only when a backup server is configured;
        // SavePageCfgDataAsync skips it while disabled.
        textBoxRemoteNodeName.Enabled = _isTsmConfigured;

        // JIT Enabled
        if (_jitEnabled != null)
        {
          // The stored text is upper-cased before it is looked up in Constants.YesValues; the null
          // check comes first because ToUpper on null would throw.
          if (StringUtils.ExistsInArray(Constants.YesValues, _jitEnabled.ToUpper()))
          {
            JITVSScheckBox.Checked = true;
          }
          else
          {
            JITVSScheckBox.Checked = false;
          }
        }
        else
        {
          JITVSScheckBox.Checked = false;
        }

        // Stop Exchange Services flag
        if (_stopServices != null)
        {
          // Same rule as the JIT flag: null or a value not found in Constants.YesValues leaves the
          // box unchecked.
          if (StringUtils.ExistsInArray(Constants.YesValues, _stopServices.ToUpper()))
          {
            stopServicescheckBox.Checked = true;
          }
          else
          {
            stopServicescheckBox.Checked = false;
          }
        }
        else
        {
          stopServicescheckBox.Checked = false;
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }


    /// <summary>
    /// Validation results are shown next to the field through errorProvider1.
    /// </summary>
    private void textBoxLocalNodeName_TextChanged(object sender, EventArgs e)
    {
      var errorHandler = new ErrorHandler();
      errorHandler.ValidateTsmNodeName(errorProvider1, textBoxLocalNodeName);
    }

    private void textBoxRemoteNodeName_TextChanged(object sender, EventArgs e)
    {
      // A blank remote name is allowed, so validation runs only when the trimmed text is
      // non-empty.
      var s = this.textBoxRemoteNodeName.Text.Trim();
      if (!string.IsNullOrEmpty(s))
      {
        var errorHandler = new ErrorHandler();
        errorHandler.ValidateTsmNodeName(errorProvider1, textBoxRemoteNodeName);
      }
    }

    /// <inheritdoc />
    public override async Task<bool> IsOkayToContinueAsync()
    {
      bool canContinue = false;
      try
      {
        // Apply is disabled while validating and saving; canContinue stays false when the page is
        // not yet loaded.
        FmPropertySheet.ApplyButtonEnabled = false;

        // Ignore calls while initializing or while a refresh is in progress
        if (!_refreshIsInProgress && this.FmPropertyPage.IsInitialized)
        {
          canContinue = ValidateParameters();

          if (canContinue)
          {
            var context = new ExcContext();
            var tsmData = new TsmData
            {
              Context = context,
              NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };

            canContinue = await SavePageCfgDataAsync(tsmData);

            Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", canContinue);
          }
        }

        FmPropertySheet.ApplyButtonEnabled = true;
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }

      return canContinue;
    }

    private bool ValidateParameters()
    {
      bool canContinue = true;
      var errorHandler = new ErrorHandler();

      // With local storage but no backup server, only Local is accepted as the destination.
      if (_isLocalConfigured && !_isTsmConfigured)
      {
        canContinue = canContinue && errorHandler.ValidateBackupDestination(errorProvider1, comboBoxDestination, "Local");
      }

      // The && short-circuits, so once one check fails the later validators are not run and only
      // the first error is flagged.
      canContinue = canContinue && errorHandler.ValidateTsmNodeName(errorProvider1, textBoxLocalNodeName);

      string tmpString = textBoxRemoteNodeName.Text.Trim();

      if (!string.IsNullOrEmpty(tmpString))
      {
        canContinue = canContinue && errorHandler.ValidateTsmNodeName(errorProvider1, textBoxRemoteNodeName);
      }

      return canContinue;
    }

    private async Task CheckServerConfig()
    {
      Tm.TraceEnter(Tm.TraceFm);
      try
      {
        // The visibility and the FCM server connection state both come from a refreshed OemLayer
        // for the page's computer.
        IComputer computer = ScopeNodeManager.GetIComputer(FmPropertySheet.MyComputerScopeNode);
        var myOemLayer = new OemLayer(computer);
        await myOemLayer.RefreshAsync();
        OemLayerBase.OemVisibility visibility = myOemLayer.Visibility;
        bool connectedToFcmServer = myOemLayer.IsConnectedToFcmServer;

        // Mapping: FCMTSM gives both when not connected to the FCM server and local
        // only when connected; TSM gives backup server only;
        // FCM gives local when connected and backup server otherwise; any
        // other visibility gives neither.
        if (visibility == OemLayerBase.OemVisibility.FCMTSM)
        {
          if (connectedToFcmServer)
          {
            this._isLocalConfigured = true;
            this._isTsmConfigured = false;
          }
          else // is login local server
          {
            this._isLocalConfigured = true;
            this._isTsmConfigured = true;
          }
        }
        else if (visibility == OemLayerBase.OemVisibility.TSM)
        {
          this._isLocalConfigured = false;
          this._isTsmConfigured = true;
        }
        else if (visibility == OemLayerBase.OemVisibility.FCM)
        {
          if (connectedToFcmServer)
          {
            this._isLocalConfigured = true;
            this._isTsmConfigured = false;
          }
          else // is login local server
          {
            this._isLocalConfigured = false;
            this._isTsmConfigured = true;
          }
        }
        else
        {
          this._isLocalConfigured = false;
          this._isTsmConfigured = false;
        }
      }
      catch (Exception e)
      {
        // On an exception the two flags keep their earlier values, false on the first load.
        Tm.TraceException(Tm.TraceFm, e);
      }

      Tm.TraceInformation(Tm.TraceFm, "_isLocalConfigured is {0}", this._isLocalConfigured);
      Tm.TraceInformation(Tm.TraceFm, "_isTsmConfigured is {0}", this._isTsmConfigured);
      Tm.TraceReturn(Tm.TraceFm);
    }

    /// <summary>
    /// Writes the changed page fields to the configuration.
    /// </summary>
    /// <param name="tsmData">The data holding the context.</param>
    /// <returns>True if nothing needed saving or the configuration was saved.</returns>
    private async Task<bool> SavePageCfgDataAsync(TsmData tsmData)
    {
      bool canContinue = false;
      try
      {
        // All comparisons ignore case, so changing only the case of a node name, say from nodea to
        // NODEA, counts as no change and is not saved.
        if (String.Compare(_destination, comboBoxDestination.SelectedItem.ToString(), true) == 0 &&
          String.Compare(_localNodeName, textBoxLocalNodeName.Text, true) == 0 &&
          String.Compare(_remoteNodeName, textBoxRemoteNodeName.Text, true) == 0 &&
          String.Compare(_jitEnabled, JITVSScheckBox.Checked ? "Yes" : "No", true) == 0 &&
          String.Compare(_stopServices, stopServicescheckBox.Checked ? "Yes" : "No", true) == 0)
        {
          Tm.TraceInformation(Tm.TraceFm, "Nothing to update");
          canContinue = true;
        }
        else
        {
          // SetAdvanced valid config
          var excContext = tsmData.Context as IExcContext;
          // Only the properties that changed are set on this new ExcConfigFile; unchanged ones are
          // left unset.
          var cfgFile = new ExcConfigFile();

          bool needsUpdate = false;

          if (String.Compare(_destination, comboBoxDestination.SelectedItem.ToString(), true) != 0)
          {
            cfgFile.BackupDestination = comboBoxDestination.SelectedItem.ToString();
            needsUpdate = true;
          }

          if (String.Compare(_localNodeName, textBoxLocalNodeName.Text, true) != 0)
          {
            // The node name is written trimmed, while ApplyChange keeps the untrimmed text as the
            // new baseline.
            cfgFile.LocalDsmAgentNode = textBoxLocalNodeName.Text.Trim();
            needsUpdate = true;
          }

          // The first check also compares the remote name, so an edit to a disabled remote box
          // reaches this branch but is skipped here; if nothing else changed, needsUpdate stays
          // false and the method reports success.
          if (textBoxRemoteNodeName.Enabled && (String.Compare(_remoteNodeName, textBoxRemoteNodeName.Text, true) != 0))
          {
            cfgFile.RemoteDsmAgentNode = textBoxRemoteNodeName.Text.Trim();
            needsUpdate = true;
          }

          var jitEnabled = JITVSScheckBox.Checked ? "Yes" : "No";
          if (String.Compare(_jitEnabled, jitEnabled, true) != 0)
          {
            cfgFile.ImportVssSnapshotOnlyWhenNeeded = jitEnabled;
            needsUpdate = true;
          }

          var stopServices = stopServicescheckBox.Checked ? "Yes" : "No";
          if (String.Compare(_stopServices, stopServices, true) != 0)
          {
            cfgFile.StopServicesOnIr = stopServices;
            needsUpdate = true;
          }

          if (!needsUpdate)
          {
            Tm.TraceInformation(Tm.TraceFm, "Nothing to update. RC = {0}", 0);
            canContinue = true;
          }
          else
          {
            var cmfs = global::Capability.Manager.Exchange.CapabilityManagerExcFactory.Create();

            if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
            {
              excContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
              excContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
            else
            {
              excContext.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
            }

            string message = string.Empty;

            // The finally block ends the async operation even when SetTdpConfig throws; the outer
            // catch then shows the exception message.
            FmPropertySheet.StartAsyncOperation(Valmebex.Resources.Messages.FmString.SavingConfigurationInformation);
            try
            {

            await Task.Run(() => cmfs.SetTdpConfig(excContext, cfgFile));

            if (excContext.Status.RC == 0)
            {
              canContinue = true;
              // The baseline is updated only after a successful write, so a failed save still
              // counts as pending on the next Apply.
              ApplyChange();
            }
            else
            {
              message = String.Join("\n", excContext.Status.Messages);
              Tm.TraceInformation(Tm.TraceFm, "SetTdpConfig failed RC = {0}", excContext.Status.RC);
            }

            textBoxMessage.Text = message;
            textBoxMessage.Refresh();

            }
            finally
            {
              FmPropertySheet.EndAsyncOperation();
            }
          }
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
        textBoxMessage.Text = e.Message;
        textBoxMessage.Refresh();
      }

      Tm.TraceReturn(Tm.TraceFm);
      return canContinue;
    }

    /// <summary>
    /// Copies the control values into the stored fields so that the next SavePageCfgDataAsync
    /// compares against what was just saved; the flags are stored as "Yes" or "No", the same form
    /// used in the comparisons.
    /// </summary>
    private void ApplyChange()
    {
      _destination = comboBoxDestination.SelectedItem.ToString();
      _localNodeName = textBoxLocalNodeName.Text;
      _remoteNodeName = textBoxRemoteNodeName.Text;
      _jitEnabled = JITVSScheckBox.Checked ? "Yes" : "No";
      _stopServices = stopServicescheckBox.Checked ? "Yes" : "No";
    }
  }
}
