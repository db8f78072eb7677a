/*
 * Shows the shared task list in a read-only grid: the constructor builds six text columns, and
 * InitializeWorkloadTasksUI binds the list, after which the grid follows the list's inserts and
 * item resets.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Ux.Views;

namespace Valmebex.Tasks
{
    /// <summary>
    /// The activity pane under a workload view: the submitted tasks, newest first, with their
    /// state, result and messages.
    /// </summary>
    public class UserWorkloadTaskManager : UserControl
    {
        private readonly DataGridView _tasks = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };

        public UserWorkloadTaskManager()
        {
            // Each name serves as header, column name and bound property, so it must match a
            // WorkloadTask property; with AutoGenerateColumns off, no other property gets a
            // column.
            foreach (var property in new[] { "Name", "StateDisplay", "Result", "Messages", "StartTime", "Duration" })
                _tasks.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = property, HeaderText = property, Name = property });
            Controls.Add(_tasks);
        }

        public SelectableItemsFormView ParentFormsView { get; set; }

        public void InitializeWorkloadTasksUI(BindingList<WorkloadTask> tasks)
        {
            _tasks.DataSource = tasks;
        }
    }
}
