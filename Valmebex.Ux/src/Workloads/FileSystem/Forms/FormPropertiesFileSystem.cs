/*
 * Builds the file-system workload's properties dialog by registering settings pages with the
 * inherited form, each paired with a list entry whose Tag matches the key given to AddPage.
 * OemVisibility and OemIsConnectedToFcmServer are read only in the load handler, so they must be
 * set before the form loads; they decide which optional pages appear. Once every page is
 * registered, SetInitialPage and then OnFormPropertiesLoad are called. An exception while building
 * is traced and swallowed, so the dialog keeps only the pages added before the failure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Dp.Client.OemLayerBase;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Exchange.Forms;
using static Dp.Client.DpCommon;

namespace Valmebex.Ux.Workloads.FileSystem.Forms
{
    public partial class FormPropertiesFileSystem : FormProperties
    {
        /// <summary>
        /// Compared against TSM in the load handler; any other value, together with a server
        /// connection, adds the policy management page.
        /// </summary>
        public OemVisibility OemVisibility { get; set; }

        /// <summary>
        /// When false, the password page is added; when true, the policy management page is added
        /// instead unless visibility is TSM.
        /// </summary>
        public bool OemIsConnectedToFcmServer { get; set; }

        public FormPropertiesFileSystem()
        {
            InitializeComponent();
            // Records the file-system workload on the inherited WorkloadType property.
            WorkloadType = WorkloadType.FileSystem;
        }

        private void FormPropertiesFileSystem_Load(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Clearing first means the list holds only the entries added below.
                listView1.Items.Clear();
                var userPropertiesTsmInfo = new UserPropertiesTsmInfo(this);
                AddPage("TSMCONNECTIONINFO", userPropertiesTsmInfo);
                // The Tag string is the same key passed to AddPage and GetImageIndex, which ties
                // each list entry to its page and icon.
                listView1.Items.Add(new ListViewItem { Tag = "TSMCONNECTIONINFO", Text = FmString.ServerInformation, ImageIndex = GetImageIndex("TSMCONNECTIONINFO") });

                if (!OemIsConnectedToFcmServer)
                {
                    var userPropertiesTsmPassword = new UserPropertiesTsmPswd(this);
                    AddPage("TSMPWD", userPropertiesTsmPassword);
                    listView1.Items.Add(new ListViewItem { Tag = "TSMPWD", Text = FmString.ServerPassword, ImageIndex = GetImageIndex("TSMPWD") });
                }

                // Example: TSM visibility with a connection shows neither the password nor the
                // policy management page, while any other visibility without a connection shows
                // only the password page.
                if (OemVisibility != OemVisibility.TSM && OemIsConnectedToFcmServer)
                {
                    AddPage("POLICYMGMT", new UserPropertiesPolicyMgmt(this));
                    listView1.Items.Add(new ListViewItem { Tag = "POLICYMGMT", Text = FmString.PolicyManagement, ImageIndex = GetImageIndex("POLICYMGMT") });
                }

                // Without a host control, the binding page gets an empty component list rather
                // than null.
                var componentsList = WorkloadHostControl != null ? WorkloadHostControl.UserFileSystemBackupControl.GetComponentList() : new List<string>();
                var userPropertiesPolicyBinding = new UserPropertiesPolicyBinding(this, componentsList);
                AddPage("POLICYBINDING", userPropertiesPolicyBinding);
                listView1.Items.Add(new ListViewItem { Tag = "POLICYBINDING", Text = FmString.VssPolicyBinding, ImageIndex = GetImageIndex("POLICYBINDING") });

                var userPorpertiesManagedCapacity = new UserPropertiesManagedCapacity(this);
                AddPage("MANAGEDCAPACITY", userPorpertiesManagedCapacity);
                listView1.Items.Add(new ListViewItem { Tag = "MANAGEDCAPACITY", Text = FmString.ManagedCapacity, ImageIndex = GetImageIndex("MANAGEDCAPACITY") });

                var userPropertiesDiagnostics = new UserPropertiesDiagnostics(this);
                AddPage("DIAGNOSTICS", userPropertiesDiagnostics);
                listView1.Items.Add(new ListViewItem { Tag = "DIAGNOSTICS", Text = FmString.Diagnostics, ImageIndex = GetImageIndex("DIAGNOSTICS") });

                var userPropertiesGeneral = new UserPropertiesFileSystemPrePostCmd(this);
                AddPage("FILESYSTEMGENERAL", userPropertiesGeneral);
                listView1.Items.Add(new ListViewItem { Tag = "FILESYSTEMGENERAL", Text = FmString.PrePostSnapshotCmd, ImageIndex = GetImageIndex("FILESYSTEMGENERAL") });

                var userPropertiesLogging = new UserPropertiesFileSystemLogging(this);
                AddPage("FILESYSTEMLOGGING", userPropertiesLogging);
                listView1.Items.Add(new ListViewItem { Tag = "FILESYSTEMLOGGING", Text = FmString.Logging, ImageIndex = GetImageIndex("FILESYSTEMLOGGING") });

                var userPropertiesRegional = new UserPropertiesRegional(this);
                AddPage("FILESYSTEMREGIONAL", userPropertiesRegional);
                listView1.Items.Add(new ListViewItem { Tag = "FILESYSTEMREGIONAL", Text = FmString.Regional, ImageIndex = GetImageIndex("FILESYSTEMREGIONAL") });

                var userPropertiesFileSystemVssBackup = new UserPropertiesFileSystemVssBackup(this);
                AddPage("FILESYSTEMVSSBACKUP", userPropertiesFileSystemVssBackup);
                listView1.Items.Add(new ListViewItem { Tag = "FILESYSTEMVSSBACKUP", Text = FmString.VSSOptions, ImageIndex = GetImageIndex("FILESYSTEMVSSBACKUP") });

                var userPropertiesLicensing = new UserPropertiesCapacityLicensing(this);
                AddPage("CAPACITYLICENSING", userPropertiesLicensing);
                listView1.Items.Add(new ListViewItem { Tag = "CAPACITYLICENSING", Text = FmString.CapacityLicensing, ImageIndex = GetImageIndex("CAPACITYLICENSING") });

                // Called only after every page is registered, so the starting page is chosen from
                // the full set.
                SetInitialPage();

                OnFormPropertiesLoad();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so pages added so far stay, while SetInitialPage
                // and OnFormPropertiesLoad are skipped.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Reached on both the success and failure paths, since the catch does not rethrow.
            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
