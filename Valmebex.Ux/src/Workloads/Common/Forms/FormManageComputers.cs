/*
 * Shows the computer tree in an editable grid, one row per computer with its group, account,
 * password and description, and writes the grid back as the tree file when OK is pressed. The
 * constructor fills the grid from TvNodeUtils.LoadNodes. buttonOk_Click checks the rows, rebuilds
 * the root nodes in row order, hands any typed password to SavePassword and serializes the nodes.
 * The load loop and the validation handler both add entries to the Account column's choices, so a
 * combo cell can hold an account that is not one of the built-in choices.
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
using Valmebex.Security;
using Valmebex.Ux.Workloads.Common.Objects;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Edits the console's tree, ManageComputers.XML: one line per computer, on the dashboard (no
    /// group) or in a group, with the account used to reach it. A password typed for an account is
    /// kept protected beside the file, where the tree's credentials are read from. OK saves.
    /// </summary>
    public class FormManageComputers : Form
    {
        private const string ColumnGroup = "Group", ColumnComputer = "Computer", ColumnAccount = "Account", ColumnPassword = "Password", ColumnDescription = "Description";

        private readonly DataGridView dataGridViewComputers = new DataGridView { Dock = DockStyle.Fill, Name = "dataGridViewComputers", AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public FormManageComputers()
        {
            Text = FmString.ManageComputers;
            dataGridViewComputers.Columns.Add(ColumnGroup, FmString.Group);
            dataGridViewComputers.Columns.Add(ColumnComputer, FmString.Computer);
            var account = new DataGridViewComboBoxColumn { Name = ColumnAccount, HeaderText = FmString.Account, FlatStyle = FlatStyle.Flat };
            account.Items.AddRange(Constants.CurrentUser, Constants.Prompt);
            dataGridViewComputers.Columns.Add(account);
            dataGridViewComputers.Columns.Add(ColumnPassword, FmString.Password);
            dataGridViewComputers.Columns.Add(ColumnDescription, FmString.Description);
            // DropDown style lets an account be typed as well as picked. In the password column
            // the editing box hides what is typed, and CellFormatting masks the stored value when
            // the cell is not being edited.
            dataGridViewComputers.EditingControlShowing += (sender, e) =>
            {
                var combo = e.Control as ComboBox;
                if (combo != null)
                    combo.DropDownStyle = ComboBoxStyle.DropDown;
                var text = e.Control as TextBox;
                if (text != null)
                    text.UseSystemPasswordChar = dataGridViewComputers.CurrentCell.OwningColumn.Name == ColumnPassword;
            };
            // A typed account is added to the column's choices so that the cell can hold it.
            dataGridViewComputers.CellValidating += (sender, e) =>
            {
                // A blank entry is not added, so an empty account cell is later saved as the
                // current user.
                if (dataGridViewComputers.Columns[e.ColumnIndex].Name == ColumnAccount && !string.IsNullOrWhiteSpace(e.FormattedValue as string)
                    && !account.Items.Contains(e.FormattedValue))
                    account.Items.Add(e.FormattedValue);
            };
            dataGridViewComputers.CellFormatting += (sender, e) =>
            {
                // Each character becomes one asterisk, so "abc" displays as "***", while the cell
                // value keeps the real text that buttonOk_Click reads.
                if (dataGridViewComputers.Columns[e.ColumnIndex].Name == ColumnPassword && e.Value != null)
                    e.Value = new string('*', ((string)e.Value).Length);
            };

            var buttonOk = new Button { Text = "OK", Name = "buttonOk" };
            var buttonCancel = new Button { Text = FmString.Cancel, DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            buttonOk.Click += buttonOk_Click;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOk });
            Controls.Add(dataGridViewComputers);
            Controls.Add(buttons);
            CancelButton = buttonCancel;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(700, 400);

            // A stored account is added to the choices before its row, because a combo cell whose
            // value is not among its items raises a data error. The password cell starts empty, so
            // only a newly typed password is saved.
            foreach (TvRootNode node in new TvNodeUtils().LoadNodes())
            {
                foreach (TvComputerNode computer in node.TvComputerNodes)
                {
                    if (!string.IsNullOrEmpty(computer.ComputerAccount) && !account.Items.Contains(computer.ComputerAccount))
                        account.Items.Add(computer.ComputerAccount);
                    // A dashboard root shows an empty group cell, and a missing account shows as
                    // the current user.
                    dataGridViewComputers.Rows.Add(TvNodeUtils.Dashboard.Equals(node.GroupType) ? string.Empty : node.GroupName,
                                                   computer.ComputerName, computer.ComputerAccount ?? Constants.CurrentUser, null, computer.ComputerDescription);
                }
            }
        }

        /// <summary>
        /// A null or non-text value reads as empty and spaces are trimmed, so "  srv1 " and "srv1"
        /// compare equal below.
        /// </summary>
        private static string Cell(DataGridViewRow row, string column)
        {
            return ((row.Cells[column].Value as string) ?? string.Empty).Trim();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Rows with neither computer nor group are ignored. A row with only a group is kept so
            // that the next check rejects it.
            var rows = dataGridViewComputers.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow
                           && (Cell(r, ColumnComputer).Length > 0 || Cell(r, ColumnGroup).Length > 0)).ToList();
            if (rows.Any(r => Cell(r, ColumnComputer).Length == 0))
            {
                MessageBox.Show(this, FmString.EnsureEachComputerHasName, Text);
                return;
            }
            // Group and computer are joined by a newline and compared ignoring case, so ("Lab",
            // "srv1") clashes with ("lab", "SRV1"), but "\nsrv1" on the dashboard does not clash
            // with "Lab\nsrv1". OK sets no DialogResult, so returning keeps the form open.
            if (rows.GroupBy(r => Cell(r, ColumnGroup) + "\n" + Cell(r, ColumnComputer), StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1))
            {
                MessageBox.Show(this, FmString.ComputerOnlyAllowedOnce, Text);
                return;
            }

            // Each dashboard computer is a root of its own; a group holds its computers.
            var nodes = new List<TvRootNode>();
            foreach (DataGridViewRow row in rows)
            {
                string group = Cell(row, ColumnGroup);
                // Dashboard rows never reuse a node, and group rows reuse a Group root of the same
                // name, ignoring case. For example, rows (empty, A), (G, B), (g, C) give root 0,
                // Dashboard A, and root 1, Group G, which holds B at Sequence 0 and C at Sequence
                // 1.
                TvRootNode node = group.Length == 0 ? null
                    : nodes.FirstOrDefault(n => n.GroupType == "Group" && n.GroupName.Equals(group, StringComparison.OrdinalIgnoreCase));
                if (node == null)
                {
                    node = new TvRootNode
                    {
                        Sequence = nodes.Count, GroupName = group.Length == 0 ? Cell(row, ColumnComputer) : group,
                        GroupType = group.Length == 0 ? TvNodeUtils.Dashboard : "Group", TvComputerNodes = new List<TvComputerNode>()
                    };
                    nodes.Add(node);
                }
                // The raw account goes to SavePassword, which ignores a blank one, while the node
                // stores the current user in its place.
                string account = Cell(row, ColumnAccount);
                node.TvComputerNodes.Add(new TvComputerNode
                {
                    Sequence = node.TvComputerNodes.Count, GroupName = node.GroupName, ComputerName = Cell(row, ColumnComputer),
                    ComputerAccount = account.Length == 0 ? Constants.CurrentUser : account, ComputerDescription = Cell(row, ColumnDescription)
                });
                if (Cell(row, ColumnPassword).Length > 0)
                    SavePassword(account, Cell(row, ColumnPassword));
            }

            try
            {
                Directory.CreateDirectory(Folders.FmSnapinFolder);
                // File.CreateText replaces any existing tree file, and the list is written under
                // the root element ManageComputers.
                using (var writer = File.CreateText(TvNodeUtils.ManageComputersFile))
                {
                    new XmlSerializer(typeof(List<TvRootNode>), new XmlRootAttribute("ManageComputers")).Serialize(writer, nodes);
                }
                // Only a successful write sets OK, which closes the dialog. A failure is traced
                // and shown, and the form stays open.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                MessageBox.Show(this, ex.Message, Text);
            }
        }

        /// <summary>
        /// Keeps the account's password protected in the snap-in folder, where
        /// ComputerManager.GetCredentialFromXml reads it; the console's own choices take none.
        /// </summary>
        public static void SavePassword(string account, string password)
        {
            // The comparisons ignore case.
            if (string.IsNullOrWhiteSpace(account) || account.Equals(Constants.CurrentUser, StringComparison.OrdinalIgnoreCase)
                || account.Equals(Constants.Prompt, StringComparison.OrdinalIgnoreCase))
                return;
            Directory.CreateDirectory(Folders.FmSnapinFolder);
            // Backslashes become dashes, so "DOMAIN\admin" is kept in cred-DOMAIN-admin.bin, and a
            // later password for the same account replaces the earlier one.
            string filePath = Files.PathCombine(Folders.FmSnapinFolder, string.Format("cred-{0}.bin", account.Replace("\\", "-")));
            File.WriteAllText(filePath, new DataProtection().Protect(password));
        }
    }
}
