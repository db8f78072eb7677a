/*
 * Shows a modal list of the computers returned by ComputerManager, preselects the one named in
 * SelectedComputer, and on OK writes the chosen name back to SelectedComputer. The caller sets
 * SelectedComputer before showing the form and reads it after an OK result; matching is
 * case-insensitive, but the value written back is the upper-cased list text.
 */
namespace Valmebex.Forms
{
    using System;
    using System.Windows.Forms;
    using Valmebex.Diagnostics.Tracing;
	using Valmebex.Manager.Computer;
	using Valmebex.Model;
	using Valmebex.Resources.Messages;

    /// <summary>
    /// Dialog to allow user to choose/search for a specific computer in the domain.
    /// </summary>
    public class FormComputers : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ListView listViewComputers;

        /// <summary>
        /// The selecficc computer;
        /// </summary>
        public string SelectedComputer { get; set; }

        /// <summary>
        /// Initialize the object.
        /// </summary>
        public FormComputers()
        {
            this.InitializeComponent();
            // Starts empty so the Load handler's ToLower call has a string to work on and the form
            // can be shown with nothing preselected.
            this.SelectedComputer = string.Empty;
        }

        /// <summary>
        /// Initialize the form
        /// </summary>
        private void FormComputers_Load(object sender, EventArgs e)
        {
            // Set up the ListView
            this.listViewComputers.View = System.Windows.Forms.View.Details;

            // Two 200-pixel columns are added in details view.
            ColumnHeader column1 = new ColumnHeader();
            {
                column1.Text = FmString.Name;
                column1.Width = 200;
            }
            this.listViewComputers.Columns.Add(column1);

            ColumnHeader column2 = new ColumnHeader();
            {
                column2.Text = FmString.Role;
                column2.Width = 200;
            }
            this.listViewComputers.Columns.Add(column2);
            // Add the computers
            this.listViewComputers.Items.Clear();

            IComputerManager computerMgr = new ComputerManager();
            foreach (IComputer computer in computerMgr.Computers)
            {
                ListViewItem item = new ListViewItem();
                // Names are shown upper-cased, which is also the form OK returns them in.
                item.Text = computer.Name.ToUpper();
                this.listViewComputers.Items.Add(item);
            }

            // Select the active computer.
            int i = 0;
            // The loop leaves i at the matching index, or at Count when nothing matches; for
            // example, with items SRV1 and SRV2 and SelectedComputer "srv2", i stops at 1 and that
            // row is selected, while "srv3" leaves i at 2 and nothing is selected.
            for (; i < this.listViewComputers.Items.Count; i++)
            {
                string name = this.listViewComputers.Items[i].Text;
                if (this.SelectedComputer.ToLower().Equals(name.ToLower()))
                {
                    break;
                }
            }
            if (i < this.listViewComputers.Items.Count)
            {
                this.listViewComputers.Items[i].Selected = true;
            }
            // Gives the list focus so arrow keys and Enter for the accept button work at once.
            this.listViewComputers.Select();
        }

        /// <summary>
        /// Save the selected computer.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();

            if (this.listViewComputers.SelectedItems.Count > 0)
            {
                this.SelectedComputer = this.listViewComputers.SelectedItems[0].Text;
            }
            else
            {
                // The OK button's DialogResult would close the form; resetting it to None when
                // nothing is selected keeps the dialog open and SelectedComputer unchanged.
                this.DialogResult = DialogResult.None;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormComputers));
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.listViewComputers = new System.Windows.Forms.ListView();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";

            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);

            resources.ApplyResources(this.listViewComputers, "listViewComputers");
            this.listViewComputers.FullRowSelect = true;
            this.listViewComputers.HideSelection = false;
            this.listViewComputers.MultiSelect = false;
            this.listViewComputers.Name = "listViewComputers";
            this.listViewComputers.UseCompatibleStateImageBehavior = false;

            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.listViewComputers);
            this.Controls.Add(this.panel1);
            this.Name = "FormComputers";
            this.Load += new System.EventHandler(this.FormComputers_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
 }
}
