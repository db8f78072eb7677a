/*
 * Represents one computer as a console scope node, and connects to it and builds its child nodes.
 * The constructor registers a shared-data item and installs a single status form view. Expanding
 * the node, or choosing the Connect action, runs ConnectToComputer. That method may prompt for
 * credentials, fetches the computer's details and decides whether it is connected from the error
 * text. On success it calls PopulateComputer, which refreshes the workload managers and rebuilds
 * the Manage and Recover children. Action-pane clicks are dispatched by tag string in
 * OnSyncAction, and outside listeners learn of changes through the Updated event and two
 * observables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Management.Automation;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Views;
using Valmebex.Ux.Workloads.Common.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using FmHelp = Valmebex.Oem.FmHelp;

namespace Valmebex.Ux
{
    #region ComputerScopeNode class

    /// <summary>
    /// A sample ScopeNode class
    /// </summary>
    [NodeType("DE48894F-010C-40d2-8918-6CAF5CFD1A0A", Description = "Computer")]
    public class ComputerScopeNode : FmScopeNode
    {
        /// <summary>
        /// Format id used twice: it names the shared-data item registered in the constructor, and
        /// OnGetSharedData compares against it to decide whether to produce bytes.
        /// </summary>
        public const string Data1ClipboardFormatId = "Data1";

        #region Constructors and Destructors

        /// <summary>
        /// Initialize a new instance of the <see cref="ComputerScopeNode" /> class.
        /// </summary>
        public ComputerScopeNode()
        {
            // Tracing brackets the constructor; TraceReturn runs only if SharedData.Add and
            // SetupFormView do not throw.
            Tm.TraceEnter(Tm.TraceFm);
            // you can use the SnapIn property to get back to the parent SnapIn at any time
            var parentSnapIn = SnapIn;

            // add WritableSharedDataItems to demonstrate passing context sensitive data 
            // from a selected node to other extensions. The WritableSharedDataItems are
            // added to the ScopeNode's SharedData property. 

            WritableSharedDataItem data1 = new WritableSharedDataItem(ComputerScopeNode.Data1ClipboardFormatId, true);
            // Registering the item under Data1ClipboardFormatId is what lets OnGetSharedData
            // recognise requests for it.
            SharedData.Add(data1);

            // Replaces the console's default views with the status view before the node is first
            // shown; ConnectToComputer calls this again after a successful connection.
            SetupFormView();
            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set to true by the Properties action every time its dialog closes, whether the user
        /// chose OK or not.
        /// </summary>
        public FmObservable<bool> PropertiesRefreshed
        {
            get { return _propertiesRefreshed; }
        }
        /// <summary>
        /// The Manage Computers action updates the root node's instance of this observable, not
        /// this node's.
        /// </summary>
        public FmObservable<bool> TreeViewDataXmlRefreshed
        {
            get { return _treeviewDataXmlRefreshed; }
        }

        // Private support objects
        private FmObservable<bool> _propertiesRefreshed = new FmObservable<bool>();
        private FmObservable<bool> _treeviewDataXmlRefreshed = new FmObservable<bool>();

        /// <summary>
        /// Guards only the add and remove accessors of Updated; RaiseOnUpdate reads the delegate
        /// without taking it.
        /// </summary>
        private object _updateLock = new object();
        private UpdateDelegate _updateDelegate;
        /// <summary>
        /// The computer this node stands for. Connect, populate and credential code all dereference
        /// it without a null check, so it must be set before the node is expanded or any action
        /// runs.
        /// </summary>
        public IComputer MyIComputer { get; set; }
        #endregion

        /// <summary>
        /// Rebuilds the pane from scratch, so calling it twice does not duplicate items. Each tag
        /// string must match a case in OnSyncAction for the click to do anything.
        /// </summary>
        public void UpdateActionPaneItems()
        {
            ActionsPaneItems.Clear();
            ActionsPaneItems.Add(new SyncAction(FmString.ManageComputers, FmString.ManageComputersDescription, 0, "ManageComputers"));
            ActionsPaneItems.Add(new SyncAction(FmString.PropertiesShortcut, FmString.ViewAndUpdateProperties, 0, "Properties"));
            // A local computer node gets no Connect item, because ConnectToComputer never connects
            // a local computer unless forced.
            if (!IsLocalComputerNode) ActionsPaneItems.Add(new SyncAction(FmString.Connect, FmString.EstablishConnection, 0, "Connect"));
        }

        #region Helper Methods
        private void SetupFormView()
        {
            // The view type and control type are paired here; the status view is the only view the
            // node offers.
            FormViewDescription statusViewDescription = new FormViewDescription();
            statusViewDescription.DisplayName = FmString.Status;
            statusViewDescription.ViewType = typeof (StatusFormView);
            statusViewDescription.ControlType = typeof (StatusControl);

            ViewDescriptions.Clear(); // Clear default view descriptions
            ViewDescriptions.Add(statusViewDescription); // Add custom view description
            ViewDescriptions.DefaultIndex = 0; // Set custom view description as default
        }

        #endregion

        #region ScopeNode Overrides

        /// <summary>
        /// Called when the node is selected and needs to enumerate it's children.
        /// </summary>
        ///
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Microsoft.ManagementConsole.MTAThreadDispatcher.Invoke(System.Delegate,System.Object[])")]
        protected override async void OnExpand(AsyncStatus status)
        {
            // call base to check for enumerate events
            base.OnExpand(status);
            // The error string returned is discarded here; any message to the user is shown inside
            // ConnectToComputer itself, and that method catches its own exceptions, so this async
            // void override does not surface them.
            await ConnectToComputer();

        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<string> ConnectToComputer(bool force = false, bool showMessage = true, bool prompt = false)
        {
            // Stays empty on success, or when no connection was attempted, for example on a local
            // node or an already connected remote node.
            string returnedError = string.Empty;
            // The original icon and name are saved so the finally block can restore them after the
            // temporary "initializing" display.
            var imageIndex = ImageIndex;
            var displayName = DisplayName;
            var connectionStarted = false;
            try
            {
                // The next two statements give the user an immediate cue that
                // the action has started. This step is important for short operations
                // that may complete before the first explicit update is seen
                // by the user.
                ImageIndex = ImageIndex = (int)CommonImageIndex.FolderFilter;
                // For a node named Server1 the display becomes the Initializing resource text
                // followed by " - Server1 ...".
                DisplayName = string.Format("{0} - {1} ...", FmString.Initializing, DisplayName);

                MyIComputer.ConnectionErrors = string.Empty;
                DialogResult dr = DialogResult.OK;
                // Credentials are asked for when the stored account equals Constants.Prompt,
                // ignoring case, or when the caller passes prompt = true.
                if (MyIComputer.Account.Equals(Constants.Prompt, StringComparison.OrdinalIgnoreCase) || prompt)
                {
                    // A cancelled dialog, or a failure inside it, yields Cancel, which skips the
                    // whole connection block below.
                    dr = UpdateMyIComputerCredentials(true);
                }
                // Connects only if the dialog was not cancelled and no other connection is in
                // progress, and then either when forced or when the computer is remote and not yet
                // connected. For example, expanding an already connected remote node does nothing,
                // but the Connect action passes force = true and reconnects.
                if (DialogResult.OK == dr && !MyIComputer.ConnectionInProgress && (force || (!MyIComputer.IsLocalComputer && !MyIComputer.IsConnectedRemotely)))
                {
                    MyIComputer.ConnectionInProgress = true;
                    // Records that this call set the in-progress flag, so the finally block clears
                    // only a flag it owns and never one set by another concurrent call.
                    connectionStarted = true;

                    var myILocal = MyIComputer;
                    // myILocal refers to the same object as MyIComputer, so the details land on
                    // MyIComputer.
                    myILocal.Details = await ScopeNodeManager.GetIComputerDetailsAsync(MyIComputer);
                    MyIComputer.ConnectionErrors = MyIComputer.Details.ConnectionErrors;
                    // this is to allow debugging when the test connection fails but the user knows better
                    // allows the program to set isConnected
                    var bypass = File.Exists(Files.PathCombine(Folders.FmSnapinFolder, "enableConnectionTestBypass.txt"));
                    // When the marker file exists in the snap-in folder, any reported errors are
                    // traced and then cleared, which forces the node to count as connected.
                    if (bypass)
                    {
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Bypassing connection errors: {0}", MyIComputer.ConnectionErrors));
                        MyIComputer.ConnectionErrors = string.Empty;
                    }
                    // Connected means the error text is blank or equals the FmString.None text,
                    // ignoring case.
                    MyIComputer.IsConnectedRemotely = (string.IsNullOrWhiteSpace(MyIComputer.ConnectionErrors) || MyIComputer.ConnectionErrors.Equals(FmString.None, StringComparison.OrdinalIgnoreCase));
                    if (!MyIComputer.IsConnectedRemotely)
                    {
                        var sb = new StringBuilder();
                        // The None text and a null value are not echoed into the message.
                        if (MyIComputer.ConnectionErrors != null && !MyIComputer.ConnectionErrors.Equals(FmString.None, StringComparison.OrdinalIgnoreCase))
                        {
                            sb.AppendLine(MyIComputer.ConnectionErrors);
                            sb.AppendLine();
                        }
                        returnedError = sb.ToString();
                        // Falls back to a generic message when there was no usable error text, so
                        // a failed connection never returns an empty string.
                        if (string.IsNullOrWhiteSpace(returnedError)) returnedError = FmString.CouldNotConnect;
                        if (showMessage)
                        {
                            DisplayMessage(MessageViewIcon.Error, FmMessage.FMM50010E_TEXT, string.Format(FmMessage.FMM50010E_EXPLAIN, returnedError), FmMessage.FMM50010E_SYSACT, FmMessage.FMM50010E_URESP);
                            // Tells Updated subscribers, through the Constants.SelectScopeNode
                            // message, that the node should be reselected after the error display.
                            RaiseOnUpdate(Constants.SelectScopeNode);
                        }
                    }
                    else
                    {
                        SetupFormView();
                        // Children are rebuilt only after a successful connection; the Boolean
                        // result of PopulateComputer is ignored here.
                        await PopulateComputer();

                    }
                    MyIComputer.ConnectionInProgress = false;

                }
            }
            catch (Exception e)
            {
                // Any failure is traced and swallowed; returnedError keeps whatever it held when
                // the exception was thrown, which is empty if that was before the error text was
                // built.
                Tm.TraceException(Tm.TraceFm, e);
            }
            finally
            {
                // Clears the flag even when an exception skipped the clearing inside the try
                // block.
                if (connectionStarted) MyIComputer.ConnectionInProgress = false;
                ImageIndex = imageIndex;
                DisplayName = displayName;
            }
            return returnedError;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<bool> PopulateComputer()
        {
            // Refreshes the computer's properties, refreshes the SQL Server, Exchange, file system
            // and OEM managers, pushes their workloads onto MyIComputer, and rebuilds the child
            // nodes. It returns true only when the Manage node ends up with children.
            Tm.TraceEnter(Tm.TraceFm);
            bool returnedResult = false;
            try
            {
                await ComputerManager.RefreshComputerProperty(this.MyIComputer, IComputerRefreshOptions.Oem | IComputerRefreshOptions.PropertySetting);

                SqlServerManager sqlServerManager;
                ExchangeManager exchangeManager;
                FsManager fsManager;
                OemLayer oemLayer;
                // Local managers are created without the computer and are not refreshed here.
                // Remote ones receive MyIComputer and are refreshed one after another, so a
                // failure in one aborts the rest, and the catch below leaves the result false.
                if (MyIComputer.IsLocalComputer)
                {
                    sqlServerManager = new SqlServerManager();
                    exchangeManager = new ExchangeManager();
                    fsManager = new FsManager();
                    oemLayer = new OemLayer();
                }
                else
                {
                    sqlServerManager = new SqlServerManager(MyIComputer);
                    await sqlServerManager.RefreshAsync();
                    exchangeManager = new ExchangeManager(MyIComputer);
                    await exchangeManager.RefreshAsync();
                    fsManager = new FsManager(MyIComputer);
                    await fsManager.RefreshAsync();
                    oemLayer = new OemLayer(MyIComputer);
                    await oemLayer.RefreshAsync();
                }

                // this updates the node list and summary list on the IComputer
                // at this time, we have the most current view of SQL/Exchange/FileSystem on the computer
                var sqlWorkloads = sqlServerManager.GetWorkloads();
                var exWorkloads = exchangeManager.GetWorkloads();
                var fsWorkloads = fsManager.GetWorkloads();
                // Workloads are stored on the computer before the child nodes are built, so the
                // RefreshChildNodes calls below see the current data.
                MyIComputer.UpdateDataWorkloads(sqlWorkloads, exWorkloads, fsWorkloads);

                // The client-OS flag decides two things: the argument passed to the Manage node
                // and whether a Recover node is added at all.
                var isWindowsClientOs = oemLayer.IsWindowsClientOS;

                // this governs the left hand tree under the selected computer node
                Children.Clear();
                ManageScopeNode manageScopeNode = new ManageScopeNode(isWindowsClientOs);
                manageScopeNode.ImageIndex = 33;
                manageScopeNode.SelectedImageIndex = 33;
                // The help topic takes the form of the help file name, then "::/", then the page
                // name.
                manageScopeNode.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.manageParent);
                manageScopeNode.IsLocalComputerNode = IsLocalComputerNode;
                ManageScopeNode manageScope = manageScopeNode;
                this.Children.AddRange(new FmScopeNode[] { manageScope });
                // managed item children are based on the workload
                manageScope.RefreshChildNodes();
                // Recover Data is offered only on a non-client operating system.
                if (!isWindowsClientOs)
                {
                    RecoverDataScopeNode recoverDataScopeNode = new RecoverDataScopeNode();
                    recoverDataScopeNode.ImageIndex = 21;
                    recoverDataScopeNode.SelectedImageIndex = 21;
                    recoverDataScopeNode.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.protectRecoverData);
                    recoverDataScopeNode.IsLocalComputerNode = IsLocalComputerNode;
                    RecoverDataScopeNode recoverDataScope = recoverDataScopeNode;
                    this.Children.AddRange(new FmScopeNode[] { recoverDataScope });
                    await recoverDataScope.RefreshChildNodes();
                }

                // The result is fixed before the domain lookup, so if GetWindowsDomain throws, the
                // failure is traced and the already computed value is still returned.
                returnedResult = (manageScope.Children.Count > 0);
                MyIComputer.WindowsDomainName = await ScopeNodeManager.GetWindowsDomain(MyIComputer.Credential, MyIComputer.Name);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return returnedResult;
        }

        /// <summary>
        /// Provides shared data for a given SharedDataItem if supported.
        /// </summary>
        ///
        /// <param name="sharedDataItem">
        /// The SharedDataItem.
        /// </param>
        ///
        /// <returns>
        /// Returns a byte array representing context sensitive information for a selected ScopeNode.
        /// </returns>
        /// 
        /// NOTE: CanProvideSharedData must return true on this ScopeNode for the shared data to 
        ///       make it to other extensions!
        /// 
        protected byte[] OnGetSharedData(WritableSharedDataItem sharedDataItem)
        {
            // Any format id other than Data1ClipboardFormatId yields null.
            byte[] bytes = null;

            if (sharedDataItem.ClipboardFormatId == ComputerScopeNode.Data1ClipboardFormatId)
            {
                // Returns UTF-16 bytes of "Time " followed by the current time in short time
                // format.
                bytes = Encoding.Unicode.GetBytes("Time " + DateTime.Now.ToShortTimeString());
            }
            return bytes;
        }

        /// <summary>
        /// Called when the node is selected and the user requests a refresh.
        /// </summary>

        protected override void OnRefresh(AsyncStatus status)
        {
            // After the base refresh, subscribers receive the "refresh" message through Updated.
            base.OnRefresh(status);

            // fire event
            RaiseOnUpdate("refresh");
        }
        #endregion

        /// <summary>
        /// Notify the subscriber that the collection has changed
        /// </summary>
        ///
        /// <param name="message">
        /// A message object passed from the snap-in author
        /// </param>
        private void RaiseOnUpdate(string message)
        {
            // Copying the delegate into a local first means a concurrent unsubscribe between the
            // null check and the call cannot make the invocation hit null.
            var upd = _updateDelegate;
            if (upd != null)
            {
                var args = new UpdateEventArgs { Message = message };
                upd(this, args);
            }
        }

        /// <summary>
        /// Event args class for the ComputerScopeNode#Update update delegate
        /// </summary>
        ///
        public class UpdateEventArgs : EventArgs
        {
            /// <summary>
            /// Carries short command strings such as "refresh", "refreshperiodupdate" or
            /// Constants.SelectScopeNode to subscribers.
            /// </summary>
            public string Message { get; set; }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.ManagementConsole", "CA1806:DoNotIgnoreMethodResults")]
        protected override async void OnSyncAction(SyncAction action, SyncStatus status)
        {
            // Whenever an Task has run, this event will be called for you to update
            Tm.TrackUx((string)action.Tag);

            // Dispatch uses the action's Tag; a tag with no matching case does nothing beyond
            // usage tracking and the base call.
            base.OnSyncAction(action, status);
            switch ((string)action.Tag)
            {
                case "MessageBox":
                    MessageBoxParameters mbp = new MessageBoxParameters();
                    mbp.Caption = "Sample MessageBox...";
                    mbp.Buttons = MessageBoxButtons.OKCancel;
                    mbp.Text = FmString.SelectOkOrCancel;
                    // On OK only the node's display name changes; Cancel leaves everything as it
                    // was.
                    if (SnapIn.Console.ShowDialog(mbp) == DialogResult.OK) DisplayName = "MessageBox - Selected Ok";
                    break;
                case "ManageComputers":
                    var imc = new FormManageComputers();
                    if (SnapIn.Console.ShowDialog(imc) == DialogResult.OK)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Managed Computers exited and about to refresh");
                        // Saving in the Manage Computers dialog signals the root node so the whole
                        // computer tree can reload.
                        ScopeNodeManager.RootNode.TreeViewDataXmlRefreshed.Update(true);
                    }
                    else Tm.TraceInformation(Tm.TraceFm, "Manage Computers exited without saving");
                    break;
                case "Properties":
                    // Opens the property sheet at its dashboard page and hands it this node, so
                    // the sheet can reach MyIComputer.
                    var fcmProperties = new FormFcmProperties();
                    fcmProperties.InitialPage = "DASHBOARD";
                    fcmProperties.MyComputerScopeNode = this;
                    if (SnapIn.Console.ShowDialog(fcmProperties) == DialogResult.OK)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Dashboard property sheet exited and about to refresh");
                    }
                    else Tm.TraceInformation(Tm.TraceFm, "Dashboard property sheet exited without saving");
                    // Both notifications fire however the dialog was closed, so listeners always
                    // re-read the properties.
                    RaiseOnUpdate("refreshperiodupdate");
                    _propertiesRefreshed.Update(true);
                    break;
                case "Connect":
                    // Forces a reconnect, shows any error, and always asks for credentials first.
                    await ConnectToComputer(true, true, true);
                    break;
            }
        }

        /// <summary>
        /// Shows the credential prompt, preselecting the current user name. On OK, a blank password
        /// clears the stored credential and any other password builds a new one. An exception is
        /// traced; the result is Cancel if the exception came before the dialog returned, otherwise
        /// it is the dialog's own result.
        /// </summary>
        DialogResult UpdateMyIComputerCredentials(bool showSaveCheckbox = false)
        {
            var returnValue = DialogResult.Cancel;
            try
            {
                var cn = MyIComputer.Name;
                var c = MyIComputer.Credential;
                // With no credential stored, an empty name is offered, so the dialog starts with
                // nothing preselected.
                var currentLogon = (c != null ? c.UserName : "");
                var list = ScopeNodeManager.AccountNameList;
                var fcp = new FormCredentialPrompt
                {
                    UserNameList = list,
                    DesiredUserAccount = currentLogon,
                    ShowSavePwdCheckbox = showSaveCheckbox

                };
                returnValue = SnapIn.Console.ShowDialog(fcp);
                if (DialogResult.OK == returnValue)
                {
                    if (string.IsNullOrWhiteSpace(fcp.Password))
                    {
                        MyIComputer.Credential = null;
                    }
                    else
                    {
                        MyIComputer.Credential = ScopeNodeManager.GetCredential(fcp.SelectedUserAccount, fcp.Password);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return returnValue;
        }


        /// <summary>
        /// Signature of handlers for the Updated event.
        /// </summary>
        public delegate void UpdateDelegate(object sender, UpdateEventArgs e);

        /// <summary>
        /// Something has changed and needs to be redisplayed by the console.
        /// </summary>
        ///
        public event UpdateDelegate Updated
        {
            // Custom accessors store handlers in _updateDelegate under _updateLock, so concurrent
            // subscribe and unsubscribe calls do not lose each other's changes.
            add
            {
                lock (_updateLock) _updateDelegate += value;
            }
            remove
            {
                lock (_updateLock) _updateDelegate -= value;
            }
        }
    }

    #endregion
}
