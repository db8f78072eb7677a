/*
 * Hosts three tab pages (dashboard, reports and commands) inside a management console form view,
 * and keeps a per-computer map that drives a checkable list of computers in the actions pane.
 * IFormViewControl.Initialize has to run before the other members are used: it stores the form
 * view, builds the computer map from the scope node manager, fills the actions pane, and switches
 * each child view into group mode. OnShow rebuilds the map and the pane, hides the two inactive
 * tabs and shows the selected one, and every tab switch runs OnShow again. HandleAction flips a
 * computer's tick when the action name is a computer key, updates that one pane entry, then passes
 * the action to the selected tab's view.
 */
namespace Valmebex.Ux.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Microsoft.ManagementConsole;
    using Microsoft.ManagementConsole.Advanced;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Ux.BaseClasses;
    using Valmebex.Resources.Messages;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Ux.Workloads.Common.Objects;
    using System.Threading.Tasks;

    public sealed partial class GroupStatusControl : UserControl, IFormViewControl
    {
        #region Members

        /// <summary>
        /// Reference to the group form view that owns this control
        /// </summary>
        private FormView _groupFormView = null;
        /// <summary>
        /// These stay null until IFormViewControl.Initialize takes the first control of each tab
        /// page; OnShow, OnHide, OnRefresh and HandleAction use them without null checks.
        /// </summary>
        private StatusControl _dashBoardView = null;
        private ReportingControl _reportView = null;
        private SelectableItemsControl _commandView = null;
        /// <summary>
        /// Keyed by computer name. Item1 is true when
        /// the computer belongs to this group. Item2 is true when it is ticked in the action pane.
        /// </summary>
        Dictionary<string, Tuple<bool, bool>> _computers = new Dictionary<string, Tuple<bool, bool>>();

		// Indexes of the tabs in the group views
		public const int tabGroupDashboard = 0;
		public const int tabGroupReports = 1;
		/// <summary>
		/// These values are compared with tabControlGroupStatus.SelectedIndex, so they must match
		/// the order in which InitializeComponent adds the pages: dashboard, reports, commands.
		/// </summary>
		public const int tabGroupCommands = 2;

		#endregion

		#region Properties

		/// <summary>
		/// Null until a form view is assigned, and also null when the form view's scope node is not
		/// an FmScopeNode, because of the as cast.
		/// </summary>
		public FmScopeNode MyScopeNode
        { 
            get
            {
                if (_groupFormView != null)
                    return _groupFormView.ScopeNode as FmScopeNode;
                return null;
            }
        }

        public StatusControl DashBoard
        {
            get
            {
                return _dashBoardView;
            }
        }

        public ReportingControl ReportView
        {
            get
            {
                return _reportView;
            }
        }

        #endregion

		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		public GroupStatusControl()
        {
            InitializeComponent();
            // InitializePage is empty, so construction only builds the designer controls and fills
            // the parent.
            InitializePage();
            this.Dock = DockStyle.Fill;
        }

        private void InitializePage()
        {
        }

        /// <summary>
        /// Returns the keys whose Item2 is true, in dictionary enumeration order. Right after
        /// InitializeComputerDictionary these are exactly the group members: with A and B in the
        /// group and C outside it, the result is A and B until the user toggles one.
        /// </summary>
        public List<string> GetSelectedComputers()
        {
            List<string> computers = new List<string>();

            foreach (var entry in _computers)
            {
                if (entry.Value.Item2)
                {
                    computers.Add(entry.Key);
                }
            }
            return computers;
        }
        #endregion

        /// <summary>
        /// The display form view
        /// </summary>
        void IFormViewControl.Initialize(FormView parentSelectionFormView)
        {
            _groupFormView = parentSelectionFormView;
            // The map is built before UpdateActionMenus because the pane items come from it, and
            // MyScopeNode depends on the form view stored on the previous line.
            InitializeComputerDictionary();
            UpdateActionMenus();

            // The cast assumes the designer-added control is the first control on each tab page;
            // anything else there throws InvalidCastException.
            _dashBoardView = (StatusControl)tabPageGroupDashboard.Controls[0];
            _dashBoardView.GroupMode = true;
            _dashBoardView.Initialize(_groupFormView);
            // The first load passes false, whereas OnRefresh passes true.
            _dashBoardView.RefreshStatus(false);

            _reportView = (ReportingControl)tabPageGroupReports.Controls[0];
            _reportView.GroupMode = true;
            _reportView.Initialize(_groupFormView);

            _commandView = (SelectableItemsControl)tabPageGroupCommands.Controls[0];
            _commandView.GroupMode = true;
            _commandView.Initialize(_groupFormView);
            // Only the commands view gets this second InitializePage call after Initialize.
            _commandView.InitializePage();
        }

        public void ShowMessageBox(string caption, string text)
        {

            MessageBoxParameters mbp = new MessageBoxParameters();
            mbp.Caption = caption;
            mbp.Buttons = MessageBoxButtons.OKCancel;
            mbp.Text = text;

            // The box is shown through the console of the root node's snap-in rather than through
            // a WinForms MessageBox.
            DialogResult dr = Parts.Root.ScopeNodeManager.RootNode.SnapIn.Console.ShowDialog(mbp);
        }

        private void ClearActionMenu()
        {
            // Clears the pane items and then the selection data. There is no null check, so with
            // no form view the exception surfaces in UpdateActionMenus, which traces it and leaves
            // the pane unbuilt.
            _groupFormView.SelectionData.ActionsPaneItems.Clear();
            _groupFormView.SelectionData.Clear();
        }

        private void InitializeComputerDictionary()
        {
            List<string> groupComputerList = new List<string>();

            // Collects the names of the group's computers, resolving each group node to its
            // computer node by NodeInstanceId to read ComputerName.
            List<ComputerScopeNode> gxnList = Parts.Root.ScopeNodeManager.GetGroupComputers(MyScopeNode);
            foreach (ComputerScopeNode gxn in gxnList)
            {
                TvComputerNode cNode = Parts.Root.ScopeNodeManager.GetComputerNode(gxn.NodeInstanceId);
                groupComputerList.Add(cNode.ComputerName);
            }

            // Every known computer then gets an entry. Membership is tested with List.Contains,
            // which is case-sensitive, whereas UpdateActionMenu matches pane entries ignoring
            // case.
            List<TvComputerNode> xnList = Parts.Root.ScopeNodeManager.GetComputerNodes();
            _computers.Clear();
            foreach (TvComputerNode xn in xnList)
            {
                // Every computer starts ticked if it is in the group and unticked otherwise.
                // The map is cleared first, so any user ticks are reset.
                if (groupComputerList.Contains(xn.ComputerName))
                {
                    _computers[xn.ComputerName] = Tuple.Create(true, true);
                }
                else
                {
                    _computers[xn.ComputerName] = Tuple.Create(false, false);
                }
            }
        }

        private void UpdateActionMenus()
        {
            try
            {
                ClearActionMenu();

                Microsoft.ManagementConsole.Action action = null;

                if (_groupFormView != null && _groupFormView.SelectionData != null)
                {
                    // With no computers, the selection is cleared and no pane items are added.
                    if (_computers.Count == 0)
                    {
                        _groupFormView.SelectionData.Clear();
                        return;
                    }

                    // This is always true here, because the zero case returned above.
                    bool multiSelect = _computers.Count > 0;

                    _groupFormView.SelectionData.Update(
                        "test",
                        multiSelect,
                        null,
                        null);

                    bool showMore = false;

                    // group
                    foreach (var computer in _computers)
                    {
                        // Group members go straight into the pane as checkable actions whose
                        // display name and tag are the computer name. Any non-member only sets
                        // showMore; the else-if condition below is always true.
                        if (!computer.Value.Item1)
                        {
                            // not managed
                            showMore = true;
                        }
                        else if (computer.Value.Item1)
                        {
                            action = new Microsoft.ManagementConsole.Action(computer.Key, "Computer", -1, computer.Key);
                            action.Enabled = true;
                            action.Checked = computer.Value.Item2;

                            _groupFormView.SelectionData.ActionsPaneItems.Add(action);
                        }
                    }

                    // Non-members are placed after a separator in a "more computers" group, in map
                    // order. Because the map resets them to unticked, they appear unchecked until
                    // toggled.
                    if (showMore)
                    {
                        _groupFormView.SelectionData.ActionsPaneItems.Add(new ActionSeparator());

                        ActionGroup ag = new ActionGroup(FmString.MoreComputers, FmString.MoreComputersDescription, 2);

                        foreach (var computer in _computers)
                        {
                            if (!computer.Value.Item1)
                            {
                                // not managed
                                action = new Microsoft.ManagementConsole.Action(computer.Key, "Computer", 2, computer.Key);
                                action.Enabled = true;
                                action.Checked = computer.Value.Item2;

                                ag.Items.Add(action);
                            }
                        }

                        _groupFormView.SelectionData.ActionsPaneItems.Add(ag);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is traced and swallowed, which can leave the pane partly built.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Finds the pane action whose display name equals the entry (ignoring case), either at the
        /// top level or one level down inside an ActionGroup, and copies the map's tick into
        /// Checked. If the entry is not in the map, nothing changes.
        /// </summary>
        private void UpdateActionMenu(string entry)
        {
            try
            {
                bool found = false;

                if (_groupFormView != null && _groupFormView.SelectionData != null)
                {
                    foreach (var computer in _computers)
                    {
                        if (computer.Key.Equals(entry))
                        {
                            foreach (var item in _groupFormView.SelectionData.ActionsPaneItems)
                            {
                                if (item is Microsoft.ManagementConsole.Action)
                                {
                                    Microsoft.ManagementConsole.Action action = item as Microsoft.ManagementConsole.Action;
                                    if (action.DisplayName.Equals(computer.Key, StringComparison.OrdinalIgnoreCase))
                                    {
                                        action.Checked = computer.Value.Item2;
                                        found = true;
                                        // This break only leaves the pane loop; the found flag
                                        // checked below then stops the loop over computers.
                                        break;
                                    }
                                }
                                else if (item is ActionGroup)
                                {
                                    ActionGroup ag = item as ActionGroup;

                                    // The explicit Action type casts each group item; a non-Action
                                    // item would throw, and the catch below would trace it. Groups
                                    // built by UpdateActionMenus contain only actions.
                                    foreach (Microsoft.ManagementConsole.Action nestedItem in ag.Items)
                                    {
                                        if (nestedItem.DisplayName.Equals(computer.Key, StringComparison.OrdinalIgnoreCase))
                                        {
                                            nestedItem.Checked = computer.Value.Item2;
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (found)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Invoked when the view is shown
        /// </summary>
        internal async Task OnShow()
        {
            // Rebuilding on every show resets all ticks to group membership, so user ticks do not
            // survive a reshow or a tab switch.
            InitializeComputerDictionary();
            UpdateActionMenus();

            // The other two tabs are hidden before the selected one is shown, so only one child
            // view is active. The commands view is awaited, while the other two show
            // synchronously. Any index outside 0 to 2 does nothing.
            switch (tabControlGroupStatus.SelectedIndex)
            {
                case tabGroupDashboard:
                    _reportView.OnHide();
                    _commandView.OnHide();
                    _dashBoardView.OnShow();
                    break;

                case tabGroupReports:
                    _dashBoardView.OnHide();
                    _commandView.OnHide();
                    _reportView.OnShow();
                    break;

                case tabGroupCommands:
                    _dashBoardView.OnHide();
                    _reportView.OnHide();
                    await _commandView.OnShowAsync();                    
                    break;
            }
        }

        internal void OnHide()
        {
            // Only the selected tab is hidden; OnShow has already hidden the others.
            switch (tabControlGroupStatus.SelectedIndex)
            {
                case tabGroupDashboard:
                    _dashBoardView.OnHide();
                    break;

                case tabGroupReports:
                    _reportView.OnHide();
                    break;

                case tabGroupCommands:
                    _commandView.OnHide();
                    break;
            }
        }

        internal void OnRefresh()
        {
            // Only the dashboard reloads; the reports and commands cases do nothing.
            switch (tabControlGroupStatus.SelectedIndex)
            {
                case tabGroupDashboard:
                    _dashBoardView.RefreshStatus(true);
                    break;

                case tabGroupReports:
                    break;

                case tabGroupCommands:
                    break;
            }
        }

        /// <summary>
        /// An action named after a computer toggles its tick and is still forwarded to the selected
        /// view. For example, with B mapped to (true, true), action "B" becomes (true, false), the
        /// pane entry for B is unchecked, and the selected view then receives "B".
        /// </summary>
        internal async Task HandleAction (string action)
        {
            try
            {
                string entry;

                // adjust action results
                if (_computers.ContainsKey(action))
                {
                    entry = action;
                    // Tuples are immutable, so the entry is replaced with a new pair that keeps
                    // membership and inverts the tick.
                    _computers[entry] = Tuple.Create(_computers[entry].Item1, !_computers[entry].Item2);

                    UpdateActionMenu(entry);
                }

                switch (tabControlGroupStatus.SelectedIndex)
                {
                    case tabGroupDashboard:
                        _dashBoardView.HandleAction(action);
                        break;

                    case tabGroupReports:
                        await _reportView.HandleAction(action);
                        break;

                    case tabGroupCommands:
                        _commandView.HandleAction(action);
                        break;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Every tab switch runs the full OnShow, including rebuilding the map, which resets the
        /// ticks.
        /// </summary>
        private async void tabControlGroupStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            await OnShow();
        }

        #endregion
    }
}
