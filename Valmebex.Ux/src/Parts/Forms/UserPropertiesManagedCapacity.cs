/*
 * Shows a read-only property page with the managed capacity of the selected workload (SQL,
 * FileSystem or Exchange) as a total plus an optional per-item table. SetActive calls
 * InitializePage, which builds a TsmData holding a context for the workload and submits a
 * WorkloadTask with three callbacks. PopulateDisplayBackgroundWork queries a capability manager
 * through GetManagedCapacity and turns the result into table rows. PopulateDisplayUpdateUI binds
 * those rows and fills the header and total. PopulateDisplayBackgroundWorkComplete copies the
 * status into the task and clears the in-progress flag. The callbacks share state through
 * _mcQueryResult and _mcTableData, and CapacityFormatter picks the units and formats the numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;
using Capability.Contracts.ManagedCapacity;
using Capability.Contracts.Sql;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.ManagedCapacity;
using Capability.Implementations.Sql;
using Capability.Manager.Exchange;
using Capability.Manager.FileSystem;
using Capability.Manager.Sql;
using static Dp.Client.DpCommon;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common;
using Valmebex.Ux.Workloads.Common.Objects;

namespace Valmebex.Ux.Parts.Forms
{
	public class UserPropertiesManagedCapacity : FcmPropertiesUserControl
	{
		#region Members
        /// <summary>
        /// Flipped by m_btnDetails_Click; it drives both the grid's visibility and whether the
        /// button reads Show or Hide.
        /// </summary>
        bool _isTableVisible;
        /// <summary>
        /// True from the moment InitializePage submits the task until
        /// PopulateDisplayBackgroundWorkComplete runs. SetActive checks it so that refocusing the
        /// page during a query does not submit a second one.
        /// </summary>
        bool _refreshIsInProgress;
        CapacityFormatter _formatter;
	    /// <summary>
	    /// Rows built by the background step and bound to the grid by PopulateDisplayUpdateUI. It
	    /// is reassigned only when a query returns a result, so after a null result it keeps its
	    /// earlier value, which is null on the first run.
	    /// </summary>
	    List<IManagedCapacityDS> _mcTableData;
        /// <summary>
        /// Stays null until a query returns a result. SetActive starts a new query whenever it is
        /// still null and nothing is running, so a query that returned null is retried the next
        /// time the page is activated.
        /// </summary>
        ICommonManagedCapacity _mcQueryResult;
       
	    #endregion

		#region Class UI Redefined Methods
		
        /// <summary>
        /// Assigned to each capability manager's TraceMMC so its messages reach the Fm trace. The
        /// `as string` cast turns any non-string message into null.
        /// </summary>
        public void TraceCallback(Object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

		/// <summary>
		/// Creates the managed capacity page for the given property sheet.
		/// </summary>
		public UserPropertiesManagedCapacity(FormProperties sheet)
            : base(sheet)
        {
            // Initialize UI visual components.
            InitializeComponent();
            // Initialize UI text strings.
            this.m_btnDetails.Text = FmString.ShowDetails;
            // Runs after InitializeComponent because it overrides the anchor and column width that
            // the designer and resources set.
            NlsAdjustments();

            // Created last; it is used only later, from the task callbacks, to pick units and
            // format numbers.
            _formatter = new CapacityFormatter();
	    }

        private void NlsAdjustments()
        {
            //Set button anchor and autosize
            m_btnDetails.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_btnDetails.AutoSize = true;

            //JPN - decrease column width in order to fit all radio buttons
            string langName = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            // Only a Japanese UI language narrows the first (Volume) column, to 75 pixels; other
            // languages keep the resource width.
            if (langName.Equals("jpn"))
            {
                this.dataGridViewTextBoxColumn1.Width = 75;
            }

        }

        /////////////////////////////////////////////////////////////////////////////
        ///
        ///  Method:    public override void SetActive()
        /// 
        ///  <summary>
        ///     This function will be called by the property sheet to initialize the page.
        ///     It is called in three cases:
        ///         1. The first time when the page was shown
        ///         2. Each time the page is brought to focus
        ///         3. Any time after the Apply button was cilcked and the user selected voption to Report Views.  
        ///            Apparently, in the third case the property sheet is trying to communicate something.
        ///            We just have to ignore it.
        ///  </summary>
        /// <returns>
        /// Nothing
        /// </returns>
        public override void SetActive()
        {
            // The query runs only when there is no result yet and none is pending, so once a
            // result exists, reactivating the page shows the cached data without querying again.
            if (_mcQueryResult == null && _refreshIsInProgress == false)
            {
                InitializePage();
            }

            // Disabled on every activation because the page shows read-only data and has nothing
            // to apply.
            FmPropertySheet.ApplyButtonEnabled = false;
        }

        /// <summary>
        /// There is no input on this page, so leaving it is never blocked.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            bool rc = true;

            return rc;
        }

        #endregion

		#region Class Delegates
        /// <summary>
        /// Runs in the background step. It creates the capability manager that matches the workload
        /// type, wires the task's status and password callbacks into the context, targets either a
        /// remote node or local config files, and runs the query. It returns null for an unknown
        /// workload type, for any exception (which is traced) and, for FileSystem, when the status
        /// RC is nonzero.
        /// </summary>
        private ICommonManagedCapacity GetManagedCapacity(TsmData tsmData, WorkloadTask task)
        {
            //For File System backups, this method returns null if the get files and directory TSM request failed.
            ICommonManagedCapacity mcResult = null;
            try
            {
                switch (FmPropertySheet.WorkloadType)
                {
                    ////Data Protection for SQL
                    case WorkloadType.SQL:
                        {
                            ICapabilityManagerSql capability = CapabilityManagerSqlFactory.Create();
                            capability.TraceMMC = TraceCallback;

                            // PopulateData created a context of the matching type for this
                            // workload. If the cast fails, the next line throws, the catch below
                            // traces it, and null is returned.
                            ISqlContext context = tsmData.Context as ISqlContext;

                            // Delegates are set only when absent, so callbacks already on the
                            // context are kept.
                            if (context.commonStatusDelegate == null)
                            {
                                context.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                            }
                            if (context.TsmPwdCallbackFunc == null)
                            {
                                context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                            }

                            //Set up the context here so the that the sql capability manager will know where to execute
                            if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                            {
                                // A remote scope node gets its credential and computer name from
                                // ScopeNodeManager by node instance id. The command-line config
                                // and option files in the else branch apply only to the local
                                // computer.
                                context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                                context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            }
                            else
                            {
                                //This will set the configfile from the command line
                                if (!string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpSqlCfgFile))
                                {
                                    // Each command-line file overrides the context only when it is
                                    // non-empty; otherwise the context keeps its default.
                                    context.ConfigFile = MmcCmdLineOptionsManager.DpSqlCfgFile;
                                }
                                //This will set the option file from the command line
                                if (!string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpSqlOptFile))
                                {
                                    context.TsmOptFile = MmcCmdLineOptionsManager.DpSqlOptFile;
                                }
                            }
                            // The SQL manager returns the managed capacity object directly, with
                            // no status check here.
                            mcResult = capability.GetSqlManagedCapacity(context);
                        } break;

                    ////Data Protection for FileSystem
                    case WorkloadType.FileSystem:
                        {
                            ICapabilityManagerFileSystem fsCapability = CapabilityManagerFileSystemFactory.Create();
                            fsCapability.TraceMMC = TraceCallback;

                            IFsContext context = tsmData.Context as IFsContext;

                            if (context.CommonStatusDelegate == null)
                            {
                                context.CommonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                            }
                            if (context.TsmPwdCallbackFunc == null)
                            {
                                context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                            }
                            if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                            {
                                //Setting up the context for a remote machine
                                context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                                context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            }
                            else
                            {
                                //Setting up the context for local info

                                //This will set the configfile from the command line
                                if (!string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpFileSystemCfgFile))
                                {
                                    context.ConfigFile = MmcCmdLineOptionsManager.DpFileSystemCfgFile;
                                }
                                //This will set the option file from the command line
                                if (!string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpFileSystemOptFile))
                                {
                                    context.TsmOptFile = MmcCmdLineOptionsManager.DpFileSystemOptFile;
                                }
                            }
                            // The FileSystem manager returns a status instead. The capacity is
                            // read from context.ManagedCapacityDetails only when RC is 0;
                            // otherwise mcResult stays null.
                            IFsStatus status = fsCapability.GetFsManagedCapacity(context);
                            if (status.RC == 0)
                            {
                                mcResult = context.ManagedCapacityDetails;

                            }
                        } break;

                    ////Data Protection for Exchange
                    case WorkloadType.Exchange:
                        // Same steps as the SQL case, using the Exchange manager and an
                        // IExcContext.
                        ICapabilityManagerExc capabilityExc = CapabilityManagerExcFactory.Create();
                        capabilityExc.TraceMMC = TraceCallback;

                        IExcContext excContext = tsmData.Context as IExcContext;

                        if (excContext.commonStatusDelegate == null)
                        {
                            excContext.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                        }
                        if (excContext.TsmPwdCallbackFunc == null)
                        {
                            excContext.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                        }
                        //This is to setup the exchange context with the remote computer if FmPropertySheet.MyComputerScopeNode is not null
                        if (FmPropertySheet.MyComputerScopeNode != null && FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode == false)
                        {
                            excContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                            excContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                        }
                        else
                        {
                            //This will set the configfile from the command line
                            if (!string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeCfgFile))
                            {
                                excContext.ConfigFile = MmcCmdLineOptionsManager.DpExchangeCfgFile;
                            }
                            //This will set the option file from the command line
                            if (!string.IsNullOrEmpty(MmcCmdLineOptionsManager.DpExchangeOptFile))
                            {
                                excContext.TsmOptFile = MmcCmdLineOptionsManager.DpExchangeOptFile;
                            }
                        }
                        mcResult = capabilityExc.GetExcManagedCapacity(excContext);
                        break;
                    // PopulateData returns a null TsmData for these workload types, and no query
                    // is made, so the result is null.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Exceptions are swallowed after tracing; the caller sees null, exactly as for a
                // failed query.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return mcResult;
        }

        // Two data bindings are used in this class:
        //    - bindinSource object refers to l.IManagedCapacityDS that is used as a data source 
        //        for the mcDataGridView visual component.
        // List<IManagedCapacityDS> => _mcTableData  
        List<IManagedCapacityDS> CreateTableData(ICommonManagedCapacity mcQueryResult)
        {
            // All rows share one unit, which is chosen from the smallest positive item so the
            // column header can name it. Each row gets a display string in that unit and a
            // full-byte string. For example, with GB units, 1,610,612,736 bytes gives "1.50" and
            // "1,610,612,736".
            string displayCapacity = null;
            string sortCapacity = null;
            CapacityUnits units = CapacityUnits.UnitsNotAvailable;

            List<IManagedCapacityDS> tableData = new List<IManagedCapacityDS>();
            units = _formatter.DetermineCapacityUnits(mcQueryResult);

            foreach (var volume in mcQueryResult.ManagedCapacity)
            {
                displayCapacity = _formatter.FormatCapacityToString(volume.Bytes, units, false);
                // bAddUnits is false here because the unit label goes into the column header, not
                // the cells.
                sortCapacity = _formatter.FormatCapacityToString(volume.Bytes, CapacityUnits.UnitsBytes, false);

                tableData.Add(new ManagedCapacityDS(volume.Name, displayCapacity, sortCapacity));
            }

            return tableData;
        }

        private void m_btnDetails_Click(Object sender, EventArgs e)
        {
            // Each click flips the state; the table starts with whatever visibility the resources
            // give it.
            _isTableVisible = !_isTableVisible;
            if (_isTableVisible == true)
            {
                m_btnDetails.Text = FmString.HideDetails;
            }
            else
            {
                m_btnDetails.Text = FmString.ShowDetails;
            }

            m_tableManagedCapacity.Visible = _isTableVisible;

        }

        /// <summary>  
        /// Enables m_btnDetails.
        /// </summary>  
        /// 
        /// void EnableDetailsButton(bool bEnable)
        /// 
        /// 
        private void EnableDetailsButton(bool bEnable)
        {
            // Disabled while a query runs (InitializePage), then enabled by
            // PopulateDisplayUpdateUI only when the total is nonzero.
            this.m_btnDetails.Enabled = bEnable;
        }

        /// <summary>  
        /// Populates Total Capacity (m_textBoxTotal) field
        /// </summary>  
        /// 
        /// bool SetTotalCapacityField(double totalCapacityInBytes)
        ///  
        private bool SetTotalCapacityField(double totalCapacityInBytes)
        {
            // The unit comes from the total itself, not from the smallest item, so it can differ
            // from the table's column unit. For 53,687,091,200 bytes, shifting by 40 gives 0 and
            // by 30 gives 50, so GB is chosen and the text reads "50.00 GB (53,687,091,200 …)".
            // For a total below 1, the units are NotAvailable, so the first part is "0.00"
            // followed by a space and an empty label. The method always returns true.
            StringBuilder sbTotalCapacity = new StringBuilder();

            CapacityUnits units = _formatter.DetermineCapacityUnits(totalCapacityInBytes);

            // e.g. "50.00 GB (53,687,091,200 bytes)"
            sbTotalCapacity.Append(_formatter.FormatCapacityToString(totalCapacityInBytes, units, true));
            sbTotalCapacity.Append(" (");
            sbTotalCapacity.Append(_formatter.FormatCapacityToString(totalCapacityInBytes, CapacityUnits.UnitsBytes, true));
            sbTotalCapacity.Append(")");

            m_textBoxTotal.Text = sbTotalCapacity.ToString();

            return true;
        }

        /// <summary>
        /// Creates the task data with a workload specific context.
        /// </summary>
        private TsmData PopulateData(bool bDetailed, bool bRaw)
        {
            // NodeInstanceId is set only when a scope node exists. The context type matches the
            // workload type because GetManagedCapacity and UpdateTaskStatusFields cast it back by
            // that same type. Any other workload type returns null.
            TsmData tsmData = new TsmData();
            if (FmPropertySheet.MyComputerScopeNode != null)
            {
                tsmData.NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId;
            }
            tsmData.WorkloadType = FmPropertySheet.WorkloadType;

            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {
                        IFsContext fsContext = new FsContext { Detailed = bDetailed, Raw = bRaw };
                        tsmData.Context = fsContext;
                    } break;
                case WorkloadType.Exchange:
                    {
                        IExcContext excContext = new ExcContext { Detailed = bDetailed, Raw = bRaw };
                        tsmData.Context = excContext;
                    } break;
                case WorkloadType.SQL:
                    {
                        ISqlContext sqlContext = new SqlContext { Detailed = bDetailed, Raw = bRaw };
                        tsmData.Context = sqlContext;
                    } break;
                default:
                    return null;
            }

            return tsmData;
        }

        /// <summary>
        /// Submits the background task that queries the managed capacity.
        /// </summary>
        private void InitializePage()
        {
            // Both flags are true, so every query asks for detailed, raw data.
            bool bRaw = true;
            bool bDetailed = true;
            TsmData tsmData = PopulateData(bDetailed, bRaw);

            // The task carries the TsmData and three delegates: the query step, the UI fill and
            // the status and flag cleanup, all in this class.
            WorkloadTask task = new WorkloadTask
            {
                Name = "GetManagedCapacity",
                MyData = tsmData,
                Description = FmString.GetManagedCapacityDescription,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = PopulateDisplayUpdateUI,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // The flag is set before submitting so that a SetActive call arriving during
            // submission cannot start a second task.
            _refreshIsInProgress = true;
            FmPropertySheet.SubmitTask(task);
            EnableDetailsButton(false);
            // The page is marked initialized as soon as the task is submitted, not when its result
            // arrives.
            FmPropertyPage.IsInitialized = true;
        }

        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                // Writes the shared fields that PopulateDisplayUpdateUI reads. Each run overwrites
                // _mcQueryResult, including with null.
                _mcQueryResult = GetManagedCapacity(tsmData, task);
                if (_mcQueryResult != null)
                {
                    _mcTableData = CreateTableData(_mcQueryResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return task;
        }

        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            // Rebound before the null check, so the grid always shows the current _mcTableData,
            // even when the latest query failed.
            managedCapacityDSBindingSource.DataSource = _mcTableData;
            try
            {
                if (_mcQueryResult != null)
                {
                    // The header uses the unit from the smallest positive item, which is the same
                    // rule CreateTableData used for the cell values.
                    m_columnMcInUnits.HeaderText = string.Format(FmString.ManagedCapacityHeader,
                        _formatter.ConvertUnitsToString(_formatter.DetermineCapacityUnits(_mcQueryResult)));
                    SetTotalCapacityField(_mcQueryResult.Total);
                    // A zero total leaves the details button disabled, so the table cannot be
                    // opened.
                    EnableDetailsButton(_mcQueryResult.Total != 0);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Any exception here is traced, so the flag below is always cleared.
                UpdateTaskStatusFields(task);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            // Clearing the flag lets SetActive requery if _mcQueryResult is still null.
            _refreshIsInProgress = false;
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Copies the result and messages of the workload status into the task.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Starting at -1 means a missing context or status is reported as Failed.
                int rc = -1;
                List<string> messages = null;
                TsmData tsmData = task.MyData as TsmData;

                switch (FmPropertySheet.WorkloadType)
                {
                    case WorkloadType.FileSystem:
                        {
                            IFsContext fsContext = tsmData.Context as IFsContext;
                            if (fsContext != null && fsContext.Status != null)
                            {
                                IFsStatus fsStatus = fsContext.Status;
                                rc = fsStatus.RC;
                                messages = fsStatus.Messages;
                            }
                        } break;
                    case WorkloadType.Exchange:
                        {
                            IExcContext excContext = tsmData.Context as IExcContext;
                            if (excContext != null && excContext.Status != null)
                            {
                                IExcStatus excStatus = excContext.Status;
                                rc = excStatus.RC;
                                messages = excStatus.Messages;
                            }
                        } break;
                    case WorkloadType.SQL:
                        {
                            ISqlContext sqlContext = tsmData.Context as ISqlContext;
                            if (sqlContext != null && sqlContext.Status != null)
                            {
                                ISqlStatus sqlStatus = sqlContext.Status;
                                rc = sqlStatus.RC;
                                messages = sqlStatus.Messages;
                            }
                        } break;
                    default:
                        // An unknown workload type returns at once, leaving task.Result and
                        // task.Messages unchanged and skipping the TraceReturn below.
                        return;
                }

                if (rc == 0)
                {
                    task.Result = FmString.Succeeded;
                }
                else
                {
                    task.Result = FmString.Failed;
                }

                if (messages == null || messages.Count == 0)
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // Messages are joined with ", ", trimmed only at the ends, and each newline
                    // becomes a space. For example, "A\n" and "B" give "A\n, B", which becomes "A
                    // , B".
                    task.Messages = string.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

	    #endregion

        #region Component Designer generated code

        private IContainer components;
        private ErrorProvider errorProvider1;
        private Button m_btnDetails;
        private DataGridView m_tableManagedCapacity;
        /// <summary>
        /// Designed with the row type as its DataSource; PopulateDisplayUpdateUI replaces that with
        /// the row list.
        /// </summary>
        private BindingSource managedCapacityDSBindingSource;
        private Label label2;
        private TextBox m_textBoxTotal;
        /// <summary>
        /// Bound to the Volume property; NlsAdjustments narrows its width for Japanese.
        /// </summary>
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn m_columnMcInUnits;
        private DataGridViewTextBoxColumn m_columnMcInBytes;

        /// <summary>
        /// Disposes the components container, which owns the error provider and binding source
        /// created with it in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the resource file. The grid does not generate
        /// columns automatically; its three read-only columns bind to the Volume, McInUnits and
        /// McInBytes properties through the binding source.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesManagedCapacity));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_btnDetails = new System.Windows.Forms.Button();
            this.managedCapacityDSBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.m_tableManagedCapacity = new System.Windows.Forms.DataGridView();
            this.m_textBoxTotal = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnMcInUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_columnMcInBytes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.managedCapacityDSBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_tableManagedCapacity)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // m_btnDetails
            // 
            resources.ApplyResources(this.m_btnDetails, "m_btnDetails");
            this.m_btnDetails.Name = "m_btnDetails";
            this.m_btnDetails.UseVisualStyleBackColor = true;
            this.m_btnDetails.Click += new System.EventHandler(this.m_btnDetails_Click);
            // 
            // managedCapacityDSBindingSource
            // 
            this.managedCapacityDSBindingSource.DataSource = typeof(Capability.Implementations.ManagedCapacity.ManagedCapacityDS);
            // 
            // m_tableManagedCapacity
            // 
            this.m_tableManagedCapacity.AllowUserToAddRows = false;
            this.m_tableManagedCapacity.AllowUserToDeleteRows = false;
            this.m_tableManagedCapacity.AllowUserToResizeRows = false;
            this.m_tableManagedCapacity.AutoGenerateColumns = false;
            this.m_tableManagedCapacity.BackgroundColor = System.Drawing.SystemColors.Window;
            this.m_tableManagedCapacity.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.m_tableManagedCapacity.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_tableManagedCapacity.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.m_columnMcInUnits,
            this.m_columnMcInBytes});
            this.m_tableManagedCapacity.DataSource = this.managedCapacityDSBindingSource;
            resources.ApplyResources(this.m_tableManagedCapacity, "m_tableManagedCapacity");
            this.m_tableManagedCapacity.MultiSelect = false;
            this.m_tableManagedCapacity.Name = "m_tableManagedCapacity";
            this.m_tableManagedCapacity.ReadOnly = true;
            this.m_tableManagedCapacity.RowHeadersVisible = false;
            this.m_tableManagedCapacity.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // m_textBoxTotal
            // 
            this.m_textBoxTotal.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_textBoxTotal, "m_textBoxTotal");
            this.m_textBoxTotal.Name = "m_textBoxTotal";
            this.m_textBoxTotal.ReadOnly = true;
            this.m_textBoxTotal.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Volume";
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // m_columnMcInUnits
            // 
            this.m_columnMcInUnits.DataPropertyName = "McInUnits";
            resources.ApplyResources(this.m_columnMcInUnits, "m_columnMcInUnits");
            this.m_columnMcInUnits.Name = "m_columnMcInUnits";
            this.m_columnMcInUnits.ReadOnly = true;
            // 
            // m_columnMcInBytes
            // 
            this.m_columnMcInBytes.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_columnMcInBytes.DataPropertyName = "McInBytes";
            resources.ApplyResources(this.m_columnMcInBytes, "m_columnMcInBytes");
            this.m_columnMcInBytes.Name = "m_columnMcInBytes";
            this.m_columnMcInBytes.ReadOnly = true;
            // 
            // UserPropertiesManagedCapacity
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_textBoxTotal);
            this.Controls.Add(this.m_tableManagedCapacity);
            this.Controls.Add(this.m_btnDetails);
            this.Name = "UserPropertiesManagedCapacity";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.managedCapacityDSBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_tableManagedCapacity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Nested type: CapacityFormatter

        /// <summary>
        /// Capacity Formatting Class.
        /// 
        /// This class knows how to convert bytes capacity to string in the specified units.
        /// 
        /// CapacityFormatter();
        /// string FormatCapacityToString(double capacityInBytes, CapacityUnits unitsToUse, bool bAddUnits);
        /// CapacityUnits DetermineCapacityUnits(double capacityInBytes);
        /// CapacityUnits DetermineCapacityUnits(List<mcSnapshotVolumeInfo> list);
        /// CapacityUnits DetermineCapacityUnits(ICommonManagedCapacity mcQueryResults);
        /// string ConvertUnitsToString(CapacityUnits capacityUnits);
        /// double ConvertBytesTo(double bytes, CapacityUnits capacityUnits);
        /// 
        /// </summary>
        private class CapacityFormatter
        {
            /// <summary>
            /// Convert the capacity in bytes to string in requested units.
            /// 
            /// </summary>
            public string FormatCapacityToString(double capacityInBytes, CapacityUnits unitsToUse, bool bAddUnits)
            {
                // Bytes are written with "N0" (thousands separators, no decimals) and other units
                // with "F2" (two decimals). Both use the invariant culture, so the separators are
                // a comma and a dot whatever the UI language. For example, 1,572,864 bytes in MB
                // becomes "1.50", then " " and the MB label when bAddUnits is true.
                StringBuilder sbCapacity = new StringBuilder();

                if (unitsToUse == CapacityUnits.UnitsBytes)
                {
                    sbCapacity.Append(capacityInBytes.ToString("N0", CultureInfo.InvariantCulture));
                }
                else
                {
                    double capacityInUnits = ConvertBytesTo(capacityInBytes, unitsToUse);
                    sbCapacity.Append(capacityInUnits.ToString("F2", CultureInfo.InvariantCulture));
                }

                if (bAddUnits == true)
                {
                    sbCapacity.Append(" ");
                    sbCapacity.Append(ConvertUnitsToString(unitsToUse));
                }

                return sbCapacity.ToString();

            }

            /// <summary>
            /// Picks the largest unit whose size fits at least once in the value. Values below 1
            /// return NotAvailable.
            /// </summary>
            public CapacityUnits DetermineCapacityUnits(double capacityInBytes)
            {
                CapacityUnits units = CapacityUnits.UnitsNotAvailable;

                CapacityUnits[] capacityUnits = new[]
                        {
                            CapacityUnits.UnitsBytes,
                            CapacityUnits.UnitsKBytes,
                            CapacityUnits.UnitsMBytes,
                            CapacityUnits.UnitsGBytes,
                            CapacityUnits.UnitsTBytes,
                        };

                if (capacityInBytes < 1)
                {
                    return CapacityUnits.UnitsNotAvailable;
                }

                // The shift count is i * 10, so testing at 40, 30, 20, 10 and 0 bits is a test for
                // at least 1024^i bytes. For 1,500,000, the shifts by 40 and 30 give 0, and the
                // shift by 20 gives 1, so MB is chosen.
                for (int i = 4; i >= 0; i--)
                {
                    if ((((long)capacityInBytes) >> i * 10) > 0)
                    {
                        units = capacityUnits[i];
                        break;

                    }
                }

                if (units == CapacityUnits.UnitsNotAvailable)
                {
                    return CapacityUnits.UnitsNotAvailable;
                }

                return units;
            }

            /// <summary>
            /// Finds the smallest positive CapacityInBytes, starting from the first entry. For [0,
            /// 5 GB, 2 MB], the minimum goes 0 → 5 GB → 2 MB, so MB is chosen. If no entry is
            /// positive, the first entry's value is kept and the result is NotAvailable.
            /// </summary>
            public CapacityUnits DetermineCapacityUnits(List<mcSnapshotVolumeInfo> list)
            {
                CapacityUnits units = CapacityUnits.UnitsNotAvailable;
                if (list == null || list.Count == 0)
                {
                    return CapacityUnits.UnitsNotAvailable;
                }

                double minVolumeCapacity = list.First().CapacityInBytes;
                foreach (var vol in list)
                {
                    if (vol.CapacityInBytes > 0 &&
                        (minVolumeCapacity <= 0 || vol.CapacityInBytes < minVolumeCapacity))
                    {
                        minVolumeCapacity = vol.CapacityInBytes;
                    }
                }

                units = DetermineCapacityUnits(minVolumeCapacity);

                return units;
            }
            /// <summary>
            /// Same smallest-positive rule over the query items' Bytes. A null or empty list, or a
            /// null first item, gives NotAvailable.
            /// </summary>
            public CapacityUnits DetermineCapacityUnits(ICommonManagedCapacity mcQueryResults)
            {
                CapacityUnits units = CapacityUnits.UnitsNotAvailable;
                if (mcQueryResults == null||
                    mcQueryResults.ManagedCapacity == null ||
                    mcQueryResults.ManagedCapacity.Count == 0)
                {
                    return CapacityUnits.UnitsNotAvailable;
                }

                ICommonManagedCapacityItem capItem = mcQueryResults.ManagedCapacity.First();
                if (capItem == null)
                {
                    return CapacityUnits.UnitsNotAvailable; 
                }

                double minSize = capItem.Bytes;
                foreach (var capacity in mcQueryResults.ManagedCapacity)
                {
                    if (capacity.Bytes > 0 &&
                        (minSize <= 0 || capacity.Bytes < minSize))
                    {
                        minSize = capacity.Bytes;
                    }
                }

                units = DetermineCapacityUnits(minSize);

                return units;
            }
            /// <summary>
            /// Maps each unit to its localized label. NotAvailable, or any value that is not
            /// listed, gives an empty string rather than null.
            /// </summary>
            public string ConvertUnitsToString(CapacityUnits capacityUnits)
            {
                string capacityUnitsString = null;
                switch (capacityUnits)
                {
                    case CapacityUnits.UnitsBytes:
                        capacityUnitsString = FmString.LowerCaseBytes;
                        break;
                    case CapacityUnits.UnitsKBytes:
                        capacityUnitsString = FmString.KB;
                        break;
                    case CapacityUnits.UnitsMBytes:
                        capacityUnitsString = FmString.MB;
                        break;
                    case CapacityUnits.UnitsGBytes:
                        capacityUnitsString = FmString.GB;
                        break;
                    case CapacityUnits.UnitsTBytes:
                        capacityUnitsString = FmString.TB;
                        break;
                    default:
                        capacityUnitsString = null;
                        break;
                }

                if (capacityUnitsString == null)
                {
                    return "";
                }

                return capacityUnitsString;
            }

            /// <summary>
            /// Divides by 1024 once per unit level: 3,221,225,472 bytes in GB is three divisions,
            /// giving 3.0. Values below 1 and unknown units come back unchanged.
            /// </summary>
            public double ConvertBytesTo(double bytes, CapacityUnits capacityUnits)
            {
                int divideFor1K = -1;
                double retCapacity = bytes;

                if (bytes < 1)
                {
                    return bytes;
                }

                string units = ConvertUnitsToString(capacityUnits);

                switch (capacityUnits)
                {
                    case CapacityUnits.UnitsTBytes: divideFor1K = 4; break;
                    case CapacityUnits.UnitsGBytes: divideFor1K = 3; break;
                    case CapacityUnits.UnitsMBytes: divideFor1K = 2; break;
                    case CapacityUnits.UnitsKBytes: divideFor1K = 1; break;
                    case CapacityUnits.UnitsBytes: divideFor1K = 0; break;

                    default: divideFor1K = -1; break;
                }

            
                if (divideFor1K == -1)
                {
                    return bytes;
                }

                for (int i = 0; i < divideFor1K; i++)
                {
                    retCapacity = retCapacity / 1024;
                }

                return retCapacity;
            }
        }
        #endregion

        #region Nested type: CapacityUnits
        /// <summary>
        /// The values 0–4 equal the power of 1024 for each unit, matching the index into the array
        /// in DetermineCapacityUnits and the division count in ConvertBytesTo. NotAvailable sits
        /// outside that range.
        /// </summary>
        private enum CapacityUnits
        {
            UnitsBytes = 0,
            UnitsKBytes = 1,
            UnitsMBytes = 2,
            UnitsGBytes = 3,
            UnitsTBytes = 4,
            UnitsNotAvailable = 5,
        }
        #endregion
    }
}
