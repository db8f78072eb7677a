/*
 * Lists system information queries in a tree grouped by group name and runs the one the user
 * selects, showing its result table or its error. RefreshData rebuilds the tree from the query
 * items and groups the utility returns. Selecting a leaf raises AfterSelect, which hands that
 * node's QueryItem to RunAsync. RunAsync reads the query's command file on the UI thread, runs the
 * query on a worker thread, and then binds the returned table and error text back on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Dp.Client.SystemInformation;
using Microsoft.ManagementConsole;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// System Information: the queries of the scripts folder by group (PowerShell scripts, and
    /// server command files when the admin client is there); choosing one runs it and shows its
    /// result table, or the error it gave.
    /// </summary>
    public class SystemInformationControl : UserControl, IFormViewControl
    {
        private readonly TreeView treeViewQueries = new TreeView { Dock = DockStyle.Left, Width = 240, HideSelection = false, Name = "treeViewQueries" };
        private readonly DataGridView dataGridViewResults = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, Name = "dataGridViewResults" };
        private readonly Label labelError = new Label { Dock = DockStyle.Top, AutoSize = true, ForeColor = System.Drawing.Color.DarkRed, Name = "labelError" };

        public SystemInformationControl()
        {
            // The grid is added first so it is docked last, taking the space the tree, splitter
            // and error label leave.
            Controls.Add(dataGridViewResults);
            Controls.Add(labelError);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(treeViewQueries);
            Dock = DockStyle.Fill;
            treeViewQueries.AfterSelect += async (sender, e) =>
            {
                // Group nodes carry no Tag, so selecting a group runs nothing.
                var item = e.Node.Tag as QueryItem;
                if (item != null)
                    await RunAsync(item);
            };
        }

        public void Initialize(FormView view)
        {
            RefreshData();
        }

        public void RefreshData()
        {
            try
            {
                // It starts as an empty array, so the loop still has a non-null sequence if the
                // ref call leaves it as it is.
                IEnumerable<QueryItem> items = new QueryItem[0];
                var groups = SystemInformationUtils.GetQueryItemsAndGroupsDir(ref items, new Dp.Client.VssRequestorManager().IsInstalledAdminClient);
                treeViewQueries.Nodes.Clear();
                foreach (string group in groups)
                {
                    var groupNode = treeViewQueries.Nodes.Add(group);
                    // Items whose group is not among the returned groups get no node. Within a
                    // group, items are sorted by name.
                    foreach (QueryItem item in items.Where(i => i.Group == group).OrderBy(i => i.Name))
                        groupNode.Nodes.Add(new TreeNode(item.Name) { Tag = item, ToolTipText = item.Description });
                    groupNode.Expand();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                // The failure text is shown in the error label above the results.
                labelError.Text = ex.Message;
            }
        }

        private async System.Threading.Tasks.Task RunAsync(QueryItem item)
        {
            Cursor = Cursors.WaitCursor;
            string errorMessage = string.Empty;
            string commandText = SystemInformationUtils.GetSystemInformationCommandFile(item.Filename);
            // The lambda captures errorMessage and passes it by ref. It is read only after the
            // await, once the worker has finished with it.
            DataTable table = await System.Threading.Tasks.Task.Run(() => SystemInformationUtils.ExecuteSystemInformationCommand(item, commandText, ref errorMessage));
            dataGridViewResults.DataSource = table;
            // An empty message clears the error left by a previous run.
            labelError.Text = errorMessage;
            Cursor = Cursors.Default;
        }
    }
}
