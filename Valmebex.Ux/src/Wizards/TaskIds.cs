/*
 * TaskState lists task outcomes, with Pending as 0 and so the default; TaskStatus is a plain
 * struct holding one int per state, a progress value and a status text.
 */
using Valmebex.Common;

using Capability.Contracts.Sql;

namespace Valmebex.Ux.Wizards
{
    public enum TaskState
    {
        Pending=0,
        InProgress,
        Passed,
        Failed,
        Warnings,
        Skipped,
        Cancelled
    }

    public struct TaskStatus
    {
        public int numPending;

        public int numInProgress;

        public int numPassed;

        public int numFailed;

        public int numWarnings;

        public int numSkipped;

        public int numCancelled;

        public int progressValue;

        public string operationStatus;
    }
}
