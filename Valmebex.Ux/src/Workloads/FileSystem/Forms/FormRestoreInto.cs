using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.FileSystem.Forms {
    /// <summary>
    /// Asks where a file system restore goes: one of the node's file system components, or a
    /// location typed in. A typed location joins the components the dialog hands back. The node
    /// it restores on is given, and the components are those given for it.
    /// </summary>
    public class FormRestoreInto : Form {
        private readonly List<string> _components;
        private ComboBox comboBoxRestoreInto = new ComboBox();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public FormRestoreInto(List<string> components, Guid nodeInstanceId) {
            _components = new List<string>(components ?? new List<string>());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 80);
            Text = Name = "FormRestoreInto";

            comboBoxRestoreInto.DropDownStyle = ComboBoxStyle.DropDown;
            comboBoxRestoreInto.Items.AddRange(_components.ToArray());
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            comboBoxRestoreInto.SetBounds(12, 12, 336, 22);
            buttonOK.SetBounds(192, 46, 75, 25);
            buttonCancel.SetBounds(273, 46, 75, 25);
            Controls.AddRange(new Control[] { comboBoxRestoreInto, buttonOK, buttonCancel });
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            string location = getRestoreIntoLocation();
            if (!string.IsNullOrEmpty(location) && !_components.Contains(location)) {
                _components.Add(location);
            }
        }

        public string getRestoreIntoLocation() {
            return comboBoxRestoreInto.Text.Trim();
        }

        /// <summary>
        /// Adds to the list each of the dialog's components it lacks.
        /// </summary>
        public void getFSComponents(List<string> components) {
            foreach (string component in _components) {
                if (!components.Contains(component)) {
                    components.Add(component);
                }
            }
        }
    }
}
