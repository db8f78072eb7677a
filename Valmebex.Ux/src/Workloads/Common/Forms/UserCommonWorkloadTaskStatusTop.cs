using System.Windows.Forms;
using Valmebex.Tasks;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// The summary part of a task's status: a task with no operation type shows the plain status,
    /// a VSS backup or restore its VSS status, any other operation the status of each object.
    /// The control takes the size of the summary it holds.
    /// </summary>
    public class UserCommonWorkloadTaskStatusTop : UserControl
    {
        public UserCommonWorkloadTaskStatusTop(WorkloadTask item, DetailsButtonAction detailsAction,
                                               CloseButtonAction closeAction, OperationCompleteAction completeAction)
        {
            Control summary;
            switch (item == null ? WorkloadTaskStatusOperation.None : item.ProgressInformationDetails.OperationType)
            {
                case WorkloadTaskStatusOperation.None:
                case WorkloadTaskStatusOperation.Normal:
                    summary = new UserStatusNormal(item, closeAction);
                    break;
                case WorkloadTaskStatusOperation.VssBackup:
                case WorkloadTaskStatusOperation.VssBackupLocal:
                case WorkloadTaskStatusOperation.VssBackupDelete:
                case WorkloadTaskStatusOperation.VssRestore:
                case WorkloadTaskStatusOperation.VssRestoreLocal:
                    summary = new UserVssStatus(item, detailsAction, closeAction, completeAction);
                    break;
                default:
                    summary = new UserVssStatusList(item, detailsAction, closeAction, completeAction);
                    break;
            }
            Size = summary.Size;
            summary.Dock = DockStyle.Fill;
            Controls.Add(summary);
        }
    }
}
