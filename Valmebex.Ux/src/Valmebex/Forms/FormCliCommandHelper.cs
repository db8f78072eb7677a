/*
 * Builds a window whose layout, sizes and texts come from the form's resources through
 * ComponentResourceManager, then fills the commands grid when the form loads. InitializeComponent
 * creates the controls and attaches the Load handler, so the constructor has to call it before the
 * form is shown. On load, a new ComputerManager supplies the computers, which are copied into a
 * SortableBindingList that becomes the grid's DataSource. The parameters grid and the bottom panel
 * get no data here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Manager.Computer;
using Valmebex.Model;

namespace Valmebex.Forms
{
    /// <summary>
    /// Two grids in a split view above a panel. On load the upper grid lists every managed
    /// computer.
    /// </summary>
    public class FormCliCommandHelper : Form
    {
        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGridViewCommands;
        private DataGridView dataGridViewParameters;
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;

        private SortableBindingList<IComputer> list = new SortableBindingList<IComputer>();
        private SortableBindingList<IComputer> list2 = new SortableBindingList<IComputer>();

        public FormCliCommandHelper()
        {
            InitializeComponent();           
        }


        #region Events

        
        /// <summary>
        /// Clears the list first, so loading the form again does not show each computer twice. The
        /// grid is bound only after the list is filled.
        /// </summary>
        private void FormCliCommandHelper_Load(object sender, EventArgs e)
        {
            list.Clear();
            // A new manager is created on every load, and its Computers are copied one by one, so
            // the grid is bound to the binding list rather than to the manager's collection.
            IComputerManager cm = new ComputerManager();
            foreach (IComputer computer in cm.Computers)
            {
                list.Add(computer);
            }
            dataGridViewCommands.DataSource = list;
        }


        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
        }
  
        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // Designer code may leave components null, so it is checked before it is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCliCommandHelper));
            this.dataGridViewCommands = new DataGridView();
            this.dataGridViewParameters = new DataGridView();
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panel1 = new Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCommands)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewCommands
            // 
            this.dataGridViewCommands.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewCommands, "dataGridViewCommands");
            this.dataGridViewCommands.Name = "dataGridViewCommands";
            // 
            // dataGridViewParameters
            // 
            this.dataGridViewParameters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewParameters, "dataGridViewParameters");
            this.dataGridViewParameters.Name = "dataGridViewParameters";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dataGridViewCommands);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridViewParameters);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // FormCliCommandHelper
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FormCliCommandHelper";
            this.Load += new EventHandler(this.FormCliCommandHelper_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCommands)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
