/*
 * Runs the background steps of a SQL option task and fills in the task's outcome. The work step
 * saves the configuration held in the task's SqlData context to a config file through a SQL
 * capability manager. Each completion step copies that context's status into the task's Result and
 * Messages through one shared helper, traces any exception without rethrowing it, and returns the
 * same task object.
 */
namespace Valmebex.Ux.Parts.Forms
{
    using System;
    using Capability.Contracts.Sql;
    using Capability.Manager.Sql;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex;
    using Valmebex.Tasks;
    using Resources.Messages;
    using Ux.Workloads.SQL.Objects;

    public class SqlOptionHelper
    {
        /// <summary>
        /// Never throws, because failures while reading the status are traced and swallowed, so the
        /// caller always gets the task back.
        /// </summary>
        public static WorkloadTask QuerySqlOptionBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }


        public static WorkloadTask SetOptionBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // MyData is expected to hold a SqlData; these lines sit outside the try, so a failure
            // here reaches the caller without being traced.
            SqlData data = task.MyData as SqlData;
            ISqlContext context = data.Context;

            try
            {
                // Failures while saving are traced and then thrown to the caller, so the completion
                // handler does not report a stale status from the context as the outcome.
                var sqlMgr = CapabilityManagerSqlFactory.Create(null);
                sqlMgr.SetSqlCfgDataToCfgFile(context);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                throw;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }


        public static WorkloadTask SetOptionBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        
        private static void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                SqlData data = task.MyData as SqlData;
                ISqlContext context = data.Context;

                // If there is no context or no status, Result and Messages keep whatever values
                // they already had.
                if (context != null && context.Status != null)
                {
                    ISqlStatus status = context.Status;
                    int rc = status.RC;

                    // Only a return code of exactly zero counts as success; any other value,
                    // negative included, is reported as Failed.
                    if (rc == 0)
                    {
                        task.Result = FmString.Succeeded;
                    }
                    else
                    {
                        task.Result = FmString.Failed;
                    }

                    if (status.Messages == null || status.Messages.Count == 0)
                    {
                        task.Messages = string.Empty;
                    }
                    else
                    {
                        // Trim runs before Replace, so inner newlines become spaces: the messages
                        // "a\n" and "b" join to "a\n, b", which becomes "a , b".
                        task.Messages = string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
