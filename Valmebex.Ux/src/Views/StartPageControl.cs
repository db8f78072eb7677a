/*
 * Builds a page of links from the scope tree. RefreshData clears the panel, adds two description
 * labels, then adds one link for each key for which FindNode finds a node under the local
 * computer. Clicking a link runs FindNode again for that key and selects the node through the form
 * view, so Initialize must have set the view first. Without a local computer node, the page shows
 * only the labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// The start page: one line per StartPageDataKey whose node stands in the tree under the
    /// local computer; its link selects that node.
    /// </summary>
    public class StartPageControl : UserControl, IFormViewControl
    {
        private FormView _formView;
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };

        public StartPageControl()
        {
            Controls.Add(_panel);
            Dock = DockStyle.Fill;
        }

        public void Initialize(FormView view)
        {
            _formView = view;
            RefreshData();
        }

        public void RefreshData()
        {
            // Rebuilding from scratch lets the page follow nodes added or removed since it was
            // last built.
            _panel.Controls.Clear();
            _panel.Controls.Add(new Label { AutoSize = true, Text = FmString.StartPageDescription1, Font = new Font(Font, FontStyle.Bold) });
            _panel.Controls.Add(new Label { AutoSize = true, Text = FmString.StartPageDescription2 });
            foreach (StartPageData data in GetStartPageData())
            {
                var link = new LinkLabel { AutoSize = true, Text = data.GotoLinkLabel1, Tag = data, Margin = new Padding(12, 6, 3, 0) };
                // The handler reads the data back from the clicked link's Tag rather than from the
                // loop variable.
                link.LinkClicked += (sender, e) => SelectNode((StartPageData)((Control)sender).Tag);
                _panel.Controls.Add(link);
            }
        }

        private static FmScopeNode LocalComputerScopeNode
        {
            // Looked up again on every read, not cached.
            get { return ScopeNodeManager.GetLocalComputerScopeNode(); }
        }

        private List<StartPageData> GetStartPageData()
        {
            var list = new startPageDataList();
            var computer = LocalComputerScopeNode;
            if (computer == null)
                return list;
            // Keys are visited in the order of their underlying values, which sets the order of
            // the links.
            foreach (StartPageDataKey key in Enum.GetValues(typeof(StartPageDataKey)))
            {
                FmScopeNode node = FindNode(key, out DataWorkLoadType workloadType);
                if (node != null)
                    list.Add(new StartPageData { Key = key, GotoLinkLabel1 = node.DisplayName, WorkloadType = workloadType, WorkloadInstance = node.DisplayName });
            }
            return list;
        }

        /// <summary>
        /// The node a key leads to: the local computer's dashboard, one of its Manage nodes, or
        /// the first workload node of the key's workload.
        /// </summary>
        private FmScopeNode FindNode(StartPageDataKey key, out DataWorkLoadType workloadType)
        {
            workloadType = DataWorkLoadType.SqlServer;
            var computer = LocalComputerScopeNode;
            if (computer == null)
                return null;
            // Only nodes whose computer node is the local computer are candidates, and null
            // entries in the list are skipped.
            var nodes = ScopeNodeManager.ScopeNodeList.Where(n => n != null && ScopeNodeManager.GetComputerScopeNode(n) == computer).ToList();
            switch (key)
            {
                case StartPageDataKey.DashBoard: return computer;
                case StartPageDataKey.Configuration: return nodes.OfType<ConfigurationMainScopeNode>().FirstOrDefault();
                case StartPageDataKey.Learning: return nodes.OfType<LearningScopeNode>().FirstOrDefault();
                case StartPageDataKey.Diagnostics: return nodes.OfType<DiagnosticsScopeNode>().FirstOrDefault();
                case StartPageDataKey.Reporting: return nodes.OfType<ReportingScopeNode>().FirstOrDefault();
                case StartPageDataKey.Scheduling: return nodes.OfType<SchedulingScopeNode>().FirstOrDefault();
                case StartPageDataKey.FavoriteLinks: return nodes.OfType<FavoriteLinksScopeNode>().FirstOrDefault();
                // The workload keys only set the type and fall through to the search below; any
                // key not named in the switch searches with the SqlServer type set above.
                case StartPageDataKey.ProtectExchange: workloadType = DataWorkLoadType.ExchangeServer; break;
                case StartPageDataKey.ProtectFileSystem: workloadType = DataWorkLoadType.FileSystem; break;
            }
            // An out parameter can't be captured by a lambda, so it is copied to a local first.
            // For example, ProtectFileSystem yields the first workload node whose tagged
            // IDataWorkload has type FileSystem, or null if there is none.
            var type = workloadType;
            return nodes.OfType<DataWorkloadScopeNode>().FirstOrDefault(n => (n.Tag as IDataWorkload)?.Type == type);
        }

        private void SelectNode(StartPageData data)
        {
            // The node is looked up again at click time, so a node removed since the page was
            // built gives null and nothing is selected.
            FmScopeNode node = FindNode(data.Key, out DataWorkLoadType workloadType);
            if (node != null)
                _formView.SelectScopeNode(node);
        }
    }
}
