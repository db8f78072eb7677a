/*
 * Hosts a grid of filter rules, each naming a column by header text, an operator by its text and a
 * value, with a toolbar that applies, clears, saves and opens them. FilterRules converts between
 * grid rows and FilterRule objects through ColumnChoices and the Operators map, and every action
 * goes through it. Setup runs through Initialize, TypeOperators, SetOperatorChoices and
 * ColumnChoices, which GetColumnChoiceListFromDataGridView can build. After Initialize an empty
 * TypeOperators admits no column, so operators must be filled in before columns are chosen. Filter
 * files are XML in the filter folder, and failures reading or writing them are traced rather than
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// The filter above a workload's list: rules of column, operator and value, the operators
    /// offered by the column's type (TypeOperators, by type name). Apply hands the rules to
    /// ApplyFilterCallback once ValidateFilterCallback (if set) accepts them; Clear hands them to
    /// ClearFilterCallback. The rules can be kept in files of the filter folder, under the
    /// FilterIdentifier and FilterVersion they were made for.
    /// </summary>
    public class UserFilterControl : UserControl
    {
        /// <summary>A column the rules can name: its property, its header and its type's name.</summary>
        public class ColumnChoice
        {
            public string PropertyName { get; set; }

            public string HeaderText { get; set; }

            public string TypeName { get; set; }

            /// <summary>
            /// The header text is also the text under which this column appears in the rule grid's
            /// combo.
            /// </summary>
            public override string ToString()
            {
                return HeaderText;
            }
        }

        /// <summary>What a filter file holds.</summary>
        public class FilterFile
        {
            /// <summary>
            /// Public read-write properties let XmlSerializer write and read the file. OpenFile
            /// takes the rules only when the identifier and version match.
            /// </summary>
            public string FilterIdentifier { get; set; }

            public string FilterVersion { get; set; }

            public FilterRuleList FilterRules { get; set; }
        }

        /// <summary>
        /// Operator texts as they appear in the operator column. The FilterRules setter looks this
        /// map up in reverse, from operator to text, which works because each operator appears
        /// once.
        /// </summary>
        private static readonly Dictionary<string, FilterOperator> Operators = new Dictionary<string, FilterOperator>
        {
            { "<", FilterOperator.LessThan }, { ">", FilterOperator.GreaterThan }, { "=", FilterOperator.Equals },
            { "<>", FilterOperator.NotEquals }, { "Contains", FilterOperator.Contains }, { "NotContains", FilterOperator.DoesNotContain },
            { "StartsWith", FilterOperator.StartsWith }, { "EndsWith", FilterOperator.EndsWith }
        };

        private readonly DataGridView dataGridViewRules = new DataGridView { Dock = DockStyle.Fill, Name = "dataGridViewRules", AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowHeadersVisible = false };
        private readonly DataGridViewComboBoxColumn columnColumn = new DataGridViewComboBoxColumn { Name = "Column", HeaderText = FmString.Name, FlatStyle = FlatStyle.Flat };
        private readonly DataGridViewComboBoxColumn columnOperator = new DataGridViewComboBoxColumn { Name = "Operator", HeaderText = FmString.Type, FlatStyle = FlatStyle.Flat };
        private readonly DataGridViewTextBoxColumn columnValue = new DataGridViewTextBoxColumn { Name = "Value", HeaderText = FmString.Filter };
        private readonly ToolStrip toolStripFilter = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Name = "toolStripFilter" };
        private readonly ToolStripButton toolStripButtonSave = new ToolStripButton(FmString.SaveFilter);
        private readonly ToolStripButton toolStripButtonOpen = new ToolStripButton(FmString.OpenFilter);
        private List<ColumnChoice> _columnChoices = new List<ColumnChoice>();

        public Dictionary<string, List<string>> TypeOperators { get; set; }

        public string FilterIdentifier { get; set; }

        public string FilterVersion { get; set; }

        public Action<FilterRuleList> ApplyFilterCallback { get; set; }

        public Action<FilterRuleList> ClearFilterCallback { get; set; }

        public Func<FilterRuleList, bool> ValidateFilterCallback { get; set; }

        public bool DisplayFilterFileOptions
        {
            get { return toolStripButtonSave.Visible; }
            set { toolStripButtonSave.Visible = toolStripButtonOpen.Visible = value; }
        }

        public List<ColumnChoice> ColumnChoices
        {
            get { return _columnChoices; }
            set
            {
                // A null list becomes empty, and the column combo then offers exactly the header
                // texts of the choices.
                _columnChoices = value ?? new List<ColumnChoice>();
                columnColumn.Items.Clear();
                columnColumn.Items.AddRange(_columnChoices.Select(c => c.HeaderText).Cast<object>().ToArray());
            }
        }

        /// <summary>The rules shown, read from and written to the rule grid.</summary>
        public FilterRuleList FilterRules
        {
            get
            {
                var rules = new FilterRuleList();
                foreach (DataGridViewRow row in dataGridViewRules.Rows)
                {
                    // A row becomes a rule only when it is not the new-row line, its header
                    // matches a choice (the first with that header) and its operator text is in
                    // Operators. Other rows are skipped silently, and a missing value becomes an
                    // empty string.
                    var column = _columnChoices.FirstOrDefault(c => c.HeaderText == row.Cells[0].Value as string);
                    FilterOperator op;
                    if (row.IsNewRow || column == null || !Operators.TryGetValue(row.Cells[1].Value as string ?? string.Empty, out op))
                        continue;
                    rules.Add(new FilterRule { PropertyName = column.PropertyName, Operator = op, Value = row.Cells[2].Value as string ?? string.Empty });
                }
                return rules;
            }
            set
            {
                dataGridViewRules.Rows.Clear();
                foreach (FilterRule rule in value ?? new FilterRuleList())
                {
                    // Rules whose property is not among the current column choices are dropped, so
                    // ColumnChoices must be set before rules are shown.
                    var column = _columnChoices.FirstOrDefault(c => c.PropertyName == rule.PropertyName);
                    if (column != null)
                        dataGridViewRules.Rows.Add(column.HeaderText, Operators.First(o => o.Value == rule.Operator).Key, rule.Value);
                }
            }
        }

        public UserFilterControl()
        {
            dataGridViewRules.Columns.AddRange(columnColumn, columnOperator, columnValue);
            // A combo cell whose value is no longer among its column's items, for example after
            // ColumnChoices changes, raises DataError. Turning off ThrowException stops that from
            // surfacing as an exception.
            dataGridViewRules.DataError += (sender, e) => e.ThrowException = false;
            var toolStripButtonApply = new ToolStripButton(FmString.Filter);
            var toolStripButtonClear = new ToolStripButton(FmString.ClearFilter);
            toolStripButtonApply.Click += (sender, e) => ApplyFilter();
            toolStripButtonClear.Click += (sender, e) => ClearFilter();
            toolStripButtonSave.Click += (sender, e) => AskFile(new SaveFileDialog(), SaveFile);
            toolStripButtonOpen.Click += (sender, e) => AskFile(new OpenFileDialog(), OpenFile);
            toolStripFilter.Items.AddRange(new ToolStripItem[] { toolStripButtonApply, toolStripButtonClear, toolStripButtonSave, toolStripButtonOpen });
            Controls.Add(dataGridViewRules);
            Controls.Add(toolStripFilter);
            Size = new Size(400, 120);
            // The save and open buttons stay hidden until a caller turns them on.
            DisplayFilterFileOptions = false;
        }

        /// <summary>Starts over: no rules, no columns and no operators.</summary>
        public void Initialize()
        {
            dataGridViewRules.Rows.Clear();
            // The dictionary is emptied in place, so a caller holding the same instance sees it
            // cleared, and no column passes GetColumnChoiceListFromDataGridView until it is filled
            // again.
            TypeOperators = TypeOperators ?? new Dictionary<string, List<string>>();
            TypeOperators.Clear();
            ColumnChoices = null;
        }

        /// <summary>Offers every operator of the types given in TypeOperators.</summary>
        public void SetOperatorChoices()
        {
            columnOperator.Items.Clear();
            // The operators of all types are offered together, each once, whichever column a row
            // names.
            columnOperator.Items.AddRange((TypeOperators ?? new Dictionary<string, List<string>>()).Values.SelectMany(o => o).Distinct().Cast<object>().ToArray());
        }

        /// <summary>
        /// The grid's visible columns bound to a property of the item type whose type has operators.
        /// </summary>
        public List<ColumnChoice> GetColumnChoiceListFromDataGridView(DataGridView dataGridView, Type itemType)
        {
            var choices = new List<ColumnChoice>();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // DataPropertyName is looked up by reflection on the item type, so unbound columns
                // and columns bound to a missing property are left out. Types match by full name,
                // such as "System.String", and a null TypeOperators admits every type.
                var property = string.IsNullOrEmpty(column.DataPropertyName) ? null : itemType.GetProperty(column.DataPropertyName);
                if (column.Visible && property != null && (TypeOperators == null || TypeOperators.ContainsKey(property.PropertyType.FullName)))
                    choices.Add(new ColumnChoice { PropertyName = property.Name, HeaderText = column.HeaderText, TypeName = property.PropertyType.FullName });
            }
            return choices;
        }

        private void ApplyFilter()
        {
            var rules = FilterRules;
            // A rejection by ValidateFilterCallback stops here and leaves the grid unchanged. With
            // no apply callback set, nothing happens.
            if (ValidateFilterCallback != null && !ValidateFilterCallback(rules))
                return;
            ApplyFilterCallback?.Invoke(rules);
        }

        public void ClearFilter()
        {
            // The rules are read before the rows are cleared, so ClearFilterCallback receives the
            // rules that were shown.
            var rules = FilterRules;
            dataGridViewRules.Rows.Clear();
            ClearFilterCallback?.Invoke(rules);
        }

        private static string FilterFilePath(string fileName)
        {
            // A name alone, such as "mine.xml", is placed in the filter folder, while a rooted
            // path is used as given.
            return Path.IsPathRooted(fileName) ? fileName : Files.PathCombine(Folders.FmSnapinFilterFileFolder, fileName);
        }

        private void AskFile(FileDialog dialog, Action<string> action)
        {
            dialog.InitialDirectory = Folders.FmSnapinFilterFileFolder;
            dialog.Filter = "XML (*.xml)|*.xml";
            // The action runs only when the user confirms with OK.
            if (dialog.ShowDialog(this) == DialogResult.OK)
                action(dialog.FileName);
        }

        /// <summary>Keeps the rules shown in the file (a name alone: in the filter folder).</summary>
        public void SaveFile(string fileName)
        {
            try
            {
                Directory.CreateDirectory(Folders.FmSnapinFilterFileFolder);
                // An existing file is overwritten. A failure is only traced, so the caller is not
                // told.
                using (var writer = File.CreateText(FilterFilePath(fileName)))
                {
                    new XmlSerializer(typeof(FilterFile)).Serialize(writer, new FilterFile { FilterIdentifier = FilterIdentifier, FilterVersion = FilterVersion, FilterRules = FilterRules });
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Shows the rules of the file when it was made for this filter; a missing file or one of
        /// another filter leaves the rules as they are.
        /// </summary>
        public void OpenFile(string fileName)
        {
            try
            {
                if (!File.Exists(FilterFilePath(fileName)))
                    return;
                FilterFile file;
                using (var reader = File.OpenText(FilterFilePath(fileName)))
                {
                    file = (FilterFile)new XmlSerializer(typeof(FilterFile)).Deserialize(reader);
                }
                // Identifier and version must both match exactly. A file with no rules clears the
                // grid, because the setter treats null as no rules.
                if (file.FilterIdentifier == FilterIdentifier && file.FilterVersion == FilterVersion)
                    FilterRules = file.FilterRules;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        public void DeleteFile(string fileName)
        {
            try
            {
                // File.Delete does nothing for a missing file, and any other failure is traced.
                File.Delete(FilterFilePath(fileName));
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
