using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Tasks
{
    /// <summary>
    /// Runs the views' tasks in the background, one after another as submitted, keeps the list the
    /// activity pane shows, and tells observers how many tasks are pending or running and how the
    /// running one goes.
    /// </summary>
    public static class WorkloadTaskManager
    {
        private static readonly object _lock = new object();
        private static Task _last = Task.FromResult(0);
        private static int _activeTaskCount;

        public static FmObservable<WorkloadTaskProgressInformation> StatusObservable { get; } = new FmObservable<WorkloadTaskProgressInformation>();

        public static FmObservable<int> PendingOrInProgressTasks { get; } = new FmObservable<int>();

        public static BindingList<WorkloadTask> TasksDisplayedInUI { get; } = new BindingList<WorkloadTask>();

        public static int ActiveTaskCount
        {
            get { return _activeTaskCount; }
        }

        /// <summary>
        /// Queues the task; its UpdateUI runs on the thread that submitted it (the console's).
        /// </summary>
        public static void SubmitTask(WorkloadTask task)
        {
            var context = SynchronizationContext.Current;
            TasksDisplayedInUI.Insert(0, task);
            PendingOrInProgressTasks.Update(Interlocked.Increment(ref _activeTaskCount));
            lock (_lock)
            {
                _last = _last.ContinueWith(previous => Run(task, context));
            }
        }

        internal static void ReportProgress(WorkloadTask task, string message)
        {
            StatusObservable.Update(new WorkloadTaskProgressInformation { Name = task.Name, State = task.State, Messages = message ?? task.Messages });
        }

        /// <summary>
        /// The background work runs here; its completion and UpdateUI run on the submitting
        /// thread, as they update the view.
        /// </summary>
        private static void Run(WorkloadTask task, SynchronizationContext context)
        {
            void Fail(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                task.Result = FmString.Failed;
                task.Messages = ex.Message;
            }

            var worked = false;
            try
            {
                task.StartTime = DateTime.Now;
                task.State = FmString.InProgress;
                ReportProgress(task, task.Description);
                task.BackgroundWork?.Invoke(task);
                worked = true;
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            SendOrPostCallback done = state =>
            {
                try
                {
                    if (worked)
                        task.BackgroundWorkComplete?.Invoke(task);
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
                task.Duration = DateTime.Now - task.StartTime;
                task.State = FmString.Completed;
                try
                {
                    task.UpdateUI?.Invoke(task);
                    var index = TasksDisplayedInUI.IndexOf(task);
                    if (index >= 0)
                        TasksDisplayedInUI.ResetItem(index);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                PendingOrInProgressTasks.Update(Interlocked.Decrement(ref _activeTaskCount));
                ReportProgress(task, task.Messages);
            };
            if (context != null)
                context.Post(done, null);
            else
                done(null);
        }
    }
}
