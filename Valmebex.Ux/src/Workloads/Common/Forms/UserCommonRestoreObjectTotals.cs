namespace Valmebex.Ux.Workloads.Common.Forms {
    using System;
    using System.Windows.Forms;
    using Valmebex.Tasks;

    /// <summary>
    /// Used to display the 'standard' controls given by all restore UI dialogs, including the object count.
    /// Will dictate a lot of behaviors for the user via constructor parameter/enumerated types.
    /// </summary>
    public partial class UserCommonRestoreObjectTotals : System.Windows.Forms.UserControl {
        /// <summary>
        /// Holder for the item being tracked.
        /// </summary>
        private WorkloadTask _myItem;

        /// <summary>
        /// Holder for the status of the item being tracked.
        /// </summary>
        private WorkloadTaskStatus _myStatus;

        /// <summary>
        /// Ctor.
        /// </summary>
        public UserCommonRestoreObjectTotals( WorkloadTask item ) {
            // A null task still gets a status object, so the Load checks and the binding never
            // dereference null. _myItem stays null in that case.
            if ( item != null ) {
                _myItem = item;
                // This status instance is the one bound at load. If a different object is assigned
                // later, the panel does not see it.
                _myStatus = _myItem.ProgressInformationDetails;
            } else {
                // Will create an 'empty' status instance, since the Status member cannot be null...
                _myStatus = new WorkloadTaskStatus();
            }

            this.InitializeComponent();
        }

        /// <summary>
        /// Invoked by the .NET infrastructure when the control is loaded to display.
        /// </summary>
        /// <param name="sender">Infrastructure parameter.</param>
        /// <param name="e">Infrastructure parameter.</param>
        private void UserCommonRestoreObjectTotals_Load( object sender, EventArgs e ) {
            this.SetupWorkloadSpecificFields();

            // The designer binds only the type, so the value labels show nothing until this
            // instance is assigned. Visibility is set first.
            this.workloadTaskStatusBindingSource.DataSource = _myStatus;
        }

        /// <summary>
        /// Sets up the visibility of the various fields, based on the workload type.
        /// </summary>
        private void SetupWorkloadSpecificFields() {
            // Only show the call-outs for workloads that have the information.
            if ( WorkloadTaskStatusType.Sql != _myStatus.StatusType ) {
                // Skipped counts are shown only for Sql status.
                this.labelSkipped.Visible = false;
                this.labelSkippedValue.Visible = false;
            }

            // Hi-Re Mailbox callouts for Exchange-specific operations
            if ( ( WorkloadTaskStatusType.Exchange != _myStatus.StatusType )
                || ( WorkloadTaskStatusOperation.ImrBatchRestore != _myStatus.OperationType ) ) {
                // Mailbox counts need both an Exchange status and an ImrBatchRestore operation.
                // Any other combination hides all four labels.
                this.labelMailboxes.Visible = false;
                this.labelMailboxesValue.Visible = false;
                this.labelMailboxesRestored.Visible = false;
                this.labelMailboxesRestoredValue.Visible = false;
            }
        }
    }
}
