/*
 * Builds a dialog from resources and binds its only grid to the computers from a new
 * ComputerManager each time the form loads. InitializeComponent must run first, because it creates
 * the grid and buttons and attaches the Load and OK click handlers. The list field is never
 * replaced, only cleared and refilled, so every load binds the grid to the same list object.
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
    /// Dialog listing all managed computers. OK and Cancel close it through their DialogResult
    /// values, and Escape acts as Cancel.
    /// </summary>
    public class FormComputersGridView : Form
    {
        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGridView1;
        private Button buttonOK;
        private Button buttonCancel;

        private SortableBindingList<IComputer> list = new SortableBindingList<IComputer>();

        public FormComputersGridView()
        {
            InitializeComponent();           
        }


        #region Events
        

        /// <summary>
        /// Clears first, so loading again does not duplicate computers, then binds the grid to the
        /// filled list.
        /// </summary>
        private void FormComputers_Load(object sender, EventArgs e)
        {
            list.Clear();
            IComputerManager cm = new ComputerManager();
            foreach (IComputer computer in cm.Computers)
            {
                list.Add(computer);
            }
            // The list is assigned only after it is filled. On a later load, this assignment binds
            // the grid to the list again after it has been refilled.
            dataGridView1.DataSource = list;
        }



        /// <summary>
        /// Only records UI usage. The dialog closes through DialogResult.OK.
        /// </summary>
        void buttonOK_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
        }


        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // Designer code may leave components null, so it is disposed only when it exists and
            // disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormComputersGridView));
            this.dataGridView1 = new DataGridView();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormComputersGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.dataGridView1);
            this.Name = "FormComputersGridView";
            this.Load += new EventHandler(this.FormComputers_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
