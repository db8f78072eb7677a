/*
 * Shows one checkbox on a properties page and maps it to a different stored setting depending on
 * the sheet's workload type. For Common it controls the welcome-screen autostart value held by
 * RegistryUtils and takes that setting's caption. For FileSystem, SQL and Exchange it maps to
 * per-workload application settings. SetActive loads the current value each time the page is
 * shown. IsOkayToContinue writes the value back only after the page has been initialized.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Common;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Forms
{
    public class UserPropertiesCustomize : FcmPropertiesUserControl
    {
        #region UI Definition

        private IContainer components = null;
        private ErrorProvider errorProvider1;

        private CheckBox checkBoxDisplayRefreshOptions;
        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because AdjustForNLS changes the checkbox it creates;
        /// the other order would dereference a null field.
        /// </summary>
        public UserPropertiesCustomize(FormProperties sheet) : base(sheet)
        {
            InitializeComponent();
            AdjustForNLS();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The checkbox is reloaded from storage on every activation, so an unsaved toggle is
        /// replaced by the stored value when the page becomes active again.
        /// </summary>
        public override void SetActive()
        {
            InitializePage();
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        #endregion

        #region Private Methods/Functions

        private void InitializePage()
        {
            // This flag gates IsOkayToContinue, so a page that was never shown does not overwrite
            // stored values with the checkbox's designer default.
            FmPropertyPage.IsInitialized = true;

            RegistryUtils registryUtils = new RegistryUtils();

            switch (FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.Common:
                    // For the Common workload, the checkbox is reused for the welcome-screen setting
                    // stored through RegistryUtils, and its caption is replaced.
                    checkBoxDisplayRefreshOptions.Checked = registryUtils.AutoStartWelcomeScreen;
                    // Only this branch changes the caption; the other workloads keep the text
                    // applied from resources.
                    checkBoxDisplayRefreshOptions.Text = FmString.ShowWelcomeScreenAtStartup;
                    break;

                case DpCommon.WorkloadType.FileSystem:
                    checkBoxDisplayRefreshOptions.Checked = Settings.Default.FsDisplayRefreshOptions;
                    break;

                case DpCommon.WorkloadType.SQL:
                    checkBoxDisplayRefreshOptions.Checked = Settings.Default.SqlDisplayRefreshOptions;
                    break;

                case DpCommon.WorkloadType.Exchange:
                    checkBoxDisplayRefreshOptions.Checked = Settings.Default.ExcDisplayRefreshOptions;
                    break;

                // For any other workload type the checkbox keeps whatever state it already had.
                default:
                    break;
            }
        }

        public override bool IsOkayToContinue()
        {
            var isOkay = true;

            try
            {
                if (FmPropertyPage.IsInitialized)
                {
                    isOkay = ValidateParameters();

                    RegistryUtils registryUtils = new RegistryUtils();
                    if (isOkay)
                    {

                        // There is no default branch, so other workload types write nothing,
                        // although the Save below still runs.
                        switch (FmPropertySheet.WorkloadType)
                        {
                            case DpCommon.WorkloadType.Common:
                                registryUtils.AutoStartWelcomeScreen = checkBoxDisplayRefreshOptions.Checked;
                                break;

                            case DpCommon.WorkloadType.FileSystem:
                                Settings.Default.FsDisplayRefreshOptions = checkBoxDisplayRefreshOptions.Checked;
                                break;

                            case DpCommon.WorkloadType.SQL:
                                Settings.Default.SqlDisplayRefreshOptions = checkBoxDisplayRefreshOptions.Checked;
                                break;

                            case DpCommon.WorkloadType.Exchange:
                                Settings.Default.ExcDisplayRefreshOptions = checkBoxDisplayRefreshOptions.Checked;
                                break;
                        }

                        // Save runs for every workload type, including Common, whose value goes
                        // through RegistryUtils instead.
                        Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from a setter or from Save is traced and swallowed, and isOkay
                // keeps the value returned by ValidateParameters.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return isOkay;
        }

        private bool ValidateParameters()
        {
            var valid = true;
            return valid;
        }

        // Adjust UI for the users using non-English as their current language has longer text in the resource strings.
        private void AdjustForNLS()
        {
            // Turning AutoSize off and fixing the box at 425 by 30 overrides any size the
            // resources applied in InitializeComponent, so this must run after it.
            checkBoxDisplayRefreshOptions.AutoSize = false;
            checkBoxDisplayRefreshOptions.Size = new Size(425, 30);
            return;
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // components holds only the ErrorProvider; the checkbox is released through the base
            // class's Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Captions, positions and sizes come from this type's resource file through
        /// ApplyResources, so localized layouts are changed there rather than here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof (UserPropertiesCustomize));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.checkBoxDisplayRefreshOptions = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize) (this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // checkBoxDisplayRefreshOptions
            // 
            resources.ApplyResources(this.checkBoxDisplayRefreshOptions, "checkBoxDisplayRefreshOptions");
            this.checkBoxDisplayRefreshOptions.Name = "checkBoxDisplayRefreshOptions";
            this.checkBoxDisplayRefreshOptions.UseVisualStyleBackColor = true;
            // 
            // UserPropertiesCustomize
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxDisplayRefreshOptions);
            this.Name = "UserPropertiesCustomize";
            ((System.ComponentModel.ISupportInitialize) (this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
