/*
 * Runs an interactive command console inside a snap-in view. Text typed in richTextBoxCmd goes
 * through IssueCommand to one of two paths: PowerShell, run asynchronously for each credential
 * group of target computers, or a data-protection CLI through DpCommand, run one queued line at a
 * time. Output returns to richTextBoxOutput through SetOutputText, and worker callbacks are
 * marshalled to the UI thread by Invoke. The start methods, RunWorkerCompleted and ResetCmdWindow
 * share the flags _cmdInProgress and _cancelInProgress and the line queue, and HandleControls
 * reads them to set every button's state. A side grid lists module cmdlets, loaded once and
 * filtered by module toggles and a debounced search box. Initialize and RefreshData must run
 * before commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Capability.Manager.Mmc;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Scheduler;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts;
using Valmebex.Ux.Parts.Wizards;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using FmHelp = Valmebex.Oem.FmHelp;
using Root = Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.Views
{
    public partial class SelectableItemsControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The hosting form view, set only by Initialize. MyScopeNode returns null and
        /// UpdateActions does nothing while it is still null.
        /// </summary>
        private FmFormView _selectableItemsFormsView;

        /// <summary>
        /// Every submitted command in submission order, repeats included. Ctrl+Up and Ctrl+Down in
        /// the command box walk through it.
        /// </summary>
        private List<string> _commandHistory;
        /// <summary>
        /// Position in _commandHistory used by history navigation. Each new command sets it to the
        /// last entry, so the first Ctrl+Up after running a command shows the entry before it.
        /// </summary>
        private int _commandHistoryIndex;
        /// <summary>
        /// True from the moment a command starts until ResetCmdWindow clears it. While it is set,
        /// HandleControls disables the editing buttons and UpdateActions shows the cancel caption
        /// on the refresh action.
        /// </summary>
        private bool _cmdInProgress;
        /// <summary>
        /// Set by the Cancel button. RunWorkerCompleted reads it to stop taking queued lines and to
        /// report a cancel, and ResetCmdWindow clears it.
        /// </summary>
        private bool _cancelInProgress;
        /// <summary>
        /// PowerShell helper shared by interactive scripts, cmdlet help and the one-time cmdlet
        /// catalog load.
        /// </summary>
        private fm.PowerShellSupport.PoSh _ps;

        private Dictionary<string, PSSession> _psSessions;
        /// <summary>
        /// Whether the Cancel button may be shown. IssueCliCommand sets it when more than one line
        /// is still queued after the first has been taken.
        /// </summary>
        private bool _cancelButtonVisible = false;
        /// <summary>
        /// The workload supplied by RefreshData. Its Type selects the CLI tool, the prefix removed
        /// from typed commands and the server options appended to them.
        /// </summary>
        private IDataWorkload _workload;
        /// <summary>
        /// Runs CLI commands and raises the output, error, progress and completion callbacks that
        /// are passed to Start.
        /// </summary>
        private DpCommand _cmd;
        /// <summary>
        /// Lines of a multi-line CLI input that are still waiting to run. RunWorkerCompleted and
        /// the cls case take the next one from here.
        /// </summary>
        private Queue<string> _commandItemQueue;
        /// <summary>
        /// False until the CLI banner's marker line has been seen. Until then MonitorOutputHandler
        /// drops standard output, and each start method resets this flag.
        /// </summary>
        private bool _pastDpCliHeader;
        /// <summary>
        /// Created on first use by IsExchangeDAG and reused on later calls.
        /// </summary>
        private ExchangeManager _em;

        /// <summary>
        /// Static, so every instance shares it. It holds the last text SetOutputText wrote, and in
        /// CLI mode an identical line that follows it is dropped.
        /// </summary>
        private static string prevOutputText = "";
        /// <summary>
        /// Backing field of GroupMode. In group mode the target computers come from the selection
        /// in the parent group control, not from this view's scope node.
        /// </summary>
        private bool _groupMode = false;

        // CmdletSummary List
        private List<CmdletInfo> _cmdletInfoList;
        /// <summary>
        /// Unfiltered summaries of every loaded cmdlet. RefreshCmdletInfoSummary builds the grid's
        /// filtered list from this cache.
        /// </summary>
        private List<CmdletInfoSummary> _cmdletInfoSummaryListCache;
        /// <summary>
        /// The filtered list bound to the grid. It is replaced with a new list each time a module
        /// toggle changes.
        /// </summary>
        private FmBindingList<CmdletInfoSummary> _cmdletInfoSummaryList;

        /// <summary>
        /// Snapshot of the view's actions pane items, taken in Initialize.
        /// </summary>
        private ActionsPaneItem[] _parentActionsPaneItems;
        /// <summary>
        /// The single actions-pane entry, reused on every UpdateActions call. Its caption switches
        /// between Refresh and the cancel text, and its Tag alternates between the two case labels
        /// in HandleAction.
        /// </summary>
        private Microsoft.ManagementConsole.Action _actionRefresh;
        /// <summary>
        /// A new source is created for each PowerShell run, and the CancelRefresh action cancels
        /// it. CLI commands are cancelled through _cmd.Cancel instead.
        /// </summary>
        private CancellationTokenSource _cancelSource;

        /// <summary>
        /// True while the view is hidden. UpdateActions does nothing while it is set, so the
        /// actions pane is left untouched.
        /// </summary>
        private bool _inBackground;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the designer controls, resets them through InitializePage, then creates the
        /// helpers this instance owns. Any exception is traced and swallowed, so a failure leaves
        /// the control only partly set up instead of failing its host.
        /// </summary>
        public SelectableItemsControl()
        {
            try
            {
                this.InitializeComponent();
                InitializePage();
                Dock = DockStyle.Fill;

                // These tags are the values that IssueCommand, SetOutputText and
                // IsPowerShellCommand compare against. Choosing a menu item copies its tag onto
                // the split button.
                dPCLIToolStripMenuItem.Tag = "DPCmd";
                powerShellToolStripMenuItem.Tag = "POSHCmd";

                // Starting size, passed by reference to GetFixedWidthFontName along with the
                // request for a font name. Both boxes then use the same fixed-width font.
                int fontSize = 10;
                String fontName = I18N.GetFixedWidthFontName(ref fontSize);
                richTextBoxOutput.Font = new Font(fontName, fontSize);
                richTextBoxCmd.Font = new Font(fontName, fontSize);

                // _ps serves interactive PowerShell runs and _cmd serves CLI runs. Both are
                // created once and live as long as the control.
                _commandHistory = new List<string>();
                _ps = new fm.PowerShellSupport.PoSh();
                _psSessions = new Dictionary<string, PSSession>();
                _cmd = new DpCommand();
                _commandItemQueue = new Queue<string>();
                _commandHistory.Clear();

                // Hidden until a command starts. Each start method shows it, and ResetCmdWindow
                // hides it again.
                this.toolStripProgressBarCmd.Visible = false;
                HandleControls();
                richTextBoxCmd.Focus();
                // Created once. UpdateActions inserts this same instance into the actions pane
                // every time it runs.
                _actionRefresh = new Microsoft.ManagementConsole.Action(FmString.Refresh, FmString.RefreshTheReport, 25, "Refresh");
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// True when the command-type button's Tag is POSHCmd, compared without regard to case.
        /// </summary>
        public bool PowerShellCommand
        {
            get
            {
                return IsPowerShellCommand();
            }
        }

        public bool GroupMode
        {
            get
            {
                return _groupMode;
            }
            set
            {
                _groupMode = value;
            }
        }

        /// <summary>
        /// Null until Initialize supplies a view. HandleControls checks for null before it resolves
        /// the computer.
        /// </summary>
        public FmScopeNode MyScopeNode
        {
            get
            {
                if (_selectableItemsFormsView != null)
                {
                    return (FmScopeNode)_selectableItemsFormsView.ScopeNode;
                }
                return null;
            }
        }

        /// <summary>
        /// OnHide sets this and OnShowAsync clears it. While it is true, UpdateActions leaves the
        /// actions pane alone.
        /// </summary>
        public bool InBackground
        {
            get
            {
                return _inBackground;
            }
            set
            {
                _inBackground = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets both text boxes, the Cancel button, the command type and the cmdlet toggles to
        /// their starting state. The constructor calls it before GroupMode can be set, so the group
        /// branch applies only on a later call. Setting Checked raises the toggles' CheckedChanged
        /// handlers, and these do nothing until the cmdlet cache has been loaded.
        /// </summary>
        public void InitializePage()
        {
            this.richTextBoxCmd.Clear();
            this.richTextBoxOutput.Clear();
            this.toolStripButtonCancel.Image = FmImage.Delete.ToBitmap();
            this.toolStripButtonCancel.Text = FmString.Cancel;
            this._cancelButtonVisible = false;
            this.toolStripButtonCancel.Visible = this._cancelButtonVisible;
            this.toolStripButtonCancel.Enabled = false;
            // The split button starts in PowerShell mode, and this Tag drives the dispatch in
            // IssueCommand.
            this.toolStripSplitButtonCmdType.Text = "PowerShell";
            this.toolStripSplitButtonCmdType.Tag = "POSHCmd";
            this.richTextBoxOutput.WordWrap = false;
            this.toolStripButtonDisplayAsList.Visible = false;
            this.toolStripButtonDisplayAsList.Visible = true;
            this.toolStripButtonCmdletChooser.Enabled = true;
            this.toolStripButtonCmdletChooser.Checked = true;
            this.splitContainerCmdletDisplay.Panel2Collapsed = false;
            // Fills any {0} placeholder in the resource text with FCM. After the first call that
            // placeholder is gone, so a second call leaves the text unchanged.
            toolStripButtonCmdletsFileSystem.Text = string.Format(toolStripButtonCmdletsFileSystem.Text, "FCM");
            // Every toggle is cleared here. RefreshData later checks the one that matches the
            // workload type.
            toolStripButtonCmdletsFileSystem.Checked = false;
            toolStripButtonCmdletsDpSql.Checked = false;
            toolStripButtonCmdletsDpExchange.Checked = false;
            toolStripButtonCmdletsMmc.Checked = false;
            if (GroupMode)
            {
                toolStripButtonCmdletsFileSystem.Checked = true;
                toolStripButtonCmdletsDpSql.Checked = true;
                toolStripButtonCmdletsDpExchange.Checked = true;
                toolStripButtonCmdletsMmc.Checked = true;
            }
        }

        /// <summary>
        /// Returns true when the type name of the scope node's parent differs, ignoring case, from
        /// the group scope node type name. It dereferences the view, so Initialize must have run
        /// first.
        /// </summary>
        private bool IsThisGroupControl()
        {
            bool group = false;
            FmScopeNode n = (FmScopeNode)_selectableItemsFormsView.ScopeNode;
            string name = n.Parent.GetType().ToString();
            if (!name.Equals("Valmebex.Ux.GroupScopeNode", StringComparison.OrdinalIgnoreCase))
            {
                group = true;
            }
            return group;
        }

        /// <summary>
        /// Shows an OK/Cancel box through the snap-in console's ShowDialog with the given caption
        /// and text.
        /// </summary>
        private void ShowMessageBox(string caption, string text)
        {
            MessageBoxParameters mbp = new MessageBoxParameters();
            mbp.Caption = caption;
            mbp.Buttons = MessageBoxButtons.OKCancel;
            mbp.Text = text;
            DialogResult response = ((Node)Root.ScopeNodeManager.RootNode).SnapIn.Console.ShowDialog(mbp);
        }

        /// <summary>
        /// True only when three conditions hold: the workload is ExchangeServer, ExchangeManager
        /// reports a non-empty DAG name, and the DAGNODe option in the file named by
        /// Files.DpExchangeCfgFile is non-empty. When it is true, backup, delete, query TSM and
        /// restore leave out the /excserver and /fromexcserver options they would otherwise append.
        /// </summary>
        private bool IsExchangeDAG()
        {
            bool dag = false;
            if (_workload != null && _workload.Type == DataWorkLoadType.ExchangeServer)
            {
                if (_em == null)
                {
                    _em = new ExchangeManager();
                }
                if (_em != null && !string.IsNullOrEmpty(_em.GetDAGName()))
                {
                    string dagNode = DpCommon.GetOption(Files.DpExchangeCfgFile, "DAGNODe");
                    dag = !string.IsNullOrEmpty(dagNode);
                }
            }
            return dag;
        }

        /// <summary>
        /// Must run before the console is used. It stores the view that MyScopeNode, UpdateActions
        /// and scheduling rely on, and it takes a snapshot of the view's current actions pane
        /// items.
        /// </summary>
        public void Initialize(FormView view)
        {
            _selectableItemsFormsView = (FmFormView)view;
            _parentActionsPaneItems = _selectableItemsFormsView.SelectionData.ActionsPaneItems.ToArray();
        }

        /// <summary>
        /// Records the workload and checks the cmdlet toggle that matches its type, which refilters
        /// the grid through CheckedChanged. Toggles for other types keep their state, so repeated
        /// calls with different workloads leave several modules checked. A null workload throws
        /// inside the try block and is only traced.
        /// </summary>
        public void RefreshData(IDataWorkload workload)
        {
            try
            {
                _workload = workload;
                if (_workload.Type == DataWorkLoadType.SqlServer)
                {
                    toolStripButtonCmdletsDpSql.Checked = true;
                }
                else if (_workload.Type == DataWorkLoadType.ExchangeServer)
                {
                    toolStripButtonCmdletsDpExchange.Checked = true;
                }
                else if (_workload.Type == DataWorkLoadType.FileSystem)
                {
                    toolStripButtonCmdletsFileSystem.Checked = true;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Entry point for running the command box. Empty or whitespace-only text is ignored, and
        /// text that is exactly cls after trimming only clears the output. Everything else goes to
        /// the PowerShell or CLI path chosen by the split button's Tag; an unrecognized Tag does
        /// nothing.
        /// </summary>
        private void IssueCommand()
        {
            string text = richTextBoxCmd.Text.Trim();
            if (text.Length > 0)
            {
                if (text.Equals("cls"))
                {
                    this.richTextBoxOutput.Clear();
                }
                else
                {
                    switch (toolStripSplitButtonCmdType.Tag.ToString())
                    {
                        case "POSHCmd":
                            IssuePowerShellCommand(text);
                            break;
                        case "DPCmd":
                            IssueCliCommand(text);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Converts a 'done/total' report into a bar percentage. The captured itemsComplete stays 0
        /// in the caller, so the value comes from the first number in the report. For '2/4' with
        /// itemsTotal 4, the bar is set to (0 + 2) / 4 * 100 = 50. If that part is not a number,
        /// only the captured count is used.
        /// </summary>
        private void UpdateProgress(double itemsComplete, double itemsTotal, string progressText, string message)
        {
            Tm.TraceInformation(Tm.TraceUx, string.Format("{0} : {1}", message, progressText));
            double progressValue = 0;

            if (Double.TryParse(progressText.Split('/')[0], out progressValue))
            {
                itemsComplete += progressValue;
            }
            toolStripProgressBarCmd.Value = (int)((itemsComplete / itemsTotal) * 100);
        }

        /// <summary>
        /// Runs a PowerShell script from the command box. It prepares the progress bar and control
        /// state, resolves the target computers and builds a select-and-format suffix. It then
        /// awaits IssuePowerShellCommandAsync and writes the combined text to the output. The await
        /// resumes on the UI thread, so the code after it can touch controls directly.
        /// </summary>
        private async void IssuePowerShellCommand(String script)
        {
            Tm.TraceEnter(Tm.TraceFm);

            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Step = 1;
            toolStripProgressBarCmd.Minimum = 0;
            toolStripProgressBarCmd.Maximum = 100;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Blocks;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;
           
            // The progress lambda captures both variables, so UpdateProgress sees the later
            // assignment to itemsTotal. Nothing here changes itemsComplete after this line.
            double itemsComplete = 0;
            double itemsTotal = 0;
            // Progress<T> posts each report to the context it was created on, so UpdateProgress
            // runs on the UI thread.
            IProgress<string> progress = new Progress<string>(
                s => UpdateProgress(itemsComplete, itemsTotal, s, "Command")
                );



            _cmdInProgress = true;
            UpdateActions();
            this.HandleControls();
            _pastDpCliHeader = false;

            // Input stays locked until ResetCmdWindow enables the box again.
            this.richTextBoxCmd.Enabled = false;
            this.richTextBoxOutput.Clear();

            // The script is recorded before it runs, so a run that fails still appears in the
            // history.
            _commandHistory.Add(script);
            _commandHistoryIndex = _commandHistory.Count - 1;

            List<IComputer> icomputers = new List<IComputer>();
            string pipeSelect = "";
            // In group mode the targets are the computers selected in the parent group control;
            // otherwise the single target is the computer behind this view's scope node.
            if (GroupMode)
            {
                icomputers = GetSelectedIComputers();
            }
            else
            {
                var computer = Root.ScopeNodeManager.GetIComputer(MyScopeNode);
                icomputers.Add(computer);
            }


            if (icomputers.Count > 0)
            {
                // Rewrites get-help as help, so 'get-help Get-Item' becomes 'help Get-Item'. The
                // next check then treats it as help and adds no select pipe.
                if (script.Trim().StartsWith("get-help", StringComparison.OrdinalIgnoreCase))
                {
                    script = script.Trim().Substring(4);
                }
                // Only non-help scripts get the select that drops the RunSpaceId property. With no
                // target computers, no select is added at all.
                if ( ! script.Trim().StartsWith("help", StringComparison.OrdinalIgnoreCase))
                {
                    pipeSelect = " | select * -ExcludeProperty RunSpaceId";
                }
            }
            foreach (IComputer iComputer in icomputers)
            {
                Tm.TraceInformation(Tm.TraceFm, string.Format("Issuing command to computer: {0}", iComputer));
            }

            string postScript = null;
            // PowerShell always formats the output and converts it to a string 350 columns wide:
            // as a list when the toggle is checked, as an autosized table otherwise. An example
            // table suffix is ' | select * -ExcludeProperty RunSpaceId | ft -autosize | out-string
            // -Width 350'.
            if (toolStripButtonDisplayAsList.Checked)
            {
                postScript = string.Format("{0} | fl | out-string -Width 350", pipeSelect);
            }
            else
            {
                postScript = string.Format("{0} | ft -autosize | out-string -Width 350", pipeSelect);
            }

            Tm.TraceInformation(Tm.TraceFm, string.Format("Issuing command: {0}", script));

            itemsTotal = icomputers.Count;
            // HandleAction's CancelRefresh case cancels this token. The async method checks it
            // before each credential group, not during a group.
            _cancelSource = new CancellationTokenSource();
            string outputText;
            try
            {
                // On success the output is written, the window is reset and the actions pane
                // caption is refreshed. An exception is only traced.
                outputText = await IssuePowerShellCommandAsync(script, postScript, icomputers, _cancelSource.Token, progress);
                SetOutputText(outputText + Environment.NewLine);
                ResetCmdWindow();
                _cmdInProgress = false;
                UpdateActions();
                // Returns the action's Tag to the Refresh label, which matches the idle state.
                _actionRefresh.Tag = "Refresh";
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Runs the script once per credential group and joins all results into one string.
        /// Computers that share a credential go in one call with their names. In each group's
        /// output, errors come first, each prefixed by the computer that raised it, followed by the
        /// string form of each returned object. A 'done/total' report follows each group.
        /// Cancellation is checked only between groups, and an exception ends the loop, returning
        /// whatever text has been gathered so far.
        /// </summary>
        private async Task<String> IssuePowerShellCommandAsync(String script, String postScript,
                    List<IComputer> selectedIComputers, CancellationToken cancel, IProgress<string> progress)
        {
            Dictionary<string, Tuple<PSCredential, List<IComputer>>> inComputersByCredential =
                Valmebex.Model.Computer.GetIComputersByCredential(selectedIComputers);
            PSCredential credential = null;
            List<IComputer> icomputers = null; ;
            StringBuilder outputContent = new StringBuilder();
            List<ErrorRecord> errors = new List<ErrorRecord>();
            fm.PowerShellSupport.PoSh poSh = new fm.PowerShellSupport.PoSh();
            // Total used for progress. For three selected computers split into groups of two and
            // one, the reports are '2/3' and then '3/3'.
            int itemsTotal = (selectedIComputers == null ? 1 : selectedIComputers.Count);
            int itemsComplete = 0;
            int itemsLocal = 0;

            
            RemotingErrorRecord e = null;
            string computerName = string.Empty;
            try
            {
                foreach (string cred in inComputersByCredential.Keys)
                {
                    if (cancel.IsCancellationRequested) break;
                    // For the LocalComputer key, no computer names or credential are passed, and
                    // the group counts as a single item for progress.
                    if ("LocalComputer".Equals(cred))
                    {
                        credential = null;
                        icomputers = null;
                        itemsLocal = 1;
                    }
                    else
                    {
                        credential = inComputersByCredential[cred].Item1;
                        icomputers = inComputersByCredential[cred].Item2;
                        itemsLocal = (icomputers == null ? 1 : icomputers.Count);
                    }
                    List<string> computerNames = null;
                    if (icomputers != null)
                    {
                        computerNames = new List<string>();
                        foreach (var c in icomputers)
                        {
                            computerNames.Add(c.Name);
                        }
                    }

                    // The four module toggles' current states are passed with the script, the
                    // target names, the credential and the suffix.
                    Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(
                        toolStripButtonCmdletsFileSystem.Checked,
                        toolStripButtonCmdletsDpSql.Checked,
                        toolStripButtonCmdletsDpExchange.Checked,
                        toolStripButtonCmdletsMmc.Checked,
                        script, computerNames, credential, null, postScript);

                    foreach (ErrorRecord er in results.Item2)
                    {
                        // A remoting error carries the name of the computer it came from. Any
                        // other error is attributed to this machine's name.
                        e = er as RemotingErrorRecord;
                        if (e != null)
                        {
                            computerName = e.OriginInfo.PSComputerName;
                        }
                        else
                        {
                            computerName = System.Environment.MachineName;
                        }
                        // Each error becomes a line of the form '<computer> - <error text>' ending
                        // in \n.
                        outputContent.AppendFormat("{0} - {1}\n", computerName, er.ToString());
                    }
                    foreach (PSObject psOutObject in results.Item1)
                    {
                        outputContent.AppendLine(psOutObject.ToString());
                    }
                    // itemsLocal counts every named computer in the group, so progress advances by
                    // the size of the group.
                    itemsComplete = itemsComplete + itemsLocal;
                    progress.Report(string.Format("{0}/{1}", itemsComplete, itemsTotal));
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return outputContent.ToString();
        }

        /// <summary>
        /// Resolves the target computers. Outside group mode this is the single computer of this
        /// scope node; in group mode it is each computer name selected in the GroupStatusControl
        /// three parents up. Any exception, such as a different parent chain, is traced, and the
        /// list gathered so far is returned, which may be empty.
        /// </summary>
        private List<IComputer> GetSelectedIComputers()
        {
            List<IComputer> selectedIComputers = new List<IComputer>();
            try
            {
                if (!GroupMode)
                {
                    IComputer computer = Root.ScopeNodeManager.GetIComputer(MyScopeNode);
                    selectedIComputers.Add(computer);
                }
                else
                {
                    List<String> computerNames = ((GroupStatusControl)this.Parent.Parent.Parent).GetSelectedComputers();
                    foreach (String name in computerNames)
                    {
                        IComputer ic = Root.ScopeNodeManager.GetIComputer(name);
                        selectedIComputers.Add(ic);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return selectedIComputers;
        }

        /// <summary>
        /// Starts a CLI batch. It clears the output, records the whole input as one history entry,
        /// splits it on newline characters, queues each non-empty line and runs the first. With
        /// three lines, two remain queued after the first is taken, so Cancel becomes visible. With
        /// two lines only one remains, and Cancel stays hidden.
        /// </summary>
        private void IssueCliCommand(string command)
        {
            try
            {
                this.richTextBoxOutput.Clear();
                _commandHistory.Add(command);
                _commandHistoryIndex = _commandHistory.Count - 1;
                // Each non-empty line becomes a queued command. The first runs at once, and
                // RunWorkerCompleted (or a cls line, which starts nothing) starts the next one
                // until the queue is empty or a cancel is requested.
                Regex matchNewline = new Regex(@"\n");
                // Splitting on \n alone leaves a trailing \r on any line that ended in CRLF.
                string[] commandlist = matchNewline.Split(command);

                _commandItemQueue.Clear();
                foreach (string commandItem in commandlist)
                {
                    commandItem.Trim();
                    if (commandItem.Length > 0)
                    {
                        _commandItemQueue.Enqueue(commandItem);
                    }
                }
                if (_commandItemQueue.Count() > 0)
                {
                    string newCommand = _commandItemQueue.Dequeue();
                    _cancelButtonVisible = _commandItemQueue.Count() > 1;
                    toolStripButtonCancel.Visible = _cancelButtonVisible;
                    IssueCliCommandHelper(newCommand);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Classifies one line with GetCommand and starts it. Each recognized verb has its own
        /// method that adds the server options it needs. The cls case clears the output and moves
        /// on without starting a process. Anything else goes through the default branch, which
        /// removes the tool prefix but adds no options. Returns the command text after the prefix
        /// has been removed.
        /// </summary>
        private string IssueCliCommandHelper(string commandIn)
        {
            cliCommand cmd = GetCommand(commandIn);
            switch (cmd)
            {
                case cliCommand.cls:
                    this.richTextBoxOutput.Clear();
                    // Nothing is started, so RunWorkerCompleted will not run: the next queued
                    // line starts here, or the window is reset.
                    if (_commandItemQueue.Count() > 0)
                    {
                        IssueCliCommandHelper(_commandItemQueue.Dequeue());
                    }
                    else
                    {
                        ResetCmdWindow();
                    }
                    break;
                case cliCommand.backup:
                    processBackupCommand(commandIn);
                    break;
                case cliCommand.delete:
                    processDeleteBackupCommand(commandIn);
                    break;
                case cliCommand.restore:
                    processRestoreCommand(commandIn);
                    break;
                case cliCommand.querytsm:
                    processQueryTSMCommand(commandIn);
                    break;
                case cliCommand.querysql:
                case cliCommand.queryexchange:
                    processQueryDPCommand(commandIn);
                    break;
                case cliCommand.changetsmp:
                    processChangeTSMPassCommand(commandIn);
                    break;
                default:
                    // Follows the same start sequence as the process methods: mark busy, lock
                    // input, show a marquee bar, choose the tool from the workload type, then
                    // start _cmd with the four callbacks.
                    bool allowCommand = true;
                    _cmdInProgress = true;
                    this.HandleControls();
                    _pastDpCliHeader = false;
                    // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
                    toolStripProgressBarCmd.Visible = true;
                    toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
                    toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;


                    this.richTextBoxCmd.Enabled = false;
                    toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;


                    DpCommand.DpCommandType dpcmd = DpCommand.DpCommandType.DpUndefined;
                    // dpcmd selects the tool, and a typed tool name is removed from the front of
                    // the text, so 'tdpsqlc query sql' becomes 'query sql'.
                    if (_workload.Type == DataWorkLoadType.SqlServer)
                    {
                        dpcmd = DpCommand.DpCommandType.DpSQL;
                        if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                        {
                            commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                        }
                    }
                    else if (_workload.Type == DataWorkLoadType.ExchangeServer)
                    {
                        dpcmd = DpCommand.DpCommandType.DpExchange;
                        if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                        {
                            commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                        }

                    }
                    else if (_workload.Type == DataWorkLoadType.FileSystem)
                    {
                        dpcmd = DpCommand.DpCommandType.FcmFileSystem;
                        if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                        {
                            commandIn = commandIn.Substring("fcmcli".Length).Trim();
                        }
                    }
                    else
                    {
                        // error
                        Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                        // Any other workload type, for example Volumes, starts nothing and returns
                        // the window to idle.
                        allowCommand = false;
                        ResetCmdWindow();
                    }

                    if (allowCommand)
                    {
                        // Completion is reported to RunWorkerCompleted, which runs the next queued
                        // line or resets the window.
                        this._cmd.Start(dpcmd, commandIn,
                            new DataReceivedEventHandler(MonitorOutputHandler),
                            new DataReceivedEventHandler(MonitorErrorHandler),
                            new ProgressChangedEventHandler(ProgressChanged),
                            new RunWorkerCompletedEventHandler(RunWorkerCompleted));
                    }
                    break;
            } // end switch
            return commandIn;
        }

        /// <summary>
        /// Maps one CLI line to a command kind after lower-casing it, trimming it and removing a
        /// leading tool name. Only the first token is tested, in the order backup, restore, delete,
        /// changetsmp, query, cls. Most patterns are unanchored substring matches, so a token
        /// containing 'back' counts as backup and one containing 'q' starts a query check. For
        /// example, 'tdpsqlc q tsm' gives querytsm, 'rest' gives restore and 'set x' gives other.
        /// </summary>
        private cliCommand GetCommand(string commandIn)
        {
            Regex matchBackup = new Regex("backu?p?");
            // Anchored only at the end, so 'restore' and 'rest' match, as does any token that ends
            // with one of them.
            Regex matchRestore = new Regex("rest(o?r?e?)$");
            Regex matchDelete = new Regex("dele?t?e?");
            Regex matchQuery = new Regex("qu?e?r?y?");
            Regex matchTSM = new Regex("tsm");
            Regex matchSQL = new Regex("sql");
            Regex matchExchange = new Regex("excha?n?g?e?");
            Regex matchCls = new Regex("cls");
            // Matches changetsmp alone or followed by one of the listed endings up to the end of
            // the token, such as changetsmpa or changetsmpassword.
            Regex matchChangeTSMPass = new Regex("changetsmp(a?(as)?(ass)?(assw)?(asswo)?(asswor)?(assword)?)$");

            string commandString = commandIn.Trim().ToLower();
            if (commandString.StartsWith("tdpsqlc"))
            {
                commandString = commandString.Substring("tdpsqlc".Length).Trim();
            }
            else if (commandString.StartsWith("tdpexcc"))
            {
                commandString = commandString.Substring("tdpexcc".Length).Trim();
            }
            else if (commandString.StartsWith("fcmcli"))
            {
                commandString = commandString.Substring("fcmcli".Length).Trim();
            }
            // Split() with no arguments splits on any whitespace and keeps the empty entries, so
            // repeated spaces produce empty tokens.
            string[] array = commandString.Split();

            cliCommand c = cliCommand.other;

            if (matchBackup.IsMatch(array[0]))
            {
                c = cliCommand.backup;
            }
            else if (matchRestore.IsMatch(array[0]))
            {
                c = cliCommand.restore;
            }
            else if (matchDelete.IsMatch(array[0]))
            {
                c = cliCommand.delete;
            }
            else if (matchChangeTSMPass.IsMatch(array[0]))
            {
                c = cliCommand.changetsmp;
            }
            else if (matchQuery.IsMatch(array[0]) && array.Length > 1)
            {
                // Skips the empty tokens left by repeated spaces. 'query   sql' with three spaces
                // splits into query, two empty strings and sql, so index ends at 3. A query whose
                // target matches none of the three patterns stays other.
                int index = 1;
                for (; index < array.Length; index++)
                {
                    if (array[index].Length > 0)
                    {
                        break;
                    }
                }
                if (matchTSM.IsMatch(array[index]))
                {
                    c = cliCommand.querytsm;
                }
                else if (matchSQL.IsMatch(array[index]))
                {
                    c = cliCommand.querysql;
                }
                else if (matchExchange.IsMatch(array[index]))
                {
                    c = cliCommand.queryexchange;
                }
            }
            else if (matchCls.IsMatch(array[0]))
            {
                c = cliCommand.cls;
            }
            else
            {
                c = cliCommand.other;
            }
            return c;
        }

        /// <summary>
        /// Appends one line to the output and scrolls to it. Null text and a bare newline are
        /// ignored. In CLI mode, a line equal to the one written just before it is also dropped, so
        /// two identical consecutive lines appear once. Because prevOutputText is static, the
        /// comparison can span instances.
        /// </summary>
        private void SetOutputText(String text)
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (text != null)
            {
                string s = toolStripSplitButtonCmdType.Tag.ToString();
                bool ok = false;
                if ("POSHCmd".Equals(s))
                {
                    ok = !text.Equals(Environment.NewLine);
                }
                else
                {
                    ok = !text.Equals(prevOutputText) && !text.Equals(Environment.NewLine);
                }
                if (ok)
                {
                    // The text is recorded in PowerShell mode too, so the first CLI line after a
                    // PowerShell run is compared with the PowerShell output.
                    prevOutputText = text;
                    richTextBoxOutput.AppendText(text + Environment.NewLine);
                    // This will cause the output text box to scroll to the end. 
                    // This helps if the output is large and we want the user to see the end of it.
                    int newEnd = this.richTextBoxOutput.Text.Length;
                    this.richTextBoxOutput.Select(newEnd, 0);
                    this.richTextBoxOutput.ScrollToCaret();
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }


        /// <summary>
        /// Standard-output callback from the CLI command; it may arrive off the UI thread, hence
        /// the InvokeRequired check. Lines are discarded until one contains either banner marker,
        /// and that marker line is dropped as well. Each later line goes to SetOutputText through a
        /// blocking Invoke. Null data is ignored.
        /// </summary>
        private void MonitorOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (outLine.Data != null)
            {
                if (!_pastDpCliHeader)
                {
                    if (outLine.Data.Contains("(C)") || outLine.Data.Contains("IBM Corporation"))
                    {
                        _pastDpCliHeader = true;
                        return;
                    }
                }
                else
                {
                    if (this.richTextBoxOutput.InvokeRequired)
                    {
                        SetTextCallback d = new SetTextCallback(SetOutputText);
                        this.Invoke(d, new object[] { outLine.Data });
                    }
                    else
                    {
                        SetOutputText(outLine.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Error-output callback. It applies no banner filter, so error lines appear even before
        /// the banner has been seen. Null data is passed to SetOutputText, which ignores it.
        /// </summary>
        private void MonitorErrorHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (this.richTextBoxOutput.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetOutputText);
                this.Invoke(d, new object[] { outLine.Data });
            }
            else
            {
                SetOutputText(outLine.Data);
            }
        }

        /// <summary>
        /// Always calls Invoke without checking InvokeRequired, so the worker waits until
        /// SetProgress has run on the UI thread.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            SetProgressCallback d = new SetProgressCallback(SetProgress);
            this.Invoke(d, new object[] { e.ProgressPercentage });
        }

        /// <summary>
        /// Completion callback for every CLI start. It builds a status line from the error, the
        /// cancel flag or the result. A result of 'true' means Completed; any other result reports
        /// _cmd.ReturnCode and _cmd.Errors. It then starts the next queued line, or, if the queue
        /// is empty or a cancel was requested, resets the window and prints the status. Only the
        /// last line's status in a batch is printed.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string text = string.Empty;
            if (e.Error != null)
            {
                text = e.Error.Message;
            }
            else if (e.Cancelled)
            {
                text = FmString.Cancelled;
            }
            else
            {
                // The result is converted to text and compared with 'true' after lower-casing, so
                // a boolean true and the string 'True' both count as success.
                text = e.Result.ToString();
                if (_cancelInProgress)
                {
                    text = FmString.Canceled;
                }
                else if (text.ToLower().CompareTo("true") == 0)
                {
                    text = FmString.Completed;
                }
                else
                {
                    text = string.Format(FmString.CompletedWithErrors, _cmd.ReturnCode, _cmd.Errors);
                }
            }

            // run all next commands in queue
            if (_commandItemQueue.Count() > 0 && !_cancelInProgress)
            {
                // On cancel the remaining lines stay in the queue, and IssueCliCommand clears the
                // queue before the next batch.
                string newCommand = _commandItemQueue.Dequeue();
                IssueCliCommandHelper(newCommand);
            }
            else
            {

                // ResetCmdWindow clears _cancelInProgress, which has already been read above to
                // choose the status text.
                ResetCmdWindow();

                if (this.richTextBoxOutput.InvokeRequired)
                {
                    SetTextCallback d = new SetTextCallback(SetOutputText);
                    this.Invoke(d, new object[] { text });
                }
                else
                {
                    SetOutputText(text);
                }
            }
        }

        private void SetProgress(int progress)
        {
        }

        /// <summary>
        /// Starts a backup line. After removing the tool prefix, it names the target server when
        /// the command does not already do so. For a SqlServer workload whose name differs from
        /// this machine's, ' /sqlserver=&lt;workload name&gt;' is appended; for an ExchangeServer
        /// workload outside a DAG, ' /excserver=&lt;workload name&gt;' is appended. On machine SRV1
        /// with workload SRV2, 'backup db1 full' becomes 'backup db1 full /sqlserver=SRV2'.
        /// </summary>
        private void processBackupCommand(string commandIn)
        {
            bool allowCommand = true;
            _cmdInProgress = true;
            this.HandleControls();
            _pastDpCliHeader = false;
            // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;


            this.richTextBoxCmd.Enabled = false;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;

            DpCommand.DpCommandType cmd = DpCommand.DpCommandType.DpUndefined;
            if (_workload.Type == DataWorkLoadType.SqlServer)
            {
                cmd = DpCommand.DpCommandType.DpSQL;
                string machine = Environment.MachineName.ToLowerInvariant();
                if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                {
                    commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                }
                // The whole workload name is compared without regard to case, so an instance name
                // such as SRV1\INST differs from machine SRV1 and still gets the option.
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/sqlserver"))
                {
                    commandIn = commandIn + string.Format(" /sqlserver={0}", _workload.Name);
                }
            }
            else if (_workload.Type == DataWorkLoadType.ExchangeServer)
            {
                cmd = DpCommand.DpCommandType.DpExchange;
                if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                {
                    commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                }
                // A typed /excserver is kept as it is; the check looks for that substring anywhere
                // in the lower-cased command.
                if (!IsExchangeDAG() && !commandIn.ToLowerInvariant().Contains("/excserver"))
                {
                    commandIn = commandIn + " /excserver=" + _workload.Name;
                }

            }
            else if (_workload.Type == DataWorkLoadType.FileSystem)
            {
                cmd = DpCommand.DpCommandType.FcmFileSystem;
                if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                {
                    commandIn = commandIn.Substring("fcmcli".Length).Trim();
                }
            }
            else
            {
                // error
                Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                allowCommand = false;
                ResetCmdWindow();
            }

            if (allowCommand)
            {
                this._cmd.Start(cmd, commandIn,
                    new DataReceivedEventHandler(MonitorOutputHandler),
                    new DataReceivedEventHandler(MonitorErrorHandler),
                    new ProgressChangedEventHandler(ProgressChanged),
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted));
            }
        }

        /// <summary>
        /// Starts a delete line. The steps match backup, but the options appended are
        /// /fromsqlserver and /fromexcserver.
        /// </summary>
        private void processDeleteBackupCommand(string commandIn)
        {
            bool allowCommand = true;
            _cmdInProgress = true;
            this.HandleControls();
            _pastDpCliHeader = false;
            // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;


            this.richTextBoxCmd.Enabled = false;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;

            DpCommand.DpCommandType cmd = DpCommand.DpCommandType.DpUndefined;
            if (_workload.Type == DataWorkLoadType.SqlServer)
            {
                cmd = DpCommand.DpCommandType.DpSQL;
                string machine = Environment.MachineName.ToLowerInvariant();
                if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                {
                    commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                }
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/fromsqlserver"))
                {
                    commandIn = commandIn + string.Format(" /fromsqlserver={0}",
                        _workload.Name);
                }
            }
            else if (_workload.Type == DataWorkLoadType.ExchangeServer)
            {
                cmd = DpCommand.DpCommandType.DpExchange;
                if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                {
                    commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                }
                if (!IsExchangeDAG() && !commandIn.ToLowerInvariant().Contains("/fromexcserver"))
                {
                    commandIn = commandIn + " /fromexcserver=" + _workload.Name;
                }
                Tm.TraceInformation(Tm.TraceFm, "commandIn: {0}", commandIn);
            }
            else if (_workload.Type == DataWorkLoadType.FileSystem)
            {
                cmd = DpCommand.DpCommandType.FcmFileSystem;
                if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                {
                    commandIn = commandIn.Substring("fcmcli".Length).Trim();
                }
            }
            else
            {
                // error
                Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                allowCommand = false;
                ResetCmdWindow();
            }

            if (allowCommand)
            {
                this._cmd.Start(cmd, commandIn,
                    new DataReceivedEventHandler(MonitorOutputHandler),
                    new DataReceivedEventHandler(MonitorErrorHandler),
                    new ProgressChangedEventHandler(ProgressChanged),
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted));
            }
        }

        /// <summary>
        /// Starts a query TSM line using the same /fromsqlserver and /fromexcserver rules as
        /// delete.
        /// </summary>
        private void processQueryTSMCommand(string commandIn)
        {
            bool allowCommand = true;
            _cmdInProgress = true;
            this.HandleControls();
            _pastDpCliHeader = false;
            // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;


            this.richTextBoxCmd.Enabled = false;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;

            DpCommand.DpCommandType cmd = DpCommand.DpCommandType.DpUndefined;
            if (_workload.Type == DataWorkLoadType.SqlServer)
            {
                cmd = DpCommand.DpCommandType.DpSQL;
                string machine = Environment.MachineName.ToLowerInvariant();
                if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                {
                    commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                }
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/fromsqlserver"))
                {
                    commandIn = commandIn + string.Format(" /fromsqlserver={0}",
                        _workload.Name);
                }
            }
            else if (_workload.Type == DataWorkLoadType.ExchangeServer)
            {
                cmd = DpCommand.DpCommandType.DpExchange;
                if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                {
                    commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                }
                if (!IsExchangeDAG() && !commandIn.ToLowerInvariant().Contains("/fromexcserver"))
                {
                    commandIn = commandIn + " /fromexcserver=" + _workload.Name;
                }

            }
            else if (_workload.Type == DataWorkLoadType.FileSystem)
            {
                cmd = DpCommand.DpCommandType.FcmFileSystem;
                if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                {
                    commandIn = commandIn.Substring("fcmcli".Length).Trim();
                }
            }
            else
            {
                // error
                Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                allowCommand = false;
                ResetCmdWindow();
            }

            if (allowCommand)
            {
                this._cmd.Start(cmd, commandIn,
                    new DataReceivedEventHandler(MonitorOutputHandler),
                    new DataReceivedEventHandler(MonitorErrorHandler),
                    new ProgressChangedEventHandler(ProgressChanged),
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted));
            }
        }


        /// <summary>
        /// Starts a changetsmp line after checking its shape. Once the tool prefix is removed, the
        /// line needs at least four whitespace-separated tokens, and tokens one to three must not
        /// start with '/'. 'changetsmp a b c' passes, while 'changetsmp a b' and 'changetsmp a /b
        /// c' are rejected. A rejected line clears the output, prints the password prompt text and
        /// returns the controls to idle, repeating the steps of ResetCmdWindow inline. No server
        /// options are added.
        /// </summary>
        private void processChangeTSMPassCommand(string commandIn)
        {
            bool allowCommand = false;
            _cmdInProgress = true;
            this.HandleControls();
            _pastDpCliHeader = false;
            // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;


            this.richTextBoxCmd.Enabled = false;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;

            DpCommand.DpCommandType cmd = DpCommand.DpCommandType.DpUndefined;
            if (_workload.Type == DataWorkLoadType.SqlServer)
            {
                cmd = DpCommand.DpCommandType.DpSQL;
                string machine = Environment.MachineName.ToLowerInvariant();
                if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                {
                    commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                }
            }
            else if (_workload.Type == DataWorkLoadType.ExchangeServer)
            {
                cmd = DpCommand.DpCommandType.DpExchange;
                if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                {
                    commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                }

            }
            else if (_workload.Type == DataWorkLoadType.FileSystem)
            {
                cmd = DpCommand.DpCommandType.FcmFileSystem;
                if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                {
                    commandIn = commandIn.Substring("fcmcli".Length).Trim();
                }
            }
            else
            {
                // error
                Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                allowCommand = false;
            }


            // Split() with no arguments turns a run of spaces into extra empty tokens, and these
            // count toward the four.
            string[] array = commandIn.Split();
            if (array.Length < 4)
            {
                allowCommand = false;
            }
            else
            {
                //tdpsqlc changetsmp <oldpassword> <newpassword> [options]
                if (array[1].StartsWith("/") || array[2].StartsWith("/") || array[3].StartsWith("/"))
                {
                    allowCommand =  false;
                }
                else
                {
                    allowCommand = true;
                }
            }



            if (allowCommand)
            {
                this._cmd.Start(cmd, commandIn,
                    new DataReceivedEventHandler(MonitorOutputHandler),
                    new DataReceivedEventHandler(MonitorErrorHandler),
                    new ProgressChangedEventHandler(ProgressChanged),
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted));
            }
            else
            {
                this.richTextBoxOutput.Clear();

                richTextBoxOutput.AppendText(Environment.NewLine + Environment.NewLine + FmString.ChangeTsmPasswordPrompt);
                _cancelInProgress = false;
                _cmdInProgress = false;
                toolStripButtonCancel.Enabled = false;
                _cancelButtonVisible = false;
                toolStripButtonCancel.Visible = _cancelButtonVisible;

                toolStripProgressBarCmd.Style = ProgressBarStyle.Continuous;
                toolStripProgressBarCmd.MarqueeAnimationSpeed = 0;
                toolStripProgressBarCmd.Visible = false;
                this.richTextBoxCmd.Enabled = true;
                this.richTextBoxCmd.Focus();
                HandleControls();
            }
        }

        /// <summary>
        /// Starts a query SQL or query Exchange line. Both workload types use a machine-name
        /// comparison here and make no DAG check. ' /sqlserver=' or ' /excserver=' followed by the
        /// workload name is added only when that name differs from this machine's and the option is
        /// not already present.
        /// </summary>
        private void processQueryDPCommand(string commandIn)
        {
            bool allowCommand = true;
            _cmdInProgress = true;
            this.HandleControls();
            _pastDpCliHeader = false;
            // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;


            this.richTextBoxCmd.Enabled = false;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;

            DpCommand.DpCommandType cmd = DpCommand.DpCommandType.DpUndefined;
            string machine = Environment.MachineName.ToLowerInvariant();
            if (_workload.Type == DataWorkLoadType.SqlServer)
            {
                cmd = DpCommand.DpCommandType.DpSQL;
                if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                {
                    commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                }
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/sqlserver"))
                {
                    commandIn = commandIn + string.Format(" /sqlserver={0}",
                        _workload.Name);
                }
            }
            else if (_workload.Type == DataWorkLoadType.ExchangeServer)
            {
                cmd = DpCommand.DpCommandType.DpExchange;
                if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                {
                    commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                }
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/excserver"))
                {
                    commandIn = commandIn + " /excserver=" + _workload.Name;
                }
            }
            else if (_workload.Type == DataWorkLoadType.FileSystem)
            {
                cmd = DpCommand.DpCommandType.FcmFileSystem;
                if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                {
                    commandIn = commandIn.Substring("fcmcli".Length).Trim();
                }
            }
            else
            {
                // error
                Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                allowCommand = false;
                ResetCmdWindow();
            }

            if (allowCommand)
            {
                this._cmd.Start(cmd, commandIn,
                    new DataReceivedEventHandler(MonitorOutputHandler),
                    new DataReceivedEventHandler(MonitorErrorHandler),
                    new ProgressChangedEventHandler(ProgressChanged),
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted));
            }
        }

        /// <summary>
        /// Starts a restore line. A SqlServer workload with a remote name gets both /sqlserver and
        /// /fromsqlserver. An ExchangeServer workload outside a DAG gets both /excserver and
        /// /fromexcserver. A FileSystem command must contain /noprompt; otherwise a message is
        /// printed and nothing starts.
        /// </summary>
        private void processRestoreCommand(string commandIn)
        {
            bool allowCommand = true;
            _cmdInProgress = true;
            this.HandleControls();
            _pastDpCliHeader = false;
            // SQL and EXC: use marquee progress bar because dpsql and dpexc don't give us progress updates
            toolStripProgressBarCmd.Visible = true;
            toolStripProgressBarCmd.Style = ProgressBarStyle.Marquee;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 100;

            this.richTextBoxCmd.Enabled = false;
            toolStripProgressBarCmd.Value = toolStripProgressBarCmd.Minimum;

            DpCommand.DpCommandType cmd = DpCommand.DpCommandType.DpUndefined;
            if (_workload.Type == DataWorkLoadType.SqlServer)
            {
                cmd = DpCommand.DpCommandType.DpSQL;
                string machine = Environment.MachineName.ToLowerInvariant();
                if (commandIn.ToLowerInvariant().StartsWith("tdpsqlc"))
                {
                    commandIn = commandIn.Substring("tdpsqlc".Length).Trim();
                }
                // '/fromsqlserver' does not contain '/sqlserver' as a substring, so a command that
                // already has /fromsqlserver still gets /sqlserver added here.
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/sqlserver"))
                {
                    commandIn = commandIn + string.Format(" /sqlserver={0}",
                        _workload.Name);
                }
                if (!_workload.Name.ToLowerInvariant().Trim().Equals(machine)
                    && !commandIn.ToLowerInvariant().Contains("/fromsqlserver"))
                {
                    commandIn = commandIn + string.Format(" /fromsqlserver={0}",
                        _workload.Name);
                }
            }
            else if (_workload.Type == DataWorkLoadType.ExchangeServer)
            {
                cmd = DpCommand.DpCommandType.DpExchange;
                if (commandIn.ToLowerInvariant().StartsWith("tdpexcc"))
                {
                    commandIn = commandIn.Substring("tdpexcc".Length).Trim();
                }
                if (!IsExchangeDAG())
                {
                    if (!commandIn.ToLowerInvariant().Contains("/excserver"))
                    {
                        commandIn = commandIn + " /excserver=" + _workload.Name;
                    }
                    if (!commandIn.ToLowerInvariant().Contains("/fromexcserver"))
                    {
                        commandIn = commandIn + " /fromexcserver=" + _workload.Name;
                    }
                }

            }
            else if (_workload.Type == DataWorkLoadType.FileSystem)
            {
                cmd = DpCommand.DpCommandType.FcmFileSystem;
                if (commandIn.ToLowerInvariant().StartsWith("fcmcli"))
                {
                    commandIn = commandIn.Substring("fcmcli".Length).Trim();
                }
                if (!commandIn.ToLowerInvariant().Contains("/noprompt"))
                {
                    SetOutputText(FmString.NoPromptRequired);
                    ResetCmdWindow();
                    allowCommand = false;
                }
            }
            else
            {
                // error
                Tm.TraceError(Tm.TraceFm, 0, "Invalid dataworkload");
                allowCommand = false;
                ResetCmdWindow();
            }

            if (allowCommand)
            {
                this._cmd.Start(cmd, commandIn,
                    new DataReceivedEventHandler(MonitorOutputHandler),
                    new DataReceivedEventHandler(MonitorErrorHandler),
                    new ProgressChangedEventHandler(ProgressChanged),
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted));
            }
        }

        /// <summary>
        /// The single return path to the idle state. It clears both flags, hides and disables
        /// Cancel, stops and hides the progress bar, and re-enables and focuses the command box.
        /// HandleControls comes last because it reads the flags that were just cleared.
        /// </summary>
        private void ResetCmdWindow()
        {
            _cancelInProgress = false;
            _cmdInProgress = false;
            toolStripButtonCancel.Enabled = false;
            _cancelButtonVisible = false;
            toolStripButtonCancel.Visible = _cancelButtonVisible;

            toolStripProgressBarCmd.Style = ProgressBarStyle.Continuous;
            toolStripProgressBarCmd.MarqueeAnimationSpeed = 0;
            toolStripProgressBarCmd.Visible = false;
            this.richTextBoxCmd.Enabled = true;
            this.richTextBoxCmd.Focus();

            HandleControls();
        }


        /// <summary>
        /// Saves a box's text as plain text, so any formatting is lost. FilterIndex is 1-based, so
        /// 2 preselects 'All files', and the dialog starts in the snap-in scripts folder. Any save
        /// exception shows an error box and is traced.
        /// </summary>
        private void SaveOutput(RichTextBox richTextBox)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.InitialDirectory = Folders.FmSnapinScriptsFolder;

            if (DialogResult.OK == saveFileDialog1.ShowDialog())
            {
                try
                {
                    richTextBox.SaveFile(saveFileDialog1.FileName, RichTextBoxStreamType.PlainText);
                }
                catch (Exception e)
                {
                    ShowMessageBox("Error", string.Format("{0} was not found", saveFileDialog1.FileName));
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }
        }
        #endregion Private Methods

        #region Event Handling  
        private void toolStripButtonOutputNew_Click(object sender, EventArgs e)
        {
            this.richTextBoxOutput.Clear();
        }

        private void toolStripButtonOutputSaveAs_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            SaveOutput(richTextBoxOutput);
        }

        private void toolStripButtonOutputCopy_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxOutput.Copy();
        }

        /// <summary>
        /// Opens the send-mail form through the console. Subject and body are filled only when
        /// there is output; the body holds the trimmed command text, a blank line, then the trimmed
        /// output. With no output, both are empty strings.
        /// </summary>
        private void toolStripButtonOutputSendMail_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            string subject = string.Empty;
            string body = string.Empty;
            if (richTextBoxOutput.Text.Length > 0)
            {
                subject = string.Format("{0}", "Command Output");
                body = string.Format("Output from command: {0}\n\n{1}", richTextBoxCmd.Text.Clone().ToString().Trim(), richTextBoxOutput.Text.Clone().ToString().Trim());
            }
            Valmebex.Forms.FormSendMail mailForm = new Valmebex.Forms.FormSendMail();
            mailForm.Subject = subject;
            mailForm.Message = body;
            mailForm.FeedbackEnabled = true;
            DialogResult dialogResult = ((Node)Root.ScopeNodeManager.RootNode).SnapIn.Console.ShowDialog(mailForm);
        }

        /// <summary>
        /// Applies the chosen font to the output box; the output context menu wires this handler.
        /// Any dialog result other than Cancel applies the font.
        /// </summary>
        private void toolStripButtonOutputFont_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            FontDialog fontDialog1 = new FontDialog();

            if (fontDialog1.ShowDialog() != DialogResult.Cancel)
            {
                richTextBoxOutput.Font = fontDialog1.Font;
                richTextBoxOutput.Invalidate();
            }
        }

        private void toolStripButtonCmdNew_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            this.richTextBoxCmd.Text = string.Empty;
        }

        /// <summary>
        /// Loads the chosen file into the command box as plain text, replacing what was there. A
        /// load exception shows an error box and is traced.
        /// </summary>
        private void toolStripButtonCmdOpen_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.InitialDirectory = Folders.FmSnapinScriptsFolder;
            openFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;

            if (DialogResult.OK == openFileDialog1.ShowDialog())
            {
                try
                {
                    richTextBoxCmd.LoadFile(openFileDialog1.FileName, RichTextBoxStreamType.PlainText);
                }
                catch (Exception ex)
                {
                    ShowMessageBox("Error", string.Format("{0} was not found", openFileDialog1.FileName));
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Saves the command box through the same SaveOutput dialog that the output box uses.
        /// </summary>
        private void toolStripButtonCmdSaveAs_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            SaveOutput(richTextBoxCmd);
        }

        private void toolStripButtonCmdCopy_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxCmd.Copy();
        }

        private void toolStripButtonCmdCut_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxCmd.Cut();
        }

        private void toolStripButtonCmdPaste_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxCmd.Paste();
        }

        /// <summary>
        /// Builds a script from the command box and opens the scheduler wizard with it. In CLI
        /// mode, each non-empty line becomes a tool call ending in ' 2&gt;&amp;1', and the calls
        /// are wrapped in a batch file. In PowerShell mode, the lines go between the
        /// ScheduleManager header and footer. Blank lines are kept. Only this scope node's computer
        /// is used, and HandleControls keeps the button disabled in group mode. An exception is
        /// traced and no wizard is shown.
        /// </summary>
        private async void toolStripButtonCmdSchedule_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            try
            {
                StringBuilder sb = null;
                StringBuilder commandLine = new StringBuilder();

                // When the scope node has no computer, no port lookup is done, and the wizard is
                // refreshed with an empty computer name.
                IComputer computer = Root.ScopeNodeManager.GetIComputer(MyScopeNode);
                // Line breaks become CRLF before the split on \n, so each piece keeps a trailing
                // \r, which the Trim below removes.
                string command = richTextBoxCmd.Text.ToString().Trim().Replace("\n", "\r\n");
                string[] commands = command.Split('\n');
                string cmdOption = null; ;
                string c = null;
                if (_workload.Type == DataWorkLoadType.SqlServer)
                {
                    foreach (string cOption in commands)
                    {
                        c = cOption.Trim();
                        if (string.IsNullOrEmpty(c))
                        {
                            commandLine.AppendLine();
                        }
                        else
                        {
                            sb = new StringBuilder();
                            // The tool name is added only in CLI mode, and only when the untrimmed
                            // line does not already start with it; that test is case-sensitive.
                            if (!PowerShellCommand && !cOption.StartsWith("tdpsqlc"))
                            {
                                sb.Append("tdpsqlc " + c);
                            }
                            else
                            {
                                sb.Append(c);
                            }
                            List<string> computerNameList = null;
                            PSCredential cred = null;
                            // add the default server name that the workload is using
                            if (computer != null)
                            {
                                var l = new List<string>();
                                l.Add(computer.Name);
                                computerNameList = l;
                                cred = computer.Credential;
                            }
                            // The Computer name in the information returned here is compared with
                            // the workload name below to decide whether to add -sqlserver.
                            CapabilityManagerMmcPS mmc = new CapabilityManagerMmcPS();
                            var computerInfo = await mmc.GetFcmMmcComputerInformationAsync(computerNameList, cred, null);
                            if (computerInfo != null)
                            {
                                string port = null;
                                if (computer != null)
                                {
                                    SqlServerManager sqlMgr = null;
                                    if (computer.IsLocalComputer)
                                    {
                                        sqlMgr = new SqlServerManager();
                                    }
                                    else
                                    {
                                        sqlMgr = new SqlServerManager(computer);
                                        await sqlMgr.RefreshAsync();
                                    }
                                    // The port comes from the instance whose FullInstanceName
                                    // exactly equals the workload name; port is null when no
                                    // instance matches.
                                    if (sqlMgr != null)
                                    {
                                        port = GetPortByInstance(sqlMgr, _workload.Name);
                                    }
                                }

                                // Example: with workload SRV2\INST, port 1433 and a different
                                // reported computer, 'backup db1 full' becomes 'tdpsqlc backup db1
                                // full -sqlserver "SRV2\INST,1433" 2>&1'. Without a port, the name
                                // is appended unquoted.
                                if (!_workload.Name.ToLowerInvariant().Trim().Equals(computerInfo.Computer.ToLowerInvariant()))
                                {
                                    if (port != null)
                                    {
                                        sb.AppendFormat(" -sqlserver \"{0},{1}\"", _workload.Name, port);
                                    }
                                    else
                                    {
                                        sb.AppendFormat(" -sqlserver {0}", _workload.Name);
                                    }
                                }
                            }
                            // AppendLine here and the second AppendLine on commandLine together
                            // leave a blank line after each command in the script.
                            sb.AppendLine(" 2>&1");
                            commandLine.AppendLine(sb.ToString());
                        }
                    }
                    // Working folder for the batch file, quoted so that 'cd /d' works on paths
                    // that contain spaces.
                    cmdOption = StringUtils.Quoted(Folders.DpSqlFolder);
                }
                else if (_workload.Type == DataWorkLoadType.ExchangeServer)
                {
                    foreach (string option in commands)
                    {
                        c = option.Trim();
                        if (string.IsNullOrEmpty(c))
                        {
                            commandLine.AppendLine();
                        }
                        else
                        {
                            sb = new StringBuilder();
                            if (!PowerShellCommand && !option.StartsWith("tdpexcc"))
                            {
                                sb.Append("tdpexcc " + c);
                            }
                            else
                            {
                                sb.Append(c);
                            }
                            sb.AppendLine(" 2>&1");
                            commandLine.AppendLine(sb.ToString());
                        }
                    }
                    cmdOption = StringUtils.Quoted(Folders.DpExchangeFolder);
                }
                else if (_workload.Type == DataWorkLoadType.FileSystem)
                {
                    foreach (string option in commands)
                    {
                        c = option.Trim();
                        if (string.IsNullOrEmpty(c))
                        {
                            commandLine.AppendLine();
                        }
                        else
                        {
                            sb = new StringBuilder();
                            if (!PowerShellCommand && !option.StartsWith("fcmcli"))
                            {
                                sb.Append("fcmcli " + c);
                            }
                            else
                            {
                                sb.Append(c);
                            }
                            sb.AppendLine(" 2>&1");
                            commandLine.AppendLine(sb.ToString());
                        }
                    }
                    cmdOption = StringUtils.Quoted(Folders.DpFileSystemFolder);
                }

                ScheduleManager sm = new ScheduleManager(computer);
                string taskName = "Scheduled Command";
                // ScheduleManager supplies the command file name for the fixed task name; the
                // wizard receives this file name together with a fixed description.
                string taskFilename = sm.GetCmdFilename(taskName);
                string Description = "This scheduled command will ...";
                StringBuilder commandFileContent = new StringBuilder();
                if (PowerShellCommand)
                {
                    commandFileContent = sm.GetScheduledPsScriptHeader(commandFileContent);
                    commandFileContent.Append(commandLine.ToString());
                    commandFileContent = sm.GetScheduledPsScriptFooter(commandFileContent);
                }
                else
                {
                    // The batch sets the console code page to Encoding.Default's code page, saves
                    // the current folder, moves into the tool folder and runs the commands. It
                    // then sets rc from the errorlevel left by the last command and exits with rc.
                    commandFileContent.AppendFormat("chcp {0}{1}", Encoding.Default.CodePage, Environment.NewLine);
                    commandFileContent.AppendFormat("pushd .{0}", Environment.NewLine);
                    commandFileContent.AppendFormat("cd /d {0}{1}", cmdOption, Environment.NewLine);
                    commandFileContent.AppendFormat("set rc=0{0}", Environment.NewLine);
                    commandFileContent.AppendLine();
                    commandFileContent.Append(commandLine.ToString());
                    commandFileContent.AppendLine("if %errorlevel% neq 0 set rc=%errorlevel%");
                    commandFileContent.AppendLine();
                    commandFileContent.AppendLine("popd");
                    commandFileContent.AppendLine("exit %rc%");
                }

                // Stays Guid.Empty when no scope node is attached.
                Guid nodeInstanceId = Guid.Empty;
                if (MyScopeNode != null)
                {
                    nodeInstanceId = MyScopeNode.NodeInstanceId;
                }
                var wizard = new LocalSchedulerWizard(nodeInstanceId);
                string selComputer = (computer == null ? string.Empty : computer.Name);
                await wizard.RefreshAsync(selComputer);
                // The wizard receives the script through these Context keys. 'change' is false,
                // and cmdType carries POSHCmd or DPCmd, the same tag values the console uses.
                wizard.Form.Context["taskName"] = taskName;
                wizard.Form.Context["taskFilename"] = taskFilename;
                wizard.Form.Context["description"] = Description;
                wizard.Form.Context["commandFileContents"] = commandFileContent.ToString();
                wizard.Form.Context["change"] = "false";
                wizard.Form.Context["cmdType"] = (PowerShellCommand ? "POSHCmd" : "DPCmd");

                DialogResult dialogResult = ((Node)Root.ScopeNodeManager.RootNode).SnapIn.Console.ShowDialog(wizard.Form);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Applies the chosen font to the command box; the command context menu wires this handler.
        /// </summary>
        private void toolStripButtonFont_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            FontDialog fontDialog1 = new FontDialog();
            if (fontDialog1.ShowDialog() != DialogResult.Cancel)
            {
                richTextBoxCmd.Font = fontDialog1.Font;
                richTextBoxCmd.Invalidate();
            }
        }

        /// <summary>
        /// Return moves the caret to the end before KeyPress runs the command. Ctrl+Up and
        /// Ctrl+Down step through _commandHistory within its bounds, replacing the box text and
        /// putting the caret at the end. Ctrl+V rewrites the clipboard to its Unicode text, or
        /// clears it when there is none, so a later paste sees only plain text.
        /// </summary>
        private void richTextBoxCmd_KeyDown(object sender, KeyEventArgs e)
        {
            String t = String.Empty;

            if (e.KeyCode == Keys.Return)
            {
                GoToEndofText();
            }
            else if (e.KeyCode == Keys.Tab)
            {
                if (((string)toolStripSplitButtonCmdType.Tag).Equals("POSHCmd"))
                {
                }
            }

            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.Up)
                { 
                    // Example: with history [a, b, c] and the index at 2 after running c, Ctrl+Up
                    // shows b, then a, and a third press does nothing.
                    if (_commandHistoryIndex - 1 >= 0)
                    {
                        _commandHistoryIndex--;
                        t = _commandHistory.ElementAt(_commandHistoryIndex);
                        richTextBoxCmd.Text = t;
                        richTextBoxCmd.Select(richTextBoxCmd.Text.Length, richTextBoxCmd.Text.Length);
                    }
                }
                else if (e.KeyCode == Keys.Down)
                { 
                    if (_commandHistoryIndex + 1 < _commandHistory.Count)
                    {
                        _commandHistoryIndex++;
                        t = _commandHistory.ElementAt(_commandHistoryIndex);
                        richTextBoxCmd.Text = t;
                        richTextBoxCmd.Select(richTextBoxCmd.Text.Length, richTextBoxCmd.Text.Length);
                    }
                }
                else if (e.KeyCode == Keys.V)
                {
                    IDataObject iData = Clipboard.GetDataObject();
                    if (iData.GetDataPresent(DataFormats.UnicodeText))
                    {
                        Clipboard.SetText((string)iData.GetData(DataFormats.UnicodeText));
                    }
                    else
                    {
                        Clipboard.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Enter runs the command through the Refresh action and is marked handled, so no newline
        /// is inserted. Multi-line input therefore comes only from pasting or loading a file.
        /// </summary>
        private void richTextBoxCmd_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r') {
                this.HandleAction("Refresh");
                e.Handled = true;
            }
        }

        /// <summary>
        /// Places the caret after the last line by adding each line's length plus one for its line
        /// break. For lines 'ab' and 'c', the position is 3 + 2 = 5, one past the end of the
        /// 4-character text.
        /// </summary>
        private void GoToEndofText() 
        {
            if (richTextBoxCmd.Lines.Count( ) > 0)
             { 
                int countChar = 0;
                for(int i=0; i < richTextBoxCmd.Lines.Count( ); i++) 
                {
                    countChar += richTextBoxCmd.Lines[i].Length + 1;
                }
                richTextBoxCmd.Focus( );
                richTextBoxCmd.Select(countChar, 0);
            }
        }

        /// <summary>
        /// Rebuilds the menu each time it opens, so each item's Enabled state matches the current
        /// undo, redo, text and selection state. The items reuse the toolbar click handlers; Save
        /// needs some output, and Copy needs a selection.
        /// </summary>
        private void contextMenuStripOutput_Opening(object sender, CancelEventArgs e)
        {
            Tm.TrackUx();
            contextMenuStripOutput.Items.Clear();

            // Create new context menu items.
            ToolStripMenuItem newFile = new ToolStripMenuItem();
            ToolStripMenuItem saveFile = new ToolStripMenuItem();
            ToolStripMenuItem copyText = new ToolStripMenuItem();
            ToolStripMenuItem sendMail = new ToolStripMenuItem();
            ToolStripMenuItem undo = new ToolStripMenuItem();
            ToolStripMenuItem redo = new ToolStripMenuItem();
            ToolStripMenuItem fontText = new ToolStripMenuItem();

            ToolStripSeparator sp1 = new ToolStripSeparator();
            ToolStripSeparator sp2 = new ToolStripSeparator();
            ToolStripSeparator sp3 = new ToolStripSeparator();
            ToolStripSeparator sp4 = new ToolStripSeparator();

            // Add handlers for the context menu item click event.
            undo.Name = "undoToolStripMenuItem";
            undo.Text = FmString.Undo;
            undo.Click += new EventHandler(undoToolStripMenuItemOutput_Click);
            undo.Enabled = richTextBoxOutput.CanUndo;

            redo.Name = "redoToolStripMenuItem";
            redo.Text = FmString.Redo;
            redo.Click += new EventHandler(redoToolStripMenuItemOutput_Click);
            redo.Enabled = richTextBoxOutput.CanRedo;

            newFile.Name = "newToolStripMenuItem";
            newFile.Text = FmString.NewShortcut;
            newFile.Click += new System.EventHandler(this.toolStripButtonOutputNew_Click);

            saveFile.Name = "saveToolStripMenuItem";
            saveFile.Text = FmString.SaveShortcut;
            saveFile.Click += new EventHandler(this.toolStripButtonOutputSaveAs_Click);
            saveFile.Enabled = (richTextBoxOutput.TextLength > 0);

            copyText.Name = "copyToolStripMenuItem";
            copyText.Text = FmString.Copy;
            copyText.Click += new EventHandler(this.toolStripButtonOutputCopy_Click);
            copyText.Enabled = (richTextBoxOutput.SelectedText.Length > 0);

            sendMail.Name = "sendEmailToolStripMenuItem";
            sendMail.Text = FmString.SendEmailShortcut;
            sendMail.Click += new EventHandler(this.toolStripButtonOutputSendMail_Click);

            fontText.Name = "fontToolStripMenuItem";
            fontText.Text = FmString.FontShortcut;
            fontText.Click += new EventHandler(toolStripButtonOutputFont_Click);


            contextMenuStripOutput.Items.AddRange(new ToolStripItem[] {
				undo, 
                redo,
                sp4,
				newFile, 
				saveFile, 
				sp2, 
                copyText,
                sp1,
                sendMail,
                sp3,
                fontText,
            });

            e.Cancel = false;
        }

        /// <summary>
        /// Rebuilds the menu each time it opens, like the output menu. Open and Save need text in
        /// the box, Cut and Copy need a selection, Paste needs Unicode text on the clipboard, and
        /// Schedule needs text.
        /// </summary>
        private void contextMenuStripCmd_Opening(object sender, CancelEventArgs e)
        {
            contextMenuStripCmd.Items.Clear();

            // Create new context menu items.
            ToolStripMenuItem newFile = new ToolStripMenuItem();
            ToolStripMenuItem openFile = new ToolStripMenuItem();
            ToolStripMenuItem saveFile = new ToolStripMenuItem();
            ToolStripMenuItem copyText = new ToolStripMenuItem();
            ToolStripMenuItem cutText = new ToolStripMenuItem();
            ToolStripMenuItem pasteText = new ToolStripMenuItem();
            ToolStripMenuItem fontText = new ToolStripMenuItem();
            ToolStripMenuItem undo = new ToolStripMenuItem();
            ToolStripMenuItem redo = new ToolStripMenuItem();
            ToolStripMenuItem runCmd = new ToolStripMenuItem();
            ToolStripSeparator separator1 = new System.Windows.Forms.ToolStripSeparator();
            ToolStripSeparator separator2 = new System.Windows.Forms.ToolStripSeparator();
            ToolStripSeparator separator3 = new System.Windows.Forms.ToolStripSeparator();
            ToolStripSeparator separator4 = new System.Windows.Forms.ToolStripSeparator();


            // Add handlers for the context menu item click event.
            undo.Name = "undoToolStripMenuItem";
            undo.Text = FmString.Undo;
            undo.Click += new EventHandler(undoToolStripMenuItemCmd_Click);
            undo.Enabled = richTextBoxCmd.CanUndo;

            redo.Name = "redoToolStripMenuItem";
            redo.Text = FmString.Redo;
            redo.Click += new EventHandler(redoToolStripMenuItemCmd_Click);
            redo.Enabled = richTextBoxCmd.CanRedo;

            separator1.Name = "toolStripMenuItem3";

            newFile.Name = "newToolStripMenuItem";
            newFile.Text = FmString.NewShortcut;
            newFile.Click += new System.EventHandler(this.toolStripButtonCmdNew_Click);

            openFile.Name = "openToolStripMenuItem";
            openFile.Text = FmString.OpenShortcut;
            openFile.Click += new System.EventHandler(this.toolStripButtonCmdOpen_Click);
            openFile.Enabled = (richTextBoxCmd.TextLength > 0);

            saveFile.Name = "saveToolStripMenuItem";
            saveFile.Text = FmString.SaveShortcut;
            saveFile.Click += new EventHandler(this.toolStripButtonCmdSaveAs_Click);
            saveFile.Enabled = (richTextBoxCmd.TextLength > 0);

            separator2.Name = "toolStripMenuItem2";

            cutText.Name = "cutToolStripMenuItem";
            cutText.Text = FmString.CutShortcut;
            cutText.Click += new EventHandler(this.toolStripButtonCmdCut_Click);
            cutText.Enabled = (richTextBoxCmd.SelectedText.Length > 0);

            copyText.Name = "copyToolStripMenuItem";
            copyText.Text = FmString.Copy;
            copyText.Click += new EventHandler(this.toolStripButtonCmdCopy_Click);
            copyText.Enabled = (richTextBoxCmd.SelectedText.Length > 0);

            pasteText.Name = "pasteToolStripMenuItem";
            pasteText.Text = FmString.Paste;
            pasteText.Click += new EventHandler(this.toolStripButtonCmdPaste_Click);
            System.Windows.Forms.DataFormats.Format myFormat = DataFormats.GetFormat(DataFormats.UnicodeText);
            pasteText.Enabled = (richTextBoxCmd.CanPaste(myFormat));

            runCmd.Name = "scheduleToolStripMenuItem";
            runCmd.Text = FmString.ScheduleThisCommandShortcut;
            runCmd.Click += new EventHandler(this.toolStripButtonCmdSchedule_Click);
            runCmd.Enabled = (richTextBoxCmd.TextLength > 0);

            fontText.Name = "fontToolStripMenuItem";
            fontText.Text = FmString.FontShortcut;
            fontText.Click += new EventHandler(toolStripButtonFont_Click);
            fontText.Enabled = true;

            contextMenuStripCmd.Items.AddRange(new ToolStripItem[] {
				undo,
                redo,
                separator1,
				newFile, 
				openFile, 
				saveFile, 
				separator2, 
                cutText,
                copyText,
                pasteText,
                separator3,
                runCmd,
                separator4,
                fontText});

            e.Cancel = false;
        }

        private void undoToolStripMenuItemOutput_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            this.richTextBoxOutput.Undo();
        }

        private void redoToolStripMenuItemOutput_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            this.richTextBoxOutput.Redo();
        }

        private void undoToolStripMenuItemCmd_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            this.richTextBoxCmd.Undo();
        }

        private void redoToolStripMenuItemCmd_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            this.richTextBoxCmd.Redo();
        }

        /// <summary>
        /// The toolbar Execute button goes through HandleAction, the same path that Enter uses.
        /// </summary>
        private void toolStripButtonExecute_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            this.HandleAction("Refresh");
        }

        /// <summary>
        /// Button states depend on the text and the selection, so both box events rerun
        /// HandleControls.
        /// </summary>
        private void richTextBoxCmd_TextChanged(object sender, EventArgs e)
        {
            HandleControls();
        }

        private void richTextBoxCmd_SelectionChanged(object sender, EventArgs e)
        {
            HandleControls();
        }

        private void richTextBoxOutput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.V)
                {
                    IDataObject iData = Clipboard.GetDataObject();
                    if (iData.GetDataPresent(DataFormats.UnicodeText))
                    {
                        Clipboard.SetText((string)iData.GetData(DataFormats.UnicodeText));
                    }
                    else
                    {
                        Clipboard.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the enabled and visible state of every toolbar button from _cmdInProgress,
        /// the text, the selection and the clipboard. While a command runs, editing buttons are
        /// off, and Cancel shows only when _cancelButtonVisible is set and lines remain queued.
        /// When idle, the command-type button stays off unless this view's computer is local and
        /// group mode is off. Output buttons are updated in both states.
        /// </summary>
        private void HandleControls()
        {
            try
            {
                if (_cmdInProgress)
                {
                    this.toolStripButtonCmdNew.Enabled = false;
                    this.toolStripButtonCmdOpen.Enabled = false;
                    this.toolStripButtonCmdSaveAs.Enabled = false; ;
                    this.toolStripButtonCmdCut.Enabled = false;
                    this.toolStripButtonCmdCopy.Enabled = false;
                    this.toolStripButtonCmdPaste.Enabled = false;
                    this.toolStripButtonExecute.Enabled = false;
                    this.toolStripButtonCmdSchedule.Enabled = false;
                    this.toolStripButtonTips.Enabled = false;
                    // In a three-line batch, two lines are queued when the first starts and one
                    // when the second starts, so Cancel shows both times. When the last line
                    // starts the queue is empty, so Cancel hides.
                    this.toolStripButtonCancel.Enabled = (_cancelButtonVisible && _commandItemQueue.Count() > 0);
                    this.toolStripButtonCancel.Visible = (_cancelButtonVisible && _commandItemQueue.Count() > 0);
                }
                else
                {
                    System.Windows.Forms.DataFormats.Format myFormat = DataFormats.GetFormat(DataFormats.UnicodeText);
                    this.toolStripButtonCmdNew.Enabled = true;
                    this.toolStripButtonCmdOpen.Enabled = true;
                    this.toolStripButtonCmdSaveAs.Enabled = (richTextBoxCmd.Text.Length > 0);
                    this.toolStripButtonCmdCut.Enabled = (richTextBoxCmd.SelectedText.Length > 0);
                    this.toolStripButtonCmdCopy.Enabled = (richTextBoxCmd.SelectedText.Length > 0);
                    this.toolStripButtonCmdPaste.Enabled = richTextBoxCmd.CanPaste(myFormat);
                    this.toolStripButtonExecute.Enabled = (richTextBoxCmd.Text.Length > 0);
                    this.toolStripButtonCmdSchedule.Enabled = (richTextBoxCmd.Text.Length > 0 && !GroupMode);
                    this.toolStripButtonTips.Enabled = true;
                    this.toolStripButtonCancel.Enabled = false;
                    this.toolStripButtonCancel.Visible = this._cancelButtonVisible;
                    this.toolStripSplitButtonCmdType.Enabled = false;

                    if (MyScopeNode != null)
                    {
                        IComputer iComputer = Root.ScopeNodeManager.GetIComputer(MyScopeNode);
                        if (iComputer != null)
                        {
                            // Display flag to allow PC only
                            this.toolStripSplitButtonCmdType.Enabled = iComputer.IsLocalComputer && !GroupMode;
                        }
                    }
                }
                this.toolStripButtonOutputSaveAs.Enabled = (richTextBoxOutput.Text.Length > 0);
                this.toolStripButtonOutputCopy.Enabled = (richTextBoxOutput.SelectedText.Length > 0);
                this.toolStripButtonOutputSendMail.Enabled = (richTextBoxOutput.Text.Length > 0);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Requests a CLI cancel. The flag makes RunWorkerCompleted stop taking queued lines and
        /// print the cancel text, and _cmd.Cancel is asked to stop the current command. PowerShell
        /// runs are cancelled through HandleAction instead.
        /// </summary>
        private void toolStripButtonCancel_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            _cancelInProgress = true;
            this.toolStripButtonCancel.Enabled = false;
            _cmd.Cancel();
        }

        /// <summary>
        /// Returns the index of the first match, or -1 in these cases: text is empty, start is
        /// negative, end is not after start (an end of -1 means search to the end), or nothing
        /// matches. Searching 'err' from 0 to -1 in 'no error' gives 3.
        /// </summary>
        public int FindText(RichTextBox richTextBox, string text, int start, int end)
        {
            int pos = -1;
            if (text.Length > 0 && start >= 0)
            {
                if (end > start || end == -1)
                {
                    int index = richTextBox.Find(text, start, end, RichTextBoxFinds.None);
                    if (index >= 0)
                    {
                        pos = index;
                    }
                }
            }
            return pos;
        }

        private void toolStripButtonTips_Click(object sender, EventArgs e)
        {
            DisplayTips();
        }

        /// <summary>
        /// Writes a tips page into the output, replacing what was there. Nothing is shown when
        /// there is no workload and group mode is off. The workload type chooses the product line
        /// used in Tip03 and the closing tips. A SqlServer workload with a remote name also gets
        /// Tip17 near the top and again at the end. In group mode with no workload, all four
        /// closing tips appear.
        /// </summary>
        private void DisplayTips()
        {
            if (_workload != null || GroupMode)
            {
                StringBuilder sb = new StringBuilder();
                string dataworkLoad = string.Empty;
                string selectedserver = string.Empty;
                if (_workload != null)
                {
                    switch (_workload.Type)
                    {
                        case DataWorkLoadType.ExchangeServer: dataworkLoad = FmString.DataProtectionForExchange; break;
                        case DataWorkLoadType.SqlServer:
                            dataworkLoad = FmString.DataProtectionForSQL;
                            if (!_workload.Name.ToLowerInvariant().Trim().Equals(Environment.MachineName.ToLowerInvariant()))
                            {
                                sb.AppendLine(FmString.Tip17);
                            }
                            break;
                        case DataWorkLoadType.Volumes:
                        case DataWorkLoadType.FileSystem: dataworkLoad = string.Format(FmString.FcmForFileSystems, "Taltavel Storage FlashCopy Manager"); break;
                    };
                }
                sb.AppendLine();
                sb.AppendLine(FmString.Tips);
                sb.AppendLine();
                sb.AppendFormat(FmString.Tip03 + Environment.NewLine, dataworkLoad);
                sb.AppendLine(FmString.Tip04);
                sb.AppendLine();
                sb.AppendLine(FmString.Tip06);
                sb.AppendLine(FmString.Tip07);
                sb.AppendLine();
                sb.AppendLine(FmString.Tip08);
                sb.AppendLine(FmString.Tip09);
                sb.AppendLine();
                sb.AppendLine(FmString.Tip10);
                sb.AppendLine(FmString.Tip11);
                sb.AppendLine();
                sb.AppendLine(FmString.Tip12);
                sb.AppendLine(FmString.Tip13);
                sb.AppendLine();
                if (_workload != null)
                {
                    switch (_workload.Type)
                    {
                        case DataWorkLoadType.ExchangeServer:
                            sb.AppendLine(FmString.Tip14);
                            sb.AppendLine(FmString.Tip15);
                            break;
                        case DataWorkLoadType.SqlServer:
                            sb.AppendLine(FmString.Tip14);
                            sb.AppendLine(FmString.Tip16);
                            if (!_workload.Name.ToLowerInvariant().Trim().Equals(Environment.MachineName.ToLowerInvariant()))
                            {
                                sb.AppendLine(FmString.Tip17);
                            }
                            break;
                        default: break;
                    };
                }
                else
                {
                    sb.AppendLine(FmString.Tip14);
                    sb.AppendLine(FmString.Tip15);
                    sb.AppendLine(FmString.Tip16);
                    sb.AppendLine(FmString.Tip17);
                }
                this.richTextBoxOutput.Clear();
                this.richTextBoxOutput.AppendText(sb.ToString());
            }
        }

        /// <summary>
        /// Copies the chosen item's text and Tag to the split button, which switches IssueCommand
        /// between PowerShell and CLI. PowerShell shows the cmdlet panel and the list toggle; CLI,
        /// or any other tag, collapses the panel and disables its chooser. A null Tag still
        /// replaces the button's Tag but skips the panel update.
        /// </summary>
        private void toolStripSplitButtonCmdType_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Tm.TrackUx();
            ((ToolStripSplitButton)sender).DefaultItem = e.ClickedItem;
            ((ToolStripSplitButton)sender).Text = e.ClickedItem.Text;
            ((ToolStripSplitButton)sender).Tag = e.ClickedItem.Tag;

            if (e.ClickedItem.Tag != null)
            {
                string tag = e.ClickedItem.Tag.ToString();
                switch (tag)
                {
                    case "POSHCmd":
                        this.toolStripButtonCmdletChooser.Checked = true;
                        this.splitContainerCmdletDisplay.Panel2Collapsed = !toolStripButtonCmdletChooser.Checked;
                        this.toolStripButtonCmdletChooser.Enabled = true;
                        toolStripButtonDisplayAsList.Visible = true;
                        break;
                    case "DPCmd":
                    default:
                        this.splitContainerCmdletDisplay.Panel2Collapsed = true;
                        this.toolStripButtonCmdletChooser.Enabled = false;
                        toolStripButtonDisplayAsList.Visible = false;
                        break;
                }
            }
        }

        private void richTextBoxOutput_SelectionChanged(object sender, EventArgs e)
        {
            HandleControls();
        }

        private void richTextBoxOutput_TextChanged(object sender, EventArgs e)
        {
            HandleControls();
        }
        #endregion

        #region Cmdlets UI

        /// <summary>
        /// CheckOnClick has already flipped Checked at this point, so the panel collapses when the
        /// button becomes unchecked.
        /// </summary>
        private void toolStripButtonCmdletChooser_Click(object sender, EventArgs e)
        {
            this.splitContainerCmdletDisplay.Panel2Collapsed = !toolStripButtonCmdletChooser.Checked;
        }

        /// <summary>
        /// Turns the cmdlet panel's grid, search box, toggles, help and copy buttons on or off
        /// together; OnShowAsync turns them off while the catalog loads.
        /// </summary>
        private void HandleCmdletControls(bool enable)
        {
            dataGridViewCmdlets.Enabled = enable;
            toolStripTextBoxSearch.Enabled = enable;
            toolStripButtonCmdletsFileSystem.Enabled = enable;
            toolStripButtonCmdletsDpSql.Enabled = enable;
            toolStripButtonCmdletsDpExchange.Enabled = enable;
            toolStripButtonCmdletsMmc.Enabled = enable;
            toolStripButtonHelp.Enabled = enable;
            toolStripButtonCmdletCopy.Enabled = enable;
            toolStripButtonCmdletCopyTemplate.Enabled = enable;
        }

        /// <summary>
        /// Debounces typing: each change restarts the 500 ms timer, so the filter is applied only
        /// after the user pauses.
        /// </summary>
        private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            try
            {
                textEntryTimer.Stop();
                textEntryTimer.Start();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }


        /// <summary>
        /// Stopping the timer first makes it fire once per pause. The filter is skipped until the
        /// catalog has been loaded.
        /// </summary>
        private void textEntryTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                textEntryTimer.Stop();

                if (_cmdletInfoList != null)
                {
                    _cmdletInfoSummaryList.SearchFilter = toolStripTextBoxSearch.Text;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Each module toggle rebuilds the filtered list, including when code rather than the user
        /// sets Checked.
        /// </summary>
        private void toolStripButtonCmdletsFileSystem_CheckedChanged(object sender, EventArgs e)
        {
            RefreshCmdletInfoSummary();
        }

        private void toolStripButtonCmdletsDpSql_CheckedChanged(object sender, EventArgs e)
        {
            RefreshCmdletInfoSummary();
        }

        private void toolStripButtonCmdletsDpExchange_CheckedChanged(object sender, EventArgs e)
        {
            RefreshCmdletInfoSummary();
        }

        private void toolStripButtonCmdletsMmc_CheckedChanged(object sender, EventArgs e)
        {
            RefreshCmdletInfoSummary();
        }

        /// <summary>
        /// Runs get-help -detailed for the current row's cmdlet synchronously on the UI thread. The
        /// first returned object, formatted 90 columns wide, is shown in an 800 by 600 editor
        /// window with its save button hidden. Nothing is shown when there is no current row or no
        /// output.
        /// </summary>
        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            Parts.Forms.FormRichTextEditor fr = new Parts.Forms.FormRichTextEditor();
            DialogResult result = DialogResult.None;

            DataGridViewRow row = dataGridViewCmdlets.CurrentRow;
            if (row != null)
            {
                var cmdletInfoSummary = row.DataBoundItem as CmdletInfoSummary;
                if (cmdletInfoSummary != null)
                {
                    string cmd = string.Format("get-help {0} -detailed | out-string -width 90", cmdletInfoSummary.CmdletName);
                    Tuple<List<PSObject>, List<ErrorRecord>> results = _ps.GetPowerShellResults(true, true, true, true, cmd);

                    if (results.Item1.Count > 0)
                    {
                        fr.TextEditor.TextBody = results.Item1[0].ToString();
                        fr.TextEditor.ShowSaveButton = false;
                        fr.Title = string.Format("Help {0}", cmdletInfoSummary.CmdletName);
                        fr.Height = 600;
                        fr.Width = 800;
                        result = fr.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// A double-click inserts the plain cmdlet name, the same as the copy button.
        /// </summary>
        private void dataGridViewCmdlets_DoubleClick(object sender, EventArgs e)
        {
            CopyCmdletToCmdWindow(false);
        }

        private void toolStripButtonCmdletCopy_Click(object sender, EventArgs e)
        {
            CopyCmdletToCmdWindow(false);
        }

        private void toolStripButtonCmdletCopyTemplate_Click(object sender, EventArgs e)
        {
            CopyCmdletToCmdWindow(true);
        }

        /// <summary>
        /// Finds the full CmdletInfo for the current row by name, ignoring case, and replaces the
        /// command box text with it. With useTemplate and a definition, brackets, angle brackets
        /// and the '-Private' and 'CommonParameters' markers are removed. For example, 'Get-X
        /// [-Name] &lt;string&gt; [&lt;CommonParameters&gt;]' becomes 'Get-X -Name string'.
        /// Otherwise only the name is inserted, and the caret goes to the start.
        /// </summary>
        private void CopyCmdletToCmdWindow(bool useTemplate)
        {
            DataGridViewRow row = dataGridViewCmdlets.CurrentRow;
            if (row != null)
            {
                var cmdletInfoSummary = row.DataBoundItem as CmdletInfoSummary;
                if (cmdletInfoSummary != null)
                {
                    foreach (CmdletInfo c in _cmdletInfoList)
                    {
                        if (cmdletInfoSummary.CmdletName.Equals(c.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            string command = "";
                            if (c.Definition == null || !useTemplate)
                            {
                                command = c.Name;
                            }
                            else
                            {

                                command = c.Definition.
                                    Replace("[", "").
                                    Replace("]", "").
                                    Replace("<", "").
                                    Replace(">", "").
                                    Replace("-Private", "").
                                    Replace("CommonParameters", "");
                            }
                            this.richTextBoxCmd.Text = command.Trim();
                            richTextBoxCmd.Focus();
                            richTextBoxCmd.Select(0, 0);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a cell tooltip from the cmdlet definition, cleaned up the same way as in
        /// CopyCmdletToCmdWindow and followed by a newline. Header cells, whose index is -1, are
        /// skipped.
        /// </summary>
        private void dataGridViewCmdlets_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (e.ColumnIndex > -1 && e.RowIndex > -1)
            {
                try
                {
                    var row = dataGridViewCmdlets.Rows[e.RowIndex] as DataGridViewRow;
                    if (row != null)
                    {
                        var cmdletInfoSummary = row.DataBoundItem as CmdletInfoSummary;
                        if (cmdletInfoSummary != null)
                        {
                            string toolTip;
                            foreach (CmdletInfo c in _cmdletInfoList)
                            {
                                if (cmdletInfoSummary.CmdletName.Equals(c.Name, StringComparison.OrdinalIgnoreCase))
                                {
                                    toolTip = "";
                                    if (c.Definition == null)
                                    {
                                        toolTip = c.Name;
                                    }
                                    else
                                    {
                                        toolTip = c.Definition.
                                            Replace("[", "").
                                            Replace("]", "").
                                            Replace("<", "").
                                            Replace(">", "").
                                            Replace("-Private", "").
                                            Replace("CommonParameters", "");
                                    }

                                    if (c == null)
                                    {
                                        break;
                                    }
                                    e.ToolTipText = string.Format("{0}{1}", toolTip.Trim(), Environment.NewLine);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid's list from the cached summaries. A cmdlet is kept only if its
        /// lower-cased module name is one of the four known modules and that module's toggle is
        /// checked, so any other module is always left out. A new binding list is created each
        /// time, searched on CmdletName, with the current search text applied again. With no cache
        /// yet, or an empty one, the grid is left as it is.
        /// </summary>
        private void RefreshCmdletInfoSummary()
        {
            if (_cmdletInfoSummaryListCache != null && _cmdletInfoSummaryListCache.Count > 0)
            {
                List<CmdletInfoSummary> cList = new List<CmdletInfoSummary>();
                foreach (CmdletInfoSummary c in _cmdletInfoSummaryListCache)
                {
                    bool ok = false;
                    switch (c.ModuleName.ToLower())
                    {
                        case "fmmodulefs":
                            if (toolStripButtonCmdletsFileSystem.Checked)
                            {
                                ok = true;
                            }
                            break;
                        case "fmmodulesql":
                            if (toolStripButtonCmdletsDpSql.Checked)
                            {
                                ok = true;
                            }
                            break;
                        case "fmmoduleexc":
                            if (toolStripButtonCmdletsDpExchange.Checked)
                            {
                                ok = true;
                            }
                            break;
                        case "fmmodulemmc":
                            if (toolStripButtonCmdletsMmc.Checked)
                            {
                                ok = true;
                            }
                            break;
                    }
                    if (ok)
                    {
                        cList.Add(c);
                    }
                }
                _cmdletInfoSummaryList = new FmBindingList<CmdletInfoSummary>(cList);
                _cmdletInfoSummaryList.SearchProperty = "CmdletName";
                _cmdletInfoSummaryList.SearchFilter = toolStripTextBoxSearch.Text;
                cmdletInfoSummaryBindingSource.DataSource = _cmdletInfoSummaryList;
            }
        }
        #endregion Cmdlets UI 

        #region Action Menu Items
        /// <summary>
        /// Runs when the view is shown. It disables the cmdlet panel, loads the catalog on a worker
        /// thread if needed, filters it and re-enables the panel. It then clears _inBackground
        /// before UpdateActions, which would otherwise do nothing.
        /// </summary>
        internal async Task OnShowAsync()
        {
            HandleCmdletControls(false);
            await this.OnShowHelper();
            RefreshCmdletInfoSummary();
            HandleCmdletControls(true);
            _inBackground = false;

            UpdateActions();
        }


        /// <summary>
        /// Loads the cmdlet catalog on the thread pool only once; later calls find _cmdletInfoList
        /// already set and return at once. It queries get-command for the four modules and stores
        /// each CmdletInfo plus a name-and-module summary in the cache. Errors are counted but not
        /// displayed.
        /// </summary>
        public Task OnShowHelper()
        {
            return Task.Run(() =>
            {
                if (_cmdletInfoList == null)
                {
                    string cmd = "get-command -module 'fmmodulefs','fmmodulesql','fmmoduleexc','fmmodulemmc'";
                    Tuple<List<PSObject>, List<ErrorRecord>> results = _ps.GetPowerShellResults(true, true, true, true, cmd);
                    _cmdletInfoList = new List<CmdletInfo>();
                    _cmdletInfoSummaryList = new FmBindingList<CmdletInfoSummary>();
                    _cmdletInfoSummaryListCache = new List<CmdletInfoSummary>();

                    CmdletInfo c;
                    CmdletInfoSummary cSmry;
                    foreach (PSObject obj in results.Item1)
                    {
                        c = obj.BaseObject as CmdletInfo;
                        _cmdletInfoList.Add(c);
                        cSmry = new CmdletInfoSummary { CmdletName = c.Name, ModuleName = c.ModuleName, };
                        _cmdletInfoSummaryListCache.Add(cSmry);
                    }
                    List<ErrorRecord> errors = results.Item2;
                    int countErrors = errors.Count;
                }
            }
                );
        }

        /// <summary>
        /// Rebuilds this view's entry in the actions pane when the view is visible and attached. It
        /// resets the selection data, removes the refresh action, then inserts it again at the top
        /// followed by a separator. The action's caption shows the cancel text while a command is
        /// running.
        /// </summary>
        private void UpdateActions()
        {
            if (!_inBackground && _selectableItemsFormsView != null)
            {
                _selectableItemsFormsView.SelectionData.Update("None", false, null, null);
                _selectableItemsFormsView.SelectionData.DisplayName = "Commands";
                ClearLocalActionMenuItems();
                _selectableItemsFormsView.SelectionData.ActionsPaneItems.Insert(0, new ActionSeparator());
                _selectableItemsFormsView.SelectionData.ActionsPaneItems.Insert(0, _actionRefresh);
                string s = _cmdInProgress ? "Cancel Refresh" : FmString.Refresh;
                // Only DisplayName changes; the same action object carries both captions.
                _actionRefresh.DisplayName = s;
                _actionRefresh.Enabled = true;
                _selectableItemsFormsView.SelectionData.HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.automateTab);
            }
        }

        /// <summary>
        /// Removes the refresh action and marks the view as hidden, so UpdateActions leaves the
        /// pane alone until OnShowAsync runs.
        /// </summary>
        internal void OnHide()
        {
            ClearLocalActionMenuItems();
            _inBackground = true;
        }

        /// <summary>
        /// Removes this control's refresh action from the pane when it is present; a null action is
        /// skipped.
        /// </summary>
        private void ClearLocalActionMenuItems()
        {
            List<Microsoft.ManagementConsole.Action> actions = new List<Microsoft.ManagementConsole.Action>
            {
                _actionRefresh,
            };

            foreach (Microsoft.ManagementConsole.Action action in actions)
            {
                if (action != null && _selectableItemsFormsView.SelectionData.ActionsPaneItems.Contains(action))
                {
                    _selectableItemsFormsView.SelectionData.ActionsPaneItems.Remove(action);
                }
            }
        }

        /// <summary>
        /// One entry point for running and cancelling. 'Refresh' runs the command when the box has
        /// text and switches the action's Tag to CancelRefresh. 'CancelRefresh' cancels the
        /// PowerShell token, disables the action and shows a canceling caption. Any other string
        /// does nothing.
        /// </summary>
        internal void HandleAction(string action)
        {
            switch (action)
            {
                case "CancelRefresh":
                    {
                        // Change the button caption to "Canceling"
                        _cancelSource.Cancel();
                        // This caption stays until UpdateActions runs again and resets it from
                        // _cmdInProgress.
                        _actionRefresh.DisplayName = "Canceling...";
                        _actionRefresh.Enabled = false;
                        _actionRefresh.Tag = "Refresh";
                        break;
                    }
                case "Refresh":
                    {
                        if (richTextBoxCmd.Text.Length > 0)
                        {
                            _actionRefresh.Tag = "CancelRefresh";
                            this.IssueCommand();
                        }
                        break;
                    }
            }
        }

        private void SelectableItemsControl_Load(object sender, EventArgs e)
        {
            HandleControls();
        }

        private bool IsPowerShellCommand()
        {
            bool a = false;
            string s = this.toolStripSplitButtonCmdType.Tag.ToString();
            if (s.Equals("POSHCmd", StringComparison.OrdinalIgnoreCase))
            {
                a = true;
            }
            return a;
        }
        
        /// <summary>
        /// Returns the TCP port of the instance whose FullInstanceName equals the given name
        /// exactly, with case counted. Returns null when no instance matches or when enumerating
        /// instances throws.
        /// </summary>
        private string GetPortByInstance(SqlServerManager sqlMgr, string sqlInstance)
        {
            string port = null;
            try
            {
                foreach (SqlServerManagerBase.SqlServerInstanceInfo server in sqlMgr.ServerInstances)
                {
                    if (server.FullInstanceName.Equals(sqlInstance))
                    {
                        port = server.InstanceTcpPort;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return port;
        }
        #endregion
        #region Nested
        /// <summary>
        /// Kinds that GetCommand returns; IssueCliCommandHelper switches on them to choose the
        /// start method.
        /// </summary>
        private enum cliCommand
        {
            backup,
            restore,
            delete,
            query,
            querytsm,
            querysql,
            queryexchange,
            changetsmp,
            cls,
            other
        }
        /// <summary>
        /// Signature used with Invoke so SetOutputText runs on the UI thread.
        /// </summary>
        private delegate void SetTextCallback(string text);
        private delegate void SetProgressCallback(int progress);
        #endregion

    }
}
