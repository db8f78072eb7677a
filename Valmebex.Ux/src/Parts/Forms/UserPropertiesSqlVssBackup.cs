/*
 * Loads the backup destination, the local and remote node names and the JIT snapshot option from
 * Files.DpSqlCfgFile into the page, checks them and writes them back. SetActive runs
 * LoadPageCfgData, which first calls CheckServerConfig to set _isLocalConfigured and
 * _isTsmConfigured from the OemLayer. Those two flags then pick the fallback destination, decide
 * which node boxes are enabled, and decide whether ValidateParameters checks the destination.
 * IsOkayToContinue validates and then calls SavePageCfgData, which writes through
 * DpCommon.SetOption and RemoveOption. A second, task-based path submits WorkloadTasks to the
 * property sheet: QuerySqlOptionBackgroundWork fills _cfgItemList, PopulateDisplayUpdateUI shows
 * it, and GetChangedCfgData compares the page against it for SavePageCfgDataOld.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;
using Valmebex.Ux.Workloads.SQL.Objects;


using Dp.Client;

using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesSqlVssBackup : FcmPropertiesUserControl
    {
        /// <summary>
        /// Option list read by QuerySqlOptionBackgroundWork and read back by
        /// PopulateDisplayUpdateUI and GetChangedCfgData. It stays null until that background read
        /// succeeds. While it is null, PopulateDisplayUpdateUI does nothing, and
        /// GetChangedCfgData's inner loop throws, which is traced, so it returns an empty list.
        /// </summary>
        private List<ISqlCfgItem> _cfgItemList;

        /// <summary>
        /// Only builds the controls, so the JIT check box starts checked as the designer sets it;
        /// no config data is read until SetActive.
        /// </summary>
        public UserPropertiesSqlVssBackup(FormProperties sheet)
            : base(sheet)
        {
            InitializeComponent();

        }

        #region IFcmPropertiesUserControl Members

        /// <summary>
        /// Runs on every activation, so each visit re-reads the config file and replaces any
        /// unsaved edits in the controls.
        /// </summary>
        public override void SetActive()
        {
            InitializePage();
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        void InitializePage()
        {
            // Set before loading, so IsOkayToContinue still validates and saves even when
            // LoadPageCfgData traced an exception and left controls at their defaults.
            FmPropertyPage.IsInitialized = true;

            LoadPageCfgData();

        }

        /// <summary>
        /// Returns false when validation fails or an exception is thrown; exceptions are traced,
        /// so a failed save blocks closing.
        /// </summary>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool retVal = true;
            try
            {
                // A page that was never activated is neither validated nor saved, and the method
                // returns true.
                if (FmPropertyPage.IsInitialized)
                {
                    retVal = ValidateParameters();
                    if (retVal)
                    {
                        // Saving only follows a passing validation; SavePageCfgData rethrows its
                        // exceptions, which land in the catch below.
                        SavePageCfgData();

                    }
                }

                // Set to OK even when validation failed; only the return value reports that. If an
                // exception is thrown before this line, result is left as the caller passed it.
                result = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
                retVal = false;
            }

            return retVal;

        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so once one check fails the later validators are
        /// not called and errorProvider1 shows only the first problem.
        /// </summary>
        bool ValidateParameters()
        {
            bool result = true;
            ErrorHandler errorHandler = new ErrorHandler();
            
            // The destination is checked against LOCAL only when local is configured without TSM,
            // the state in which LoadPageCfgData defaults the destination to LOCAL.
            if (_isLocalConfigured && !_isTsmConfigured)
            {
                result = result && errorHandler.ValidateBackupDestination(
                    errorProvider1,
                    comboBoxDestination,
                    SqlSettingConstants.LOCAL);
            }
            // The local node name is always validated, even when LoadPageCfgData disabled its text
            // box.
            result = result && errorHandler.ValidateTsmNodeName(
                errorProvider1,
                textBoxLocalNodeName
                );

           // The remote node name is optional: it is validated only when it is non-blank after
           // trimming, and a blank one is removed from the file on save.
           string str= textBoxRemoteNodeName.Text.Trim();
            if (!String.IsNullOrEmpty(str))
            {
                result = result && errorHandler.ValidateTsmNodeName(
                    errorProvider1,
                    textBoxRemoteNodeName
                    );
            }
            
         

         
            return result;
        }

        /// <summary>
        /// Returns true only when the value holds at least one letter or digit. For example, null,
        /// "" and "  " give false, "--" gives false and " a-" gives true.
        /// </summary>
        bool ValidateParm(string value)
        {
            bool retVal=false;
            if(String.IsNullOrEmpty(value)||String.IsNullOrWhiteSpace(value))
            {
                retVal = false;
            }
            else
            {
                // Stops at the first letter or digit, since one is enough.
                foreach (char character in value)
                {
                    if (Char.IsLetterOrDigit(character))
                        retVal = true;
                    if (retVal)
                        break;
                }
            }
            return retVal;

        }
        #endregion

        /// <summary>
        /// CheckServerConfig must run first because the fallback destination and the enabled state
        /// below depend on its flags. Any exception is traced and swallowed, leaving the remaining
        /// controls as they were.
        /// </summary>
        private void LoadPageCfgData()
        {

            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                CheckServerConfig();
                string destination = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.BACKUPDESTINATION);
                string localTSMNodeName = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOCALDSMAGENTNODE);
                string remoteTSMNodeName = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.REMOTEDSMAGENTNODE);

                // Stored node names without any letter or digit are shown as empty boxes.
                if (!ValidateParm(localTSMNodeName))
                    localTSMNodeName = string.Empty;

                if (!ValidateParm(remoteTSMNodeName))
                    remoteTSMNodeName = string.Empty;

                // The destination maps to fixed combo indexes: 0 TSM, 1 LOCAL, 2 BOTH.
                // SelectedIndex is assigned after SelectedItem, so the index decides the final
                // selection, and the resource Items must keep that order.
                if (SqlSettingConstants.IsSameValue(destination, SqlSettingConstants.TSM))
                {
                    comboBoxDestination.SelectedItem = SqlSettingConstants.TSM;
                    comboBoxDestination.SelectedIndex = 0;
                }
                else if (SqlSettingConstants.IsSameValue(destination, SqlSettingConstants.LOCAL))
                {
                    comboBoxDestination.SelectedItem = SqlSettingConstants.LOCAL;
                    comboBoxDestination.SelectedIndex = 1;
                }
                else if (SqlSettingConstants.IsSameValue(destination, SqlSettingConstants.BOTH))
                {
                    comboBoxDestination.SelectedItem = SqlSettingConstants.BOTH;
                    comboBoxDestination.SelectedIndex = 2;
                }
                else
                {
                    // A missing or unrecognised destination falls back to LOCAL when only local is
                    // configured, and to TSM otherwise.
                    if (_isLocalConfigured && !_isTsmConfigured)
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.LOCAL;
                        comboBoxDestination.SelectedIndex = 1;
                    }
                    else
                    {
                        comboBoxDestination.SelectedItem = SqlSettingConstants.TSM;
                        comboBoxDestination.SelectedIndex = 0;
                    }
                }

                // DropDownList rules out free text, so after this SelectedItem is always one of
                // the three resource items. The combo is enabled whatever the flags are.
                comboBoxDestination.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBoxDestination.Enabled = true;


                // The first two branches are identical, so both node boxes are enabled exactly
                // when TSM is configured; the text is filled in every branch.
                if (_isTsmConfigured && _isLocalConfigured)
                {
                    textBoxLocalNodeName.Text = localTSMNodeName;
                    textBoxLocalNodeName.Enabled = true;
                    textBoxRemoteNodeName.Text = remoteTSMNodeName;
                    textBoxRemoteNodeName.Enabled = true;
                }
                else if (_isTsmConfigured)
                {
                    textBoxLocalNodeName.Text = localTSMNodeName;
                    textBoxLocalNodeName.Enabled = true;
                    textBoxRemoteNodeName.Text = remoteTSMNodeName;
                    textBoxRemoteNodeName.Enabled = true;
                }
                else if (_isLocalConfigured)
                {
                    textBoxLocalNodeName.Text = localTSMNodeName;
                    textBoxLocalNodeName.Enabled = false;
                    textBoxRemoteNodeName.Text = remoteTSMNodeName;
                    textBoxRemoteNodeName.Enabled = false;
                }
                else
                {
                    textBoxLocalNodeName.Text = localTSMNodeName;
                    textBoxLocalNodeName.Enabled = false;
                    textBoxRemoteNodeName.Text = remoteTSMNodeName;
                    textBoxRemoteNodeName.Enabled = false;
                }
                // Checked only when the uppercased value is found in Constants.YesValues. A
                // missing option unchecks the box, overriding the designer default of checked.
                string JITSnapshot = DpCommon.GetOption(Files.DpSqlCfgFile, SqlSettingConstants.OPTJITSNAPSHOTS);
                if (!string.IsNullOrEmpty(JITSnapshot))
                {
                    if (StringUtils.ExistsInArray(Constants.YesValues, JITSnapshot.ToUpper()))
                    {
                        JITVSScheckBox.Checked = true;
                    }
                    else
                    {
                        JITVSScheckBox.Checked=false;
                    }
                }
                else
                {
                    JITVSScheckBox.Checked = false;
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Unlike the load path, this rethrows, so a failed write makes IsOkayToContinue return
        /// false and keeps the sheet open.
        /// </summary>
        private void SavePageCfgData()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                string newValue = string.Empty;
                // Writes the resource item text, so that text must also match TSM, LOCAL or BOTH
                // under IsSameValue for the next load to map it back to an index.
                if (comboBoxDestination.SelectedItem != null)
                {
                    newValue = comboBoxDestination.SelectedItem.ToString();
                    DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.BACKUPDESTINATION, newValue, false);
                }
                newValue = textBoxLocalNodeName.Text;
                // A local name without any letter or digit is not written, and the previous value
                // in the file is left as it was rather than removed.
                if (ValidateParm(newValue))
                {
                    DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.LOCALDSMAGENTNODE, newValue, false);
                }


                newValue = textBoxRemoteNodeName.Text;
                // A non-blank remote name is written untrimmed; a blank one deletes the option, so
                // clearing the box clears the setting.
                if (!String.IsNullOrWhiteSpace(newValue))
                {
                    DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.REMOTEDSMAGENTNODE, newValue, false);
                }
                else
                {
                    DpCommon.RemoveOption(Files.DpSqlCfgFile, SqlSettingConstants.REMOTEDSMAGENTNODE);
                }
                // Always written as "Yes" or "No", which the load path compares against
                // Constants.YesValues.
                if (JITVSScheckBox.Checked)
                {
                    DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.OPTJITSNAPSHOTS, "Yes");

                }
                else
                {
                    DpCommon.SetOption(Files.DpSqlCfgFile, SqlSettingConstants.OPTJITSNAPSHOTS, "No");
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
                throw;
            }

            // Not reached when the catch rethrows.
            Tm.TraceReturn(Tm.TraceFm);
        }
        /// <summary>
        /// Sets the two flags from OEM visibility and the server connection. FCMTSM connected:
        /// local only. FCMTSM not connected: both. TSM: TSM only. FCM connected: local only. FCM
        /// not connected, or any other visibility: neither. On an exception the flags keep their
        /// previous values, which start as false.
        /// </summary>
        private void CheckServerConfig()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                 OemLayer oem = new OemLayer();
                 OemLayerBase.OemVisibility visibility = oem.Visibility;
                bool serverConfigured = oem.IsConnectedToFcmServer;

                 if (visibility == OemLayerBase.OemVisibility.FCMTSM)
                {
                    if (serverConfigured)
                    {
                        _isLocalConfigured = true;
                        _isTsmConfigured = false;
                    }
                    else
                    {
                        _isLocalConfigured = true;
                        _isTsmConfigured = true;
                    }
                }
                else if (visibility == OemLayerBase.OemVisibility.TSM)
                {
                    _isLocalConfigured = false;
                    _isTsmConfigured = true;
                }
                else if (visibility == OemLayerBase.OemVisibility.FCM)
                {
                    if (serverConfigured)
                    {
                        _isLocalConfigured = true;
                        _isTsmConfigured = false;
                    }
                    else
                    {
                        _isLocalConfigured = false;
                        _isTsmConfigured = false;
                    }
                }
                else
                {
                    _isLocalConfigured = false;
                    _isTsmConfigured = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
            }

            Tm.TraceReturn(Tm.TraceFm);

        }

        /// <summary>
        /// Asynchronous load: it sends the command "query tdp" with the option names in
        /// VSSBACKUPCFGNAMES as one WorkloadTask to the sheet. QuerySqlOptionBackgroundWork reads
        /// the options, PopulateDisplayUpdateUI fills the controls and SqlOptionHelper handles
        /// completion, so the controls change only after the task runs.
        /// </summary>
        private void LoadPageCfgDataOld()
        {
            try
            {
                CheckServerConfig();
                List<string> cmdList = new List<string>() { "query", "tdp" };
                ISqlContext context = new SqlContext()
                {
                    Command = cmdList.ToArray(),
                    CfgOptionNameList = new List<string>(SqlSettingConstants.VSSBACKUPCFGNAMES)
                };
                SqlData workloadData = new SqlData()
                {
                    Context = context,
                    ArgsList = cmdList
                };

                WorkloadTask task = new WorkloadTask()
                {
                    Name = "GetSqlOptions",
                    MyData = workloadData,
                    Description = FmString.ObtainSqlOptions,
                    BackgroundWork = new Func<WorkloadTask, WorkloadTask>(QuerySqlOptionBackgroundWork),
                    UpdateUI = new Action<WorkloadTask>(PopulateDisplayUpdateUI),
                    BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(SqlOptionHelper.QuerySqlOptionBackgroundWorkComplete),
                };
                FmPropertySheet.SubmitTask(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
            }
        }

        /// <summary>
        /// Submits one "Set" task per changed option, each a separate WorkloadTask with no UI
        /// update. For example, a changed destination yields the arguments "Set" and
        /// "&lt;name&gt;=&lt;value&gt;". Exceptions are traced and swallowed, so a failure here
        /// does not block closing.
        /// </summary>
        private void SavePageCfgDataOld()
        {
            try
            {
                List<ISqlCfgItem> ChangedCfgData = GetChangedCfgData();
                List<string> cmdList;
                ISqlContext context;
                SqlData workloadData;
                WorkloadTask task;

                foreach (ISqlCfgItem cfgItem in ChangedCfgData)
                {
                    cmdList = new List<string>() { "Set", cfgItem.ConfigName+"="+ cfgItem.ConfigValue };
                    context = new SqlContext()
                    {
                        Command = cmdList.ToArray(),
                        CfgOptionList = new List<ISqlCfgItem>() {cfgItem}
                    };
                    workloadData = new SqlData()
                    {
                        Context = context,
                        ArgsList = cmdList
                    };

                    task = new WorkloadTask()
                    {
                        Name = "SetSqlOption",
                        MyData = workloadData,
                        Description = FmString.SetSQLBackupOption,
                        BackgroundWork = new Func<WorkloadTask, WorkloadTask>(SqlOptionHelper.SetOptionBackgroundWork),
                        UpdateUI = null,
                        BackgroundWorkComplete = new Func<WorkloadTask, WorkloadTask>(SqlOptionHelper.SetOptionBackgroundWorkComplete),
                    };
                    FmPropertySheet.SubmitTask(task);
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
            }
        }

        /// <summary>
        /// For each page item, finds the first stored item with the same name (case-insensitive)
        /// and adds the page item when the value differs case-insensitively or no stored item
        /// matches. So "Local" against a stored "LOCAL" is not a change, and a case-only edit is
        /// never saved.
        /// </summary>
        List<ISqlCfgItem>  GetChangedCfgData()
        {
            List<ISqlCfgItem> ChangedList = new List<ISqlCfgItem>();
            try
            {
                List<ISqlCfgItem> PageCfgData = GetPageCfgData();
                bool isFound = false;
                foreach (ISqlCfgItem PageCfgItem in PageCfgData)
                {
                    isFound = false;
                    foreach (ISqlCfgItem cfgItem in _cfgItemList)
                    {
                        if (String.Equals(PageCfgItem.ConfigName, cfgItem.ConfigName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (!String.Equals(PageCfgItem.ConfigValue, cfgItem.ConfigValue, StringComparison.OrdinalIgnoreCase))
                            {
                                ChangedList.Add(PageCfgItem);
                            }
                            isFound = true;
                        }
                        if (isFound)
                            break;
                    }
                    if (!isFound)
                    {
                        ChangedList.Add(PageCfgItem);
                    }
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(
                        Tm.TraceFm,
                        ex
                    );
            }

            return ChangedList;
        }


        /// <summary>
        /// The destination is included only when one is selected. Both node names are always
        /// included, with blank text replaced by EMPTYVALUE, so clearing a box sets that value
        /// rather than removing the option.
        /// </summary>
        List<ISqlCfgItem> GetPageCfgData()
        {
            List<ISqlCfgItem> retList = new List<ISqlCfgItem>();
            ISqlCfgItem cfgItem = null;
            string value = string.Empty;

            if (comboBoxDestination.SelectedItem != null)
            {
                value = comboBoxDestination.SelectedItem.ToString();

                cfgItem = new SqlCfgItem() 
                {
                    ConfigName = SqlSettingConstants.BACKUPDESTINATION,
                    ConfigValue = value
                };
                retList.Add(cfgItem);

            }
            value = textBoxLocalNodeName.Text;
            if (String.IsNullOrEmpty(value) || String.IsNullOrWhiteSpace(value))
            {
                value = SqlSettingConstants.EMPTYVALUE;
            }
            cfgItem = new SqlCfgItem()
            {
                ConfigName = SqlSettingConstants.LOCALDSMAGENTNODE,
                ConfigValue = value
            };
            retList.Add(cfgItem);


            value = textBoxRemoteNodeName.Text;
            if (String.IsNullOrEmpty(value) || String.IsNullOrWhiteSpace(value))
            {
                value = SqlSettingConstants.EMPTYVALUE;
            }
            cfgItem = new SqlCfgItem()
            {
                ConfigName = SqlSettingConstants.REMOTEDSMAGENTNODE,
                ConfigValue = value
            };
            retList.Add(cfgItem);


            return retList;
        }
        #region Background Task

        /// <summary>
        /// task.MyData must be a SqlData, since the cast result is dereferenced before the try. A
        /// failed read leaves _cfgItemList as it was, and the trace then logs -1 if it is still
        /// null. Returns the same task it was given.
        /// </summary>
        public WorkloadTask QuerySqlOptionBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            SqlData poundData = task.MyData as SqlData;
            ISqlContext context = poundData.Context;

            try
            {
                ICapabilityManagerSql capability = CapabilityManagerSqlFactory.Create();

                _cfgItemList = capability.GetSqlCfgDataFromCfgFile(context);

                
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceInformation(Tm.TraceFm, String.Format("Retrieved Options: {0}",
                                                _cfgItemList == null ? -1 : _cfgItemList.Count));
            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// Each item is handled in its own try, so one bad item does not stop the rest from being
        /// shown.
        /// </summary>
        public void PopulateDisplayUpdateUI(WorkloadTask task)
        {
            if (_cfgItemList != null)
            {
                string localnodename, remotenodename;
                foreach (ISqlCfgItem cfgItem in _cfgItemList)
                {
                    try
                    {
                        if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.BACKUPDESTINATION))
                        {
                            // With both flags set, a recognised value picks its index and an
                            // unrecognised value leaves the selection unchanged.
                            if (_isTsmConfigured && _isLocalConfigured)
                            {
                                if (SqlSettingConstants.IsSameValue(cfgItem.ConfigValue, SqlSettingConstants.TSM))
                                {
                                    comboBoxDestination.SelectedItem = SqlSettingConstants.TSM;
                                    comboBoxDestination.SelectedIndex = 0;
                                }
                                else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigValue, SqlSettingConstants.LOCAL))
                                {
                                    comboBoxDestination.SelectedItem = SqlSettingConstants.LOCAL;
                                    comboBoxDestination.SelectedIndex = 1;
                                }
                                else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigValue, SqlSettingConstants.BOTH))
                                {
                                    comboBoxDestination.SelectedItem = SqlSettingConstants.BOTH;
                                    comboBoxDestination.SelectedIndex = 2;
                                }
                                comboBoxDestination.Enabled = true;
                            }
                            else if (_isTsmConfigured)
                            {
                                // With TSM only, anything other than BOTH is shown as TSM.
                                if (SqlSettingConstants.IsSameValue(cfgItem.ConfigValue, SqlSettingConstants.BOTH))
                                {
                                    comboBoxDestination.SelectedItem = SqlSettingConstants.BOTH;
                                    comboBoxDestination.SelectedIndex = 2;
                                }
                                else
                                {
                                    comboBoxDestination.SelectedItem = SqlSettingConstants.TSM;
                                    comboBoxDestination.SelectedIndex = 0;
                                }
                                comboBoxDestination.Enabled = true;
                            }
                            else if (_isLocalConfigured)
                            {
                                comboBoxDestination.SelectedItem = SqlSettingConstants.LOCAL;
                                comboBoxDestination.SelectedIndex = 1;
                                comboBoxDestination.Enabled = false;
                            }
                            else
                            {
                                // With neither flag set, the raw stored value is assigned and the
                                // combo is disabled.
                                comboBoxDestination.SelectedItem = cfgItem.ConfigValue;
                                comboBoxDestination.Enabled = false;

                            }

                        }
                        else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.LOCALDSMAGENTNODE))
                        {
                            localnodename = cfgItem.ConfigValue;
                            // EMPTYVALUE, written by GetPageCfgData for blank boxes, is turned
                            // back into an empty box. A null ConfigValue throws here and is caught
                            // for this item only.
                            if (localnodename.Equals(SqlSettingConstants.EMPTYVALUE))
                            {
                                localnodename = String.Empty;
                            }
                            // Here the local box follows _isLocalConfigured and the remote box
                            // follows _isTsmConfigured, whereas LoadPageCfgData ties both boxes to
                            // _isTsmConfigured.
                            if (_isLocalConfigured)
                            {
                                textBoxLocalNodeName.Text = localnodename;
                                textBoxLocalNodeName.Enabled= true;
                            }
                            else
                            {
                                textBoxLocalNodeName.Text = localnodename;
                                textBoxLocalNodeName.Enabled = false;
                            }
                        }
                        else if (SqlSettingConstants.IsSameValue(cfgItem.ConfigName, SqlSettingConstants.REMOTEDSMAGENTNODE))
                        {
                            remotenodename = cfgItem.ConfigValue;
                            if (remotenodename.Equals(SqlSettingConstants.EMPTYVALUE))
                            {
                                remotenodename = String.Empty;
                            }
                            if (_isTsmConfigured)
                            {
                                textBoxRemoteNodeName.Text = remotenodename;
                                textBoxRemoteNodeName.Enabled = true;
                            }
                            else
                            {
                                textBoxRemoteNodeName.Text = remotenodename;
                                textBoxRemoteNodeName.Enabled = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(
                                Tm.TraceFm,
                                ex
                            );
                    }
                }
            }
        }

        #endregion Background Task


    }
}
