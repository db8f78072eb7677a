/*
 * Shows and edits a list of policy entries, each a name, a version count and a day count, for the
 * file-system, Exchange or SQL workload chosen by the property sheet. When the page becomes
 * active, a background task reads the policies through the workload's capability manager. The read
 * fills a working list bound to the grid and a separate snapshot of copies. Edits are checked row
 * by row, and the Apply or save button is enabled only while every checked row passes. Saving
 * compares the working list with the snapshot, submits one update, add or remove task per
 * difference, and then reloads the page. Column indices must be cached in SetActive before the
 * cell handlers run, and _refreshIsInProgress keeps SetActive from starting a second load while
 * one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Tasks;
using Valmebex.Ux.Workloads.Common.Objects;
using System.Text.RegularExpressions;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Exchange;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Capability.Manager.FileSystem;
using Capability.Manager.Exchange;
using Capability.Manager.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Exchange;
using Capability.Implementations.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Dp.Client;
using Valmebex.Ux.Parts.Root;
using Valmebex.Security;
using System.Management.Automation;
using WorkloadType = Dp.Client.DpCommon.WorkloadType;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// UserPropertiesPolicyMgmt
    /// </summary>
    public class UserPropertiesPolicyMgmt 
        : FcmPropertiesUserControl
    {
        /// <summary>
        /// Grid column positions, looked up by column name in SetActive on every activation; until
        /// then they are 0 and every lookup would hit the name column.
        /// </summary>
        private int _nameColIndex;
        private int _versionsColIndex;
        private int _daysColIndex;
        /// <summary>
        /// Working list bound to the grid; Add and Delete change it directly, and the grid's cell
        /// edits write back into its items.
        /// </summary>
        private System.Collections.Generic.List<ITsmFcmPolicyInfo> _polInfoList;
        /// <summary>
        /// Snapshot of the policies as last read, kept as separate objects so grid edits leave it
        /// unchanged; SavePolicy diffs the working list against it.
        /// </summary>
        private System.Collections.Generic.List<ITsmFcmPolicyInfo> _saveInfoList;
        /// <summary>
        /// Set just before each background task is submitted and cleared in
        /// PopulateDisplayBackgroundWorkComplete; SetActive will not start a load while it is true.
        /// </summary>
        private bool _refreshIsInProgress = false;
        /// <summary>
        /// True only when a computer scope node exists and is not the local node; it chooses
        /// between remote credentials and local config files in every Handle*Action method.
        /// </summary>
        private bool _isRemoteComputer;
        private string _computer;
        private PSCredential _credential;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.BindingSource policiesBindingSource;
        private System.Windows.Forms.DataGridView dataGridView1;
        /// <summary>
        /// Save button; besides starting HandleSave, its Enabled state is read by HandleSave as the
        /// result of validation.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonAdd;
        private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn policyNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn policyVersionsDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn policyDaysDataGridViewTextBoxColumn;
        private System.Windows.Forms.PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;

        /// <summary>
        /// Reads the remote credential and computer name once, at construction; later changes to
        /// the scope node are not picked up by this instance.
        /// </summary>
        public UserPropertiesPolicyMgmt(Valmebex.Ux.Parts.Forms.FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();
            // A missing scope node counts as local, but PopulateData still reads
            // MyComputerScopeNode.NodeInstanceId, so loading and saving expect the node to be set.
            _isRemoteComputer = FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode;
            if (_isRemoteComputer)
            {
                // Both values are looked up by the node's instance id and reused by every later
                // get, add, update and remove call.
                _credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computer = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
            }
        }

        /// <summary>
        /// Builds the request for an update: Policy names the existing policy to change and
        /// newPolicy carries the new days and versions. Returns null for any workload other than
        /// the three handled, and callers must check for that before submitting a task.
        /// </summary>
        private TsmData PopulateData(ITsmFcmPolicyInfo policyInfo, ITsmFcmPolicyInfo newPolicyInfo)
        {
            TsmData tsmData = new TsmData()
            {
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };
            
            // The context type must match the workload, because the Handle*Action methods cast
            // tsmData.Context back with 'as' to the same workload's interface.
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {
                        FsContext context = new FsContext()
                        {
                            Policy = policyInfo,
                            newPolicy = newPolicyInfo
                        };
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.Exchange:
                    {
                        ExcContext context = new ExcContext()
                        {
                            Policy = policyInfo,
                            newPolicy = newPolicyInfo
                        };
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.SQL:
                    {
                        SqlContext context = new SqlContext()
                        {
                            Policy = policyInfo,
                            newPolicy = newPolicyInfo
                        };
                        tsmData.Context = context;
                        break;
                    }
                default:
                    {
                        // Unsupported workload: no TsmData is produced, and InitializePage and the
                        // update path in SavePolicy stop on this null.
                        return null;
                    }
            }
            return tsmData;
        }

        /// <summary>
        /// Single-policy form used for get, add and remove; newPolicy is left unset. A policy name
        /// of "*" is what InitializePage sends to ask for every policy.
        /// </summary>
        private TsmData PopulateData(ITsmFcmPolicyInfo policyInfo)
        {
            TsmData tsmData = new TsmData()
            {
                NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId
            };

            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {
                        FsContext context = new FsContext()
                        {
                            Policy = policyInfo
                        };
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.Exchange:
                    {
                        ExcContext context = new ExcContext()
                        {
                            Policy = policyInfo
                        };
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.SQL:
                    {
                        SqlContext context = new SqlContext()
                        {
                            Policy = policyInfo
                        };
                        tsmData.Context = context;
                        break;
                    }
                default:
                    {
                        return null;
                    }
            }
            return tsmData;
        }

        /// <summary>
        /// Runs on the background side of the load task. It reads all policies for the current
        /// workload into _polInfoList and builds _saveInfoList from them. A workload outside the
        /// three cases falls through with no branch taken, so both lists keep their previous
        /// values.
        /// </summary>
        private void HandleGetPolicyAction(TsmData tsmData, WorkloadTask task)
        {
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {

                        // A new manager is created for each call, and its trace output is routed
                        // through TraceCallback into this page's trace channel.
                        ICapabilityManagerFileSystem fCapabilityManagerFileSystem = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.Create(null);
                        fCapabilityManagerFileSystem.TraceMMC = TraceCallback;
                        IFsContext context = tsmData.Context as IFsContext;
                        // Callbacks already on the context are kept; only missing ones are filled
                        // from the task, so a context that is reused keeps its first callbacks.
                        if (context.CommonStatusDelegate == null)
                        {
                            context.CommonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        // Remote targets get the stored credential and computer name; local
                        // targets instead get the workload's local config and option file paths.
                        // Neither branch sets the other pair.
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpFileSystemOptFile;
                        }
                        // Replaces the working list wholesale with the manager's result; the grid
                        // sees it only after PopulateDisplayUpdateUI rebinds the binding source.
                        _polInfoList = fCapabilityManagerFileSystem.GetFcmTsmPolicyInfo(context);
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Get {0} Policies", _polInfoList.Count.ToString()));

                        // The snapshot holds new objects, not references to the list items, so
                        // edits made in the grid cannot alter it and SavePolicy can detect
                        // changes.
                        _saveInfoList = new List<ITsmFcmPolicyInfo>();
                        foreach (ITsmFcmPolicyInfo polInfo in _polInfoList)
                        {
                            // Normalises the unlimited marker for display: "NoLimit" or "NOLIMIT"
                            // in any case becomes "NL", and a value such as "30" stays "30". The
                            // same form is stored in the snapshot, so comparisons in SavePolicy
                            // are made in the NL form.
                            polInfo.PolicyVersions = polInfo.PolicyVersions.ToUpperInvariant().Equals("NOLIMIT") ? "NL" : polInfo.PolicyVersions;
                            polInfo.PolicyDays = polInfo.PolicyDays.ToUpperInvariant().Equals("NOLIMIT") ? "NL" : polInfo.PolicyDays;

                            _saveInfoList.Add(new TsmFcmPolicyInfo()
                            {
                                PolicyName = polInfo.PolicyName,
                                PolicyDays = polInfo.PolicyDays,
                                PolicyVersions = polInfo.PolicyVersions
                            });

                            Tm.TraceInformation(Tm.TraceFm, string.Format("Add Policy {0} {1} {2}", polInfo.PolicyName, polInfo.PolicyDays, polInfo.PolicyVersions));
                        }

                        // Puts the configured context, which now carries the callbacks and the
                        // target settings, back on the TsmData that the task carries to
                        // UpdateTaskStatusFields.
                        tsmData.Context = context;
                        break;
                    }
                // Same steps as the file-system branch with the Exchange manager and files, except
                // that no per-policy trace lines are written.
                case WorkloadType.Exchange:
                    {
                        ICapabilityManagerExc excCapabilityManagerExc = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create(null);
                        excCapabilityManagerExc.TraceMMC = TraceCallback;
                        IExcContext context = tsmData.Context as IExcContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpExchangeCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpExchangeOptFile;
                        }

                        // Exchange read; the NOLIMIT-to-NL step and the snapshot copy below work
                        // exactly as in the file-system branch.
                        _polInfoList = excCapabilityManagerExc.GetFcmTsmPolicyInfo(context);
                        _saveInfoList = new List<ITsmFcmPolicyInfo>();
                        foreach (ITsmFcmPolicyInfo polInfo in _polInfoList)
                        {
                            polInfo.PolicyVersions = polInfo.PolicyVersions.ToUpperInvariant().Equals("NOLIMIT") ? "NL" : polInfo.PolicyVersions;
                            polInfo.PolicyDays = polInfo.PolicyDays.ToUpperInvariant().Equals("NOLIMIT") ? "NL" : polInfo.PolicyDays;

                            _saveInfoList.Add(new TsmFcmPolicyInfo()
                            {
                                PolicyName = polInfo.PolicyName,
                                PolicyDays = polInfo.PolicyDays,
                                PolicyVersions = polInfo.PolicyVersions
                            });

                        }
                        tsmData.Context = context;
                        break;
                    }
                // SQL branch: same wiring, normalisation and snapshot as the Exchange branch,
                // using the SQL manager and the SQL config and option files.
                case WorkloadType.SQL:
                    {
                        ICapabilityManagerSql sqlCapabilityManagerSql = Capability.Manager.Sql.CapabilityManagerSqlFactory.Create(null);
                        sqlCapabilityManagerSql.TraceMMC = TraceCallback;
                        ISqlContext context = tsmData.Context as ISqlContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpSqlCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpSqlOptFile;
                        }
                        _polInfoList = sqlCapabilityManagerSql.GetFcmTsmPolicyInfo(context);
                        _saveInfoList = new List<ITsmFcmPolicyInfo>();
                        foreach (ITsmFcmPolicyInfo polInfo in _polInfoList)
                        {
                            polInfo.PolicyVersions = polInfo.PolicyVersions.ToUpperInvariant().Equals("NOLIMIT") ? "NL" : polInfo.PolicyVersions;
                            polInfo.PolicyDays = polInfo.PolicyDays.ToUpperInvariant().Equals("NOLIMIT") ? "NL" : polInfo.PolicyDays;

                            _saveInfoList.Add(new TsmFcmPolicyInfo()
                            {
                                PolicyName = polInfo.PolicyName,
                                PolicyDays = polInfo.PolicyDays,
                                PolicyVersions = polInfo.PolicyVersions
                            });

                        }
                    tsmData.Context = context;
                    break;
                    }
            }
        }

        /// <summary>
        /// Background step of an add task. It wires callbacks and the target into the context
        /// exactly as the get path does, then asks the workload's manager to add the policy carried
        /// in context.Policy, which SavePolicy has already converted from NL to NoLimit.
        /// </summary>
        private void HandleAddPolicyAction(TsmData tsmData, WorkloadTask task)
        {
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {
                        ICapabilityManagerFileSystem fCapabilityManagerFileSystem = CapabilityManagerFileSystemFactory.Create(null);
                        fCapabilityManagerFileSystem.TraceMMC = TraceCallback;
                        IFsContext context = tsmData.Context as IFsContext;
                        if (context.CommonStatusDelegate == null)
                        {
                            context.CommonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpFileSystemOptFile;
                        }
                        // The outcome is read later from context.Status by UpdateTaskStatusFields;
                        // nothing here checks it.
                        fCapabilityManagerFileSystem.AddFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.Exchange:
                    {
                        ICapabilityManagerExc excCapabilityManagerExc = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create(null);
                        excCapabilityManagerExc.TraceMMC = TraceCallback;
                        IExcContext context = tsmData.Context as IExcContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpExchangeCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpExchangeOptFile;
                        }
                        excCapabilityManagerExc.AddFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.SQL:
                    {
                        ICapabilityManagerSql sqlCapabilityManagerSql = CapabilityManagerSqlFactory.Create(null);
                        sqlCapabilityManagerSql.TraceMMC = TraceCallback;
                        ISqlContext context = tsmData.Context as ISqlContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpSqlCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpSqlOptFile;
                        }
                        sqlCapabilityManagerSql.AddFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
            }
        }

        /// <summary>
        /// Background step of a remove task. The wiring is the same as for add, and the manager
        /// removes the policy whose name is in context.Policy. Only the name is set on that object
        /// by SavePolicy.
        /// </summary>
        private void HandleRemovePolicyAction(TsmData tsmData, WorkloadTask task)
        {
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {
                        ICapabilityManagerFileSystem fCapabilityManagerFileSystem = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.Create(null);
                        fCapabilityManagerFileSystem.TraceMMC = TraceCallback;
                        IFsContext context = tsmData.Context as IFsContext;
                        if (context.CommonStatusDelegate == null)
                        {
                            context.CommonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpFileSystemOptFile;
                        }
                        
                        // The context is written back so the completion handler can read the
                        // status the manager left on it.
                        fCapabilityManagerFileSystem.RemoveFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.Exchange:
                    {
                        ICapabilityManagerExc excCapabilityManagerExc = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create(null);
                        excCapabilityManagerExc.TraceMMC = TraceCallback;
                        IExcContext context = tsmData.Context as IExcContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpExchangeCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpExchangeOptFile;
                        }

                        excCapabilityManagerExc.RemoveFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.SQL:
                    {
                        ICapabilityManagerSql sqlCapabilityManagerSql = CapabilityManagerSqlFactory.Create(null);
                        sqlCapabilityManagerSql.TraceMMC = TraceCallback;
                        ISqlContext context = tsmData.Context as ISqlContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpSqlCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpSqlOptFile;
                        }
                        sqlCapabilityManagerSql.RemoveFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
            }
        }
        /// <summary>
        /// Background step of an update task. The context carries Policy with the existing name and
        /// newPolicy with an empty name plus the new days and versions; the manager applies
        /// newPolicy to the policy named in Policy.
        /// </summary>
        private void HandleUpdatePolicyAction(TsmData tsmData, WorkloadTask task)
        {
            switch (FmPropertySheet.WorkloadType)
            {
                case WorkloadType.FileSystem:
                    {
                        ICapabilityManagerFileSystem fCapabilityManagerFileSystem = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.Create(null);
                        fCapabilityManagerFileSystem.TraceMMC = TraceCallback;
                        IFsContext context = tsmData.Context as IFsContext;
                        if (context.CommonStatusDelegate == null)
                        {
                            context.CommonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpFileSystemCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpFileSystemOptFile;
                        }
                        // As with add and remove, success or failure is reported only through the
                        // context's Status.
                        fCapabilityManagerFileSystem.UpdateFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.Exchange:
                    {
                        ICapabilityManagerExc excCapabilityManagerExc = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create(null);
                        excCapabilityManagerExc.TraceMMC = TraceCallback;
                        IExcContext context = tsmData.Context as IExcContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpExchangeCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpExchangeOptFile;
                        }
                        excCapabilityManagerExc.UpdateFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
                case WorkloadType.SQL:
                    {
                        ICapabilityManagerSql sqlCapabilityManagerSql = CapabilityManagerSqlFactory.Create(null);
                        sqlCapabilityManagerSql.TraceMMC = TraceCallback;
                        ISqlContext context = tsmData.Context as ISqlContext;
                        if (context.commonStatusDelegate == null)
                        {
                            context.commonStatusDelegate = task.CallbackFromUnmanaged;
                        }
                        if (((IContext)context).TsmPwdCallbackFunc == null)
                        {
                            ((IContext)context).TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;
                        }
                        if (_isRemoteComputer)
                        {
                            context.Credential = _credential;
                            context.ComputerName = _computer;
                        }
                        else
                        {
                            ((IContext)context).ConfigFile = Files.DpSqlCfgFile;
                            ((IContext)context).TsmOptFile = Files.DpSqlOptFile;
                        }
                        sqlCapabilityManagerSql.UpdateFcmPolicyInfo(context);
                        tsmData.Context = context;
                        break;
                    }
            }
        }

        /// <summary>
        /// Converts the workload status left on the task's context into the task's Result and
        /// Messages text. It is shared by every task this page submits. Exceptions are traced and
        /// swallowed, so a failure here leaves Result and Messages as they were.
        /// </summary>
        private void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                // Starts at -1 so a missing context or missing status is reported as Failed rather
                // than Succeeded.
                int rc = -1;
                List<string> messages = null;
                switch (FmPropertySheet.WorkloadType)
                {
                    case WorkloadType.FileSystem:
                        {
                            IFsContext context = tsmData.Context as IFsContext;
                            if (context != null && context.Status != null)
                            {
                                IFsStatus status = context.Status;
                                rc = status.RC;
                                messages = status.Messages;
                            }
                            break;
                        }
                    case WorkloadType.Exchange:
                        {
                            IExcContext context = tsmData.Context as IExcContext;
                            if (context != null && context.Status != null)
                            {
                                IExcStatus status = context.Status;
                                rc = status.RC;
                                messages = status.Messages;
                            }
                            break;
                        }
                    case WorkloadType.SQL:
                        {
                            ISqlContext context = tsmData.Context as ISqlContext;
                            if (context != null && context.Status != null)
                            {
                                ISqlStatus status = context.Status;
                                rc = status.RC;
                                messages = status.Messages;
                            }
                            break;
                        }
                    default:
                        {
                            // Unsupported workload: returns without setting Result or Messages.
                            return;
                        }
                }
                // Only a return code of exactly 0 counts as success; any other value, negative or
                // positive, maps to Failed.
                switch (rc)
                {
                    case 0:
                        task.Result = FmString.Succeeded;
                        break;
                    default:
                        task.Result = FmString.Failed;
                        break;
                }

                // A null or empty message list becomes an empty string, never null.
                if (messages == null || messages.Count == 0)
                {
                    task.Messages = string.Empty;
                }
                else
                {
                    // Joins the messages with ", " and then turns newlines into spaces. Example:
                    // ["a\n", "b"] joins to "a\n, b"; Trim changes only the ends, and Replace
                    // gives "a , b".
                    task.Messages = string.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        /// <summary>
        /// SetActive
        /// </summary>
        public override void SetActive()
        {
            // Don't start task until set active is called.
            if (_polInfoList == null || _polInfoList.Count <= 0)
            {
                // A load starts only when there is no data yet, no load is pending and the
                // property page is not marked initialized. Revisiting the page after a load
                // therefore does not reread from the server.
                if (_refreshIsInProgress == false && FmPropertyPage.IsInitialized == false)
                {
                    InitializePage();
                }
            }
            // Cached here on every activation, after a possible load is submitted, because the
            // edit, add, delete and validation handlers index cells by these values. The lookup
            // strings must match the Name values set in InitializeComponent.
            _nameColIndex = this.dataGridView1.Columns["policyNameDataGridViewTextBoxColumn"].Index;
            _versionsColIndex = this.dataGridView1.Columns["policyVersionsDataGridViewTextBoxColumn"].Index;
            _daysColIndex = this.dataGridView1.Columns["policyDaysDataGridViewTextBoxColumn"].Index;
        }

        /// <summary>
        /// Disables the editing controls and Apply, then submits a background task that rereads
        /// every policy. PopulateDisplayUpdateUI re-enables the controls when the task finishes. It
        /// is called from SetActive and again after every save.
        /// </summary>
        private void InitializePage()
        {
            // Disable datagrid if getting info from server.
            toolStripButtonAdd.Enabled = false;
            toolStripButtonDelete.Enabled = false;
            // Hides the save button; nothing shown in this class makes it visible again, while
            // Enabled is toggled throughout.
            button1.Visible = false;
            button1.Enabled = false;
            FmPropertySheet.ApplyButtonEnabled = false;

            // First set values for PopulateData function.
            ITsmFcmPolicyInfo policyInfo = new TsmFcmPolicyInfo()
            {
                PolicyName = "*"
            };
            
            // The name "*" is the request for all policies; days and versions are left unset for
            // this read.
            TsmData tsmData = PopulateData(policyInfo);
            // Unsupported workload: no task is submitted, so the controls disabled above stay
            // disabled.
            if (tsmData == null)
            {
                return;
            }
            
            // Each stage is wired to a separate delegate: the background work does the server
            // read, UpdateUI rebinds the grid, and the completion handler records status and
            // clears the refresh flag.
            WorkloadTask PopulateDisplayTask = new WorkloadTask()
            {
                Name = "GetPolicyInfo",
                MyData = tsmData,
                Description = FmString.ObtainPolicyInformation,
                BackgroundWork = PopulateDisplayBackgroundWork,
                UpdateUI = PopulateDisplayUpdateUI,
                BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
            };

            // Set before submission so that a SetActive arriving while the task is pending will
            // not submit a second load.
            _refreshIsInProgress = true;
            FmPropertySheet.SubmitTask(PopulateDisplayTask);
        }
        
        /// <summary>
        /// PopulateDisplayBackgroundWork
        /// </summary>
        /// <param name="task">task</param>
        /// <returns>WorkloadTask</returns>
        public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
        {
            // Any exception from the read is traced and swallowed, and the task is still returned;
            // the lists then keep whatever the failed read last left in them.
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                HandleGetPolicyAction(tsmData, task);
                // Reassigns the same TsmData object, whose Context was replaced inside
                // HandleGetPolicyAction, so the completion handler sees the configured context.
                task.MyData = tsmData;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;

        }

        /// <summary>
        /// PopulateDisplayUpdateUI
        /// </summary>
        /// <param name="task">task</param>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            // Since we don't have to pass any data, don't use
            // task as we do in most cases.
            this.policiesBindingSource.DataSource = _polInfoList;
            // Rebinding to _polInfoList makes the grid show the list read in the background. The
            // same method is used as UpdateUI for the update, add and remove tasks, so each of
            // them also rebinds and re-enables the controls.
            toolStripButtonAdd.Enabled = true;
            toolStripButtonDelete.Enabled = true;
            button1.Enabled = true;
            FmPropertySheet.ApplyButtonEnabled = true;

            // Marking the page initialized stops SetActive from loading again, even if the read
            // returned no policies.
            FmPropertyPage.IsInitialized = true;

        }

        /// <summary>
        /// PopulateDisplayBackgroundWorkComplete
        /// </summary>
        /// <param name="task">task</param>
        /// <returns>WorkloadTask</returns>
        public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
        {
            // Completion handler shared by the get, update, add and remove tasks.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                UpdateTaskStatusFields(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // One flag is shared by all submitted tasks, so any single completion clears it,
            // whether or not other tasks are still pending.
            _refreshIsInProgress = false;
            Tm.TraceReturn(Tm.TraceFm);

            return task;
        }

        #region Events
        /// <summary>
        /// dataGridView1_CellEndEdit
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DataGridViewCellEventArgs</param>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            //  Validate the values...
            try
            {
                // Apply is enabled first and disabled again only if the edited row fails
                // validation below, so the result reflects only the edited row.
                this.button1.Enabled = true;
                FmPropertySheet.ApplyButtonEnabled = true;

                // An empty name in any row but the first is filled from the row above plus "1",
                // for example "GOLD" becomes "GOLD1". Row 0 keeps its empty name.
                if (dataGridView1.Rows[e.RowIndex].Cells[_nameColIndex].Value == null && e.RowIndex > 0)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[_nameColIndex].Value = dataGridView1.Rows[e.RowIndex - 1].Cells[_nameColIndex].Value.ToString() + "1";
                }

                // Empty cells get the same defaults that Add uses: 2 versions and 30 days.
                if (dataGridView1.Rows[e.RowIndex].Cells[_versionsColIndex].Value == null)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[_versionsColIndex].Value = "2";
                }

                if (dataGridView1.Rows[e.RowIndex].Cells[_daysColIndex].Value == null)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[_daysColIndex].Value = "30";
                }

                //validate all parameters
                if (validateParameters(e.RowIndex) == false)
                {
                    // Only the edited row was checked; other rows that are still invalid do not
                    // disable Apply here.
                    this.button1.Enabled = false;
                    FmPropertySheet.ApplyButtonEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// dataGridView1_DataError
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DataGridViewDataErrorEventArgs</param>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Only format errors are handled; for other data errors ThrowException is left as the
            // grid set it.
            DataGridView dgView = (DataGridView)sender;
            if (e.Exception is FormatException)
            {
                dgView.Rows[e.RowIndex].ErrorText = "error";
                dgView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "error";
                // Suppresses the grid's exception and shows "error" on the row and on the cell
                // instead; the bad value is not committed to the bound item.
                e.ThrowException = false;
                Tm.TraceException(Tm.TraceFm, e.Exception);
            }
        }

        /// <summary>
        /// toolStripButtonAdd_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void toolStripButtonAdd_Click(object sender, EventArgs e)
        {
            // Adds an entry to the working list only; nothing reaches the server until a save
            // runs.
            try
            {
                // The new entry has an empty name, so validation fails for it, and Apply stays
                // disabled until a name is entered.
                this._polInfoList.Add(new TsmFcmPolicyInfo() { PolicyName = "", PolicyVersions = "2", PolicyDays = "30" });
                // Selects the new last row; referesh_DataGrid also flags its empty name with an
                // error message.
                referesh_DataGrid(_polInfoList.Count-1);

                // Despite its name, valid_exist becomes true when any row fails validation, and
                // that disables Apply.
                bool valid_exist = false;
                // Every row is rechecked, not just the new one, so error texts across the grid are
                // refreshed after the add.
                for (int row_index = 0; row_index < dataGridView1.RowCount; row_index++)
                {
                    if (validateParameters(row_index) == false)
                    {
                        valid_exist = true;
                    }
                }
                if (valid_exist == true)
                {
                    this.button1.Enabled = false;
                    FmPropertySheet.ApplyButtonEnabled = false;
                }
                else
                {
                    this.button1.Enabled = true;
                    FmPropertySheet.ApplyButtonEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

        }

        /// <summary>
        /// toolStripButtonDelete_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Returns -1 when no row is selected, and then nothing is removed, though the rows
                // are still revalidated.
                int rowIndex = dataGridView1.Rows.GetFirstRow(DataGridViewElementStates.Selected);
                if(rowIndex >= 0)
                { 
                    // Removes by grid row index, which relies on the grid rows matching
                    // _polInfoList one to one and in order, as the direct binding in
                    // referesh_DataGrid provides.
                    this._polInfoList.RemoveAt(rowIndex);
                    // Selection moves to the row above the deleted one; deleting row 0 passes -1,
                    // so no row is selected.
                    referesh_DataGrid(rowIndex - 1);
                }

                // Removal can clear a duplicate-name error on another row, so all rows are
                // revalidated and Apply is set from the full result.
                bool valid_exist = false;
                for (int row_index = 0; row_index < dataGridView1.RowCount; row_index++)
                {
                    if (validateParameters(row_index) == false)
                    {
                        valid_exist = true;
                    }
                }
                if (valid_exist == true)
                {
                    this.button1.Enabled = false;
                    FmPropertySheet.ApplyButtonEnabled = false;
                }
                else
                {
                    this.button1.Enabled = true;
                    FmPropertySheet.ApplyButtonEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

        }

        /// <summary>
        /// Rebinds the grid to the working list after it changed, selects the row at index when
        /// index is 0 or more, and flags that row if its name is empty. Exceptions are traced and
        /// swallowed.
        /// </summary>
        private void referesh_DataGrid(int index)
        {
            try
            {
                // Setting the source to null and back forces the binding source to reread the
                // list, because a plain List raises no change notifications after Add or RemoveAt.
                this.policiesBindingSource.DataSource = null;
                this.policiesBindingSource.DataSource = _polInfoList;
                if(index>=0)
                {
                    dataGridView1.Rows[index].Selected = true;
                    // An empty name gets the name-required message here; validateParameters sets
                    // no name error text for an empty name.
                    if (dataGridView1.Rows[index].Cells[_nameColIndex].Value.ToString().Length == 0)
                    {
                        dataGridView1.Rows[index].Cells[_nameColIndex].ErrorText = FmString.PolicyNameMsg;
                    }
                }
                dataGridView1.Refresh();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// button1_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Saves through the same path as IsOkayToContinue: it validates all rows, diffs the
            // lists, submits the tasks and reloads.
            HandleSave();
        }

        /// <summary>
        /// Turns the difference between _polInfoList and _saveInfoList into server tasks. Names
        /// that match with unchanged values are skipped, matches with changed values get an update
        /// task, unmatched working entries get an add task, and snapshot names left unmatched get a
        /// remove task. Example: snapshot {GOLD 30/2, SILVER NL/5} and list {GOLD 60/2, NEW 10/1}
        /// give an update of GOLD, an add of NEW and a remove of SILVER.
        /// </summary>
        private void SavePolicy()
        { 
            
            // Starts by assuming every snapshot policy was deleted; each match below takes its
            // name off this list.
            List<string> deletedPolicies = new List<string>();
            foreach(ITsmFcmPolicyInfo saveInfo in _saveInfoList)
            {
                deletedPolicies.Add(saveInfo.PolicyName);
            }

            foreach (ITsmFcmPolicyInfo polInfo in _polInfoList)
            {
                bool bolExisting = false;
                // if the policy exists determine whether it was modified or not
                // and it it was modify it
                foreach(ITsmFcmPolicyInfo saveInfo in _saveInfoList)
                {
                    // The working name is upper-cased but the snapshot name is compared as stored,
                    // so a match needs the stored name to equal the upper-cased edited name.
                    if (polInfo.PolicyName.ToUpperInvariant().Equals(saveInfo.PolicyName))
                    {
                        bolExisting = true;
                        // The first occurrence of the saved name is removed; duplicate names are
                        // kept out of the working list by validation.
                        deletedPolicies.Remove(saveInfo.PolicyName);

                        // check if the days and versions equal
                        // if equal then policy didnt change - go to next policy
                        if (polInfo.PolicyDays == saveInfo.PolicyDays && polInfo.PolicyVersions == saveInfo.PolicyVersions)
                            break;

                        // Policy names the existing policy, and newPolicy carries only the values.
                        // An "NL" entry, trimmed and in any case, becomes "NoLimit", and other
                        // values pass through untrimmed.
                        ITsmFcmPolicyInfo updatePolicyInfo = new TsmFcmPolicyInfo() { PolicyName = saveInfo.PolicyName };
                        ITsmFcmPolicyInfo newPolicyInfo = new TsmFcmPolicyInfo()
                        {
                            PolicyName = string.Empty,
                            PolicyDays = polInfo.PolicyDays.Trim().ToUpper().Equals("NL") ? "NoLimit" : polInfo.PolicyDays,
                            PolicyVersions = polInfo.PolicyVersions.Trim().ToUpper().Equals("NL") ? "NoLimit" : polInfo.PolicyVersions
                        };
 
                        TsmData tsmData = PopulateData(updatePolicyInfo, newPolicyInfo);
                        // Only an unsupported workload yields null; in that case the whole save
                        // stops here, including the remaining adds and removes.
                        if (tsmData == null)
                        {
                            return;
                        }

                        // Update tasks reuse the display UI and completion handlers, so the grid
                        // rebinds and status is recorded after each one.
                        WorkloadTask UpdatePolicyTask = new WorkloadTask()
                        {
                            Name = "SetFcmPolicy",
                            MyData = tsmData,
                            Description = FmString.SetPolicyInformation,
                            BackgroundWork = UpdatePolicyBackgroundWork,
                            UpdateUI = PopulateDisplayUpdateUI,
                            BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                        };
                        _refreshIsInProgress = true;
                        FmPropertySheet.SubmitTask(UpdatePolicyTask);

                        break;
                    }
                }

                // No snapshot name matched, so the entry is treated as new, even one produced by
                // renaming an existing policy. The old name then stays in deletedPolicies and is
                // removed.
                if (!bolExisting)
                {
                    // add new policy
                    ITsmFcmPolicyInfo policyInfo = new TsmFcmPolicyInfo()
                    {
                        PolicyName = polInfo.PolicyName,
                        PolicyDays  = polInfo.PolicyDays.Trim().ToUpper().Equals("NL") ? "NoLimit" : polInfo.PolicyDays,
                        PolicyVersions = polInfo.PolicyVersions.Trim().ToUpper().Equals("NL") ? "NoLimit" : polInfo.PolicyVersions
                    };

                    // The add request carries the name as typed and the NL-to-NoLimit conversion
                    // applied to days and versions.
                    TsmData tsmData = PopulateData(policyInfo);

                    WorkloadTask AddPolicyTask = new WorkloadTask()
                    {
                        Name = "AddFcmPolicy",
                        MyData = tsmData,
                        Description = FmString.AddPolicyInformation,
                        BackgroundWork = AddPolicyBackgroundWork,
                        UpdateUI = PopulateDisplayUpdateUI,
                        BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                    };
                    _refreshIsInProgress = true;
                    FmPropertySheet.SubmitTask(AddPolicyTask);
                }
            } // end foreach polInfo

            // Remove tasks are submitted after every update and add task, one for each snapshot
            // name that no working entry matched.
            foreach(string modPolicy in deletedPolicies)
            {
                ITsmFcmPolicyInfo removePolicyInfo = new TsmFcmPolicyInfo() { PolicyName = modPolicy };

                // Remove needs only the name; days and versions are left unset.
                TsmData tsmData = PopulateData(removePolicyInfo);

                WorkloadTask RemovePolicyTask = new WorkloadTask()
                {
                    Name = "RemoveFcmPolicy",
                    MyData = tsmData,
                    Description = FmString.RemovePolicyInformation,
                    BackgroundWork = RemovePolicyBackgroundWork,
                    UpdateUI = PopulateDisplayUpdateUI,
                    BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
                };
                _refreshIsInProgress = true;
                FmPropertySheet.SubmitTask(RemovePolicyTask);
            }
        }

        /// <summary>
        /// Checks one grid row, sets error texts on its cells, and returns false when any check
        /// fails. An index outside the grid's rows returns true without any check. The checks run
        /// in order: days, then versions, then name. Once one fails, the later ones do not run.
        /// </summary>
        private bool validateParameters(int rowIndex)
        {
            // Starts true, so an exception caught by the outer handler leaves the result at
            // whatever the checks above it had set.
            bool valid = true;
            // validate the values...
            if ((rowIndex >= 0) && (rowIndex < dataGridView1.RowCount))
            {
                try
                {
                    // Days and versions are read as text and not as typed values, so "NL" and
                    // numbers can share a column.
                    string strDays = dataGridView1.Rows[rowIndex].Cells[_daysColIndex].Value.ToString();
                    string strVersions = dataGridView1.Rows[rowIndex].Cells[_versionsColIndex].Value.ToString();
                    //validate Days
                    try
                    {
                        // "NL", trimmed and in any case, means no limit and is accepted without a
                        // number check.
                        if (!strDays.Trim().ToUpper().Equals("NL"))
                        {
                            // Non-numeric text throws FormatException, and values beyond the int
                            // range throw OverflowException; both land in the catch below as out
                            // of range.
                            int iDays = System.Convert.ToInt32(strDays);
                            // Days may be 0 through 9999. For example, "-1" and "10000" fail,
                            // while "0" and "9999" pass.
                            if ((iDays < 0) || (iDays > 9999))
                            {
                                dataGridView1.Rows[rowIndex].Cells[_daysColIndex].ErrorText = FmString.OutOfRange;
                                valid = false;
                            }
                            else
                            {
                                dataGridView1.Rows[rowIndex].Cells[_daysColIndex].ErrorText = "";
                            }
                        }
                        else
                        {
                            dataGridView1.Rows[rowIndex].Cells[_daysColIndex].ErrorText = "";
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any conversion failure is shown with the same out-of-range message as a
                        // numeric range failure.
                        dataGridView1.Rows[rowIndex].Cells[_daysColIndex].ErrorText = FmString.OutOfRange;
                        valid = false;
                    }
                    //validate versions
                    try
                    {
                        // The version check runs only if days passed. When days failed, the else
                        // branch clears the versions error, so only the first failing column shows
                        // an error.
                        if (!strVersions.Trim().ToUpper().Equals("NL") && valid != false)
                        {
                            int iVersions = System.Convert.ToInt32(strVersions);
                            // Versions may be 1 through 9999, unlike days: "0" fails here, while
                            // "0" days is accepted.
                            if ((iVersions < 1) || (iVersions > 9999))
                            {
                                dataGridView1.Rows[rowIndex].Cells[_versionsColIndex].ErrorText = FmString.OutOfRange;
                                valid = false;
                            }
                            else
                            {
                                dataGridView1.Rows[rowIndex].Cells[_versionsColIndex].ErrorText = "";
                            }
                        }
                        else
                        {
                            dataGridView1.Rows[rowIndex].Cells[_versionsColIndex].ErrorText = "";
                        }
                    }
                    catch (System.Exception)
                    {
                        dataGridView1.Rows[rowIndex].Cells[_versionsColIndex].ErrorText = FmString.OutOfRange;
                        valid = false;
                    }
                    //validate polName
                    string strPolName = dataGridView1.Rows[rowIndex].Cells[_nameColIndex].Value.ToString();
                    // An empty name, or an earlier failure, makes the row invalid without setting
                    // a name error text; for empty names referesh_DataGrid supplies that text.
                    if (strPolName.Length > 0 && valid != false)
                    {
                        // restricting policy names to alphanumberic characters and underscore
                        Regex regex = new Regex(@"^\w+$");

                        // The pattern needs one or more word characters for the whole string, so
                        // "Gold_1" passes and "Gold-1" or "my pol" fails.
                        if (regex.IsMatch(strPolName))
                        {
                            dataGridView1.Rows[rowIndex].Cells[_nameColIndex].ErrorText = "";

                            // Check for duplicate Policy Names
                            for (int count = 0; count < dataGridView1.RowCount; count++)
                            {
                                if (count != rowIndex)
                                {
                                    // The duplicate check ignores case and compares against every
                                    // other row, so "gold" and "GOLD" clash. Each of the two rows
                                    // reports the clash when it is validated.
                                    if (strPolName.ToUpperInvariant().Equals(dataGridView1.Rows[count].Cells[_nameColIndex].Value.ToString().ToUpperInvariant()))
                                    {
                                        dataGridView1.Rows[rowIndex].Cells[_nameColIndex].ErrorText = FmString.PolicyAlreadyExists;
                                        valid = false;
                                        break;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // A name with characters outside the pattern gets the generic
                            // out-of-range message.
                            dataGridView1.Rows[rowIndex].Cells[_nameColIndex].ErrorText = FmString.OutOfRange;
                            valid = false;
                        }
                    }
                    else
                    {
                        valid = false;
                    }
                }
                catch (System.Exception ex)
                {
                    // For example, a null cell value makes ToString throw here; the exception is
                    // only traced.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            return valid;
        }

        /// <summary>
        /// IsOkayToContinue
        /// </summary>
        /// <returns>bool</returns>
        public override bool IsOkayToContinue()
        {
            // Always true: a failed save, or one skipped by validation, does not block the sheet
            // from continuing.
            bool retVal = true;

            try
            {
                // Closing or applying the sheet triggers a full save, and therefore the server
                // tasks and a reload as well.
                HandleSave();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Validates all rows, stopping at the first failure, and saves only when the save button
        /// is still enabled. It then reloads the page so that the grid shows the server's state
        /// after the submitted tasks.
        /// </summary>
        private void HandleSave()
        {
            try
            {
                //validate all parameters
                for (int row_index = 0; row_index < dataGridView1.RowCount; row_index++)
                {
                    // This loop can only disable; it never re-enables. A button left disabled by
                    // an earlier edit handler therefore also blocks this save.
                    if (validateParameters(row_index) == false)
                    {
                        this.button1.Enabled = false;
                        FmPropertySheet.ApplyButtonEnabled = false;
                        break;
                    }
                }
                
                // The button's Enabled state is used as the combined validation result for all
                // rows.
                if (button1.Enabled)
                {
                    SavePolicy();
                    // The reload is submitted right after the save tasks; it reads all policies
                    // again and rebuilds the snapshot.
                    InitializePage();
                    // initialize page after save to get the latest on server.
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        #endregion
        
        /// <summary>
        /// Background step of an update task; like the other wrappers, it traces any exception and
        /// still returns the task so that completion runs.
        /// </summary>
        public WorkloadTask UpdatePolicyBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                HandleUpdatePolicyAction(tsmData, task);
                task.MyData = tsmData;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }
        /// <summary>
        /// Background step of an add task; same pattern as the update wrapper, delegating to
        /// HandleAddPolicyAction.
        /// </summary>
        public WorkloadTask AddPolicyBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                HandleAddPolicyAction(tsmData, task);
                task.MyData = tsmData;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }
        /// <summary>
        /// Background step of a remove task; same pattern, delegating to HandleRemovePolicyAction.
        /// </summary>
        public WorkloadTask RemovePolicyBackgroundWork(WorkloadTask task)
        {
            try
            {
                TsmData tsmData = task.MyData as TsmData;
                HandleRemovePolicyAction(tsmData, task);
                task.MyData = tsmData;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return task;
        }

        /// <summary>
        /// Receives trace output from the capability managers and writes it to this page's trace
        /// channel.
        /// </summary>
        private void TraceCallback(object message)
        {
            // A message that is not a string becomes null through 'as' before it is traced.
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only components in the container, such as the binding source and error provider, are
            // disposed here; child controls go through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The grid does not generate columns; its three columns bind by
        /// DataPropertyName to PolicyName, PolicyVersions and PolicyDays. Their Name values are the
        /// strings SetActive looks up, and the cell-end-edit and data-error handlers are attached
        /// to the grid here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesPolicyMgmt));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.policiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAdd = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.policyNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.policyVersionsDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.policyDaysDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button1 = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.policiesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // policiesBindingSource
            // 
            this.policiesBindingSource.DataSource = typeof(Capability.Implementations.Common.TsmFcmPolicyInfo);
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView1);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAdd,
            this.toolStripButtonDelete});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonAdd
            // 
            resources.ApplyResources(this.toolStripButtonAdd, "toolStripButtonAdd");
            this.toolStripButtonAdd.Name = "toolStripButtonAdd";
            this.toolStripButtonAdd.Click += new System.EventHandler(this.toolStripButtonAdd_Click);
            // 
            // toolStripButtonDelete
            // 
            resources.ApplyResources(this.toolStripButtonDelete, "toolStripButtonDelete");
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.policyNameDataGridViewTextBoxColumn,
            this.policyVersionsDataGridViewTextBoxColumn,
            this.policyDaysDataGridViewTextBoxColumn});
            this.dataGridView1.DataSource = this.policiesBindingSource;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            // 
            // policyNameDataGridViewTextBoxColumn
            // 
            this.policyNameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.policyNameDataGridViewTextBoxColumn.DataPropertyName = "PolicyName";
            resources.ApplyResources(this.policyNameDataGridViewTextBoxColumn, "policyNameDataGridViewTextBoxColumn");
            this.policyNameDataGridViewTextBoxColumn.Name = "policyNameDataGridViewTextBoxColumn";
            // 
            // policyVersionsDataGridViewTextBoxColumn
            // 
            this.policyVersionsDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.policyVersionsDataGridViewTextBoxColumn.DataPropertyName = "PolicyVersions";
            resources.ApplyResources(this.policyVersionsDataGridViewTextBoxColumn, "policyVersionsDataGridViewTextBoxColumn");
            this.policyVersionsDataGridViewTextBoxColumn.Name = "policyVersionsDataGridViewTextBoxColumn";
            // 
            // policyDaysDataGridViewTextBoxColumn
            // 
            this.policyDaysDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.policyDaysDataGridViewTextBoxColumn.DataPropertyName = "PolicyDays";
            resources.ApplyResources(this.policyDaysDataGridViewTextBoxColumn, "policyDaysDataGridViewTextBoxColumn");
            this.policyDaysDataGridViewTextBoxColumn.Name = "policyDaysDataGridViewTextBoxColumn";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // UserPropertiesPolicyMgmt
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.button1);
            this.Name = "UserPropertiesPolicyMgmt";
            ((System.ComponentModel.ISupportInitialize)(this.policiesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }

}
