/*
 * Runs a wizard page that collects a TSM server address, port and admin credentials, and writes a
 * TSM configuration macro file. On Load, InitializePage fills the fields from the last physical
 * server or saved settings, then moves any earlier macro file aside. SetActive reads the SQL,
 * Exchange and file-system choices from the shared WizardForm.Context and publishes the macro path
 * there. Every text edit re-validates and toggles the wizard's Next button, and Review/Edit lets
 * the user change the generated macro, with a hash of its trimmed text marking it as modified.
 * IsOkayToContinue validates, may test the connection, saves settings and writes the macro file.
 */
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Tsm.Commands;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// A wizard page requesting TSM information.
    /// </summary>
    public class TsmConfigurationPage3b : WizardPageBase
    {
        #region Fields (11) 

        /// <summary>
        /// Product selections copied from WizardForm.Context by SetActive; they stay false until
        /// SetActive runs and feed both macro generation and SetRadioButtonMacroState.
        /// </summary>
        private bool _configureSql;
        private bool _configureExchange;
        private bool _configureFs;
        private IContainer components;
        /// <summary>
        /// Full macro path; SetActive stores it under "tsmMacroFilename", and IsOkayToContinue
        /// writes the file to the path read back from that key.
        /// </summary>
        private string _tsmMacroFilename = Valmebex.Common.Files.TsmConfigurationMacroFile;
        /// <summary>
        /// True once the user saves macro text in the editor whose trimmed hash differs from the
        /// last generated macro; while true, IsOkayToContinue keeps the edited text instead of
        /// regenerating it.
        /// </summary>
        private bool _userModifiedMacro;
        /// <summary>
        /// Hash of the trimmed macro text as last generated by buttonReviewEdit_Click, used to
        /// decide whether an edit changed anything.
        /// </summary>
        private int _hashCodePreEdit = 0;

        #endregion Fields 

        #region Constructors (1) 

        public TsmConfigurationPage3b()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (27)

        // Private Methods (27) 

        private void InitializePage()
        {
            // Each label's resource text is a format string that receives "TSM" here, so these
            // lines must run once per label text.
            label1.Text = string.Format(label1.Text, "TSM");
            label2.Text = string.Format(label2.Text, "TSM");
            labelBaClientWarning.Text = string.Format(labelBaClientWarning.Text, "TSM");
            labelDpClient1.Text = string.Format(labelDpClient1.Text, "TSM");
            labelDpClient2.Text = string.Format(labelDpClient2.Text, "TSM");
            labelMessage.Text = string.Format(labelMessage.Text, "TSM");
            labelTsmServerAddress.Text = string.Format(labelTsmServerAddress.Text, "TSM");
            labelTsmServerName.Text = string.Format(labelTsmServerName.Text, "TSM");

            // The stored password is kept in protected form and only unprotected into the password
            // box; IsOkayToContinue protects it again before saving.
            DataProtection dataProtection = new DataProtection();
            // This overrides the Checked = true set in InitializeComponent, so the page starts
            // with macro execution off and the settings panel hidden.
            radioButtonDontExecuteMacro.Checked = true;
            panelTsmSettings.Visible = false;

            textBoxAdminAccount.Text = TsmSettings.Default.Id;
            textBoxAdminPassword.Text = dataProtection.Unprotect(TsmSettings.Default.Pa2);

            // Default to the last Physical TSM Server parameters
            DpCommon dpCommon = new DpCommon();
            // Address and port are chosen independently: each uses the physical server value when
            // non-empty and otherwise the saved setting, so the two can come from different
            // sources.
            string serverAddress = dpCommon.GetPhysicalTsmServerAddress();
            string serverPort = dpCommon.GetPhysicalTsmServerPort();

            if (!string.IsNullOrEmpty(serverAddress))
            {
                textBoxServerAddress.Text = serverAddress;
            }
            else
            {
                textBoxServerAddress.Text = TsmSettings.Default.ServerAddress;
            }
            if (!string.IsNullOrEmpty(serverPort))
            {
                textBoxServerPort.Text = serverPort;
            }
            else
            {
                textBoxServerPort.Text = TsmSettings.Default.ServerPort;
            }

            // Only the file name is shown in the read-only box; the directory part stays in
            // _tsmMacroFilename.
            textBoxConfigurationMacroName.Text = Path.GetFileName(_tsmMacroFilename);
            // If Load runs before SetActive, the product flags are still false, so SetActive calls
            // this again once they are known.
            SetRadioButtonMacroState();

            // Remove any lingering tsm macro
            try
            {
                // An existing macro is copied to the same path plus "_copy" (overwriting any
                // earlier copy) and then deleted, so the file written on continue is always fresh.
                // Failures are traced and otherwise ignored.
                if (File.Exists(_tsmMacroFilename))
                {
                    File.Copy(_tsmMacroFilename, _tsmMacroFilename + "_copy", true);
                    File.Delete(_tsmMacroFilename);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Execute code to set the page active.
        /// </summary>
        public override void SetActive()
        {
            // The test button is shown only when the admin client is installed and the requestor
            // options file exists.
            VssRequestorManager vssRequestorManager = new VssRequestorManager();
            bool vssRequestorOptExists = File.Exists(Valmebex.Common.Files.VssRequestorOptFile);

            if (vssRequestorManager.IsInstalledAdminClient && vssRequestorOptExists == true)
            {
                buttonTestCommunications.Visible = true;
            }
            else
            {
                buttonTestCommunications.Visible = false;
            }

            // Missing keys convert to false through Convert.ToBoolean on null; a key holding a
            // non-boolean string would throw here.
            _configureSql = Convert.ToBoolean(WizardForm.Context["configureDpSql"]);
            _configureExchange = Convert.ToBoolean(WizardForm.Context["configureDpExchange"]);
            _configureFs = Convert.ToBoolean(WizardForm.Context["configureDpFs"]);

            // IsOkayToContinue reads the macro path from this key, so the page must be activated
            // before continuing.
            WizardForm.Context["tsmMacroFilename"] = _tsmMacroFilename;

            SetRadioButtonMacroState();
        }

        /// <summary>
        /// Determines if it is okay to move to the next page in the setup wizard.
        /// If it is not yet okay to continue, leave result unchanged.
        /// </summary>
        /// <param name="result">Determined by the page. Set a value such as DialogResult.OK if it is okay to
        /// proceed to the next page. Leave the result unchanged to remain on the current page.</param>
        /// <returns>True if okay to continue to the next page, false to remain on the current page.</returns>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool status = true;
            Cursor.Current = Cursors.WaitCursor;
            // Result is set to OK before any check; the return value alone decides whether the
            // wizard moves on.
            result = DialogResult.OK;

            if (radioButtonExecuteMacro.Checked == true)
            {
                WizardForm.Context["executeMacros"] = "true";
                // Validation stops at the first bad field; the connection test then runs only when
                // the requestor is installed and its options file exists. Otherwise the validation
                // result stands.
                status = ValidateConfigureServerParameters();

                if (status == true)
                {
                    VssRequestorManager vssRequestorManager = new VssRequestorManager();
                    bool vssRequestorOptExists = File.Exists(Valmebex.Common.Files.VssRequestorOptFile);

                    if (vssRequestorManager.IsInstalled)
                    {
                        if (vssRequestorOptExists)
                        {
                            status = CanAccessTsmServer(false);
                        }
                    }
                }

                if (status == false)
                {
                    // The same FMM50003E message is shown for a validation failure and for a
                    // failed connection test.
                    MessageHandler.DisplayMessage(MessageBoxIcon.Error, String.Format(FmMessage.FMM50003E_TEXT, "TSM"), String.Format(FmMessage.FMM50003E_EXPLAIN, "TSM"),
                        String.Format(FmMessage.FMM50003E_SYSACT, "TSM"), String.Format(FmMessage.FMM50003E_URESP, "TSM"), null);
                }
                else
                {
                    // Settings are saved only when every check passed. An empty port is stored as
                    // 1500.
                    DataProtection dataProtection = new DataProtection();
                    TsmSettings.Default.Id = textBoxAdminAccount.Text;
                    TsmSettings.Default.Pa2 = dataProtection.Protect(textBoxAdminPassword.Text);
                    TsmSettings.Default.ServerAddress = textBoxServerAddress.Text;
                    TsmSettings.Default.ServerPort = (textBoxServerPort.Text.Length > 0) ? textBoxServerPort.Text : "1500";
                    TsmSettings.Default.Save();
                }
            }
            else
            {
                // With macro execution off, only address and port are saved, and the port is
                // stored exactly as typed.
                WizardForm.Context["executeMacros"] = "false";
                TsmSettings.Default.ServerAddress = textBoxServerAddress.Text;
                TsmSettings.Default.ServerPort = textBoxServerPort.Text;
                TsmSettings.Default.Save();
            }

            // The macro is rebuilt from context on every continue unless the user's edited text
            // should be kept.
            if (_userModifiedMacro == false)
            {
                // The final argument is false only when "doNotConfigureSqlVss" equals "True"
                // exactly (case-sensitive, from true.ToString()); "true", null or any other value
                // gives true.
                WizardForm.Context["tsmMacro"] = Tsm.Commands.Prebuilt.CreateTsmMacro(
                    _configureSql,
                    _configureExchange,
                    _configureFs,
                    WizardForm.Context["nodeNameVss"],
                    WizardForm.Context["nodeNameSql"],
                    WizardForm.Context["nodeNameAlwaysOn"],
                    null,
                    WizardForm.Context["nodeNameExc"],
                    WizardForm.Context["nodeNameCommon"],
                    WizardForm.Context["nodeNameFs"],
                    "T_3_m_p_P_w",
                    string.Compare(WizardForm.Context["doNotConfigureSqlVss"], true.ToString()) == 0 ? false : true);
            }

            // The macro is split on '\n' only, so "a\r\nb" yields "a\r" and "b". WriteAllLines
            // then adds its own line ending to each piece and overwrites any existing file.
            string[] list = WizardForm.Context["tsmMacro"].Split('\n');
            // The file is written even when status is false, so a failed validation still leaves a
            // macro file on disk.
            File.WriteAllLines(WizardForm.Context["tsmMacroFilename"], list, Encoding.Default);

            return status;
        }

        private void ConfigPage2_Load(object sender, EventArgs e)
        {
            // Load is the only entry to InitializePage.
            InitializePage();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
        }

        private void buttonSaveSettings_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Saves whatever TsmSettings.Default currently holds; the text box values are not
            // copied into it first.
            TsmSettings.Default.Save();
        }

        /// <summary>
        /// Attempt to connect to the remote or local TSM server.
        /// </summary>
        private void buttonTestCommunications_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            Cursor.Current = Cursors.WaitCursor;
            // The connection is tried only after all four fields pass validation; a validation
            // failure shows just the error provider marks, with no message box.
            bool validParameters = ValidateConfigureServerParameters();

            if (validParameters == true)
            {
                // Passing true shows the server name on success, so only failures need handling
                // here.
                bool canAccessTsmServer = CanAccessTsmServer(true);

                if (canAccessTsmServer == false)
                {
                    MessageHandler.DisplayMessage(MessageBoxIcon.Error, String.Format(FmMessage.FMM50003E_TEXT, "TSM"), String.Format(FmMessage.FMM50003E_EXPLAIN, "TSM"),
                        String.Format(FmMessage.FMM50003E_SYSACT, "TSM"), String.Format(FmMessage.FMM50003E_URESP, "TSM"), null);
                }
            }
        }

        /// <summary>
        /// Use a simple TSM command to see if we can communicate with the TSM server.
        /// </summary>
        private bool CanAccessTsmServer(bool displaySuccessMessage)
        {
            // Success requires a non-empty server name from GetServerName. Any exception,
            // including a refused connection, is traced and reported as false.
            bool success = false;

            try
            {
                // The instance is built from the current, unsaved text box values, with an empty
                // first argument.
                Tsm.Server.Instance tsmServerInstance = new Tsm.Server.Instance(string.Empty, textBoxAdminAccount.Text,
                  textBoxAdminPassword.Text, textBoxServerAddress.Text, textBoxServerPort.Text);
                Prebuilt tsmCommands = new Prebuilt();
                string serverName = tsmCommands.GetServerName(tsmServerInstance);

                if (!String.IsNullOrEmpty(serverName))
                {
                    success = true;

                    if (displaySuccessMessage)
                    {
                        string successMessage = string.Format(FmString.SuccessfulConnectionForServerName, serverName);
                        MessageHandler.DisplayInformation(successMessage, null);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                success = false;
            }

            return success;
        }

        private void radioButtonExecuteMacro_CheckedChanged(object sender, EventArgs e)
        {
            // The panel holding the admin fields, macro controls and test button is visible only
            // while execution is chosen.
            if (radioButtonExecuteMacro.Checked)
            {
                panelTsmSettings.Visible = true;
            }
            else
            {
                panelTsmSettings.Visible = false;
            }
        }

        private void buttonReviewEdit_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Review/Edit both regenerates and edits the macro, and keeps _userModifiedMacro and
            // _hashCodePreEdit in step.
            int hashCodePostEdit = 0;
            bool allowEdit = false;

            FormRichTextEditor formRichTextEditor = new FormRichTextEditor();
            DialogResult result = DialogResult.None;


            // Earlier edits are discarded only if the user agrees to reset to defaults; answering
            // No keeps the edited text and the old hash snapshot.
            if (_userModifiedMacro == true)
            {
                string message = FmString.TheMacroHasBeenUpdatedSetBackToDefaultValues;
                result = MessageHandler.DisplayQuestionYesNo(message, null);
                allowEdit = (DialogResult.Yes == result);
            }
            else
            {
                allowEdit = true;
            }

            if (allowEdit == true)
            {
                // The arguments match those used in IsOkayToContinue, so an unedited macro comes
                // out the same on both paths.
                WizardForm.Context["tsmMacro"] = Tsm.Commands.Prebuilt.CreateTsmMacro(_configureSql, _configureExchange, _configureFs,
                                 WizardForm.Context["nodeNameVss"], WizardForm.Context["nodeNameSql"], WizardForm.Context["nodeNameAlwaysOn"], null,
                                 WizardForm.Context["nodeNameExc"], WizardForm.Context["nodeNameCommon"], WizardForm.Context["nodeNameFs"],
                                 "T_3_m_p_P_w",
                                 string.Compare(WizardForm.Context["doNotConfigureSqlVss"], true.ToString()) == 0 ? false : true);

                _userModifiedMacro = false;
                // The snapshot hashes trimmed text, so edits that only add or remove leading or
                // trailing whitespace do not count as changes.
                _hashCodePreEdit = (WizardForm.Context["tsmMacro"].Trim()).GetHashCode();
            }

            formRichTextEditor.TextEditor.TextBody = WizardForm.Context["tsmMacro"];
            formRichTextEditor.TextEditor.ShowSaveButton = false;
            result = formRichTextEditor.ShowDialog();

            // A cancelled editor leaves both the macro text and the modified flag unchanged.
            if (DialogResult.OK == result)
            {
                WizardForm.Context["tsmMacro"] = formRichTextEditor.TextEditor.TextBody;
                hashCodePostEdit = (WizardForm.Context["tsmMacro"].Trim()).GetHashCode();

                // Example: if the user declined a reset, the snapshot is still the hash of the
                // last generated macro, so the flag goes false only when the text is put back to
                // that default.
                _userModifiedMacro = (_hashCodePreEdit == hashCodePostEdit) ? false : true;
            }
        }

        /// <summary>
        /// Enable or disable the radio buttons based on BA Client or License Key install.
        /// </summary>
        private void SetRadioButtonMacroState()
        {
            VssRequestorManager vssRequestorManager = new VssRequestorManager();
            OemLayer oemLayer = new OemLayer();
            bool excludedSelections = false;

            // Selections are excluded when "doNotConfigureSqlVss" is "True" and SQL is the only
            // product chosen.
            if ((string.Compare(WizardForm.Context["doNotConfigureSqlVss"], true.ToString()) == 0) && _configureSql && !_configureFs && !_configureExchange)
            // Exclude because nothing will be generated in the Tsm Macro. We handle this in the SQL Module.
            {
                excludedSelections = true;
            }
            // Both radio buttons are enabled when the admin client is installed, or when the
            // license is installed and the selection is not excluded. The warning label shows in
            // exactly the opposite case.
            radioButtonDontExecuteMacro.Enabled = (vssRequestorManager.IsInstalledAdminClient || (oemLayer.FcmLicenseInstalled && !excludedSelections));
            radioButtonExecuteMacro.Enabled = (vssRequestorManager.IsInstalledAdminClient || (oemLayer.FcmLicenseInstalled && !excludedSelections));
            labelBaClientWarning.Visible = (!vssRequestorManager.IsInstalledAdminClient && ((!oemLayer.FcmLicenseInstalled) || excludedSelections));

            // Example: no admin client, license installed, SQL only with doNotConfigureSqlVss
            // "True": both buttons are disabled, the warning shows, and "don't execute" is forced
            // on.
            if (!vssRequestorManager.IsInstalledAdminClient)
            {
                if (!oemLayer.FcmLicenseInstalled || excludedSelections)
                {
                    radioButtonDontExecuteMacro.Checked = true;
                }
            }
        }

        /// <summary>
        /// Validate the values being entered to configure DP.
        /// </summary>
        private bool ValidateNoConfigureServerParameters()
        {
            bool status = true;
            ErrorHandler errorHandler = new ErrorHandler();

            // Clearing old marks first means only the current pass's first failing field shows an
            // error.
            errorProvider1.SetError(textBoxServerAddress, string.Empty);
            errorProvider1.SetError(textBoxServerPort, string.Empty);

            // Without macro execution, only the address (at most 512 characters) and the numeric
            // port are checked; the admin fields are ignored.
            status = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxServerAddress, 512);

            if (status == true)
            {
                bool isNumeric = true;
                status = errorHandler.ValidateNumeric(errorProvider1, textBoxServerPort, isNumeric);
            }

            return status;
        }

        /// <summary>
        /// Validate the values being entered to configure DP.
        /// </summary>
        private bool ValidateConfigureServerParameters()
        {
            bool status = true;
            ErrorHandler errorHandler = new ErrorHandler();

            // All four error marks are cleared, then the fields are checked in order: account and
            // password with a 64-character limit, address with 512, and a numeric port. Checking
            // stops at the first failure.
            errorProvider1.SetError(textBoxAdminAccount, string.Empty);
            errorProvider1.SetError(textBoxAdminPassword, string.Empty);
            errorProvider1.SetError(textBoxServerAddress, string.Empty);
            errorProvider1.SetError(textBoxServerPort, string.Empty);

            status = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxAdminAccount, 64);

            if (status == true)
            {
                status = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxAdminPassword, 64);
            }
            if (status == true)
            {
                status = errorHandler.ValidateTsmServerItemNaming(errorProvider1, textBoxServerAddress, 512);
            }
            if (status == true)
            {
                bool isNumeric = true;
                status = errorHandler.ValidateNumeric(errorProvider1, textBoxServerPort, isNumeric);
            }

            return status;
        }

        private void textBox_Validating(object sender, CancelEventArgs e)
        {
            // Losing focus and every keystroke in the four text boxes both run the same
            // validation.
            ValidateTextboxValues();
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            ValidateTextboxValues();
        }

        /// <summary>
        /// Determine if the wizard Next button should be enabled based on the current data.
        /// </summary>
        private void ValidateTextboxValues()
        {
            // Encapsulate with try-catch to prevent Validating on Cancel causing the application to exit when the user attempts to cancel.
            try
            {
                // Exceptions are caught here because Validating fires when focus moves to Cancel,
                // and an escaped exception there would end the application.
                bool validData = false;

                // The check matches the radio button state, so switching modes changes which
                // fields can block Next.
                if (radioButtonExecuteMacro.Checked == true)
                {
                    validData = ValidateConfigureServerParameters();
                }
                else
                {
                    validData = ValidateNoConfigureServerParameters();
                }

                // Field marks are set even with no hosting wizard; only the Next button update
                // needs WizardForm.
                if (WizardForm != null)
                {
                    if (!validData)
                    {
                        WizardForm.SetButtons(WizardFormBase.WizardButtonsState.MiddleNoNext);
                    }
                    else
                    {
                        WizardForm.SetButtons(WizardFormBase.WizardButtonsState.Middle);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        #endregion Methods 

        #region Fields (30) 

        /// <summary>
        /// These controls are created, given localized resources and wired to handlers in
        /// InitializeComponent.
        /// </summary>
        private Button buttonReviewEdit;
        private Button buttonTestCommunications;
        /// <summary>
        /// Shared by both validators and by InitializeComponent's per-control error setup.
        /// </summary>
        private ErrorProvider errorProvider1;
        private ImageList imageList;
        private Label label1;
        private Label label2;
        private Label labelBaClientWarning;
        private Label labelDpClient1;
        private Label labelDpClient2;
        private Label labelMessage;
        private Label labelTsmServerAddress;
        private Label labelTsmServerName;
        private Panel panelTsmSettings;
        private RadioButton radioButtonDontExecuteMacro;
        private RadioButton radioButtonExecuteMacro;
        private TextBox textBoxAdminAccount;
        private TextBox textBoxAdminPassword;
        private TextBox textBoxConfigurationMacroName;
        private TextBox textBoxServerAddress;
        private TextBox textBoxServerPort;

        #endregion Fields 

        #region Methods (2) 

        // Protected Methods (2) 

        protected override void Dispose(bool disposing)
        {
            // The image list and error provider are created with components, so disposing
            // components disposes them too.
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control from localized resources and wires Load, CheckedChanged, both
        /// clicks, and TextChanged and Validating on the four editable text boxes. The address box
        /// is also bound to a separate local TsmSettings instance, not to TsmSettings.Default.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TsmConfigurationPage3b));
            Valmebex.Ux.TsmSettings tsmSettings1 = new Valmebex.Ux.TsmSettings();
            labelMessage = new System.Windows.Forms.Label();
            imageList = new System.Windows.Forms.ImageList(components);
            labelTsmServerAddress = new System.Windows.Forms.Label();
            labelDpClient1 = new System.Windows.Forms.Label();
            labelDpClient2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            radioButtonExecuteMacro = new System.Windows.Forms.RadioButton();
            labelTsmServerName = new System.Windows.Forms.Label();
            buttonTestCommunications = new System.Windows.Forms.Button();
            textBoxAdminPassword = new System.Windows.Forms.TextBox();
            textBoxAdminAccount = new System.Windows.Forms.TextBox();
            textBoxServerPort = new System.Windows.Forms.TextBox();
            textBoxConfigurationMacroName = new System.Windows.Forms.TextBox();
            textBoxServerAddress = new System.Windows.Forms.TextBox();
            radioButtonDontExecuteMacro = new System.Windows.Forms.RadioButton();
            panelTsmSettings = new System.Windows.Forms.Panel();
            buttonReviewEdit = new System.Windows.Forms.Button();
            errorProvider1 = new System.Windows.Forms.ErrorProvider(components);
            label2 = new System.Windows.Forms.Label();
            labelBaClientWarning = new System.Windows.Forms.Label();
            panelTsmSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).BeginInit();
            SuspendLayout();
            // 
            // labelMessage
            // 
            resources.ApplyResources(labelMessage, "labelMessage");
            errorProvider1.SetError(labelMessage, resources.GetString("labelMessage.Error"));
            errorProvider1.SetIconAlignment(labelMessage, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelMessage.IconAlignment"))));
            errorProvider1.SetIconPadding(labelMessage, ((int)(resources.GetObject("labelMessage.IconPadding"))));
            labelMessage.Name = "labelMessage";
            // 
            // imageList
            // 
            imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "CompleteOk.ico");
            imageList.Images.SetKeyName(1, "Info.ico");
            imageList.Images.SetKeyName(2, "Warning.ico");
            imageList.Images.SetKeyName(3, "Error.ico");
            // 
            // labelTsmServerAddress
            // 
            resources.ApplyResources(labelTsmServerAddress, "labelTsmServerAddress");
            errorProvider1.SetError(labelTsmServerAddress, resources.GetString("labelTsmServerAddress.Error"));
            errorProvider1.SetIconAlignment(labelTsmServerAddress, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelTsmServerAddress.IconAlignment"))));
            errorProvider1.SetIconPadding(labelTsmServerAddress, ((int)(resources.GetObject("labelTsmServerAddress.IconPadding"))));
            labelTsmServerAddress.Name = "labelTsmServerAddress";
            // 
            // labelDpClient1
            // 
            resources.ApplyResources(labelDpClient1, "labelDpClient1");
            errorProvider1.SetError(labelDpClient1, resources.GetString("labelDpClient1.Error"));
            errorProvider1.SetIconAlignment(labelDpClient1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelDpClient1.IconAlignment"))));
            errorProvider1.SetIconPadding(labelDpClient1, ((int)(resources.GetObject("labelDpClient1.IconPadding"))));
            labelDpClient1.Name = "labelDpClient1";
            // 
            // labelDpClient2
            // 
            resources.ApplyResources(labelDpClient2, "labelDpClient2");
            errorProvider1.SetError(labelDpClient2, resources.GetString("labelDpClient2.Error"));
            errorProvider1.SetIconAlignment(labelDpClient2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelDpClient2.IconAlignment"))));
            errorProvider1.SetIconPadding(labelDpClient2, ((int)(resources.GetObject("labelDpClient2.IconPadding"))));
            labelDpClient2.Name = "labelDpClient2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            errorProvider1.SetError(label1, resources.GetString("label1.Error"));
            errorProvider1.SetIconAlignment(label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            errorProvider1.SetIconPadding(label1, ((int)(resources.GetObject("label1.IconPadding"))));
            label1.Name = "label1";
            // 
            // radioButtonExecuteMacro
            // 
            resources.ApplyResources(radioButtonExecuteMacro, "radioButtonExecuteMacro");
            radioButtonExecuteMacro.Checked = true;
            errorProvider1.SetError(radioButtonExecuteMacro, resources.GetString("radioButtonExecuteMacro.Error"));
            errorProvider1.SetIconAlignment(radioButtonExecuteMacro, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonExecuteMacro.IconAlignment"))));
            errorProvider1.SetIconPadding(radioButtonExecuteMacro, ((int)(resources.GetObject("radioButtonExecuteMacro.IconPadding"))));
            radioButtonExecuteMacro.Name = "radioButtonExecuteMacro";
            radioButtonExecuteMacro.TabStop = true;
            radioButtonExecuteMacro.UseVisualStyleBackColor = true;
            radioButtonExecuteMacro.CheckedChanged += new System.EventHandler(radioButtonExecuteMacro_CheckedChanged);
            // 
            // labelTsmServerName
            // 
            resources.ApplyResources(labelTsmServerName, "labelTsmServerName");
            errorProvider1.SetError(labelTsmServerName, resources.GetString("labelTsmServerName.Error"));
            errorProvider1.SetIconAlignment(labelTsmServerName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelTsmServerName.IconAlignment"))));
            errorProvider1.SetIconPadding(labelTsmServerName, ((int)(resources.GetObject("labelTsmServerName.IconPadding"))));
            labelTsmServerName.Name = "labelTsmServerName";
            // 
            // buttonTestCommunications
            // 
            resources.ApplyResources(buttonTestCommunications, "buttonTestCommunications");
            errorProvider1.SetError(buttonTestCommunications, resources.GetString("buttonTestCommunications.Error"));
            errorProvider1.SetIconAlignment(buttonTestCommunications, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonTestCommunications.IconAlignment"))));
            errorProvider1.SetIconPadding(buttonTestCommunications, ((int)(resources.GetObject("buttonTestCommunications.IconPadding"))));
            buttonTestCommunications.Name = "buttonTestCommunications";
            buttonTestCommunications.UseVisualStyleBackColor = true;
            buttonTestCommunications.Click += new System.EventHandler(buttonTestCommunications_Click);
            // 
            // textBoxAdminPassword
            // 
            resources.ApplyResources(textBoxAdminPassword, "textBoxAdminPassword");
            errorProvider1.SetError(textBoxAdminPassword, resources.GetString("textBoxAdminPassword.Error"));
            errorProvider1.SetIconAlignment(textBoxAdminPassword, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxAdminPassword.IconAlignment"))));
            errorProvider1.SetIconPadding(textBoxAdminPassword, ((int)(resources.GetObject("textBoxAdminPassword.IconPadding"))));
            textBoxAdminPassword.Name = "textBoxAdminPassword";
            textBoxAdminPassword.UseSystemPasswordChar = true;
            textBoxAdminPassword.TextChanged += new System.EventHandler(textBox_TextChanged);
            textBoxAdminPassword.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // textBoxAdminAccount
            // 
            resources.ApplyResources(textBoxAdminAccount, "textBoxAdminAccount");
            errorProvider1.SetError(textBoxAdminAccount, resources.GetString("textBoxAdminAccount.Error"));
            errorProvider1.SetIconAlignment(textBoxAdminAccount, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxAdminAccount.IconAlignment"))));
            errorProvider1.SetIconPadding(textBoxAdminAccount, ((int)(resources.GetObject("textBoxAdminAccount.IconPadding"))));
            textBoxAdminAccount.Name = "textBoxAdminAccount";
            textBoxAdminAccount.TextChanged += new System.EventHandler(textBox_TextChanged);
            textBoxAdminAccount.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // textBoxServerPort
            // 
            resources.ApplyResources(textBoxServerPort, "textBoxServerPort");
            errorProvider1.SetError(textBoxServerPort, resources.GetString("textBoxServerPort.Error"));
            errorProvider1.SetIconAlignment(textBoxServerPort, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxServerPort.IconAlignment"))));
            errorProvider1.SetIconPadding(textBoxServerPort, ((int)(resources.GetObject("textBoxServerPort.IconPadding"))));
            textBoxServerPort.Name = "textBoxServerPort";
            textBoxServerPort.TextChanged += new System.EventHandler(textBox_TextChanged);
            textBoxServerPort.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // textBoxConfigurationMacroName
            // 
            resources.ApplyResources(textBoxConfigurationMacroName, "textBoxConfigurationMacroName");
            errorProvider1.SetError(textBoxConfigurationMacroName, resources.GetString("textBoxConfigurationMacroName.Error"));
            errorProvider1.SetIconAlignment(textBoxConfigurationMacroName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxConfigurationMacroName.IconAlignment"))));
            errorProvider1.SetIconPadding(textBoxConfigurationMacroName, ((int)(resources.GetObject("textBoxConfigurationMacroName.IconPadding"))));
            textBoxConfigurationMacroName.Name = "textBoxConfigurationMacroName";
            textBoxConfigurationMacroName.ReadOnly = true;
            // 
            // textBoxServerAddress
            // 
            resources.ApplyResources(textBoxServerAddress, "textBoxServerAddress");
            tsmSettings1.Id = "";
            tsmSettings1.Pa2 = "";
            tsmSettings1.ServerAddress = "";
            tsmSettings1.ServerName = "";
            tsmSettings1.ServerPort = "1500";
            tsmSettings1.SettingsKey = "";
            textBoxServerAddress.DataBindings.Add(new System.Windows.Forms.Binding("Text", tsmSettings1, "ServerAddress", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            errorProvider1.SetError(textBoxServerAddress, resources.GetString("textBoxServerAddress.Error"));
            errorProvider1.SetIconAlignment(textBoxServerAddress, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxServerAddress.IconAlignment"))));
            errorProvider1.SetIconPadding(textBoxServerAddress, ((int)(resources.GetObject("textBoxServerAddress.IconPadding"))));
            textBoxServerAddress.Name = "textBoxServerAddress";
            textBoxServerAddress.Text = tsmSettings1.ServerAddress;
            textBoxServerAddress.TextChanged += new System.EventHandler(textBox_TextChanged);
            textBoxServerAddress.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // radioButtonDontExecuteMacro
            // 
            resources.ApplyResources(radioButtonDontExecuteMacro, "radioButtonDontExecuteMacro");
            errorProvider1.SetError(radioButtonDontExecuteMacro, resources.GetString("radioButtonDontExecuteMacro.Error"));
            errorProvider1.SetIconAlignment(radioButtonDontExecuteMacro, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonDontExecuteMacro.IconAlignment"))));
            errorProvider1.SetIconPadding(radioButtonDontExecuteMacro, ((int)(resources.GetObject("radioButtonDontExecuteMacro.IconPadding"))));
            radioButtonDontExecuteMacro.Name = "radioButtonDontExecuteMacro";
            radioButtonDontExecuteMacro.UseVisualStyleBackColor = true;
            // 
            // panelTsmSettings
            // 
            resources.ApplyResources(panelTsmSettings, "panelTsmSettings");
            panelTsmSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panelTsmSettings.Controls.Add(labelTsmServerName);
            panelTsmSettings.Controls.Add(textBoxAdminPassword);
            panelTsmSettings.Controls.Add(labelDpClient2);
            panelTsmSettings.Controls.Add(textBoxAdminAccount);
            panelTsmSettings.Controls.Add(label1);
            panelTsmSettings.Controls.Add(buttonReviewEdit);
            panelTsmSettings.Controls.Add(textBoxConfigurationMacroName);
            panelTsmSettings.Controls.Add(buttonTestCommunications);
            errorProvider1.SetError(panelTsmSettings, resources.GetString("panelTsmSettings.Error"));
            errorProvider1.SetIconAlignment(panelTsmSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("panelTsmSettings.IconAlignment"))));
            errorProvider1.SetIconPadding(panelTsmSettings, ((int)(resources.GetObject("panelTsmSettings.IconPadding"))));
            panelTsmSettings.Name = "panelTsmSettings";
            // 
            // buttonReviewEdit
            // 
            resources.ApplyResources(buttonReviewEdit, "buttonReviewEdit");
            errorProvider1.SetError(buttonReviewEdit, resources.GetString("buttonReviewEdit.Error"));
            errorProvider1.SetIconAlignment(buttonReviewEdit, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonReviewEdit.IconAlignment"))));
            errorProvider1.SetIconPadding(buttonReviewEdit, ((int)(resources.GetObject("buttonReviewEdit.IconPadding"))));
            buttonReviewEdit.Name = "buttonReviewEdit";
            buttonReviewEdit.UseVisualStyleBackColor = true;
            buttonReviewEdit.Click += new System.EventHandler(buttonReviewEdit_Click);
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            resources.ApplyResources(errorProvider1, "errorProvider1");
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            errorProvider1.SetError(label2, resources.GetString("label2.Error"));
            errorProvider1.SetIconAlignment(label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            errorProvider1.SetIconPadding(label2, ((int)(resources.GetObject("label2.IconPadding"))));
            label2.Name = "label2";
            // 
            // labelBaClientWarning
            // 
            resources.ApplyResources(labelBaClientWarning, "labelBaClientWarning");
            errorProvider1.SetError(labelBaClientWarning, resources.GetString("labelBaClientWarning.Error"));
            errorProvider1.SetIconAlignment(labelBaClientWarning, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelBaClientWarning.IconAlignment"))));
            errorProvider1.SetIconPadding(labelBaClientWarning, ((int)(resources.GetObject("labelBaClientWarning.IconPadding"))));
            labelBaClientWarning.Name = "labelBaClientWarning";
            // 
            // TsmConfigurationPage3b
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(labelBaClientWarning);
            Controls.Add(panelTsmSettings);
            Controls.Add(radioButtonDontExecuteMacro);
            Controls.Add(labelTsmServerAddress);
            Controls.Add(labelDpClient1);
            Controls.Add(radioButtonExecuteMacro);
            Controls.Add(label2);
            Controls.Add(labelMessage);
            Controls.Add(textBoxServerAddress);
            Controls.Add(textBoxServerPort);
            errorProvider1.SetError(this, resources.GetString("$this.Error"));
            errorProvider1.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            errorProvider1.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            Name = "TsmConfigurationPage3b";
            Load += new System.EventHandler(ConfigPage2_Load);
            panelTsmSettings.ResumeLayout(false);
            panelTsmSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion Methods 
    }
}
