/*
 * Describes one wizard task: its identifiers, description, state, the issues it collected and an
 * event used to wait for an asynchronous reply. The static helpers turn a task state, or the
 * counts in a TaskStatus, into display text, and GetTaskState2 merges two states into one.
 */
namespace Valmebex.Ux.Wizards
{
    using System.Collections.Generic;
    using System.Threading;
    using Valmebex.Tasks;
    using Valmebex.Resources.Messages;
    using Dp.Common;

    public class Task
    {
        public List<IssueInfo> Issues { get; private set; }

        public IssueDisplayType IssueType { get; set; }

        public TaskId Id { get; set; }

        public TaskId2 Id2 { get; set; }

        public TaskId3 Id3 { get; set; }

        public string Description { get; set; }

        public TaskState State { get; set; }

        /// <summary>
        /// This is used to save a an additional value.
        /// Used by some ManagerTask implementations.
        /// </summary>
        public string Arg1 { get; set; }

        /// <summary>
        /// This is used for synchronizing a Task that needs to wait for async call to come back.
        /// </summary>
        public ManualResetEvent TimeoutObject { get; set; }


        public Task()
        {
            // Issues has a private setter, so the list created here is the one callers add to for
            // the task's whole lifetime.
            this.Issues = new List<IssueInfo>();
        }

        public static string GetTaskMsg(TaskState taskState)
        {
            // A state not listed in the cases below leaves the message empty.
            string message = string.Empty;
            switch (taskState)
            {
                case TaskState.Pending:
                    message = FmString.Pending;
                    break;
                case TaskState.InProgress:
                    message = FmString.InProgress;
                    break;
                case TaskState.Passed:
                    message = FmString.Passed;
                    break;
                case TaskState.Failed:
                    message = FmString.Failed;
                    break;
                case TaskState.Warnings:
                    message = FmString.Warnings;
                    break;
                case TaskState.Skipped:
                    message = FmString.Skipped;
                    break;
                case TaskState.Cancelled:
                    message = FmString.Canceled;
                    break;
        }
            return message;
        }

        public static string GetStatusMessage(TaskStatus status)
        {
            // The seven values fill the format placeholders in this order: operation status, then
            // the pending, in-progress, passed, failed, warning and skipped counts.
            string message = string.Format(FmString.OperationPending, status.operationStatus, status.numPending, status.numInProgress, status.numPassed, status.numFailed, status.numWarnings, status.numSkipped);
            return message;
        }

        /// <summary>
        /// Picks the more significant of two states by a fixed precedence: Failed, Warnings,
        /// Cancelled, InProgress, Pending, Passed, Skipped. For example Passed with Warnings gives
        /// Warnings, and Skipped with Pending gives Pending; when neither state is one of these,
        /// the initial Failed is returned.
        /// </summary>
        public TaskState GetTaskState2(TaskState ts1, TaskState ts2)
        {
            TaskState newTaskState = TaskState.Failed;
            if (ts1 == TaskState.Failed || ts2 == TaskState.Failed)
            {
                newTaskState = TaskState.Failed;
            }
            else if (ts1 == TaskState.Warnings || ts2 == TaskState.Warnings)
        {
                newTaskState = TaskState.Warnings;
        }
            else if (ts1 == TaskState.Cancelled || ts2 == TaskState.Cancelled)
            {
                newTaskState = TaskState.Cancelled;
            }
            else if (ts1 == TaskState.InProgress || ts2 == TaskState.InProgress)
            {
                newTaskState = TaskState.InProgress;
            }
            else if (ts1 == TaskState.Pending || ts2 == TaskState.Pending)
            {
                newTaskState = TaskState.Pending;
            }
            else if (ts1 == TaskState.Passed || ts2 == TaskState.Passed)
            {
                newTaskState = TaskState.Passed;
        }
            else if (ts1 == TaskState.Skipped || ts2 == TaskState.Skipped)
            {
                newTaskState = TaskState.Skipped;
            }
            return newTaskState;
        }
    }
}
