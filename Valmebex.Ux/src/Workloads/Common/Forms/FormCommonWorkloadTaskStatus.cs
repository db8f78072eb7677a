using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Valmebex.Tasks;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    ///   Builds a shell dialog and displays common task status fields.
    /// </summary>
    public partial class FormCommonWorkloadTaskStatus : Form
    {
        /// <summary>
        ///   Our task instance.
        /// </summary>
        private WorkloadTask _myItem;

        /// <summary>
        ///  Top panel, always visible.
        /// </summary>
        private UserCommonWorkloadTaskStatusTop _top;

        /// <summary>
        ///  Bottom panel, visible only when the "More >>" button
        ///   is clicked.
        /// </summary>
        private UserCommonWorkloadTaskStatusBottom _bottom;

        /// <summary>
        /// Top panel height.
        /// </summary>
        private int _topHeight;

        /// <summary>
        /// Bottom panel height.
        /// </summary>
        private int _bottomHeight;

        /// <summary>
        /// Total dialog height when bottom panel is not visible.
        /// </summary>
        private int _hiddenHeight;

        /// <summary>
        /// Total dialog height when bottom panel is visible.
        /// </summary>
        private int _visibleHeight;

        /// <summary>
        /// Width of the dialog.
        /// </summary>
        private int _width;

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="item">A task (WorkloadTask) object.</param>
        public FormCommonWorkloadTaskStatus(WorkloadTask item)
        {
            // A null task leaves _myItem null, and the panels are then built with null.
            if ( null != item )
            {
                _myItem = item;
            }

            // Panels are built before InitializeComponent. This way their sizes are known and both
            // panels exist before the Load handler it hooks up can run.
            SetupPanels ();
            InitializeComponent();
        }

        /// <summary>
        ///   Builds our panels and calculates the heights.
        /// </summary>
        public void SetupPanels()
        {
            // The details button callback toggles the bottom panel, and the close button callback
            // closes this dialog.
            _top = new UserCommonWorkloadTaskStatusTop( 
                           _myItem,
                           new DetailsButtonAction( UpdateBottomPanelVisibility ),
                           new CloseButtonAction( CloseDialog ),
                           null );
            
            _topHeight   = _top.Height;
            // Heights add fixed pixel margins. With a 200-pixel top and a 150-pixel bottom, hidden
            // is 200 + 35 = 235 and visible is 200 + 150 + 45 = 395.
            _hiddenHeight = _topHeight + 25 + 10;

            _bottom = new UserCommonWorkloadTaskStatusBottom( _myItem );
            _bottomHeight = _bottom.Height;

            _visibleHeight = _topHeight + _bottomHeight + 25 + 20;

            // Sits one pixel below the top panel.
            _bottom.Location = new Point( 0, _topHeight + 1 );

            // Takes the wider panel plus 4. For example, widths 400 and 420 give 424, and the Load
            // handler adds 20 more for 444.
            _width = ( (_top.Width >= _bottom.Width) ? _top.Width : _bottom.Width ) + 4;
        }

        /// <summary>
        ///   Form load event.  Add the panels and resize.
        /// </summary>
        private void FormCommonWorkloadTaskStatus_Load(object sender, EventArgs e)
        {
            // Panels join the form only at load, after SetupPanels has sized them.
            this.Controls.Add( _top );
            this.Controls.Add( _bottom );

            this.Width  = _width + 20;
            this.Height = _hiddenHeight + 20;

            // The dialog opens collapsed. The details button later reveals the bottom panel
            // through UpdateBottomPanelVisibility.
            _bottom.Visible      = false;

            //  Use a fixed dialog border and remove the maximize button
            //  since very few people will use it anyway.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox     = false;
        }

        /// <summary>
        ///   Called when someone clicks on the "More >>" button.  This will
        ///   display the details panel of the dialog.
        /// </summary>
        /// <param name="visibility">
        ///   When true, the details panel is shown.  When false,
        ///   only the top panel is shown.
        /// </param>
        public void UpdateBottomPanelVisibility(bool visibility)
        {
            // Does nothing if the bottom panel has not been created.
            if (null != _bottom)
            {
                this.Height = visibility ? _visibleHeight : _hiddenHeight;
                _bottom.Visible = visibility;
            }
        }

        /// <summary>
        ///   Called when someone clicks on the Cancel button.  Close
        ///   the dialog.
        /// </summary>
        public void CloseDialog()
        {
            this.Close();
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormCommonWorkloadTaskStatus));
            this.SuspendLayout();
            //
            // FormCommonWorkloadTaskStatus
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCommonWorkloadTaskStatus";
            this.Load += new EventHandler(this.FormCommonWorkloadTaskStatus_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
