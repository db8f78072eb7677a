/*
 * Represents one data workload, the IDataWorkload held in Tag, as a node in the management
 * console. When the node expands, it fills the workload's selectable items according to the
 * workload type. Action pane clicks either open dialogs or become Updated events that carry a
 * Target/Action pair or a display-activity flag. Properties first reads OEM visibility from the
 * owning computer object, and for SQL Server also the product in use. If the stored string does
 * not parse, it refreshes the computer before opening the dialog for that workload type. A task
 * manager observer calls back into Updater, which enables Properties only when it is passed zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.ManagementConsole;
using Valmebex.Ux.Wizards;
using System.Windows.Forms;
using System.Collections.Concurrent;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.BaseClasses;
using System.ComponentModel;
using Valmebex.Model;
using Valmebex.Ux.Views;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Common;

using Tm = Valmebex.Diagnostics.Tracing.Tm;

namespace Valmebex.Ux
{
    /// <summary>
    /// Registers this node type with the console under a fixed GUID.
    /// </summary>
    [NodeTypeAttribute("{811ABB91-9818-47fd-8883-5DAAFB612C8E}", Description = "Data Workload")]
    public class DataWorkloadScopeNode : FmScopeNode
    {
        #region constructors & fields
        /// <summary>
        /// Starts true in the constructor and is flipped by HideActivity/ShowActivity. It decides
        /// which of those two toggles UpdateActionPaneItems adds.
        /// </summary>
        private bool _displayActivity;
        /// <summary>
        /// Set from outside this class. When non-empty, UpdateActionPaneItems adds a ConfigIssue
        /// action, and that action passes this list to the issue form.
        /// </summary>
        private List<Dp.Common.IssueInfo> _configIssueList;
        /// <summary>
        /// Subscribed to the pending-or-in-progress task list in the constructor and unsubscribed
        /// in the finalizer.
        /// </summary>
        private TaskManagerObserver _taskManagerObserver;
        /// <summary>
        /// Multicast backing store for Updated. It is changed only under the lock in the event
        /// accessors, and the raisers read it once into a local.
        /// </summary>
        private UpdateDelegate _updateDelegate;

        public bool DisplayActivity { get => _displayActivity; set => _displayActivity = value; }
        public List<Dp.Common.IssueInfo> ConfigIssueList { get => _configIssueList; set => _configIssueList = value; }

        /// <summary>
        /// Asks the scope node manager for the computer node that owns this workload node. Each
        /// properties form receives it.
        /// </summary>
        public FmScopeNode MyComputerScopeNode
        {
            get
            {
                var node = this as FmScopeNode;
                return node != null ? Parts.Root.ScopeNodeManager.GetComputerScopeNode(this) : null;
            }
            
        }

        

        /// <summary>
        /// At first the pane holds only Properties. The activity toggle and the issue item appear
        /// only after UpdateActionPaneItems runs, for example after the first activity toggle.
        /// </summary>
        public DataWorkloadScopeNode()
            : base(true)
        {

            //set default parameter
            DisplayName = Resources.Messages.FmString.DataWorkload;
            DisplayActivity = true;
            UpdateActionPaneItemsWithGeneralItems();

            // create a FormView, which will be used on the result pane.
            FormViewDescription formView = new FormViewDescription();
            formView.DisplayName = Resources.Messages.FmString.DataWorkloads;
            formView.ViewType = typeof(SelectableItemsFormView);
            formView.ControlType = typeof(WorkloadHostControl);

            // The single form view replaces any inherited descriptions and becomes the default at
            // index 0.
            ViewDescriptions.Clear();
            ViewDescriptions.Add(formView);
            ViewDescriptions.DefaultIndex = 0;
            // Updater is assigned before subscribing, so the callback is in place before any
            // notification from the task manager can arrive.
            _taskManagerObserver = new TaskManagerObserver()
            {
                Updater = Updater
            };
            _taskManagerObserver.Subscribe(Valmebex.Tasks.WorkloadTaskManager.PendingOrInProgressTasks);

            // Only Refresh is enabled as a standard verb, and it reaches OnRefresh.
            EnabledStandardVerbs = StandardVerbs.Refresh;
        }

        ~DataWorkloadScopeNode()
        {
            _taskManagerObserver.Unsubscribe();
        }

        #endregion constructors & fields

        #region protected functions

        /// <summary>
        /// Tag must be an IDataWorkload, otherwise the cast throws. Only Exchange and SQL Server
        /// workloads get items here. Other types, such as FileSystem, keep whatever they had. The
        /// status is completed either way.
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            Tm.TrackUx();
            base.OnExpand(status); // required
            var dataWorkload = (IDataWorkload)Tag;
            switch (dataWorkload.Type)
            {
                case DataWorkLoadType.ExchangeServer:
                    ProcessExchange(dataWorkload);
                    break;
                case DataWorkLoadType.SqlServer:
                    ProcessSqlServerLaunch(dataWorkload);
                    break;
            }
            status.Complete(Resources.Messages.FmString.ProcessingComplete, true);
        }

        /// <summary>
        /// The string in action.Tag selects the branch, and unknown tags do nothing beyond the base
        /// call. The method is async so that Properties can await computer refreshes. Everything
        /// after an await runs once the refresh completes.
        /// </summary>
        protected override async void OnSyncAction(SyncAction action, SyncStatus status)
        {
            Tm.TrackUx((string)action.Tag);
            base.OnSyncAction(action, status);
            var myDataWorkLoadu = (IDataWorkload)Tag;
            switch (((string)action.Tag))
            {
                // This action is only on the pane when ConfigIssueList is non-empty, so the form
                // gets a populated list here.
                case "ConfigIssue":
                    var newForm = new IssueResolverForm();
                    newForm.DisplayType = Dp.Common.IssueDisplayType.List;
                    var form = newForm;
                    form.RefreshData(ConfigIssueList);
                    ShowDialogBox(form);
                    break;
                // Both tags just flip the flag. Listeners get the new flag first, then the pane is
                // rebuilt so the toggle label matches, then an IMR event carries the clicked tag.
                // Example: clicking HideActivity while the flag is true sets it to false, and the
                // pane now offers ShowActivity.
                case ("HideActivity"):
                case ("ShowActivity"):
                    DisplayActivity = !DisplayActivity;
                    RaiseOnUpdate(DisplayActivity);
                    UpdateActionPaneItems();
                    RaiseOnUpdate("IMR", (string)action.Tag);
                    break;
                // These tags are passed unchanged to the IMR target. None of them are added by the
                // pane builders in this class.
                case ("OpenSource"):
                case ("CloseSource"):
                case ("RestoreExchange"):
                case ("RestorePST"):
                case ("CloseDestination"):
                case ("OpenEDBFile"):
                    RaiseOnUpdate("IMR", (string)action.Tag);
                    break;
                case ("Properties"):

                    // While any workload task is active, Updater(1) disables the Properties item
                    // and no form opens. Updater re-enables it only when the observer passes zero.
                    if (Valmebex.Tasks.WorkloadTaskManager.ActiveTaskCount != 0)
                    {
                        //while a task is active properties would not cause an update, so disable the action
                        Tm.TraceInformation(Tm.TraceFm, "Disabling properties action because of active tasks");
                        Updater(1);
                        break;
                    }
                    
                    // With no computer object, nothing is shown.
                    var iComputer = Parts.Root.ScopeNodeManager.GetIComputer(this);
                    if (iComputer == null)
                    {
                        break;
                    }
                    var oemVisibility = Dp.Client.OemLayerBase.OemVisibility.Exchange;
                    // Without a computer object no properties form is opened. If parsing fails,
                    // oemVisibility is reset to the enum default, not to Exchange.
                    var parsed = Enum.TryParse<Dp.Client.OemLayerBase.OemVisibility>(iComputer.OemVisibility, out oemVisibility);
                    // When the stored string is not a valid enum name, the OEM and property
                    // settings are refreshed on the computer and the value is parsed again. The
                    // result of the second parse is not checked, so a second failure leaves the
                    // enum default.
                    if (parsed == false && iComputer != null)
                    {
                        var result = await Parts.Root.ComputerManager.RefreshComputerProperty(iComputer, Parts.Root.IComputerRefreshOptions.Oem | Parts.Root.IComputerRefreshOptions.PropertySetting);
                        Enum.TryParse<Dp.Client.OemLayerBase.OemVisibility>(iComputer.OemVisibility, out oemVisibility);
                    }
                    // Each case builds a type-specific form and shows it modally through the
                    // console. Cancel or close returns with no event. OK raises an event whose
                    // Target is the workload type name and whose Action is PropertiesRefreshed.
                    // Other workload types show nothing.
                    switch (myDataWorkLoadu.Type)
                    {
                        case (Model.DataWorkLoadType.ExchangeServer):
                            // Exchange also receives the MR configuration and license flags, which
                            // the file system form does not get.
                            var formPropertiesExchange = new Valmebex.Ux.Workloads.Exchange.Forms.FormPropertiesExchange();
                            formPropertiesExchange.InstanceName = myDataWorkLoadu.Name;
                            formPropertiesExchange.Text = String.Format(Resources.Messages.FmString.DataProtectionProperties, Resources.Messages.FmString.ExchangeServer, myDataWorkLoadu.Name);
                            formPropertiesExchange.InitialPage = "TSMCONNECTIONINFO";
                            formPropertiesExchange.WorkloadHostControl = this.MyWorkloadHostControl;
                            formPropertiesExchange.MyComputerScopeNode = this.MyComputerScopeNode;
                            formPropertiesExchange.OemIsConnectedToFcmServer = iComputer.OemIsConnectedToFcmServer;
                            formPropertiesExchange.OemVisibility = oemVisibility;
                            formPropertiesExchange.IsExchangeMRIsConfig = iComputer.IsExchangeMRIsConfig;
                            formPropertiesExchange.OemDpVmwLicenseInstalled = iComputer.OemDpVmwLicenseInstalled;
                            var reportExchange = formPropertiesExchange as Form;

                            if (DialogResult.OK != this.SnapIn.Console.ShowDialog(reportExchange))
                            {
                                return;
                            }


                            RaiseOnUpdate(myDataWorkLoadu.Type.ToString(), "PropertiesRefreshed");
                            break;
                        case (Model.DataWorkLoadType.FileSystem):

                            var formPropertiesFileSystem = new Valmebex.Ux.Workloads.FileSystem.Forms.FormPropertiesFileSystem();
                            formPropertiesFileSystem.InstanceName = myDataWorkLoadu.Name;
                            formPropertiesFileSystem.Text = String.Format(Resources.Messages.FmString.DataProtectionProperties, Resources.Messages.FmString.FileSystem, myDataWorkLoadu.Name);
                            formPropertiesFileSystem.InitialPage = "TSMCONNECTIONINFO";
                            formPropertiesFileSystem.WorkloadHostControl = this.MyWorkloadHostControl;
                            formPropertiesFileSystem.MyComputerScopeNode = this.MyComputerScopeNode;
                            formPropertiesFileSystem.OemIsConnectedToFcmServer = iComputer.OemIsConnectedToFcmServer;
                            formPropertiesFileSystem.OemVisibility = oemVisibility;
                            var reportFileSystem = formPropertiesFileSystem as Form;

                            if (DialogResult.OK != this.SnapIn.Console.ShowDialog(reportFileSystem))
                            {
                                return;
                            }


                            RaiseOnUpdate(myDataWorkLoadu.Type.ToString(), "PropertiesRefreshed");
                            break;
                        case (Model.DataWorkLoadType.SqlServer):
                            // Same pattern as OEM visibility. If SPIU does not parse, the SQL
                            // manager is queried and its answer is stored back on the computer as
                            // a string. The computer is re-registered with the manager and parsed
                            // again, so later clicks skip the query.
                            var sqlProductInUse = Dp.Client.SqlServerManagerBase.SqlProductInUse.Unknown;
                            var parsed2 = Enum.TryParse<Dp.Client.SqlServerManagerBase.SqlProductInUse>(iComputer.SPIU, out sqlProductInUse);
                            if (parsed2 == false)
                            {
                                var sqlInstanceManager = new Dp.Client.SqlServerManager(iComputer);
                                await sqlInstanceManager.RefreshAsync();
                                iComputer.SPIU = sqlInstanceManager.GetSqlProductInUse().ToString();
                                Parts.Root.ComputerManager.AddIComputer(iComputer);
                                Enum.TryParse<Dp.Client.SqlServerManagerBase.SqlProductInUse>(iComputer.SPIU, out sqlProductInUse);
                            }
      
                            var formPropertiesSql = new Valmebex.Ux.Workloads.SQL.Forms.FormPropertiesSql();
                            formPropertiesSql.InstanceName = myDataWorkLoadu.Name;
                            formPropertiesSql.Text = String.Format(Resources.Messages.FmString.DataProtectionProperties, Resources.Messages.FmString.SQLServer, myDataWorkLoadu.Name);
                            // Only the SQL form receives the workload's opaque data, which it uses
                            // for its general page.
                            formPropertiesSql.Internaldataforgeneralpage = myDataWorkLoadu.OpaqueData;
                            formPropertiesSql.InitialPage = "TSMCONNECTIONINFO";
                            formPropertiesSql.WorkloadHostControl = this.MyWorkloadHostControl;
                            formPropertiesSql.MyComputerScopeNode = this.MyComputerScopeNode;
                            formPropertiesSql.OemDpVmwLicenseInstalled = iComputer.OemDpVmwLicenseInstalled;
                            formPropertiesSql.OemIsConnectedToFcmServer = iComputer.OemIsConnectedToFcmServer;
                            formPropertiesSql.OemVisibility = oemVisibility;
                            formPropertiesSql.SPIU = sqlProductInUse;
                            var reportsql = formPropertiesSql as Form;

                            if (DialogResult.OK != this.SnapIn.Console.ShowDialog(reportsql))
                            {
                                return;
                            }

                            RaiseOnUpdate(myDataWorkLoadu.Type.ToString(), "PropertiesRefreshed");
                            break;
                    }
                    break;

            }
        }

        /// <summary>
        /// Listeners see a Refresh action. The Target value here carries no workload information.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            RaiseOnUpdate("Dummy", "Refresh");
        }

        #endregion protected functions

        #region other
        /// <summary>
        /// Scans the pane for a SyncAction tagged Properties. A value of 0 enables it and any other
        /// value disables it. Example: Updater(1) while tasks are active leaves Properties greyed
        /// out.
        /// </summary>
        private void Updater(int value)
        {
            //this is similar to the wait queue, however, it is not link to a specific id
            foreach (var actionPaneItem in ActionsPaneItems)
            {
                var action = actionPaneItem as SyncAction;
                if (action != null)
                {
                    var tag = action.Tag as string;
                    if (!string.IsNullOrEmpty(tag))
                    {
                        switch (tag)
                        {
                            case ("Properties"):
                                Tm.TraceInformation(Tm.TraceFm, "Properties action menu {0}", value == 0 ? "Enabled" : "Disabled");
                                action.Enabled = value == 0;
                                break;
                        }

                    }
                }
            }
        }

         
        /// <summary>
        /// Clears the pane before adding Properties, so repeated calls, including the one at the
        /// start of UpdateActionPaneItems, never duplicate entries.
        /// </summary>
        public void UpdateActionPaneItemsWithGeneralItems()
        {
            this.ActionsPaneItems.Clear();
            // create the properties button
            this.ActionsPaneItems.Add(new SyncAction(Resources.Messages.FmString.PropertiesAction,
               Resources.Messages.FmString.Properties,
               0, "Properties"));
        }

        /// <summary>
        /// Rebuilds the whole pane from current state: Properties, one activity toggle that matches
        /// DisplayActivity, and the issue item if needed.
        /// </summary>
        public void UpdateActionPaneItems()
        {
            UpdateActionPaneItemsWithGeneralItems();

            if (DisplayActivity == true)
                this.ActionsPaneItems.Add(new SyncAction(Resources.Messages.FmString.HideActivity,
                       Resources.Messages.FmString.HideActivity,
                       17, "HideActivity"));
            else
                this.ActionsPaneItems.Add(new SyncAction(Resources.Messages.FmString.ShowActivity,
                    Resources.Messages.FmString.ShowActivity,
                    17, "ShowActivity"));

            // A null or empty list adds no ConfigIssue item.
            if (_configIssueList != null && _configIssueList.Count != 0)
                this.ActionsPaneItems.Add(new SyncAction(Resources.Messages.FmString.ConfigIssuesDetected,
                  Resources.Messages.FmString.ConfigIssuesDetected,
                  9, "ConfigIssue"));


        }


      
        /// <summary>
        /// Replaces any existing items with two entries, typed "gui" and "cli", on every expand.
        /// </summary>
        private void ProcessSqlServerLaunch(IDataWorkload dataWorkload)
        {
            dataWorkload.SelectableItems = new List<Model.ISelectableItem>();
            dataWorkload.SelectableItems.Add(new Model.SelectableItem()
            {
                DisplayName = Resources.Messages.FmString.DataProtectionForSQLServerGUI,
                Type = "gui"
            });

            dataWorkload.SelectableItems.Add(new Model.SelectableItem()
            {
                DisplayName = Resources.Messages.FmString.DataProtectionForSQLServerCommandLine,
                Type = "cli"
            });
        }

        /// <summary>
        /// One entry, whose Type is the enum name of the workload type, for example
        /// "ExchangeServer".
        /// </summary>
        private void ProcessExchange(IDataWorkload dataWorkload)
        {

            dataWorkload.SelectableItems = new List<Model.ISelectableItem>();
            dataWorkload.SelectableItems.Add(new Model.SelectableItem()
            {
                DisplayName = Resources.Messages.FmString.DataProtectionForExchangeServer,
                Type = dataWorkload.Type.ToString()
            });
        }

        #endregion other

        #region Events
        public delegate void UpdateDelegate(object sender, UpdateEventArgs e);

        /// <summary>
        /// Explicit accessors serialize subscribe and unsubscribe by locking on the node.
        /// </summary>
        public event UpdateDelegate Updated
        {
            add
            {
                lock (this)
                {
                    _updateDelegate = (UpdateDelegate)Delegate.Combine(_updateDelegate, value);
                }
            }
            remove
            {
                lock (this)
                {
                    _updateDelegate = (UpdateDelegate)Delegate.Remove(_updateDelegate, value);
                }
            }
        }

        /// <summary>
        /// Copying to a local means a concurrent remove cannot make the checked delegate null
        /// before it is invoked. With no subscribers, nothing is raised.
        /// </summary>
        private void RaiseOnUpdate(bool displayActivity)
        {
            UpdateDelegate handler = _updateDelegate;
            if (null != handler)
            {
                UpdateEventArgs ea = new UpdateEventArgs();
                ea.DisplayActivity = displayActivity;
                handler(this, ea);
            }
        }

        /// <summary>
        /// Target and Action are set here, and DisplayActivity stays false in these arguments.
        /// </summary>
        private void RaiseOnUpdate(string target, string action)
        {
            UpdateDelegate handler = _updateDelegate;
            if (null != handler)
            {
                UpdateEventArgs ea = new UpdateEventArgs();
                ea.Target = target;
                ea.Action = action;
                handler(this, ea);
            }
        }

        /// <summary>
        /// One type carries both kinds of update. Either DisplayActivity is set, or Target and
        /// Action are set, and the unused members keep their defaults.
        /// </summary>
        public class UpdateEventArgs : EventArgs
        {
            public bool DisplayActivity { get; set; }
            public string Target { get; set; }
            public string Action { get; set; }

        }

        #endregion Events
    }
}
