using System;
using System.Windows.Forms;
using System.Drawing;

using Valmebex.Model;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class FormWorkloadTaskStatusDetails : Form
    {
        #region Private Members

        /// <summary>
        /// Always overwritten by the constructor before InitializeDisplay runs, so this default
        /// never decides which section is built.
        /// </summary>
        private string _taskStatusDetailsType = "Protect";
        private DataWorkLoadType _taskStatusDetailsWorkloadType;
        private int _taskStatusDetailsDialogHeight;

        /// <summary>
        /// The common section is always created. Only one of _tsdp and _tsdr is created, and the
        /// other stays null.
        /// </summary>
        private FormWorkloadTaskStatusDetailsCommon _tsdc;
        private FormWorkloadTaskStatusDetailsProtect _tsdp;
        private FormWorkloadTaskStatusDetailsRecover _tsdr;
        
        #endregion


        #region Constructors
 
        /// <summary>
        /// Only the exact, case-sensitive value "Protect" selects the backup section. Any other
        /// value, including null, selects the restore section.
        /// </summary>
        public FormWorkloadTaskStatusDetails(string tsdType, DataWorkLoadType tsdWorkloadType)
        {
            _taskStatusDetailsType = tsdType;
            _taskStatusDetailsWorkloadType = tsdWorkloadType;

            // Must run before InitializeDisplay, which reads the designer Height as the base
            // dialog height.
            InitializeComponent();

            InitializeDisplay();
        }

        #endregion


        #region Form Functions

        private void InitializeDisplay()
        {
            // Set Dialog Height (They can toggle between closed and opened based on this base height
            _taskStatusDetailsDialogHeight = this.Height;

            // Create common section
            _tsdc = new FormWorkloadTaskStatusDetailsCommon();
            this.Controls.Add(_tsdc);

            if ("Protect" == _taskStatusDetailsType)
            {
                // Create protect section
                _tsdp = new FormWorkloadTaskStatusDetailsProtect();
                _tsdp.Location = new Point(0, this.Height); // Offset below window
                _tsdp.Visible = false;
                this.Controls.Add(_tsdp);
            }
            else
            {
                // Create recover section
                _tsdr = new FormWorkloadTaskStatusDetailsRecover();
                _tsdr.Location = new Point(0, this.Height); // Offset below window
                _tsdr.Visible = false;
                this.Controls.Add(_tsdr);
            }

            // Restore the original window size
            this.Height = _taskStatusDetailsDialogHeight;
        }


        /// <summary>
        /// Uses the same test as InitializeDisplay, so it only toggles the section that was
        /// created.
        /// </summary>
        private void buttonDetails_Click(object sender, EventArgs e)
        {
            // Toggle the details area and re-adjust the window size
            if ("Protect" == _taskStatusDetailsType)
                _tsdp.Visible = !_tsdp.Visible;
            else
                _tsdr.Visible = !_tsdr.Visible;

            // Grow to fit the visible section, otherwise restore the original height
            Control section = ("Protect" == _taskStatusDetailsType) ? (Control)_tsdp : _tsdr;
            if (section.Visible)
                this.ClientSize = new Size(this.ClientSize.Width, section.Bottom);
            else
                this.Height = _taskStatusDetailsDialogHeight;
        }

        private void NlsAdjustments()
        {
            int XBUTTON_SPACER = 6;
            int tmpX;

            // Place close button to the left of the detail button
            tmpX = buttonDetails.Location.X - buttonClose.Size.Width - XBUTTON_SPACER;
            buttonClose.Location = new Point(tmpX, buttonClose.Location.Y);
        }
        
        #endregion

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormWorkloadTaskStatusDetails_Load(object sender, EventArgs e)
        {
            NlsAdjustments();
        }
    }
}
