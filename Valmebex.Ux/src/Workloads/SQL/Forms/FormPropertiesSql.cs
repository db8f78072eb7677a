/*
 * Fills the SQL properties sheet with its pages when the form loads. Each page is registered with
 * AddPage under a key and is listed in listView1 by an item whose Tag carries the same key. Which
 * optional pages appear depends on OemVisibility, OemIsConnectedToFcmServer,
 * OemDpVmwLicenseInstalled and SPIU, and the General page also reads Internaldataforgeneralpage,
 * so callers must set these properties before the form loads. Once every page is added,
 * SetInitialPage picks the starting page and the base load runs. An exception is traced and stops
 * any remaining pages from being added.
 */
namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using System;
    using System.Windows.Forms;
    using Parts.Forms;
    using Resources.Messages;
    using Common.Forms;
    using Valmebex.Diagnostics.Tracing;
    using Dp.Client;
    using System.Collections.Generic;
    /// <summary>
    /// With visibility TSM and no FCM connection, the sheet shows Server Password, General and
    /// Performance, plus TSMVM if licensed, and hides Policy Management, VSS Options and Capacity
    /// Licensing. With visibility FCM and a connection, those first pages are hidden and the latter
    /// three are shown.
    /// </summary>
    public class FormPropertiesSql : FormProperties
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Parsed with Convert.ToBoolean when the General page is built. Null gives false, and
        /// "True" or "false" parse in any letter case. Any other text throws FormatException, which
        /// the load's catch traces, so the pages after it are never added.
        /// </summary>
        public string Internaldataforgeneralpage { get; set; }

        /// <summary>
        /// Only the values FCM and TSM are tested. Any other value passes both the not-FCM and the
        /// not-TSM tests.
        /// </summary>
        public OemLayerBase.OemVisibility OemVisibility { get; set; }

        /// <summary>
        /// When true, Policy Management is shown and Server Password, General, Performance and
        /// TSMVM are hidden. VSS Options is also shown, even under TSM visibility.
        /// </summary>
        public bool OemIsConnectedToFcmServer { get; set; }

        /// <summary>
        /// Read only for the TSMVM page, and only when that page's FCM tests also pass.
        /// </summary>
        public bool OemDpVmwLicenseInstalled { get; set; }
  
        /// <summary>
        /// Compared by enum order, so SQL2012 and any later member add both AlwaysOn pages.
        /// </summary>
        public SqlServerManagerBase.SqlProductInUse SPIU { get; set; }

        /// <summary>
        /// Marks the sheet as the SQL workload. The pages are built on load, not here.
        /// </summary>
        public FormPropertiesSql()
        {
            this.InitializeComponent();

            this.WorkloadType = DpCommon.WorkloadType.SQL;
        }

        /// <summary>
        /// Items are listed in the order of the AddPage calls here.
        /// </summary>
        protected override void OnFormPropertiesLoad()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Cleared first so that a repeated load does not list pages twice.
                this.listView1.Items.Clear();
                this.AddPage("TSMCONNECTIONINFO", new UserPropertiesTsmInfo(this));
                // The Tag repeats the AddPage key, and GetImageIndex is looked up with that key,
                // which ties the item to its page and its icon.
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.ServerInformation,
                    Tag = "TSMCONNECTIONINFO",
                    ImageIndex = this.GetImageIndex("TSMCONNECTIONINFO"),
                    ToolTipText = FmString.ServerInformation
                });

                // Needs any OEM visibility other than FCM and no FCM connection. The General,
                // Performance and VM pages repeat this test.
                if (this.OemVisibility != OemLayerBase.OemVisibility.FCM && !this.OemIsConnectedToFcmServer)
                {
                    this.AddPage("TSMPWD", new UserPropertiesTsmPswd(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.ServerPassword,
                        Tag = "TSMPWD",
                        ImageIndex = this.GetImageIndex("TSMPWD"),
                        ToolTipText = FmString.ServerPassword
                    });
                }

                // Shown only while connected to the FCM server, and never when visibility is
                // TSM.
                if (this.OemVisibility != OemLayerBase.OemVisibility.TSM && this.OemIsConnectedToFcmServer)
                {
                    this.AddPage("POLICYMGMT", new UserPropertiesPolicyMgmt(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.PolicyManagement,
                        Tag = "POLICYMGMT",
                        ImageIndex = this.GetImageIndex("POLICYMGMT"),
                        ToolTipText = FmString.PolicyManagement
                    });
                }
  
                // The binding page gets the database names from the host's backup control, or an
                // empty list when the form has no host control.
                this.AddPage("POLICYBINDING", new UserPropertiesPolicyBinding(this, WorkloadHostControl == null ? new List<string>() : this.WorkloadHostControl.UserSqlBackupControl.GetDatabaseList()));
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.VssPolicyBinding,
                    Tag = "POLICYBINDING",
                    ImageIndex = this.GetImageIndex("POLICYBINDING"),
                    ToolTipText = FmString.VssPolicyBinding
                });

                this.AddPage("MANAGEDCAPACITY", new UserPropertiesManagedCapacity(this));
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.ManagedCapacity,
                    Tag = "MANAGEDCAPACITY",
                    ImageIndex = this.GetImageIndex("MANAGEDCAPACITY"),
                    ToolTipText = FmString.ManagedCapacity
                });

                this.AddPage("DIAGNOSTICS", new UserPropertiesDiagnostics(this));
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.Diagnostics,
                    Tag = "DIAGNOSTICS",
                    ImageIndex = this.GetImageIndex("DIAGNOSTICS"),
                    ToolTipText = FmString.Diagnostics
                });

                ////////////////////////////////////
                //
                // Loginuser settings
                //
                ////////////////////////////////////

                this.AddPage("SQLLOGIN", new UserSqlloginSettings(this));
                // The login page reads and writes its settings for this sheet's InstanceName.
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.SqlLogin,
                    Tag = "SQLLOGIN",
                    ImageIndex = this.GetImageIndex("SQLLOGIN"),
                    ToolTipText = FmString.SqlLogin
                });

                ////////////////////////////////////
                //
                // SQL General settings
                //
                ////////////////////////////////////

                if (this.OemVisibility != OemLayerBase.OemVisibility.FCM && !this.OemIsConnectedToFcmServer)
                {
                    // See Internaldataforgeneralpage for which strings convert and which throw.
                    this.AddPage("SQLGENERAL", new UserPropertiesSqlGeneral(this, System.Convert.ToBoolean(this.Internaldataforgeneralpage)));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.General,
                        Tag = "SQLGENERAL",
                        ImageIndex = this.GetImageIndex("SQLGENERAL"),
                        ToolTipText = FmString.General
                    });
                }

                ////////////////////////////////////
                //
                // SQL Logging settings
                //
                ////////////////////////////////////

                this.AddPage("SQLLOGGING", new UserPropertiesSqlLogging(this));
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.Logging,
                    Tag = "SQLLOGGING",
                    ImageIndex = this.GetImageIndex("SQLLOGGING"),
                    ToolTipText = FmString.Logging
                });

                ////////////////////////////////////
                //
                // SQL Regional settings
                //
                ////////////////////////////////////

                this.AddPage("SQLREGIONAL", new Exchange.Forms.UserPropertiesRegional(this));
                // The regional page is the one from the Exchange forms, reused here.
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.Regional,
                    Tag = "SQLREGIONAL",
                    ImageIndex = this.GetImageIndex("SQLREGIONAL"),
                    ToolTipText = FmString.Regional
                });

                ////////////////////////////////////
                //
                // SQL VSS backup settings
                //
                ////////////////////////////////////
                if (this.OemVisibility != OemLayerBase.OemVisibility.TSM || this.OemIsConnectedToFcmServer)
                {
                    // Hidden only when visibility is TSM and there is no FCM
                    // connection. This is the opposite of the Policy Management test.
                    this.AddPage("SQLVSSBACKUP", new UserPropertiesSqlVssBackup(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.VSSOptions,
                        Tag = "SQLVSSBACKUP",
                        ImageIndex = this.GetImageIndex("SQLBACKUP"),
                        ToolTipText = FmString.VSSOptions
                    });
                }

                ////////////////////////////////////
                //
                // Custom settings
                //
                ////////////////////////////////////

                this.AddPage("SQLCUSTOMIZE", new UserPropertiesCustomize(this));
                this.listView1.Items.Add(new ListViewItem
                {
                    Text = FmString.CustomSettings,
                    Tag = "SQLCUSTOMIZE",
                    ImageIndex = this.GetImageIndex("SQLCUSTOMIZE"),
                    ToolTipText = FmString.CustomSettings
                });

                ////////////////////////////////////
                //
                // Performance Options settings
                //
                ////////////////////////////////////
                if (this.OemVisibility != OemLayerBase.OemVisibility.FCM && !this.OemIsConnectedToFcmServer)
                {
                    // Uses the same test as the Server Password and General pages.
                    this.AddPage("SQLPERFORMANCE", new UserPropertiesSqlPerformance(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.PerformanceCategory,
                        Tag = "SQLPERFORMANCE",
                        ImageIndex = this.GetImageIndex("SQLPERFORMANCE"),
                        ToolTipText = FmString.PerformanceCategory
                    });
                }

                // Requires SQL2012 or any later value in the enum.
                if (this.SPIU >= SqlServerManagerBase.SqlProductInUse.SQL2012)
                {
                    ////////////////////////////////////
                    //
                    // Database Availability Groups Scheme
                    //
                    ////////////////////////////////////

                    this.AddPage("ALWAYSON", new UserPropertiesAlwaysOn(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.AlwaysOnNode,
                        Tag = "ALWAYSON",
                        ImageIndex = this.GetImageIndex("ALWAYSON"),
                        ToolTipText = FmString.AlwaysOnNode
                    });
                }

                // Uses the same test as the AlwaysOn page above, so the two pages always appear
                // together, with AlwaysOn first.
                if (this.SPIU >= SqlServerManagerBase.SqlProductInUse.SQL2012)
                {
                    ////////////////////////////////////
                    //
                    // Database Availability Scheme Preferences
                    //
                    ////////////////////////////////////

                    this.AddPage("ALWAYSONPREFERENCES", new UserPropertiesAlwaysOnPreferences(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.AlwaysOnPreferences,
                        Tag = "ALWAYSONPREFERENCES",
                        ImageIndex = this.GetImageIndex("ALWAYSONPREFERENCES"),
                        ToolTipText = FmString.AlwaysOnPreferences
                    });
                }

                // Needs the license flag on top of the not-FCM, not-connected test used by General
                // and Performance.
                if (this.OemDpVmwLicenseInstalled && this.OemVisibility != OemLayerBase.OemVisibility.FCM && !this.OemIsConnectedToFcmServer)
                {
                    ////////////////////////////////////
                    //
                    // tsmvm options settings
                    //
                    ////////////////////////////////////
                    this.AddPage("TSMVM", new UserPropertiesTsmVm(this));
                    this.listView1.Items.Add(new ListViewItem
                    {
                        Text = FmString.TSMVM,
                        Tag = "TSMVM",
                        ImageIndex = this.GetImageIndex("TSMVM"),
                        ToolTipText = FmString.TSMVM
                    });
                }

                // Shown whenever visibility is not TSM, whatever the FCM connection.
                if (this.OemVisibility != OemLayerBase.OemVisibility.TSM)
                {
                    ////////////////////////////////////
                    //
                    // Capacity Licensing settings
                    this.AddPage("CAPACITYLICENSING", new UserPropertiesCapacityLicensing(this));
                    this.listView1.Items.Add(new ListViewItem
                        {
                            Text = FmString.CapacityLicensing,
                            Tag = "CAPACITYLICENSING",
                            ImageIndex = this.GetImageIndex("CAPACITYLICENSING")
                        });
                }

                // Called only after every page is added, so the initial page can be any of them.
                // An exception earlier skips both this call and the base load.
                this.SetInitialPage();
                base.OnFormPropertiesLoad();
            }
            catch (Exception ex)
            {
                // The exception is only traced, and the method returns normally with whatever
                // pages were added before it.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Reached on both the normal path and the failed path.
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// <see cref="Dispose(bool)"/>
        /// </summary>
        /// <param name="disposing"><see cref="Dispose(bool)"/></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormPropertiesSql
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(584, 490);
            this.Name = "FormPropertiesSql";
            this.StatusLabel = "";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
