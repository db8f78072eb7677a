using Capability.Contracts.Common;
using System.Windows;

namespace Dp.Common
{
    /// <summary>
    /// Specifies current state of a wizard task.
    /// </summary>
    public enum WizardTaskState
    {
        /// <summary>
        /// Specifies the task is pending and not yet in progress.
        /// </summary>
        Pending,
        /// <summary>
        /// Specifies the task is in progress and not yet complete.
        /// </summary>
        InProgress,//task is in progress
        /// <summary>
        /// Specifies the task has completed.
        /// </summary>
        Passed,
        /// <summary>
        /// Specifies the task has failed.
        /// </summary>
        Failed,
        /// <summary>
        /// Specifies the task has completed, but with warnings.
        /// </summary>
        Warnings,
        /// <summary>
        ///   Specifies the task was skipped.
        /// </summary>
        Skipped,
        /// <summary>
        /// Specifies the task was cancelled.
        /// </summary>
        Cancelled
    }

    /// <summary>
    /// Specifies snapshot of current status for all wizard tasks.
    /// </summary>
    public struct WizardTaskStatus
    {
        /// <summary>
        /// Number of tasks currently pending.
        /// </summary>
        public int numPending;
        /// <summary>
        ///  Number of tasks currently in progress.
        /// </summary>
        public int numInProgress;//task is in progress
        /// <summary>
        /// Number of tasks that have completed.
        /// </summary>
        public int numPassed;
        /// <summary>
        /// Number of tasks that have failed.
        /// </summary>
        public int numFailed;
        /// <summary>
        /// Number of tasks that have completed with warnings.
        /// </summary>
        public int numWarnings;
        /// <summary>
        ///   Number of tasks that were skipped.
        /// </summary>
        public int numSkipped;
        /// <summary>
        /// Number of tasks that were cancelled.
        /// </summary>
        public int numCancelled;
        /// <summary>
        /// Current operation progress for the wizard.
        /// </summary>
        public int progressValue;
        /// <summary>
        /// Current operation status text for the wizard.
        /// </summary>
        public string operationStatus;
    }
}
