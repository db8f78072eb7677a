/*
 * Acts as the root node of a Microsoft Management Console snap-in. The longer constructor checks
 * seven startup conditions; if any fails, the node only shows an error message and never builds
 * its children. Otherwise it shows a start page with a Manage Computers action, and expanding it
 * runs RebuildTreeView. That method turns the node data loaded by TvNodeUtils into dashboard and
 * group scope nodes, pairs each computer node with a Computer registered in ComputerManager,
 * prepares the local computer, and then raises TreeViewRefreshed. Saving the Manage Computers
 * dialog raises TreeViewDataXmlRefreshed but does not rebuild the tree here; rebuilding is left to
 * whoever subscribes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Views;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using FmHelp = Valmebex.Oem.FmHelp;

namespace Valmebex.Ux
{
    /// <summary>
    /// Description of source of this node type derives additional properties off the parent class
    /// </summary>
    [NodeTypeAttribute("{F7A3994E-CE01-4cde-9FAD-056113F9A846}", Description = "Root")]
    public class RootScopeNode : FmScopeNode
    {
        #region private data

        /// <summary>
        /// Set to true by the seven-flag constructor when any check fails, and OnExpand then skips
        /// the rebuild; the parameterless constructor leaves it false.
        /// </summary>
        bool _messageView;

        #endregion

        #region Public properties

        /// <summary>
        /// Returns true if license exists
        /// </summary>
        public bool LicensesInstalled { get; set; }

        /// <summary>
        /// FmObservable for the data update
        /// </summary>
        private readonly FmObservable<bool> _treeviewDataXmlRefreshed = new FmObservable<bool>();
        /// <summary>
        /// Raised with true only from OnSyncAction, after the Manage Computers dialog closes with
        /// OK.
        /// </summary>
        public FmObservable<bool> TreeViewDataXmlRefreshed
        {
            // The same instance is returned on every call, so subscribers attached once keep
            // receiving every later update.
            get { return _treeviewDataXmlRefreshed; }
        }

        /// <summary>
        /// FmObservable for the view refresh
        /// </summary>
        private readonly FmObservable<bool> _treeviewRefreshed = new FmObservable<bool>();
        /// <summary>
        /// Raised with true at the end of RebuildTreeView, and only when every step before it
        /// finished without an exception.
        /// </summary>
        public FmObservable<bool> TreeViewRefreshed
        {
            get { return _treeviewRefreshed; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Always builds the normal start page view and never enters message mode.
        /// </summary>
        public RootScopeNode()
        {
            InitializeView();
        }

        /// <summary>
        /// Either builds the normal view or shows exactly one error message, and never does both.
        /// </summary>
        public RootScopeNode(bool licenseExists, bool registryKeyExists, bool normalBootMode,
                             bool powershell3installed, bool cmdLineParmsGood, bool cmdLineFilesExist,
                             bool commandLineSpecifiedSQLInstancesExist)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // All seven conditions must hold. When one fails, only the first failure in this fixed
            // order is reported: license, registry key, boot mode, PowerShell 3, command-line
            // parameters, command-line files, SQL instances. For example, a missing registry key
            // together with a non-normal boot mode shows only the FMM50002E message.
            if (licenseExists && registryKeyExists && normalBootMode && powershell3installed && cmdLineParmsGood && cmdLineFilesExist && commandLineSpecifiedSQLInstancesExist)
            {
                _messageView = false;
                InitializeView();
            }
            else
            {
                // InitializeView is not called on this path, so the node gets no start page view
                // and no Manage Computers action.
                _messageView = true;

                if (!licenseExists)
                {
                    DisplayMessage(MessageViewIcon.Error, FmMessage.FMM50001E_TEXT, FmMessage.FMM50001E_EXPLAIN,
                                   FmMessage.FMM50001E_SYSACT, FmMessage.FMM50001E_URESP);
                }
                else if (!registryKeyExists)
                {
                    DisplayMessage(MessageViewIcon.Error, FmMessage.FMM50002E_TEXT, FmMessage.FMM50002E_EXPLAIN,
                                   FmMessage.FMM50002E_SYSACT, FmMessage.FMM50002E_URESP);
                }
                else if (!normalBootMode)
                {
                    DisplayMessage(MessageViewIcon.Error, FmMessage.FMM50008E_TEXT, FmMessage.FMM50008E_EXPLAIN,
                                   FmMessage.FMM50008E_SYSACT, FmMessage.FMM50008E_URESP);
                }
                else if (!powershell3installed)
                {
                    DisplayMessage(MessageViewIcon.Error, FmMessage.FMM50009E_TEXT, FmMessage.FMM50009E_EXPLAIN,
                                   FmMessage.FMM50009E_SYSACT, FmMessage.FMM50009E_URESP);
                }
                else if (!cmdLineParmsGood)
                {
                    // The last three messages are formatted with the brand name from OemLayer, and
                    // the explanation also names the offending parameter or file taken from
                    // MmcCmdLineOptionsManager.
                    OemLayer oemLayer = new OemLayer();
                    string brandName = oemLayer.BrandName;

                    DisplayMessage(MessageViewIcon.Error, 
                                   String.Format(FmMessage.FMM50011E_TEXT,
                                                 brandName),
                                   String.Format(FmMessage.FMM50011E_EXPLAIN,
                                                 brandName, 
                                                 MmcCmdLineOptionsManager.BadCommandLineParameter),
                                   String.Format(FmMessage.FMM50011E_SYSACT, brandName),
                                   FmMessage.FMM50011E_URESP
                                   );
                }
                else if (!cmdLineFilesExist)
                {
                    OemLayer oemLayer = new OemLayer();
                    string brandName = oemLayer.BrandName;

                    DisplayMessage(MessageViewIcon.Error, 
                                   String.Format(FmMessage.FMM50012E_TEXT,
                                                brandName),
                                   String.Format(FmMessage.FMM50012E_EXPLAIN,
                                                 brandName, 
                                                 MmcCmdLineOptionsManager.BadCommandLineFile),
                                   String.Format(FmMessage.FMM50012E_SYSACT, brandName),
                                   FmMessage.FMM50012E_URESP
                                   );
                }
                else if (!commandLineSpecifiedSQLInstancesExist)
                {
                    OemLayer oemLayer = new OemLayer();
                    string brandName = oemLayer.BrandName;

                    // Names are joined with commas and no spaces, so unavailable instances A and B
                    // become "A,B"; an empty list gives an empty string.
                    string badSqlInstances = string.Join(",", MmcCmdLineOptionsManager.UnavalabeSqlInstanceNames.ToArray());
                    string goodSqlInstances = string.Join(",", MmcCmdLineOptionsManager.AvailableSqlInstanceNames.ToArray());

                    DisplayMessage(MessageViewIcon.Error,
                                   String.Format(FmMessage.FMM50013E_TEXT, brandName),
                                   String.Format(FmMessage.FMM50013E_EXPLAIN, badSqlInstances, goodSqlInstances),
                                   String.Format(FmMessage.FMM50013E_SYSACT, brandName),
                                   FmMessage.FMM50013E_URESP);
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion

        #region Private methods

        ///<summary>
        /// Initialize the view - create the view description, register the views, and
        /// set the default index to use.
        ///</summary>
        private void InitializeView()
        {
            // add "Action Pane" items
            ActionsPaneItems.Add(new SyncAction(FmString.ManageComputers,
                                                     FmString.ManageComputersDescription, 0, "ManageComputers"));

            // The action tag "ManageComputers" added above must match the case label in
            // OnSyncAction, or clicking the action does nothing beyond the base handling.
            var desc = new FormViewDescription
            {
                DisplayName = FmString.StartPage,
                ViewType = typeof (StartPageFormView),
                ControlType = typeof (StartPageControl)
            };

            // This is the only description added, so a default index of 0 always selects the start
            // page.
            ViewDescriptions.Add(desc);

            // set the default view to use
            ViewDescriptions.DefaultIndex = 0;
        }

        ///<summary>
        /// Called to expand this node (by user clicking on "+")
        ///  Calls the base method to update snapin with the view pane and tasks pane
        ///</summary>
        protected override async void OnExpand(AsyncStatus status)
        {
            try
            {
                Tm.TraceEnter(Tm.TraceFm);
                // The base handler runs first, so the view and task panes are updated before the
                // asynchronous rebuild starts.
                base.OnExpand(status);

                // In message mode the tree is left empty, so the error view stays the only
                // content.
                if (!_messageView)
                    await RebuildTreeView();
            }
            catch (Exception exception)
            {
                // This method is async void, so an exception cannot reach the console's caller; it
                // is traced here instead.
                Tm.TraceException(Tm.TraceFm, exception);
            }
            finally
            {
                Tm.TraceReturn(Tm.TraceFm);
            }
        }

        /// <summary>
        /// Updates the tree view based on a fresh ManageComputers.XML file
        /// </summary>
        public async Task RebuildTreeView()
        {
            try
            {
                Tm.TraceEnter(Tm.TraceFm);

                // Need to to this when Properties, AddToGroup, DeleteFromGroup, and CreateGroup
                Children.Clear();
                // Both are cleared before reloading so a repeated rebuild does not duplicate child
                // nodes or registered computers.
                ComputerManager.Clear();

                //Step 1: ManageComputers.XML gets read-in, creates dashboard and groups ************
                TvNodeUtils tvNodeUtils = new TvNodeUtils();
                // The loaded list replaces ScopeNodeManager.TreeNodes, and the loops below write
                // node instance ids back into these entries.
                ScopeNodeManager.TreeNodes = tvNodeUtils.LoadNodes();

                foreach (var node in ScopeNodeManager.TreeNodes)
                {
                    // GroupType is compared exactly and case-sensitively with "Dashboard" and
                    // "Group"; entries of any other type produce no scope node.
                    if (node.GroupType.Equals("Dashboard"))
                    {
                        foreach (TvComputerNode dashboardNode in node.TvComputerNodes)
                        {
                            // Dashboard computers become direct children of the root. Both the
                            // title and the local-computer flag are derived from the entry's
                            // GroupName, not from the computer name.
                            ComputerScopeNode computerScopeNode = new ComputerScopeNode
                            {
                                DisplayName =
                                    String.Format(FmString.DashboardTitle,
                                                  node.GroupName),
                                ImageIndex = (int) IconState.Connected,
                                SelectedImageIndex = (int) IconState.Connected,
                                EnabledStandardVerbs = StandardVerbs.Properties,
                                HelpTopic = FmHelp.GetHelpFilename() + "::/" +
                                            FmHelp.GetHelpFilePage(FmHelp.HelpPage.dashboard),
                                IsLocalComputerNode = ScopeNodeManager.IsLocalComputer(node.GroupName)
                            };

                            // The same NodeInstanceId is copied to the data entry and to the
                            // Computer, which links the tree data, the scope node and the
                            // registered computer.
                            dashboardNode.NodeInstanceId = computerScopeNode.NodeInstanceId;
                            Children.Add(computerScopeNode);

                            Computer computer = new Computer();
                            computer.NodeInstanceId = dashboardNode.NodeInstanceId;
                            computer.Name = dashboardNode.ComputerName;
                            computer.Account = dashboardNode.ComputerAccount;
                            // The credential is looked up by the account name stored in the data
                            // entry.
                            computer.Credential = ComputerManager.GetCredentialFromXml(dashboardNode.ComputerAccount);

                            ComputerManager.AddIComputer(computer);

                            // Attached only after registration, so the scope node and
                            // ComputerManager refer to the same Computer object.
                            computerScopeNode.MyIComputer = computer;
                        }
                    }
                    else if (node.GroupType.Equals("Group"))
                    {
                        // create group node
                        GroupScopeNode groupScopeNode = new GroupScopeNode
                        {
                            DisplayName = String.Format("Group - {0}", node.GroupName),
                            ImageIndex = (int) IconState.Connected,
                            SelectedImageIndex = (int) IconState.Connected,
                            HelpTopic = FmHelp.GetHelpFilename() + "::/" +
                                        FmHelp.GetHelpFilePage(FmHelp.HelpPage.dashboard),
                            Tag = Tag
                        };

                        // save the node instance id 
                        node.NodeInstanceId = groupScopeNode.NodeInstanceId;
                        // The group node is added to the root, while its computers are added under
                        // the group node rather than directly to the root.
                        Children.Add(groupScopeNode);

                        // create each computer node inside the group
                        foreach (TvComputerNode groupNode in node.TvComputerNodes)
                        {
                            ComputerScopeNode computerScopeNode = new ComputerScopeNode
                            {
                                DisplayName =
                                    String.Format(FmString.DashboardTitle,
                                                  groupNode.ComputerName),
                                ImageIndex = (int) IconState.Connected,
                                SelectedImageIndex = (int) IconState.Connected,
                                EnabledStandardVerbs = StandardVerbs.Properties,
                                HelpTopic = FmHelp.GetHelpFilename() + "::/" +
                                            FmHelp.GetHelpFilePage(FmHelp.HelpPage.dashboard)
                            };

                            // save the node instance id 
                            groupNode.NodeInstanceId = computerScopeNode.NodeInstanceId;
                            groupScopeNode.Children.Add(computerScopeNode);

                            Computer computer = new Computer();
                            computer.NodeInstanceId = groupNode.NodeInstanceId;
                            computer.Name = groupNode.ComputerName;
                            computer.Account = groupNode.ComputerAccount;
                            computer.Credential = ComputerManager.GetCredentialFromXml(groupNode.ComputerAccount);

                            ComputerManager.AddIComputer(computer);

                            // Here the local-computer flag comes from the Computer object, which
                            // differs from the dashboard branch where it is computed from the
                            // group name.
                            computerScopeNode.MyIComputer = computer;

                            // Dont want to call Authorize in ComputerScopeNode class since the IComputer pieces are async - this has issues
                            computerScopeNode.IsLocalComputerNode = computer.IsLocalComputer;
                        }
                    }
                }

                //Step 2:  Authorize the Local Computer, which is auto-defaulted into the dashboard ************
                ComputerScopeNode computerScopeNode1 = ScopeNodeManager.GetLocalComputerScopeNode();
                // Step 2 relies on the loops above having created the local computer's node; the
                // step 3 lookup below depends on that node.
                bool populated = await computerScopeNode1.PopulateComputer();

                //Step 3: Get the local computer details ************
                IComputer localComputer = ScopeNodeManager.GetLocalComputerIComputer();
                // The details are stored on the Computer instance registered in ComputerManager,
                // which makes them visible to other holders of that instance.
                localComputer.Details = await ScopeNodeManager.GetIComputerDetailsAsync(localComputer);
                                
                // This point is reached only when all three steps succeed; an exception jumps to
                // the catch block and no notification is sent.
                TreeViewRefreshed.Update(true);
            }
            catch (Exception exception)
            {
                // The exception is traced and swallowed, so an awaiting caller completes normally,
                // possibly with a partly built tree.
                Tm.TraceException(Tm.TraceFm, exception);
            }
            finally
            {
                Tm.TraceReturn(Tm.TraceFm);
            }
        }

        /// <summary>
        /// Called when an action pane item is clicked by the user.
        /// </summary>
        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // Adds no behavior of its own and defers entirely to the base class.
            base.OnAction(action, status);
        }

        ///<summary>
        /// Called when a synchronous action pane item is clicked by the user.
        ///</summary>
        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            // The tag serves both as the usage-tracking key and as the switch key; the cast throws
            // if the tag is anything other than a string or null.
            string imageName = (string)action.Tag;
            Tm.TrackUx(imageName);  // for Usage tracking

            base.OnSyncAction(action, status);

            switch (imageName)
            {
                case "ManageComputers":
                    FormManageComputers formManageComputers;

                    formManageComputers = new FormManageComputers();
                    // Any result other than OK, such as Cancel, returns without raising the
                    // data-refreshed notification.
                    if (SnapIn.Console.ShowDialog(formManageComputers) != DialogResult.OK)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Manage Computers exited without saving");
                        return;
                    }
                    Tm.TraceInformation(Tm.TraceFm, "Managed Computers exited and about to refresh");

                    // Tell anyone listening that the Manage Computers XML was updated
                    _treeviewDataXmlRefreshed.Update(true);

                    // The tree is not rebuilt here; the refresh happens only if a subscriber to
                    // TreeViewDataXmlRefreshed performs it.
                    Tm.TraceInformation(Tm.TraceFm, "Done with refresh after Managed Computers update");
                    break;
                // Shows an OK/Cancel message box, and choosing OK renames this node.
                case "MessageBox":
                    var messageBoxParameters = new MessageBoxParameters();

                    messageBoxParameters.Caption = "Sample MessageBox...";
                    messageBoxParameters.Buttons = MessageBoxButtons.OKCancel;
                    messageBoxParameters.Text = FmString.SelectOkOrCancel;

                    if (SnapIn.Console.ShowDialog(messageBoxParameters) == DialogResult.OK)
                    {
                        // Changes only the displayed name, which stays until something else resets
                        // DisplayName.
                        DisplayName = "MessageBox - Selected Ok";
                    }
                    break;
            }
        }

        #endregion
    }
}
