/*
 * Shows the trace and log files of one node type on a computer in a grid, with the selected file's
 * text in an editor below and a Delete action for the selection. RefreshListAsync builds a fresh
 * traces-and-logs source for the computer behind MyComputerScopeNode, binds its files and then
 * shows the current selection. Every grid selection change goes through ShowSelectedFileAsync,
 * which resets the selection data and actions pane before loading the file. Initialize must run
 * before either path, since both use the form view it stores.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.TracesAndLogs;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// The files of a traces-and-logs node on its computer: the list above, the selected file's
    /// text below; the selection offers Delete.
    /// </summary>
    public class TracesAndLogsControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// The same text is the Delete action's tag and is the value HandleActionAsync compares
        /// against.
        /// </summary>
        private const string DeleteAction = "Delete";

        private FormView _formView;
        private DpTracesAndLogsCommon _tracesAndLogs;
        private readonly DataGridView _files = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        private readonly RichTextEditor _editor = new RichTextEditor { Dock = DockStyle.Fill };

        public TracesAndLogsControl()
        {
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(_files);
            split.Panel2.Controls.Add(_editor);
            Controls.Add(split);
            _files.SelectionChanged += async (sender, e) => await ShowSelectedFileAsync();
        }

        public FmScopeNode MyComputerScopeNode { get; set; }

        public void Initialize(FormView view)
        {
            _formView = view;
        }

        private DpFileItem SelectedFile
        {
            // This is null when the grid has no current row or the row is not bound to a file
            // item.
            get { return _files.CurrentRow == null ? null : _files.CurrentRow.DataBoundItem as DpFileItem; }
        }

        public async Task RefreshListAsync(string nodeType)
        {
            try
            {
                _tracesAndLogs = new DpTracesAndLogsCommon(ScopeNodeManager.GetIComputer(MyComputerScopeNode), nodeType);
                await _tracesAndLogs.RefreshAsync();
                // A null file list is bound as an empty list, which leaves no current row, so the
                // call below clears the editor and the selection.
                _files.DataSource = (_tracesAndLogs.DpFileItems ?? Enumerable.Empty<DpFileItem>()).ToList();
                await ShowSelectedFileAsync();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async Task ShowSelectedFileAsync()
        {
            var file = SelectedFile;
            // Actions are cleared first so Delete is offered only while a file is selected.
            _formView.SelectionData.ActionsPaneItems.Clear();
            if (file == null)
            {
                _formView.SelectionData.Clear();
                _editor.Clear();
                return;
            }
            _formView.SelectionData.Update(file, false, null, null);
            _formView.SelectionData.DisplayName = file.Name;
            _formView.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(FmString.Delete, FmString.Delete, (int)ImageManager.SnapinImages.Delete, DeleteAction));
            _editor.IComputer = _tracesAndLogs.Computer;
            // The file is read through the same computer the list came from, at its folder path
            // joined with its name.
            await _editor.LoadFileAsync(Files.PathCombine(file.Path, file.Name));
        }

        public async Task HandleActionAsync(string action)
        {
            var file = SelectedFile;
            if (action == DeleteAction && file != null)
            {
                await _tracesAndLogs.DeleteFileAsync(Files.PathCombine(file.Path, file.Name));
                // The list reloads with the same node type, so the deleted file drops out and the
                // new selection is shown.
                await RefreshListAsync(_tracesAndLogs.NodeType);
            }
        }
    }
}
