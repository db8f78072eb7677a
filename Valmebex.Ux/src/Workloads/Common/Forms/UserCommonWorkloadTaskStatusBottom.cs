/*
 * Chooses the totals view that matches a task's operation type and hosts it so that it fills the
 * control.
 */
using System.Windows.Forms;
using Valmebex.Tasks;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// The details part of a task's status: the totals that fit its operation. An operation with
    /// no totals leaves the control empty and 0 high, so no details are offered.
    /// </summary>
    public class UserCommonWorkloadTaskStatusBottom : UserControl
    {
        public UserCommonWorkloadTaskStatusBottom(WorkloadTask item)
        {
            Control totals = null;
            // A null task counts as no operation. Legacy restore, verify-only and inactivate share
            // one totals view, the two VSS restore types share another, and every other type gets
            // none.
            switch (item == null ? WorkloadTaskStatusOperation.None : item.ProgressInformationDetails.OperationType)
            {
                case WorkloadTaskStatusOperation.LegacyBackup:
                    totals = new UserBackupObjectTotals(item);
                    break;
                case WorkloadTaskStatusOperation.LegacyRestore:
                case WorkloadTaskStatusOperation.LegacyRestoreVerifyOnly:
                case WorkloadTaskStatusOperation.LegacyInactivate:
                    totals = new UserRestoreObjectTotals(item);
                    break;
                case WorkloadTaskStatusOperation.VssBackup:
                    totals = new UserVssObjectTotals(item);
                    break;
                case WorkloadTaskStatusOperation.VssRestore:
                case WorkloadTaskStatusOperation.VssRestoreLocal:
                    totals = new UserCommonRestoreObjectTotals(item);
                    break;
                case WorkloadTaskStatusOperation.ImrBatchRestore:
                    totals = new UserRestoreTransferTotals(item);
                    break;
            }
            // With no totals view the control is given zero height and holds nothing.
            if (totals == null)
            {
                Height = 0;
                return;
            }
            // The size is copied before docking, so this control takes the totals view's own size,
            // and the docked view then fills exactly that area.
            Size = totals.Size;
            totals.Dock = DockStyle.Fill;
            Controls.Add(totals);
        }
    }
}
