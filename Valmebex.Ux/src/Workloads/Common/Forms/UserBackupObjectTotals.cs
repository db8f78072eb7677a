/*
 * Shows a task's object counts as caption and value label pairs bound to a WorkloadTaskStatus, and
 * hides the Exchange-only or SQL-only rows that don't match the status type. The constructor picks
 * the status object and builds the labels. The Load handler then trims the rows and only
 * afterwards gives the live status instance to the binding source, so values appear once the
 * control loads. A null task gets an empty WorkloadTaskStatus, so the load path still has a
 * StatusType to test.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Tasks;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    ///   Displays task object (file, mailbox item, database, etc.) totals that are 
    ///   common across all workload types.
    /// </summary>
    public class UserBackupObjectTotals : UserControl
    {
        /// <summary>
        ///   Our task instance.
        /// </summary>
        private WorkloadTask _myItem;

        /// <summary>
        ///   Our task status information.  May be null if task failed to
        ///   initialize at the agent and had no totals available to report.
        /// </summary>
        private WorkloadTaskStatus      _myStatus;

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Each caption label is paired with a "Value" label. The Exchange and SQL pairs for the
        /// deduplicated and inactivated counts bind to the same status properties, so only the
        /// visibility logic decides which caption is seen.
        /// </summary>
        private Label labelSqlDeduplicatedValue;
        private Label labelSqlDeduplicated;
        private Label labelSqlInactivatedValue;
        private Label labelSqlInactivated;
        private Label labelExcludedValue;
        private Label labelExcluded;
        private Label labelCompletedValue;
        private Label labelCompleted;
        private Label labelSelectedValue;
        private Label labelSelected;
        private Label labelAttemptedValue;
        private Label labelAttempted;
        private Label labelHeading;
        /// <summary>
        /// Starts out typed to WorkloadTaskStatus so the bindings can be declared before any data
        /// exists; the Load handler swaps in the live instance.
        /// </summary>
        private BindingSource workloadTaskStatusBindingSource;
        private Label labelExcDeduplicatedValue;
        private Label labelExcDeduplicated;
        private Label labelExcInactivatedValue;
        private Label labelExcInactivated;
        private Label labelExcExpiredValue;
        private Label labelExcExpired;

        /// <summary>
        ///   Constructor.
        /// </summary>
        /// <param name="item">WorkloadTask that owns this list.</param>
        public UserBackupObjectTotals( WorkloadTask item )
        {
            if ( null != item )
            {
                _myItem   = item;
                // The task's own status object is bound directly, so the labels show that object's
                // values.
                _myStatus = item.ProgressInformationDetails;
            }
            else
            {
                //
                //   This can happen if task failed to setup on the agent and progress
                //   information was never available (Ex. invalid user credentials
                //   for this workload).  Create a placeholder instead.
                //
                _myStatus = new WorkloadTaskStatus();
            }

            InitializeComponent();
        }

        /// <summary>
        ///   Form load event.
        /// </summary>
        private void UserBackupObjectTotals_Load(object sender, EventArgs e)
        {
            // Runs before binding so the hidden rows are settled before values are pushed into the
            // labels.
            SetupWorkloadSpecificFields();

            //  Bind the data/status controls.
            workloadTaskStatusBindingSource.DataSource = _myStatus;
        }

        /// <summary>
        ///   Remove fields that aren't appropriate w/ the workload type
        ///   we are running.
        /// </summary>
        private void SetupWorkloadSpecificFields()
        {
            // Any type other than Exchange hides all six Exchange labels. The SQL test below is
            // independent, so a type that is neither hides both groups.
            if (WorkloadTaskStatusType.Exchange != _myStatus.StatusType)
            {
                labelExcExpired.Visible             = false;
                labelExcExpiredValue.Visible        = false;
                labelExcInactivated.Visible         = false;
                labelExcInactivatedValue.Visible    = false;
                labelExcDeduplicated.Visible        = false;
                labelExcDeduplicatedValue.Visible   = false;
            }

            if (WorkloadTaskStatusType.Sql != _myStatus.StatusType)
            {
                labelSqlInactivated.Visible       = false;
                labelSqlInactivatedValue.Visible  = false;
                labelSqlDeduplicated.Visible      = false;
                labelSqlDeduplicatedValue.Visible = false;
            }
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the binding source, which was created inside this container; the labels
                // are disposed by the base class as child controls.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Every value label uses "N0" formatting, so a count of 1234567 shows as "1,234,567" under
        /// an en-US culture. BeginInit/EndInit on the binding source and the suspended layout let
        /// all setup apply in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserBackupObjectTotals));
            this.labelSqlDeduplicatedValue = new Label();
            this.workloadTaskStatusBindingSource = new BindingSource(this.components);
            this.labelSqlDeduplicated = new Label();
            this.labelSqlInactivatedValue = new Label();
            this.labelSqlInactivated = new Label();
            this.labelExcludedValue = new Label();
            this.labelExcluded = new Label();
            this.labelCompletedValue = new Label();
            this.labelCompleted = new Label();
            this.labelSelectedValue = new Label();
            this.labelSelected = new Label();
            this.labelAttemptedValue = new Label();
            this.labelAttempted = new Label();
            this.labelHeading = new Label();
            this.labelExcDeduplicatedValue = new Label();
            this.labelExcDeduplicated = new Label();
            this.labelExcInactivatedValue = new Label();
            this.labelExcInactivated = new Label();
            this.labelExcExpiredValue = new Label();
            this.labelExcExpired = new Label();
            ((ISupportInitialize)(this.workloadTaskStatusBindingSource)).BeginInit();
            this.SuspendLayout();
            //
            // labelSqlDeduplicatedValue
            //
            this.labelSqlDeduplicatedValue.AutoEllipsis = true;
            this.labelSqlDeduplicatedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "TotalLogicalObjectsDeduplicated", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelSqlDeduplicatedValue, "labelSqlDeduplicatedValue");
            this.labelSqlDeduplicatedValue.Name = "labelSqlDeduplicatedValue";
            //
            // workloadTaskStatusBindingSource
            //
            this.workloadTaskStatusBindingSource.DataSource = typeof(WorkloadTaskStatus);
            //
            // labelSqlDeduplicated
            //
            resources.ApplyResources(this.labelSqlDeduplicated, "labelSqlDeduplicated");
            this.labelSqlDeduplicated.Name = "labelSqlDeduplicated";
            //
            // labelSqlInactivatedValue
            //
            this.labelSqlInactivatedValue.AutoEllipsis = true;
            this.labelSqlInactivatedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Inactivated", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelSqlInactivatedValue, "labelSqlInactivatedValue");
            this.labelSqlInactivatedValue.Name = "labelSqlInactivatedValue";
            //
            // labelSqlInactivated
            //
            resources.ApplyResources(this.labelSqlInactivated, "labelSqlInactivated");
            this.labelSqlInactivated.Name = "labelSqlInactivated";
            //
            // labelExcludedValue
            //
            this.labelExcludedValue.AutoEllipsis = true;
            this.labelExcludedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Excluded", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelExcludedValue, "labelExcludedValue");
            this.labelExcludedValue.Name = "labelExcludedValue";
            //
            // labelExcluded
            //
            resources.ApplyResources(this.labelExcluded, "labelExcluded");
            this.labelExcluded.Name = "labelExcluded";
            //
            // labelCompletedValue
            //
            this.labelCompletedValue.AutoEllipsis = true;
            this.labelCompletedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Completed", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelCompletedValue, "labelCompletedValue");
            this.labelCompletedValue.Name = "labelCompletedValue";
            //
            // labelCompleted
            //
            resources.ApplyResources(this.labelCompleted, "labelCompleted");
            this.labelCompleted.Name = "labelCompleted";
            //
            // labelSelectedValue
            //
            this.labelSelectedValue.AutoEllipsis = true;
            this.labelSelectedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Inspected", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelSelectedValue, "labelSelectedValue");
            this.labelSelectedValue.Name = "labelSelectedValue";
            //
            // labelSelected
            //
            resources.ApplyResources(this.labelSelected, "labelSelected");
            this.labelSelected.Name = "labelSelected";
            //
            // labelAttemptedValue
            //
            this.labelAttemptedValue.AutoEllipsis = true;
            this.labelAttemptedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Attempted", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelAttemptedValue, "labelAttemptedValue");
            this.labelAttemptedValue.Name = "labelAttemptedValue";
            //
            // labelAttempted
            //
            resources.ApplyResources(this.labelAttempted, "labelAttempted");
            this.labelAttempted.Name = "labelAttempted";
            //
            // labelHeading
            //
            resources.ApplyResources(this.labelHeading, "labelHeading");
            this.labelHeading.Name = "labelHeading";
            //
            // labelExcDeduplicatedValue
            //
            this.labelExcDeduplicatedValue.AutoEllipsis = true;
            this.labelExcDeduplicatedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "TotalLogicalObjectsDeduplicated", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelExcDeduplicatedValue, "labelExcDeduplicatedValue");
            this.labelExcDeduplicatedValue.Name = "labelExcDeduplicatedValue";
            //
            // labelExcDeduplicated
            //
            resources.ApplyResources(this.labelExcDeduplicated, "labelExcDeduplicated");
            this.labelExcDeduplicated.Name = "labelExcDeduplicated";
            //
            // labelExcInactivatedValue
            //
            this.labelExcInactivatedValue.AutoEllipsis = true;
            this.labelExcInactivatedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Inactivated", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelExcInactivatedValue, "labelExcInactivatedValue");
            this.labelExcInactivatedValue.Name = "labelExcInactivatedValue";
            //
            // labelExcInactivated
            //
            resources.ApplyResources(this.labelExcInactivated, "labelExcInactivated");
            this.labelExcInactivated.Name = "labelExcInactivated";
            //
            // labelExcExpiredValue
            //
            this.labelExcExpiredValue.AutoEllipsis = true;
            this.labelExcExpiredValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Expired", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelExcExpiredValue, "labelExcExpiredValue");
            this.labelExcExpiredValue.Name = "labelExcExpiredValue";
            //
            // labelExcExpired
            //
            resources.ApplyResources(this.labelExcExpired, "labelExcExpired");
            this.labelExcExpired.Name = "labelExcExpired";
            //
            // UserBackupObjectTotals
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.labelExcExpiredValue);
            this.Controls.Add(this.labelExcExpired);
            this.Controls.Add(this.labelExcInactivatedValue);
            this.Controls.Add(this.labelExcInactivated);
            this.Controls.Add(this.labelExcDeduplicatedValue);
            this.Controls.Add(this.labelExcDeduplicated);
            this.Controls.Add(this.labelHeading);
            this.Controls.Add(this.labelSqlDeduplicatedValue);
            this.Controls.Add(this.labelSqlDeduplicated);
            this.Controls.Add(this.labelSqlInactivatedValue);
            this.Controls.Add(this.labelSqlInactivated);
            this.Controls.Add(this.labelExcludedValue);
            this.Controls.Add(this.labelExcluded);
            this.Controls.Add(this.labelCompletedValue);
            this.Controls.Add(this.labelCompleted);
            this.Controls.Add(this.labelSelectedValue);
            this.Controls.Add(this.labelSelected);
            this.Controls.Add(this.labelAttemptedValue);
            this.Controls.Add(this.labelAttempted);
            this.Name = "UserBackupObjectTotals";
            this.Load += new EventHandler(this.UserBackupObjectTotals_Load);
            ((ISupportInitialize)(this.workloadTaskStatusBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
