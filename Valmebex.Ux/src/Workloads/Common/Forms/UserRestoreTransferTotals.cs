/*
 * Shows bytes transferred, LAN-free bytes and network transfer rate for a restore task, bound to a
 * WorkloadTaskStatus. The constructor picks the status, using a placeholder when the task or its
 * details are null. It then reads OemLayer to set a flag and builds the labels. On Load, that flag
 * decides which rows are visible before the live status is bound. Two rate label pairs bind to the
 * same TransferRate property, and the Load logic leaves exactly one of them visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Tasks;
using Dp.Client;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    ///   Displays task transfer totals that are common across all workload types.
    /// </summary>
    public class UserRestoreTransferTotals : UserControl
    {
        /// <summary>
        ///   Our task instance.
        /// </summary>
        private WorkloadTask _myItem;

        /// <summary>
        ///   Our task status information.  Holds a placeholder if task failed to
        ///   initialize at the agent and had no totals available to report.
        /// </summary>
        private WorkloadTaskStatus      _myStatus;
        /// <summary>
        /// True only when OemLayer reports StandAloneVisible or WorkstationVisible and
        /// IsConnectedToFcmServer is also true; false in every other case.
        /// </summary>
        private bool                    _inStandAloneConfig;

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private IContainer components;

        private Label labelBytesTransferredValue;
        private Label labelBytesTransferred;
        private Label labelNetworkTransferRateValue;
        private Label labelNetworkTransferRate;
        private Label labelLanFreeBytesTransferredValue;
        private Label labelLanFreeBytesTransferred;
        private Label labelCategory;
        private BindingSource workloadTaskStatusBindingSource;
        /// <summary>
        /// An alternate rate pair, bound to the same TransferRate as the first pair and shown only
        /// in place of it.
        /// </summary>
        private Label labelNetworkTransferRateValue2;
        private Label labelNetworkTransferRate2;

        /// <summary>
        ///   Constructor.
        /// </summary>
        /// <param name="item">WorkloadTask that owns this list.</param>
        public UserRestoreTransferTotals(WorkloadTask item)
        {
            // A null task, or a task whose ProgressInformationDetails is null, gets a
            // placeholder.
            if ( null != item )
            {
                _myItem   = item;
                _myStatus = item.ProgressInformationDetails ?? new WorkloadTaskStatus();
            }
            else
            {
                //
                //   This can happen if task failed to setup on the agent and progress
                //   information was never available (Ex. invalid user credentials
                //   for this workload).  Create a placeholder instead.
                //
                _myStatus = new WorkloadTaskStatus();
            }

            // The settings are read once here, while the control is built; later changes in
            // OemLayer do not alter an existing control.
            OemLayer oem = new OemLayer();

            //  Check the visibility settings - stand alone or workstation
            //   configurations don't show LanFree information.
            if (oem.Visibility == OemLayer.OemVisibility.StandAloneVisible ||
                oem.Visibility == OemLayer.OemVisibility.WorkstationVisible)
            {
                // Both tests must pass; a matching visibility without the server connection leaves
                // the flag false, so the LAN-free rows stay visible.
                if (oem.IsConnectedToFcmServer)
                {
                    _inStandAloneConfig = true;
                }
            }

            InitializeComponent();
        }

        /// <summary>
        ///   Form load event.
        /// </summary>
        private void UserRestoreTransferTotals_Load(object sender, EventArgs e)
        {
            SetupConfigSpecificFields();

            //  Bind the data/status controls.
            workloadTaskStatusBindingSource.DataSource = _myStatus;
        }

        /// <summary>
        ///   Show or hide fields that depend on the configuration
        ///   we are running in.
        /// </summary>
        private void SetupConfigSpecificFields()
        {

            // When the flag is set, the LAN-free pair and the first rate pair are hidden and the
            // second rate pair is shown. Otherwise only the second rate pair is hidden.
            if (_inStandAloneConfig)
            {
                labelLanFreeBytesTransferred.Visible      = false;
                labelLanFreeBytesTransferredValue.Visible = false;
                labelNetworkTransferRate.Visible          = false;
                labelNetworkTransferRateValue.Visible     = false;

                labelNetworkTransferRate2.Visible         = true;
                labelNetworkTransferRateValue2.Visible    = true;
            }
            else
            {
                labelNetworkTransferRate2.Visible = false;
                labelNetworkTransferRateValue2.Visible = false;
            }
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Frees the binding source, which was created in this container.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Byte totals bind with "N0" and both rates with "N2", so a rate of 1536.5 shows as
        /// "1,536.50" under an en-US culture.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserRestoreTransferTotals));
            this.labelBytesTransferredValue = new Label();
            this.workloadTaskStatusBindingSource = new BindingSource(this.components);
            this.labelBytesTransferred = new Label();
            this.labelNetworkTransferRateValue = new Label();
            this.labelNetworkTransferRate = new Label();
            this.labelLanFreeBytesTransferredValue = new Label();
            this.labelLanFreeBytesTransferred = new Label();
            this.labelCategory = new Label();
            this.labelNetworkTransferRateValue2 = new Label();
            this.labelNetworkTransferRate2 = new Label();
            ((ISupportInitialize)(this.workloadTaskStatusBindingSource)).BeginInit();
            this.SuspendLayout();
            //
            // labelBytesTransferredValue
            //
            this.labelBytesTransferredValue.AutoEllipsis = true;
            this.labelBytesTransferredValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "TotalBytesTransferred", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelBytesTransferredValue, "labelBytesTransferredValue");
            this.labelBytesTransferredValue.Name = "labelBytesTransferredValue";
            //
            // workloadTaskStatusBindingSource
            //
            this.workloadTaskStatusBindingSource.DataSource = typeof(WorkloadTaskStatus);
            //
            // labelBytesTransferred
            //
            resources.ApplyResources(this.labelBytesTransferred, "labelBytesTransferred");
            this.labelBytesTransferred.Name = "labelBytesTransferred";
            //
            // labelNetworkTransferRateValue
            //
            this.labelNetworkTransferRateValue.AutoEllipsis = true;
            this.labelNetworkTransferRateValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "TransferRate", true, DataSourceUpdateMode.OnValidation, null, "N2"));
            resources.ApplyResources(this.labelNetworkTransferRateValue, "labelNetworkTransferRateValue");
            this.labelNetworkTransferRateValue.Name = "labelNetworkTransferRateValue";
            //
            // labelNetworkTransferRate
            //
            resources.ApplyResources(this.labelNetworkTransferRate, "labelNetworkTransferRate");
            this.labelNetworkTransferRate.Name = "labelNetworkTransferRate";
            //
            // labelLanFreeBytesTransferredValue
            //
            this.labelLanFreeBytesTransferredValue.AutoEllipsis = true;
            this.labelLanFreeBytesTransferredValue.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "TotalLFBytes", true, DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelLanFreeBytesTransferredValue, "labelLanFreeBytesTransferredValue");
            this.labelLanFreeBytesTransferredValue.Name = "labelLanFreeBytesTransferredValue";
            //
            // labelLanFreeBytesTransferred
            //
            resources.ApplyResources(this.labelLanFreeBytesTransferred, "labelLanFreeBytesTransferred");
            this.labelLanFreeBytesTransferred.Name = "labelLanFreeBytesTransferred";
            //
            // labelCategory
            //
            resources.ApplyResources(this.labelCategory, "labelCategory");
            this.labelCategory.Name = "labelCategory";
            //
            // labelNetworkTransferRateValue2
            //
            this.labelNetworkTransferRateValue2.AutoEllipsis = true;
            this.labelNetworkTransferRateValue2.DataBindings.Add(new Binding("Text", this.workloadTaskStatusBindingSource, "TransferRate", true, DataSourceUpdateMode.OnValidation, null, "N2"));
            resources.ApplyResources(this.labelNetworkTransferRateValue2, "labelNetworkTransferRateValue2");
            this.labelNetworkTransferRateValue2.Name = "labelNetworkTransferRateValue2";
            //
            // labelNetworkTransferRate2
            //
            resources.ApplyResources(this.labelNetworkTransferRate2, "labelNetworkTransferRate2");
            this.labelNetworkTransferRate2.Name = "labelNetworkTransferRate2";
            //
            // UserRestoreTransferTotals
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.labelNetworkTransferRateValue2);
            this.Controls.Add(this.labelNetworkTransferRate2);
            this.Controls.Add(this.labelCategory);
            this.Controls.Add(this.labelBytesTransferredValue);
            this.Controls.Add(this.labelBytesTransferred);
            this.Controls.Add(this.labelNetworkTransferRateValue);
            this.Controls.Add(this.labelNetworkTransferRate);
            this.Controls.Add(this.labelLanFreeBytesTransferredValue);
            this.Controls.Add(this.labelLanFreeBytesTransferred);
            this.Name = "UserRestoreTransferTotals";
            this.Load += new EventHandler(this.UserRestoreTransferTotals_Load);
            ((ISupportInitialize)(this.workloadTaskStatusBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
