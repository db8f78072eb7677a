/*
 * A property page for server connection settings that loads its fields from TsmSettings.Default
 * when shown and writes them back when the sheet continues. The address comes from DpCommon when
 * it reports one, and otherwise from the stored value. The query button tests the current, unsaved
 * field values by asking Prebuilt for the server name. ValidateParameters is shared by the save
 * path and the query path, so both accept exactly the same input.
 */
#region

using System;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Ux.Common;
using Tsm.Commands;
using Tsm.Server;

#endregion

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    ///  User TSM Settings
    /// </summary>
    public partial class UserTsmSettings : FcmPropertiesUserControl
    {
        public UserTsmSettings(FormProperties sheet) : base(sheet)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page becomes active, so any unsaved edits in the boxes are replaced
        /// by the stored values before Apply is enabled.
        /// </summary>
        public override void SetActive()
        {
            InitializePage();
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        /// <summary>
        /// The password is stored protected and is unprotected here; IsOkayToContinue protects it
        /// again on save, so both sides must use DataProtection the same way.
        /// </summary>
        private void InitializePage()
        {
            var dataProtection = new DataProtection();

            this.textBoxServerName.Text = TsmSettings.Default.ServerName;
            this.textBoxAdminAccount.Text = TsmSettings.Default.Id;
            this.textBoxAdminPassword.Text = dataProtection.Unprotect(TsmSettings.Default.Pa2);
            this.textBoxServerPort.Text = TsmSettings.Default.ServerPort;

            // get the address
            var dp = new DpCommon();
            var address = dp.GetPhysicalTsmServerAddress();

            // set the appropriate address.
            if (string.IsNullOrEmpty(address))
            {
                this.textBoxServerAddress.Text = TsmSettings.Default.ServerAddress;
            }
            else
            {
                this.textBoxServerAddress.Text = address;
            }

            // only enable the query button if the DP client is installed
            var vssRequestorManager = new VssRequestorManager();
            // Both installation checks must be true; if either is false the button stays disabled.
            this.buttonQuery.Enabled = vssRequestorManager.IsInstalled && vssRequestorManager.IsInstalledAdminClient;

            // initilaized 
            FmPropertyPage.IsInitialized = true;
        }


        /// <summary>
        /// Returns true without touching settings when the page was never initialized; otherwise a
        /// validation failure returns false and nothing is saved.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            var okayToContinue = true;
            if (FmPropertyPage.IsInitialized)
            {
                okayToContinue = ValidateParameters();
                if (okayToContinue)
                {
                    // save state
                    var dataProtection = new DataProtection();
                    TsmSettings.Default.ServerName = this.textBoxServerName.Text;
                    TsmSettings.Default.Id = this.textBoxAdminAccount.Text;
                    TsmSettings.Default.Pa2 = dataProtection.Protect(this.textBoxAdminPassword.Text);
                    TsmSettings.Default.ServerAddress = this.textBoxServerAddress.Text;
                    TsmSettings.Default.ServerPort = this.textBoxServerPort.Text;
                    // Persists all five values together, with the password written only in
                    // protected form.
                    TsmSettings.Default.Save();
                }
            }

            return okayToContinue;
        }

        /// <summary>
        /// Builds the connection from the text boxes rather than the saved settings, so a
        /// connection can be tested before Apply.
        /// </summary>
        private void buttonQuery_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            Cursor.Current = Cursors.WaitCursor;
            Tm.TraceEnter(Tm.TraceFm);

            var okayToContinue = ValidateParameters();
            Tm.TraceInformation(Tm.TraceFm, "validateParameters(): {0}", okayToContinue);
            if (okayToContinue)
            {
                // build server object
                Tm.TraceInformation(Tm.TraceFm, "creating server instance");
                var tsmServer = new Instance(this.textBoxServerName.Text, this.textBoxAdminAccount.Text,
                    this.textBoxAdminPassword.Text, this.textBoxServerAddress.Text, this.textBoxServerPort.Text);

                // build commands 
                Tm.TraceInformation(Tm.TraceFm, "creating prebuilt cmd");
                var prebuiltCommands = new Prebuilt();

                // perform query
                var isError = false;
                try
                {
                    Tm.TraceInformation(Tm.TraceFm, "calling getservername");
                    var serverName = prebuiltCommands.GetServerName(tsmServer);
                    Tm.TraceInformation(Tm.TraceFm, "back from getservername");
                    // An empty name is handled like an exception: both lead to the same single
                    // error message below.
                    if (string.IsNullOrEmpty(serverName))
                    {
                        isError = true;
                    }
                    else
                    {
                        var message = string.Format(FmString.SuccessfulConnectionForServerName, serverName);
                        MessageHandler.DisplayInformation(message);
                        // Replaces the name box with the name the server reports; this is kept
                        // only when IsOkayToContinue later saves it.
                        this.textBoxServerName.Text = serverName;
                    }
                }
                catch (Exception exception)
                {
                    Tm.TraceException(Tm.TraceFm, exception);
                    isError = true;
                }

                if (isError)
                {
                    // The same "TSM" argument is formatted into all four parts of the message.
                    MessageHandler.DisplayMessage(MessageBoxIcon.Error,
                        string.Format(FmMessage.FMM50003E_TEXT, "TSM"),
                        string.Format(FmMessage.FMM50003E_EXPLAIN, "TSM"),
                        string.Format(FmMessage.FMM50003E_SYSACT, "TSM"),
                        string.Format(FmMessage.FMM50003E_URESP, "TSM"));
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Clears earlier error marks, then checks account, password, address and port in that
        /// order; after the first failure the remaining checks are skipped.
        /// </summary>
        private bool ValidateParameters()
        {
            var okayToContinue = true;

            // validation objects
            var errorHandler = new ErrorHandler();

            // set up initial state
            this.errorProvider1.SetError(this.textBoxAdminAccount, string.Empty);
            this.errorProvider1.SetError(this.textBoxAdminPassword, string.Empty);
            this.errorProvider1.SetError(this.textBoxServerAddress, string.Empty);
            // The server name box is neither cleared here nor validated below.
            this.errorProvider1.SetError(this.textBoxServerPort, string.Empty);

            // administrator id
            okayToContinue = errorHandler.ValidateTsmServerItemNaming(this.errorProvider1,
                this.textBoxAdminAccount, ParameterLength.M64);
            if (okayToContinue)
            {
                okayToContinue = errorHandler.ValidateTsmServerItemNaming(this.errorProvider1,
                    this.textBoxAdminPassword, ParameterLength.M64);
            }

            if (okayToContinue)
            {
                okayToContinue = errorHandler.ValidateTsmServerItemNaming(this.errorProvider1,
                    this.textBoxServerAddress, ParameterLength.M512);
            }

            if (okayToContinue)
            {
                // The port must be present and numeric; the 1500 default applies only to the
                // stored settings, not to an empty box.
                var required = true;
                okayToContinue = errorHandler.ValidateNumeric(this.errorProvider1,
                    this.textBoxServerPort, required);
            }

            return okayToContinue;
        }
    }
}
