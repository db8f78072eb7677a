/*
 * A wizard page that collects a schedule name and description and starts with a daily query entry
 * as its default. The name is checked by ErrorHandler.ValidateFcmPathChars on each text change and
 * on Validating, and the result enables or disables the wizard's Next button. On Load the page
 * copies taskName and description from the wizard Context, unless they are empty or "init".
 * IsOkayToContinue compares the trimmed, lower-cased name with the computer's existing schedules.
 * On a match it copies the run-as settings into the Context, and if "change" is "false" it asks a
 * yes/no question. On success it writes the name and description back to the Context.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Scheduler;

using Valmebex.Ux.Common;
using Valmebex.Ux.Parts;
using Valmebex.Ux.Scheduling;


namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// This page prompts for the scheduler and user name.
    /// </summary>
    public class LocalSchedulerPage1 : WizardPageBase
    {
        /// <summary>
        /// Loaded on the first IsOkayToContinue call and reused afterwards, so schedules created
        /// later while the page is alive are not seen.
        /// </summary>
        private ScheduleItemList _scheduleList;
        private IContainer components;
        private ImageList imageList1;
        private TextBox textBox1;
        private Label labelName;
        private Label labelDescription;
        private TextBox textBoxName;
        private TextBox textBoxDescription;
        private ErrorProvider errorProvider1;


        /// <summary>
        /// Constructor.
        /// </summary>
        public LocalSchedulerPage1()
        {
            // InitializeComponent must run first, because the two calls after it change controls
            // it creates.
            InitializeComponent();
            InitializePage();
            NlsAdjustments();
        }

        /// <summary>
        /// Make necessary adjustments to controls depending on the current language.
        /// </summary>
        private void NlsAdjustments()
        {
            // Fixed width of 533 by 20 for the borderless, control-colored text box.
            Size horSpace = new Size(533, 20);
            textBox1.Size = horSpace;
        }

        private void InitializePage()
        {
            labelName.Text = FmString.Name;
            labelDescription.Text = FmString.Description;

            // Defaults are filled in only if the resources left the boxes empty.
            if (string.IsNullOrEmpty(textBoxName.Text))
            {
                textBoxName.Text = "Daily Query";
            }

            if (string.IsNullOrEmpty(textBoxDescription.Text))
            {
                textBoxDescription.Text =
                    FmString.PerformsADailyStatusQuery;
            }
        }

        private void ConfigureNextButton()
        {
            // Validation runs even when WizardForm is null and still updates the error provider,
            // but the Next button is changed only once a form is attached.
            bool okay = ValidateNameValue();

            // Adjust NextButton state
            if (null != WizardForm)
            {
                // Check data
                if (false == okay)
                {
                    WizardForm.IsEnabledButtonNext = false;
                }
                else
                {
                    WizardForm.IsEnabledButtonNext = true;
                }
            }
        }

        /// <summary>
        /// Initializes elements based on dynamic information from the wizard context.
        /// </summary>
        public override void SetActive()
        {
            ConfigureNextButton();
        }

        /// <summary>
        /// Allows the fields used on the scheduler wizard to be validated.
        /// </summary>
        /// <param name="result">The result of the validation.</param>
        /// <returns>Returns true if the current configuration is valid and can be processed.  False if otherwise.</returns>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool passed = true;

            try
            {
                passed = ParametersAreValid();
                if (passed) 
                {
                    bool scheduleAlreadyExists = false;
                    // Both sides are trimmed and lower-cased, so " Daily Query " matches an
                    // existing "daily query".
                    string nameToCheck = textBoxName.Text.Trim().ToLowerInvariant();
                    string nameToReport = null;

                    IComputer computer = Parts.Root.ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);
                    ScheduleManager scheduleManager = new ScheduleManager(computer);

                    if (null == _scheduleList)
                    {
                        _scheduleList = scheduleManager.GetSchedules(null);
                    }
                    foreach (ScheduleItem item in _scheduleList)
                    {
                        // Reassigned on every pass, but the break after a match keeps it true;
                        // with no match or an empty list it ends as false.
                        scheduleAlreadyExists = item.TaskName.Trim().ToLowerInvariant().Equals(nameToCheck);
                        if (scheduleAlreadyExists)
                        {
                            nameToReport = item.TaskName.Trim();
                            // The task counts as running as system if RunAsUser is empty, "system"
                            // or "nt authority\system" in any casing; any other user sets runas to
                            // "true" and is copied as username.
                            if (string.IsNullOrEmpty(item.RunAsUser) ||
                                item.RunAsUser.ToLowerInvariant().Equals("system") ||
                                item.RunAsUser.ToLowerInvariant().Equals(@"nt authority\system"))
                            {
                                WizardForm.Context["runas"] = "false";
                                break;
                            }
                            else
                            {
                                WizardForm.Context["runas"] = "true";
                                WizardForm.Context["username"] = item.RunAsUser;
                                break;
                            }
                        }
                    }

                    if (scheduleAlreadyExists)
                    {
                        // The question is asked only when "change" is exactly "false"; for any
                        // other value, a matching name is accepted without a prompt.
                        if (WizardForm.Context["change"].Equals("false"))
                        {
                            string message = string.Format(FmString.AScheduleNamedArgAlreadyExists,
                                                            StringUtils.Quoted(nameToReport));
                            DialogResult dialogResult = MessageHandler.DisplayQuestionYesNo(message);
                            // Any answer other than Yes fails the page, while Yes clears runas and
                            // username, dropping the values just copied from the matching task.
                            if (DialogResult.Yes != dialogResult)
                            {
                                passed = false;
                            }
                            else
                            {
                                WizardForm.Context["runas"] = "false";
                                WizardForm.Context["username"] = string.Empty;
                            }
                        }
                    }
                }

                // If all above checks are passed, save the context information.
                if (passed)
                {
                    // The name is stored trimmed, while the description is stored exactly as
                    // typed.
                    WizardForm.Context["taskName"] = textBoxName.Text.Trim();
                    WizardForm.Context["description"] = textBoxDescription.Text;
                    // result is set only on success, so on failure the caller's value stays
                    // unchanged.
                    result = DialogResult.OK;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the schedule lookup, is traced and turned into
                // a false result instead of being passed on.
                Tm.TraceException(Tm.TraceFm, e);
                passed = false;
            }

            return passed;
        }

        private bool ParametersAreValid()
        {
            bool okay = ValidateNameValue();
            return okay;
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            ConfigureNextButton();
        }

        private void LocalSchedulerPage1_Load(object sender, EventArgs e)
        {
            if (null != WizardForm)
            {
                try
                {
                    // "init" is the starting value for unset entries, so the checks below skip it
                    // as well as empty strings.
                    string taskName = WizardForm.Context["taskName"];
                    string description = WizardForm.Context["description"];

                    // Re-evaluate the wizard (to control the enabled state of the button)
                    ConfigureNextButton();

                    // Update UI elements based on the context
                    if ((false == string.IsNullOrEmpty(taskName)) && 
                        (false == taskName.Equals("init")))
                    {
                        // Setting Text raises TextChanged, which runs ConfigureNextButton again
                        // for the loaded name; originalTaskName is recorded only when a real name
                        // came from the Context.
                        textBoxName.Text = WizardForm.Context["taskName"];
                        WizardForm.Context["originalTaskName"] = textBoxName.Text.Trim();
                    }
                    if ((false == string.IsNullOrEmpty(description)) && 
                        (false == description.Equals("init")))
                    {
                        textBoxDescription.Text = WizardForm.Context["description"];
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        private void textBoxName_Validating(object sender, CancelEventArgs e)
        {
            // The result is ignored and e.Cancel is never set, so focus can leave an invalid name
            // and only the error provider marks it.
            ValidateNameValue();
        }

        /// <summary>
        /// Verifies the character allowablity of the names.
        /// </summary>
        /// <returns>True, if all names are okay.  False if otherwise.</returns>
        public bool ValidateNameValue()
        {
            ErrorHandler eh = new ErrorHandler();
            bool valid = eh.ValidateFcmPathChars(errorProvider1, textBoxName);

            return valid;
        }

        #region Windows Form code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // imageList1 and errorProvider1 were created in the components container, so disposing
            // it releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocalSchedulerPage1));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Preferences.ico");
            this.imageList1.Images.SetKeyName(1, "Error.ico");
            this.imageList1.Images.SetKeyName(2, "Dbs.ico");
            this.imageList1.Images.SetKeyName(3, "Messages.ico");
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Control;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            this.textBoxName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxName_Validating);
            // 
            // textBoxDescription
            // 
            resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
            this.textBoxDescription.Name = "textBoxDescription";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // LocalSchedulerPage1
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBox1);
            this.Name = "LocalSchedulerPage1";
            this.Load += new System.EventHandler(this.LocalSchedulerPage1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
