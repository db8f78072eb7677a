/*
 * A Windows Forms control, hosted in a Microsoft Management Console form view, that lists
 * configuration wizards and launches the chosen one. RefreshData fills the list from string
 * arrays. Selecting rows publishes a display name, a Start action and a help topic through the
 * form view's SelectionData. Double-clicking a row or choosing Start from the context menu runs
 * StartSelectedWizard, which picks a wizard by the row's tag, shows it through the snap-in console
 * and then reloads the recovery node's children. The form view must call Initialize before any
 * selection or launch, because the selection and launch code reads the form view it stores.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Parts.Wizards;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;
using Dp.Client;
using Valmebex.Oem;

namespace Valmebex.Ux.Views
{
    public sealed partial class ConfigurationControl : UserControl, IFormViewControl
    {
        public FmScopeNode MyScopeNode
        {
            // Returns null until Initialize has stored the form view; after that the cast throws
            // if the view's scope node is not an FmScopeNode.
            get { return _selectionFormView != null ? (FmScopeNode)_selectionFormView.ScopeNode : null; }
        }

        /// <summary>
        /// Set only by IFormViewControl.Initialize, and dereferenced without a null check by the
        /// selection handler and the wizard launch.
        /// </summary>
        private ConfigurationFormView _selectionFormView;

        public ConfigurationControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the image list and list view this
            // method configures.
            InitializePage();
        }

        private void InitializePage()
        {
            Dock = DockStyle.Fill;

            // AddStrip cuts the bitmap into images of the list's ImageSize; RefreshData gives
            // every row index 0.
            imageList1.Images.AddStrip(FmImage.Wizard.ToBitmap());

            listView1.View = System.Windows.Forms.View.Details;
            listView1.Columns.Add(new ColumnHeader {Text = FmString.ConfigurationOption, Width = 150});
            listView1.Columns.Add(new ColumnHeader { Text = FmString.Description, Width = 500 });
        }

        void IFormViewControl.Initialize(FormView parentSelectionFormView)
        {
            _selectionFormView = (ConfigurationFormView) parentSelectionFormView;
        }

        /// <summary>
        /// Each inner array needs at least three entries: [0] the tag that selects the wizard, [1]
        /// the row text, [2] the description. Fewer entries throw IndexOutOfRangeException. For
        /// example, {"tsm", name, text} gives a row that launches the TSM wizard.
        /// </summary>
        public void RefreshData(string[][] items)
        {
            // Clearing first makes each call replace the rows instead of appending to them.
            listView1.Items.Clear();
            foreach (var itemInfo in items)
            {
                var item = new ListViewItem();
                item.Tag = itemInfo[0];
                item.ImageIndex = 0;
                item.Text = itemInfo[1];
                item.SubItems.Add(itemInfo[2]);

                listView1.Items.Add(item);
            }
            // Resizing to content overrides the fixed widths set in InitializePage.
            foreach (ColumnHeader itm in listView1.Columns)
            {
                itm.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        private async void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            await StartSelectedWizard();
        }

        internal async Task StartSelectedWizard()
        {
            var dialogResult = DialogResult.OK;

            try
            {
                var computerAlias = ScopeNodeManager.GetIComputer(MyScopeNode);

                // Only the first selected row counts. With no selection, indexing throws, and the
                // catch below traces it.
                var wizardType = listView1.SelectedItems[0].Tag as string;
                // String.CompareTo compares using the current culture; zero means the tag matches.
                if (wizardType.CompareTo("local") == 0)
                {
                    var localConfigurationWizard = new LocalConfigurationWizard(MyScopeNode);
                    await localConfigurationWizard.RefreshAsync(computerAlias.Name);
                    dialogResult = ((ExtensibleComputerSnapIn)((Node)_selectionFormView.ScopeNode).SnapIn).Console.ShowDialog(localConfigurationWizard.Form);
                    // A Yes result chains the VSS diagnostics wizard; any other result ends this
                    // branch.
                    if (dialogResult == DialogResult.Yes)
                    {
                        var vssDiagnosticsWizard = new VssDiagnosticsWizard(MyScopeNode);
                        await vssDiagnosticsWizard.RefreshAsync();
                        ((ExtensibleComputerSnapIn)((Node)_selectionFormView.ScopeNode).SnapIn).Console.ShowDialog(vssDiagnosticsWizard.Form);
                    }
                }
                else if (wizardType.CompareTo("tsm") == 0)
                {
                    var tsmConfigurationWizard = new TsmConfigurationWizard(MyScopeNode);
                    await tsmConfigurationWizard.RefreshAsync(computerAlias.Name);
                    dialogResult = ((ExtensibleComputerSnapIn)((Node)_selectionFormView.ScopeNode).SnapIn).Console.ShowDialog(tsmConfigurationWizard.Form);
                    if (dialogResult == DialogResult.Yes)
                    {
                        var vssDiagnosticsWizard = new VssDiagnosticsWizard(MyScopeNode);
                        await vssDiagnosticsWizard.RefreshAsync();
                        ((ExtensibleComputerSnapIn)((Node)_selectionFormView.ScopeNode).SnapIn).Console.ShowDialog(vssDiagnosticsWizard.Form);
                    }
                }
                else if (wizardType.CompareTo("exchangeMR") == 0)
                {
                    var list = new ExchangeMRConfigurationWizard(MyScopeNode);
                    await list.RefreshAsync(computerAlias.Name);
                    dialogResult = ((ExtensibleComputerSnapIn)((Node)_selectionFormView.ScopeNode).SnapIn).Console.ShowDialog(list.Form);
                    {
                        if (dialogResult == DialogResult.Yes)
                        {
                            var vssDiagnosticsWizard = new VssDiagnosticsWizard(MyScopeNode);
                            await vssDiagnosticsWizard.RefreshAsync();
                            ((ExtensibleComputerSnapIn)((Node)_selectionFormView.ScopeNode).SnapIn).Console.ShowDialog(vssDiagnosticsWizard.Form);
                        }
                    }
                }

                // Runs for every tag except "waiting", including tags that opened no wizard, and
                // whatever result the dialog returned.
                if (wizardType.CompareTo("waiting") != 0 && MyScopeNode != null)
                {
                    var computerScopeNode = ScopeNodeManager.GetComputerScopeNode(MyScopeNode);
                    var nodeId = new Guid("{AD3A6FD8-DEE1-43ba-9BF0-3201BFA14BBF}");
                    // Looks up the computer node's child by its node-type GUID; the null check
                    // covers a computer without that child.
                    var recoveryScopeNode = (RecoverDataScopeNode)ScopeNodeManager.GetScopeNodeChildByType(computerScopeNode.NodeInstanceId, nodeId);
                    if (recoveryScopeNode != null)
                    {
                        await recoveryScopeNode.RefreshChildNodes();
                    }
                }
            }
            catch (Exception x)
            {
                // Every failure, including no selection or a wizard error, ends here and is only
                // traced; the user sees nothing.
                Tm.TraceException(Tm.TraceFm, x);
            }
        }

        /// <summary>
        /// Appends each selected row's text plus a newline, so rows "A" and "B" give "A\nB\n".
        /// </summary>
        private string GetSelectedItems()
        {
            var selectedItems = new StringBuilder();
            foreach (ListViewItem item in listView1.SelectedItems)
            {
                selectedItems.Append(item.Text+"\n");
            }
            return selectedItems.ToString();
        }
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
            {
                _selectionFormView.SelectionData.Clear();
            }
            else
            {
                // The multi-selection flag is true when more than one row is selected, while the
                // display name and help topic come from the first row only.
                _selectionFormView.SelectionData.Update(GetSelectedItems(), listView1.SelectedItems.Count > 1, null, null);

                _selectionFormView.SelectionData.DisplayName = listView1.SelectedItems[0].Text;

                // Clearing before adding keeps a single Start action however often the selection
                // changes.
                _selectionFormView.SelectionData.ActionsPaneItems.Clear();
                _selectionFormView.SelectionData.ActionsPaneItems.Add(new Action(FmString.Start, FmString.StartTheSelectedWizard, 28, "Start"));

                var itemTag = listView1.SelectedItems[0].Tag as string;
                // Any tag other than "local" or "tsm", including "exchangeMR", gets the
                // protect-and-recover help page.
                if (itemTag.CompareTo("local") == 0)
                {
                    _selectionFormView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.localConfigWiz);
                }
                else if (itemTag.CompareTo("tsm") == 0)
                {
                    _selectionFormView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.tsmConfigWiz);
                }
                else
                {
                    _selectionFormView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.protectRecoverData);
                }
            }
        }

        private void contextMenuStrip_ConfigWizard_Opening(object sender, CancelEventArgs e)
        {
            // The menu is rebuilt on each opening with one new Start item wired to the same
            // handler as the designer's item. Because it is the control's ContextMenuStrip, it can
            // open with no row selected; Start then only traces the failure.
            contextMenuStrip_ConfigWizard.Items.Clear();
            var item = new ToolStripMenuItem
            {
                Name = @"toolStripMenuItemStart",
                Text = FmString.Start,
            };
            item.Click += toolStripMenuItemStart_Click;
            item.Enabled = true;

            contextMenuStrip_ConfigWizard.Items.Add(item);
        }


        /// <summary>
        /// Same path as a double-click; exceptions inside StartSelectedWizard are caught there, so
        /// none reach this async void handler.
        /// </summary>
        private async void toolStripMenuItemStart_Click(object sender, EventArgs e)
        {
            await StartSelectedWizard();
        }
    }
}
