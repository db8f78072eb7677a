/*
 * Loads the pre- and post-snapshot command lines from the file system configuration into two text
 * boxes on a property page, and writes edited values back. Both the Load handler and
 * SetActiveAsync go through InitializePageAsync, which calls LoadPageCfgDataAsync to read the
 * config on a background task. For a remote computer the read uses that computer's credential and
 * name; otherwise it uses the local config file. IsOkayToContinueAsync validates the input and
 * then calls SavePageCfgDataAsycn, which saves only when a box differs from the cached value and,
 * once the save succeeds, makes the box text the new cached value. The _refreshIsInProgress flag
 * and FmPropertyPage.IsInitialized keep loads from overlapping and keep saves from running before
 * a load has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Microsoft.ManagementConsole.Advanced;
using Valmebex.Ux.Parts.Forms;
using System.Threading.Tasks;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;

namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    /// <summary>
    /// Property Sheet UX compents for cmdline pre/post snapshot script settings.
    /// </summary>
    public partial class UserPropertiesFileSystemPrePostCmd : FcmPropertiesUserControl
    {
        /// <summary>
        /// Where pre/post are stored in tsmfsm.cfg
        /// </summary>
        public const string PRESNAPSHOTCMD = "PRESNapshotcmd";
        public const string POSTSNAPSHOTCMD = "POSTSNapshotcmd";


        /// <summary>
        /// Both config key names, in pre-then-post order.
        /// </summary>
        public List<string> _prePostCfgNames = new List<string>() { PRESNAPSHOTCMD, POSTSNAPSHOTCMD };

        /// <summary>
        /// Set around each InitializePageAsync call, so SetActiveAsync does not start a second load
        /// while the Load handler's load is still awaiting, and IsOkayToContinueAsync does not save
        /// during a load.
        /// </summary>
        private bool _refreshIsInProgress = false; // True when doing an async refresh

        /// <summary>
        /// The values last read from, or successfully saved to, the config. SavePageCfgDataAsycn
        /// compares the boxes against these; they stay empty if no load has succeeded.
        /// </summary>
        private string _preSnapshotCmd = string.Empty;
        private string _postSnapshotCmd = string.Empty;

        /// <summary>
        /// Create Properties Page
        /// </summary>
        /// <param name="sheet">FormProperties ref</param>
        public UserPropertiesFileSystemPrePostCmd(FormProperties sheet)
            : base(sheet)
        {

            // Must run first, because it creates the browse buttons that the next lines hide.
            InitializeComponent();

            // When the sheet manages a remote computer, both browse buttons are hidden, so the
            // command paths must be typed by hand.
            if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
            {
                this.buttonBrowsePost.Visible = false;
                this.buttonBrowsePre.Visible = false;
            }
        }

        private async void UserPropertiesFileSystemPrePostCmd_Load(object sender, EventArgs e)
        {
            // Apply stays disabled while the page loads and is enabled again afterwards, whether
            // or not the load succeeded.
            FmPropertySheet.ApplyButtonEnabled = false;

            _refreshIsInProgress = true;
            // Cleared before the await, so other entry points treat the page as not ready while it
            // loads; it becomes true only if the config read returned RC 0.
            FmPropertyPage.IsInitialized = false;

            // Get cfg data and if good display it
            FmPropertyPage.IsInitialized = await InitializePageAsync();
            _refreshIsInProgress = false;
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Retries the load on activation only when no load is running and the previous one did not
        /// succeed. For example, after a read fails with a nonzero RC, returning to this page reads
        /// the config again.
        /// </summary>
        public override async Task SetActiveAsync()
        {
            FmPropertySheet.ApplyButtonEnabled = false;
            if (!_refreshIsInProgress && FmPropertyPage.IsInitialized == false)
            {
                _refreshIsInProgress = true;
                //Get configs
                FmPropertyPage.IsInitialized = await InitializePageAsync();
                _refreshIsInProgress = false;
            }
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// Get the pre/post snapshot commands from the config
        /// and show them in the input boxes
        /// </summary>

        private async Task<bool> InitializePageAsync()
        {
            bool bReturn = false;

            // A new context for each load, so the credential, computer name and status from
            // earlier attempts are not reused.
            var context = new Capability.Implementations.FileSystem.FsContext();

            // Set Callback delegate for testing TSM Server Password, by user intervention
            if (context.TsmPwdCallbackFunc == null) context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(this.CallbackTSMPwdCheck);

            // Loads page
            bReturn = await LoadPageCfgDataAsync(context);

            // Display data or if we fail show empty data
            this.textBoxPreSnapshotCmd.Text = _preSnapshotCmd;
            // The boxes are filled even when the load fails; they then show whatever the cached
            // fields already held, which is empty on the first attempt.
            this.textBoxPostSnapshotCmd.Text = _postSnapshotCmd;

            return bReturn;
        }

        /// <summary>
        /// Returns true only when GetFsConfig leaves context.Status.RC at 0. On a nonzero RC it
        /// shows the status messages in the error box. An exception is traced and the method
        /// returns false.
        /// </summary>
        private async Task<bool> LoadPageCfgDataAsync(IFsContext context)
        {
            bool bReturn = false;
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

                var cme = CapabilityManagerFileSystemFactory.Create(null);
                // Attempt to get the configs from TSM Server
                cme.TraceMMC = this.TraceCallback;
                // A remote computer is addressed by the credential and computer name stored for
                // its scope node; a local computer is addressed by the local config file path.
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;
                }

                // GetFsConfig runs on the thread pool so the UI stays responsive. Success is
                // judged afterwards from context.Status, not from the returned object.
                var cfgFile = await Task.Run(() => cme.GetFsConfig(context));
                FmPropertySheet.EndAsyncOperation();

                if (context.Status.RC == 0)
                {
                    bReturn = true;
                    _preSnapshotCmd = cfgFile.PreSnapshotCmd;
                    _postSnapshotCmd = cfgFile.PostSnapshotCmd;

                    // Hides any message left in the error box by an earlier failed attempt.
                    this.errorTextBox.Visible = false;

                    Tm.TraceInformation(Tm.TraceFm, "_preSnapshotCmd is {0}", _preSnapshotCmd);
                    Tm.TraceInformation(Tm.TraceFm, "_postSnapshotCmd is {0}", _postSnapshotCmd);
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "GetFsConfig failed RC={0}", context.Status.RC);
                    // One message per line; for example, the messages "A" and "B" display as "A"
                    // above "B".
                    var message = String.Join("\n", context.Status.Messages);
                    this.errorTextBox.Text = message;
                    this.errorTextBox.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return bReturn;
        }

        /// <summary>
        /// Returns true only when the page has loaded, validation passes, and the save either
        /// succeeds or finds nothing changed. While a load is running, or after a failed load, it
        /// returns false without saving.
        /// </summary>
        public override async Task<bool> IsOkayToContinueAsync()
        {
            bool canContinue = false;

            try
            {
                FmPropertySheet.ApplyButtonEnabled = false;

                if (!_refreshIsInProgress && FmPropertyPage.IsInitialized)
                {
                    //
                    // Validate the user input and make sure we have all valid data
                    //
                    canContinue = ValidateParameters();
                    if (canContinue)
                    {
                        FsContext context;
                        // A fresh context for the save, separate from the one used to load.
                        context = new FsContext();
                        canContinue = await SavePageCfgDataAsycn(context);

                        Tm.TraceInformation(Tm.TraceFm, "canContinue is {0}", canContinue);
                    }
                }
                FmPropertySheet.ApplyButtonEnabled = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return canContinue;
        }

        /// <summary>
        /// Do basic parameters validation for pre/post cmds
        /// </summary>
        /// <returns></returns>
        private bool ValidateParameters()
        {
            var canContinue = true;

            var eh = new ErrorHandler();

            // Add validation checks that should be done before we continue
            // If there's a return value, we should return false

            return canContinue;
        }

        private async Task<bool> SavePageCfgDataAsycn(IFsContext context)
        {
            bool bReturn = false;
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // The comparison ignores case and uses the untrimmed box text. If the cache holds
                // "pre.bat", a box reading "PRE.BAT" counts as unchanged and nothing is written,
                // but " pre.bat" counts as changed and is saved trimmed.
                if (string.Compare(_preSnapshotCmd, textBoxPreSnapshotCmd.Text, true) == 0 &&
                    string.Compare(_postSnapshotCmd, textBoxPostSnapshotCmd.Text, true) == 0)
                {
                    bReturn = true;
                    Tm.TraceInformation(Tm.TraceFm, "Nothing to update");
                    return bReturn;
                }

                FmPropertySheet.StartAsyncOperation(FmString.ObtainingConfigurationInformation);

				Capability.Implementations.FileSystem.FsConfigFile cfgFileNew;
				cfgFileNew = new Capability.Implementations.FileSystem.FsConfigFile();
				// Leading and trailing spaces are trimmed only in the saved values.
				cfgFileNew.PreSnapshotCmd = this.textBoxPreSnapshotCmd.Text.Trim();
				cfgFileNew.PostSnapshotCmd = this.textBoxPostSnapshotCmd.Text.Trim();

				// IMPORTANT: context is a truly transient object (not stored anywhere)
				// thus use the real .CfgFile which is transient, compares to the .Cfgfile that 
				// only exists between the job dialog and the DPj save (to write out the text files, form that object)
				context.CfgFile = cfgFileNew;
                var cme = CapabilityManagerFileSystemFactory.Create(null);

                // Save the configs on TSM Server
                cme.TraceMMC = this.TraceCallback;
                if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
                {
                    context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                    context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                }
                else
                {
                    ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;
                }
                // RC comes from the returned status, but the messages shown on failure are read
                // from context.Status.
                var status = await Task.Run(() => cme.SetFsConfig(context));

                FmPropertySheet.EndAsyncOperation();

                if (status.RC == 0)
                {
                    // After you save you can commit new value.
                    bReturn = true;
                    // The new baseline is the untrimmed box text, which matches what the next
                    // comparison will read from the boxes.
                    ApplyChange();

                }
                else
                {
                    // Toss everything, continue editing screen

                    Tm.TraceInformation(Tm.TraceFm, "SetFsConfig failed RC={0}", status.RC);
                    var message = String.Join("\n", context.Status.Messages);
                    this.errorTextBox.Text = message;
                    this.errorTextBox.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return bReturn;
        }

        /// <summary>
        /// Runs only after a successful SetFsConfig, so a failed save leaves the old cached values
        /// and the edited boxes in place for further editing.
        /// </summary>
        private void ApplyChange()
        {
            _preSnapshotCmd = this.textBoxPreSnapshotCmd.Text;
            _postSnapshotCmd = this.textBoxPostSnapshotCmd.Text;
        }

        /// <summary>
        /// For a remote computer it opens FormPSFileBrowser with that computer's credential and
        /// name; otherwise it opens a standard OpenFileDialog in the file system folder. In both
        /// cases the box changes only when the dialog returns OK, so cancelling keeps the current
        /// text.
        /// </summary>
        private void browseDialog(TextBox textBoxToUse)
        {
            // If managing remote computer, use remote commands
            if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
            {
                FormPSFileBrowser openFileDialog = new FormPSFileBrowser();
                openFileDialog.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                openFileDialog.Computer = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                openFileDialog.Title = "Browse log Files";
                openFileDialog.DefaultExt = "bat";
                openFileDialog.Filter = "Batch files (*.bat)|.bat|All files (*.*)|ALL";
                openFileDialog.FilterIndex = 0;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    textBoxToUse.Text = openFileDialog.FileName;
                }
            }
            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.InitialDirectory = Folders.DpFileSystemFolder;
                openFileDialog.Title = "Browse log Files";
                // The local dialog accepts only an existing file in an existing folder.
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;

                openFileDialog.DefaultExt = "bat";
                openFileDialog.Filter = "Batch files (*.bat)|*.bat|All files (*.*)|*.*";
                // OpenFileDialog.FilterIndex is 1-based, so 2 preselects the "All files (*.*)"
                // entry.
                openFileDialog.FilterIndex = 2;
                openFileDialog.RestoreDirectory = true;

                openFileDialog.ReadOnlyChecked = true;
                openFileDialog.ShowReadOnly = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    textBoxToUse.Text = openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Sends the chosen file path to the pre-snapshot box.
        /// </summary>
        private void buttonBrowsePre_Click(object sender, EventArgs e)
        {
            browseDialog(textBoxPreSnapshotCmd);
        }

        /// <summary>
        /// Sends the chosen file path to the post-snapshot box.
        /// </summary>
        private void buttonBrowsePost_Click(object sender, EventArgs e)
        {
            browseDialog(textBoxPostSnapshotCmd);
        }

        /// <summary>
        /// Passed to the capability manager as TraceMMC during both load and save, so its messages
        /// go to the trace. A message that is not a string is passed on as null because of the "as"
        /// cast.
        /// </summary>
        private void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }
    }
}
