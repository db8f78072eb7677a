/*
 * Builds the Exchange properties dialog when the form loads. The Load handler clears the list
 * view, then for each page that the flags allow it registers the page with AddPage under a key and
 * adds a list item whose Tag and image come from that same key. Which pages appear depends on the
 * four public properties and on the installed Exchange version, so callers must set the properties
 * before the form loads. Once the list is built, the handler selects the initial page and runs the
 * base load step. Any exception is traced and not rethrown, so the dialog can open with only some
 * of its pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Dp.Client.DpCommon;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Workloads.Common.Forms;

namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    public partial class FormPropertiesExchange : FormProperties
    {
        /// <summary>
        /// Compared only against FCM and TSM. FCM hides the password and TSMVM pages, and TSM hides
        /// the policy management and capacity licensing pages.
        /// </summary>
        public Dp.Client.OemLayerBase.OemVisibility OemVisibility { get; set; }

        /// <summary>
        /// Chooses between the password page (false) and the policy management page (true). When
        /// true it also hides the TSMVM page.
        /// </summary>
        public bool OemIsConnectedToFcmServer { get; set; }

        /// <summary>
        /// When true, every page in an IsExchangeMRIsConfig == false block is skipped. Example:
        /// true, FCM visibility, no licence and Exchange2010 leave five items: Diagnostics,
        /// General, Logging, Regional and Capacity licensing.
        /// </summary>
        public bool IsExchangeMRIsConfig { get; set; }

        /// <summary>
        /// Used only as one of the three conditions for the TSMVM page.
        /// </summary>
        public bool OemDpVmwLicenseInstalled { get; set; }

        /// <summary>
        /// InitializeComponent attaches the Load handler, and WorkloadType is set here before that
        /// handler can run.
        /// </summary>
        public FormPropertiesExchange()
        {
            InitializeComponent();
            this.WorkloadType = WorkloadType.Exchange;
        }

        /// <summary>
        /// The properties above are read only here, so changing them after the form has loaded does
        /// not change the page list.
        /// </summary>
        private void FormPropertiesExchange_Load(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Only the visible items are cleared here. Pages already registered through
                // AddPage are not removed by this call.
                listView1.Items.Clear();

                if (this.IsExchangeMRIsConfig == false)
                {
                    // The same key string ties together the registered page, the item's Tag and
                    // its image index. If one of the three uses a different key, the item no
                    // longer matches its page or its icon.
                    AddPage("TSMCONNECTIONINFO", new UserPropertiesTsmInfo(this));

                    var item = new ListViewItem()
                    {
                        Tag = "TSMCONNECTIONINFO",
                        Text = FmString.ServerInformation,
                        ImageIndex = GetImageIndex("TSMCONNECTIONINFO"),
                    };
                    this.listView1.Items.Add(item);
                }

                // The password and policy management pages depend on opposite values of
                // OemIsConnectedToFcmServer, so at most one of them is shown. The password page is
                // dropped when visibility is FCM. Policy management is dropped when visibility
                // is TSM.
                if ((this.IsExchangeMRIsConfig == false) && (OemVisibility != Dp.Client.OemLayerBase.OemVisibility.FCM) && !OemIsConnectedToFcmServer)                
                {
                    AddPage("TSMPWD", new UserPropertiesTsmPswd(this));

                    var item = new ListViewItem()
                    {
                        Tag = "TSMPWD",
                        Text = FmString.ServerPassword,
                        ImageIndex = GetImageIndex("TSMPWD"),

                    };
                    this.listView1.Items.Add(item);
                }

                // Example: with TSM visibility and a server connection, the password page fails on
                // the connection and this page fails on TSM, so neither appears.
                if ((this.IsExchangeMRIsConfig == false) && (OemVisibility != Dp.Client.OemLayerBase.OemVisibility.TSM) && OemIsConnectedToFcmServer)
                {
                    AddPage("POLICYMGMT", new UserPropertiesPolicyMgmt(this));

                    var item = new ListViewItem()
                    {
                        Tag = "POLICYMGMT",
                        Text = FmString.PolicyManagement,
                        ImageIndex = GetImageIndex("POLICYMGMT"),

                    };
                    this.listView1.Items.Add(item);
                }

                if (this.IsExchangeMRIsConfig == false)
                {
                    // If WorkloadHostControl is null, an empty list is used, so the binding page
                    // is still built but has no databases.
                    var dblist = WorkloadHostControl != null ? WorkloadHostControl.UserExchangeBackupControl.GetDatabaseList() : new List<string>();
                    AddPage("POLICYBINDING", new UserPropertiesPolicyBinding(this, dblist));

                    var item = new ListViewItem()
                    {
                        Tag = "POLICYBINDING",
                        Text = FmString.VssPolicyBinding,
                        ImageIndex = GetImageIndex("POLICYBINDING"),

                    };
                    this.listView1.Items.Add(item);
                }

                if (this.IsExchangeMRIsConfig == false)
                {
                    AddPage("MANAGEDCAPACITY", new UserPropertiesManagedCapacity(this));

                    var item = new ListViewItem()
                    {
                        Tag = "MANAGEDCAPACITY",
                        Text = FmString.ManagedCapacity,
                        ImageIndex = GetImageIndex("MANAGEDCAPACITY"),

                    };
                    this.listView1.Items.Add(item);
                }

                // This page is added for every combination of flags. The braces below only limit
                // the scope of item.
                AddPage("DIAGNOSTICS", new UserPropertiesDiagnostics(this));
                {
                    var item = new ListViewItem()
                    {
                        Tag = "DIAGNOSTICS",
                        Text = FmString.Diagnostics,
                        ImageIndex = GetImageIndex("DIAGNOSTICS"),

                    };
                    this.listView1.Items.Add(item);
                }

                // General, Logging and Regional are also added without conditions, in that order,
                // after Diagnostics.
                AddPage("EXCHANGEGENERAL", new UserPropertiesExchangeGeneral(this));
                {
                    var item = new ListViewItem()
                    {
                        Tag = "EXCHANGEGENERAL",
                        Text = FmString.General,
                        ImageIndex = GetImageIndex("EXCHANGEGENERAL"),

                    };
                    this.listView1.Items.Add(item);
                }

                AddPage("EXCHANGELOGGING", new UserPropertiesExchangeLogging(this));
                {
                    var item = new ListViewItem()
                    {
                        Tag = "EXCHANGELOGGING",
                        Text = FmString.Logging,
                        ImageIndex = GetImageIndex("EXCHANGELOGGING"),

                    };
                    this.listView1.Items.Add(item);
                }

                AddPage("EXCHANGEREGIONAL", new UserPropertiesRegional(this));
                {
                    var item = new ListViewItem()
                    {
                        Tag = "EXCHANGEREGIONAL",
                        Text = FmString.Regional,
                        ImageIndex = GetImageIndex("EXCHANGEREGIONAL"),

                    };
                    this.listView1.Items.Add(item);
                }

                if (this.IsExchangeMRIsConfig == false)
                {
                    // Skipped in IsExchangeMRIsConfig mode, like the other optional pages above.
                    AddPage("EXCHANGEVSSBACKUP", new UserPropertiesExchangeVssBackup(this));
                    {
                        var item = new ListViewItem()
                        {
                            Tag = "EXCHANGEVSSBACKUP",
                            Text = FmString.VSSOptions,
                            ImageIndex = GetImageIndex("EXCHANGEVSSBACKUP"),

                        };
                        this.listView1.Items.Add(item);
                    }
                }

                if (this.IsExchangeMRIsConfig == false)
                {
                    AddPage("EXCHANGECUSTOMIZE", new UserPropertiesCustomize(this));

                    var item = new ListViewItem()
                    {
                        Tag = "EXCHANGECUSTOMIZE",
                        Text = FmString.CustomSettings,
                        ImageIndex = GetImageIndex("EXCHANGECUSTOMIZE"),

                    };
                    this.listView1.Items.Add(item);
                }

                // Not tied to IsExchangeMRIsConfig. It needs the licence, visibility other than
                // FCM, and no connection to the server.
                if (this.OemDpVmwLicenseInstalled && this.OemVisibility != Dp.Client.OemLayerBase.OemVisibility.FCM && !OemIsConnectedToFcmServer)
                {
                    // This is the only item that sets ToolTipText, and it repeats the item's
                    // label.
                    AddPage("TSMVM", new UserPropertiesExchangeTsmVm(this));
                    {
                        var item = new ListViewItem()
                        {
                            Tag = "TSMVM",
                            Text = FmString.TSMVM,
                            ImageIndex = GetImageIndex("TSMVM"),
                            ToolTipText = FmString.TSMVM
                        };
                        this.listView1.Items.Add(item);
                    }
                }

                // The Exchange version is read on every load. Only versions from Exchange2007 up to, but
                // not including, Exchange2010 get the MAPI diagnosis page.
                var fe = new Dp.Client.ExchangeManager();
                // A new ExchangeManager is created on every load to read the version. The range
                // test relies on the ExchangeLevel values being ordered by release.
                var dbv = fe.ExchangeInstances.ExchangeVersion;
                if (dbv >= Dp.Client.ExchangeManagerBase.ExchangeLevel.Exchange2007 &&
                    dbv < Dp.Client.ExchangeManagerBase.ExchangeLevel.Exchange2010)
                {
                    AddPage("MAPIDIAGNOSIS", new UserPropertiesExchangeMapiDiagnosis(this));

                    var item = new ListViewItem()
                    {
                        Tag = "MAPIDIAGNOSIS",
                        Text = FmString.MapiDiagnosis,
                        ImageIndex = GetImageIndex("MAPIDIAGNOSIS"),

                    };
                    this.listView1.Items.Add(item);
                }

                  {
                      // FCM still shows this page; only TSM removes it. It also appears in
                      // IsExchangeMRIsConfig mode.
                      if (this.OemVisibility != Dp.Client.OemLayerBase.OemVisibility.TSM)
                      {
                          // Being last, this page appears at the end of the list whenever
                          // visibility is not TSM.
                          AddPage("CAPACITYLICENSING",
                              new UserPropertiesCapacityLicensing(this));

                          var item = new ListViewItem()
                          {
                              Tag = "CAPACITYLICENSING",
                              Text = FmString.CapacityLicensing,
                              ImageIndex = GetImageIndex("CAPACITYLICENSING"),

                          };
                          this.listView1.Items.Add(item);
                      }
                  }

                // Runs only after every item has been added, so the initial page is chosen from
                // the complete list. The base load step then follows.
                SetInitialPage();
                base.OnFormPropertiesLoad();
            }
            catch (Exception ex)
            {
                // The exception is only traced. SetInitialPage and the base load step are skipped,
                // and the items added before the failure stay in the list.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // Runs on both the normal path and the exception path, so it always pairs with the
            // TraceEnter call at the start.
            Tm.TraceReturn(Valmebex.Diagnostics.Tracing.Tm.TraceFm);
        }
    }
}
