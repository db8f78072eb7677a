/*
 * Restore counterpart of the backup totals control: it shows requested, inspected, restored and
 * skipped counts bound to a WorkloadTaskStatus, and shows the skipped row only for SQL status. The
 * steps run in the same order: the constructor chooses the status and builds the labels, then Load
 * hides rows and binds the live instance. A null task falls back to an empty status object, so
 * StatusType can still be read on Load.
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
    ///   Displays restore task object (file, mailbox item, database, etc.) 
    ///   totals that are common across all workload types.
    /// </summary>
    public class UserRestoreObjectTotals : UserControl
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
        /// Skipped is the only workload-specific pair. The Requested and Restored captions bind to
        /// the status's Attempted and Completed properties.
        /// </summary>
        private Label labelSkippedValue;
        private Label labelSkipped;
        private Label labelRestoredValue;
        private Label labelRestored;
        private Label labelInspectedValue;
        private Label labelInspected;
        private Label labelRequestedValue;
        private Label labelRequested;
        private Label labelHeading;
        private BindingSource workloadTaskStatusBindingSource;

        /// <summary>
        ///   Constructor.
        /// </summary>
        /// <param name="item">WorkloadTask that owns this list.</param>
        public UserRestoreObjectTotals( WorkloadTask item )
        {
            if ( null != item )
            {
                _myItem   = item;
                // The task's status object is used as is; only a null task gets the placeholder
                // below.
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
        private void UserRestoreObjectTotals_Load(object sender, EventArgs e)
        {
            // Visibility is set before the data source changes, so the skipped row never shows
            // values for a non-SQL task.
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
            // Any status type other than Sql, Exchange included, hides both the skipped caption
            // and its value.
            if (WorkloadTaskStatusType.Sql != _myStatus.StatusType)
            {
                labelSkipped.Visible      = false;
                labelSkippedValue.Visible = false;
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
                // Frees the binding source, which is owned by this container.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// All counts bind with "N0", so 2500 shows as "2,500" under an en-US culture.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserRestoreObjectTotals));
            this.labelSkippedValue = new Label();
            this.workloadTaskStatusBindingSource = new BindingSource(this.components);
            this.labelSkipped = new Label();
            this.labelRestoredValue = new Label();
            this.labelRestored = new Label();
            this.labelInspectedValue = new Label();
            this.labelInspected = new Label();
            this.labelRequestedValue = new Label();
            this.labelRequested = new Label();
            this.labelHeading = new Label();
            ((ISupportInitialize)(this.workloadTaskStatusBindingSource)).BeginInit();
            this.SuspendLayout();
            //
            // labelSkippedValue
            //
            this.labelSkippedValue.AutoEllipsis = true;
            this.labelSkippedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Skipped", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelSkippedValue, "labelSkippedValue");
            this.labelSkippedValue.Name = "labelSkippedValue";
            //
            // workloadTaskStatusBindingSource
            //
            this.workloadTaskStatusBindingSource.DataSource = typeof(WorkloadTaskStatus);
            //
            // labelSkipped
            //
            resources.ApplyResources(this.labelSkipped, "labelSkipped");
            this.labelSkipped.Name = "labelSkipped";
            //
            // labelRestoredValue
            //
            this.labelRestoredValue.AutoEllipsis = true;
            this.labelRestoredValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Completed", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelRestoredValue, "labelRestoredValue");
            this.labelRestoredValue.Name = "labelRestoredValue";
            //
            // labelRestored
            //
            resources.ApplyResources(this.labelRestored, "labelRestored");
            this.labelRestored.Name = "labelRestored";
            //
            // labelInspectedValue
            //
            this.labelInspectedValue.AutoEllipsis = true;
            this.labelInspectedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Inspected", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelInspectedValue, "labelInspectedValue");
            this.labelInspectedValue.Name = "labelInspectedValue";
            //
            // labelInspected
            //
            resources.ApplyResources(this.labelInspected, "labelInspected");
            this.labelInspected.Name = "labelInspected";
            //
            // labelRequestedValue
            //
            this.labelRequestedValue.AutoEllipsis = true;
            this.labelRequestedValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "Attempted", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelRequestedValue, "labelRequestedValue");
            this.labelRequestedValue.Name = "labelRequestedValue";
            //
            // labelRequested
            //
            resources.ApplyResources(this.labelRequested, "labelRequested");
            this.labelRequested.Name = "labelRequested";
            //
            // labelHeading
            //
            resources.ApplyResources(this.labelHeading, "labelHeading");
            this.labelHeading.Name = "labelHeading";
            //
            // UserRestoreObjectTotals
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.labelHeading);
            this.Controls.Add(this.labelSkippedValue);
            this.Controls.Add(this.labelSkipped);
            this.Controls.Add(this.labelRestoredValue);
            this.Controls.Add(this.labelRestored);
            this.Controls.Add(this.labelInspectedValue);
            this.Controls.Add(this.labelInspected);
            this.Controls.Add(this.labelRequestedValue);
            this.Controls.Add(this.labelRequested);
            this.Name = "UserRestoreObjectTotals";
            this.Load += new EventHandler(this.UserRestoreObjectTotals_Load);
            ((ISupportInitialize)(this.workloadTaskStatusBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
