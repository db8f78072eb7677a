/*
 * A list of wizard tasks with plain List<Task> behavior and no added members.
 */
namespace Valmebex.Ux.Wizards
{
    using System.Collections.Generic;
    using Valmebex.Diagnostics.Tracing;

    public class TaskList : List<Task>
    {
        #region Constructor Support
        public TaskList() : base()
        {
        }
        #endregion
    }
}
