/*
 * Loads six options from the given options object into a combo box, a numeric box or a text box
 * each, and on OK copies the edited values back into that same object; Cancel leaves the object
 * untouched. The constructor loads the values once, matching or clamping each to what its control
 * accepts. Only the OK click handler writes them back. With a null options object the controls
 * start empty and OK changes nothing.
 */
namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using System;
    using System.Windows.Forms;
    using Capability.Contracts.Sql;

    /// <summary>
    /// Edits the SQL backup options the protect tab keeps per user: method, destination, low
    /// database change, buffers, buffer size and mount wait. OK writes them into the options given.
    /// </summary>
    public class SqlBackupOptionDialog : Form
    {
        /// <summary>
        /// The object is edited in place. It may be null, which makes both loading and saving
        /// no-ops.
        /// </summary>
        private readonly ISqlBackupOptionsInfo _optionInfo;
        private ComboBox comboBoxBackupMethod = new ComboBox();
        private ComboBox comboBoxBackupDestination = new ComboBox();
        private NumericUpDown numericUpDownDbChange = new NumericUpDown();
        private NumericUpDown numericUpDownBuffers = new NumericUpDown();
        private NumericUpDown numericUpDownBufferSize = new NumericUpDown();
        private TextBox textBoxMountWaitForData = new TextBox();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public string RemoteServer { get; set; }
        public string ExchangeServer { get; set; }

        public SqlBackupOptionDialog(ISqlBackupOptionsInfo optionInfo)
        {
            _optionInfo = optionInfo;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 200);
            Text = Name = "SqlBackupOptionDialog";

            comboBoxBackupMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            // IndexOf matches these texts to the option strings case-insensitively, and the same
            // texts are what OK writes back.
            comboBoxBackupMethod.Items.AddRange(new object[] { "Legacy", "VSS" });
            comboBoxBackupDestination.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxBackupDestination.Items.AddRange(new object[] { "TSM", "Local", "Both" });
            numericUpDownDbChange.Maximum = 100;
            // The NumericUpDown Value setter throws outside Minimum..Maximum, and Minimum defaults
            // to 0. These maximums, together with the clamping below, let any stored value be
            // shown.
            numericUpDownBuffers.Maximum = int.MaxValue;
            numericUpDownBufferSize.Maximum = int.MaxValue;
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            // Labels and controls are paired by index, one row per pair, 26 pixels apart. For
            // example, row 2 (DbChange) places its label at y 62 and its control at y 60. The last
            // row ends at y 160, above the buttons at 166.
            string[] labels = { "BackupMethod", "BackupDestination", "DbChange", "Buffers", "BufferSize", "MountWaitForData" };
            Control[] controls = { comboBoxBackupMethod, comboBoxBackupDestination, numericUpDownDbChange, numericUpDownBuffers, numericUpDownBufferSize, textBoxMountWaitForData };
            for (int i = 0; i < controls.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.SetBounds(12, 10 + i * 26, 140, 22);
                controls[i].SetBounds(160, 8 + i * 26, 185, 22);
                Controls.Add(label);
                Controls.Add(controls[i]);
            }
            buttonOK.SetBounds(189, 166, 75, 25);
            buttonCancel.SetBounds(270, 166, 75, 25);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);

            if (optionInfo != null)
            {
                // A null or unmatched value gives -1, which leaves the combo box with no selection
                // instead of failing.
                comboBoxBackupMethod.SelectedIndex = IndexOf(comboBoxBackupMethod, optionInfo.BackupMethod);
                comboBoxBackupDestination.SelectedIndex = IndexOf(comboBoxBackupDestination, optionInfo.BackupDestination);
                // The value is clamped into the 0..100 range so the Value setter cannot throw: 150
                // shows as 100 and -5 shows as 0.
                numericUpDownDbChange.Value = Math.Min(Math.Max(optionInfo.DbChange, 0), 100);
                numericUpDownBuffers.Value = Math.Max(optionInfo.Buffers, 0);
                numericUpDownBufferSize.Value = Math.Max(optionInfo.BufferSize, 0);
                textBoxMountWaitForData.Text = optionInfo.MountWaitForData;
            }
        }

        private static int IndexOf(ComboBox comboBox, string value)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                // The cast holds because only strings are added to these items. A null value
                // equals no item, so the result is -1.
                if (string.Equals((string)comboBox.Items[i], value, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // With no options object there is nothing to write. The button's DialogResult still
            // closes the dialog with OK.
            if (_optionInfo == null)
            {
                return;
            }
            // A combo box left without a selection keeps the option's previous value instead of
            // writing null.
            if (comboBoxBackupMethod.SelectedItem != null)
            {
                _optionInfo.BackupMethod = (string)comboBoxBackupMethod.SelectedItem;
            }
            if (comboBoxBackupDestination.SelectedItem != null)
            {
                _optionInfo.BackupDestination = (string)comboBoxBackupDestination.SelectedItem;
            }
            // These casts cannot overflow, because no Maximum exceeds int.MaxValue and every
            // Minimum is 0.
            _optionInfo.DbChange = (int)numericUpDownDbChange.Value;
            _optionInfo.Buffers = (int)numericUpDownBuffers.Value;
            _optionInfo.BufferSize = (int)numericUpDownBufferSize.Value;
            _optionInfo.MountWaitForData = textBoxMountWaitForData.Text;
        }
    }
}
