/*
 * Shows a task's completed, examined, failed and deduplicated object counts in labels bound, with
 * N0 formatting, to the task's status. The deduplicated pair is hidden at construction and
 * revealed at Load only for VSS backups, before the status is attached to the binding source.
 */
using System;
using Valmebex.Tasks;
using Valmebex.Common;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class UserVssObjectTotals : System.Windows.Forms.UserControl
    {
        WorkloadTask _myItem;
        WorkloadTaskStatus _myStatus;
        public UserVssObjectTotals(WorkloadTask item)
        {
            if (item != null)
            {
                _myItem = item;
                _myStatus = item.ProgressInformationDetails;
            }
            else
            {
                // With no task, an empty status still gives Load an OperationType to test.
                _myStatus = new WorkloadTaskStatus();
            }

            InitializeComponent();
            labelDeduplicated.Visible = false;
            labelDeduplicatedValue.Visible = false;
        }

        private void UserVssObjectTotals_Load(object sender, EventArgs e)
        {
            // Only backups should have a Dedup value 

            if (_myStatus.OperationType == WorkloadTaskStatusOperation.VssBackup)
            {
                labelDeduplicated.Visible = true;
                labelDeduplicatedValue.Visible = true;
            }
            workloadTaskStatusBindingSource.DataSource = _myStatus;
 
        }
 
    }
}
