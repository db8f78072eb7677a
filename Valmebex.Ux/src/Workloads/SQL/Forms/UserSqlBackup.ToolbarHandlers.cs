/*
 * Handles the toolbar, menu, grid and timer events of the SQL backup control and supplies the
 * helpers they call. Switching between the database view and the file view does several things: it
 * saves the active filter to a temporary file, repopulates the target list if it is empty,
 * reapplies the AAG or non-AAG display, and restores that view's own filter, then stores the
 * chosen view name in user settings. The options button reads defaults from the client
 * configuration through the SQL capability manager, overlays the method and destination chosen in
 * the menus, and saves the confirmed values to settings. The background backup task fills
 * callbacks and remote credentials into the shared context and picks the backup call from the
 * first item's type. Run mode, method and destination menu items set the _runScheduled,
 * _backupMethod and _backupDestination fields that the options dialog and the authentication
 * helper read later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Management.Automation;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Parts.DataWorkloadSelectableItems;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Xml;
using Valmebex.Security;
using Valmebex.Ux.Base.Dialog;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Workloads.SQL.Objects;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    /// <summary>
    /// SQL backup GUI.
    /// </summary>
    public partial class UserSqlBackup : UserControl
    {
        #region "Event Handlers"



        /// <summary>
        /// File View menu
        /// </summary>

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItemFileView_Click(object sender, EventArgs e)
        {
            // Runs only when the database view is showing, so clicking File View while it is
            // already active skips the switch and only re-saves the state setting below.
            if (panelDbView.Visible)
            {
                // Save filter to a temporary file
                if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                    userFilterControl1.SaveFile("tmpSqlAvailabilityDbProtectFilter.xml");
                else
                userFilterControl1.SaveFile("tmpSqlDbProtectFilter.xml");

                // Clears the database list's filter rules before leaving, so the rules saved to
                // the temporary file are the only copy kept while the file view is active.
                _listDataBases.FilterRules = null;

                panelDbView.Visible = false;
                panelFileView.Visible = true;
                panelFileView.Dock = DockStyle.Fill;

                // The drop-down button's caption mirrors the active view, taken from the clicked
                // menu item's text.
                toolStripDropDownButton1.Text = toolStripMenuItemFileView.Text;

                // The file list is loaded lazily: it is populated on the first switch to this view
                // and reused on later switches until a refresh.
                if (this._listFileGroupAndFiles.Count == 0)
                {
                    PopulateDisplay(true);
                }

                // The AAG/non-AAG display is reapplied only while the show-databases button is
                // visible, and its caption decides which of the two is shown.
                if (toolStripButtonShowDbs.Visible)
                {
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                        DisplayAAGBackupItems();
                    else
                        DisplayNoneAAGBackupItems();
                }


                // The action menus are refreshed after the panel swap so they reflect the file
                // view that is now active.
                UpdateActionMenus();

                if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                {
                    // Restore filter from the temporary file
                    InitializeFilterSettingsFilesView("SQLAvailabilityDatabaseFilesViewProtect");
                    // The file view keeps its own pair of temporary filter files, separate from
                    // the database view's pair, so each view gets back its own filter when the
                    // user returns to it.
                    userFilterControl1.OpenFile("tmpSqlAvailabilityDbFileProtectFilter.xml");
                }
                else
                {
                    // Restore filter from the temporary file
                    InitializeFilterSettingsFilesView("SQLFilesViewProtect");
                    userFilterControl1.OpenFile("tmpSqlFileProtectFilter.xml");
                }

                // Records that the file view is now active; the database view handler sets this
                // back to true.
                _bPreDatabaseActive = false;
                // Clearing the search text fires the TextChanged handler, which restarts the
                // search timer so the new view is searched with an empty filter.
                toolStripTextBoxSearch.Text = string.Empty;
            }

            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            // The clicked item's Name is persisted as SqlBackupState whether or not a switch
            // happened.
            Settings.Default.SqlBackupState = menuItem.Name;
            Settings.Default.Save();
        }

        /// <summary>
        /// DB Vew  menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItemDbView_Click(object sender, EventArgs e)
        {
            // This mirrors the File View handler with the roles swapped: it saves the file-view
            // filter, clears the file list's rules, shows the database panel and restores the
            // database filter.
            if (panelFileView.Visible)
            {
                // Save filter to a temporary file
                if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                    userFilterControl1.SaveFile("tmpSqlAvailabilityDbFileProtectFilter.xml");

                else
                userFilterControl1.SaveFile("tmpSqlFileProtectFilter.xml");

                _listFileGroupAndFiles.FilterRules = null;

                panelFileView.Visible = false;
                panelDbView.Visible = true;
                panelDbView.Dock = DockStyle.Fill;

                toolStripDropDownButton1.Text = toolStripMenuItemDbView.Text;

                // The database list is populated only when it holds no items yet.
                if (this._listDataBases.Count == 0)
                {
                    PopulateDisplay(true);
                }

                if (toolStripButtonShowDbs.Visible)
                {
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                        DisplayAAGBackupItems();
                    else
                        DisplayNoneAAGBackupItems();
                }


                UpdateActionMenus();

                if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                {
                    // Restore filter from the temporary file
                    InitializeFilterSettingsDatabaseView("SQLAvailabilityDatabaseViewProtect");
                    // Reads the same temporary file that the File View handler wrote for the AAG
                    // database filter, so the AAG filter survives a round trip between the views.
                    userFilterControl1.OpenFile("tmpSqlAvailabilityDbProtectFilter.xml"); 

                }
                else
                {
                    // Restore filter from the temporary file
                    InitializeFilterSettingsDatabaseView("SQLDatabaseViewProtect");
                    // Restores the non-AAG database filter that the File View handler saved to
                    // this file.
                    userFilterControl1.OpenFile("tmpSqlDbProtectFilter.xml");
                }

                // Marks the database view as the active one again.
                _bPreDatabaseActive = true;
                toolStripTextBoxSearch.Text = string.Empty;
            }

            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            Settings.Default.SqlBackupState = menuItem.Name;
            Settings.Default.Save();                     
        }

        /// <summary>
        /// Get more detail about the added databases to populate the database list.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private List<ISqlBackupItem> GetDbInfoByDbNames(ISqlContext context)
        {
            // Asks the SQL capability manager for backup item details for the databases named in
            // the context.
            Tm.TraceEnter(Tm.TraceFm);
            List<ISqlBackupItem> dbInfoList = new List<ISqlBackupItem>();

            try
            {
                ICapabilityManagerSql sqlClient = CapabilityManagerSqlFactory.Create();
                // Routes the manager's trace output to this control's trace callback.
                sqlClient.TraceMMC = TraceCallback;
                dbInfoList = sqlClient.GetSqlBackupItemInfo(context);
            }
            catch (Exception ex)
            {
                // A failure is traced and not rethrown, so the caller gets the empty list created
                // above.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return dbInfoList;
        }

        /// <summary>
        /// Get Group and File info
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private List<ISqlBackupItemGroupFile> GetDbGroupFileInfoByDbNames(ISqlContext context)
        {
            // Does the same as GetDbInfoByDbNames, but asks for filegroup and file details for the
            // file view.
            Tm.TraceEnter(Tm.TraceFm);
            List<ISqlBackupItemGroupFile> dbInfoList = new List<ISqlBackupItemGroupFile>();

            try
            {
                ICapabilityManagerSql sqlClient = CapabilityManagerSqlFactory.Create();
                sqlClient.TraceMMC = TraceCallback;
                dbInfoList = sqlClient.GetSqlBackupItemGroupFileInfo(context);
            }
            catch (Exception ex)
            {
                // A failure is traced and the caller gets an empty list.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return dbInfoList;
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            // Reloads the display, passing true as the view-switch handlers do when a list is
            // empty.
            PopulateDisplay(true);           
        }

        /// <summary>
        /// Show the Sql Backup Options dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void toolStripButtonShowBackupOptions_Click(object sender, EventArgs e)
        {

            string remoteServer = null;
            string exchangeServer = null;
            // For a remote node, the server name is sent to the dialog as both the remote server
            // and the exchange server. A local node leaves both null.
            if (MyComputerScopeNode != null && !MyComputerScopeNode.IsLocalComputerNode)
            {
                remoteServer = ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                exchangeServer = remoteServer;

                // A remote node without a stored password needs credentials before the defaults
                // can be read.
                if (string.IsNullOrEmpty(MyComputerScopeNode.MachineCredential().Password))
                {
                    FmDialog msgBox = new FmDialog(
                        this,
                        string.Format(FmString.DoYouWantToProvideCredentialsToAccess, remoteServer),
                        FmString.ConfirmationDialog,
                        MessageBoxButtons.OKCancel,
                        MessageBoxDefaultButton.Button1,
                        null);

                    DialogResult result = msgBox.Show();
                    if (result == DialogResult.Cancel)
                    {
                        // Choosing Cancel on the prompt leaves the options dialog unopened.
                        return;
                    }

                    ScopeNodeManager.ShowCredentialDialog(MyComputerScopeNode, 
                        FmString.ConfirmPasswordDialog, FmString.EnterCredentialsToAccessServer);
                    // If the password is still empty after the credential dialog, for example
                    // because the user dismissed it, the handler stops.
                    if (string.IsNullOrEmpty(MyComputerScopeNode.MachineCredential().Password))
                        return;
                }                
            }

            try
            {
                // The wait cursor covers only the asynchronous read of the configuration defaults.
                this.Cursor = Cursors.WaitCursor;
                // Any exception from the query or from a numeric conversion in GetDefaultOptions
                // is raised here and handled by the catch below, which shows an error dialog.
                ISqlBackupOptionsInfo optionInfo = await GetDefaultOptions();
                if (null != optionInfo)
                {
                    // Overrides the configured method and destination with the ones chosen in the
                    // toolbar menus, so the dialog opens with the current menu choice.
                    optionInfo.BackupMethod = _backupMethod;
                    optionInfo.BackupDestination = _backupDestination;
                }

                this.Cursor = Cursors.Default;

                using (SqlBackupOptionDialog dialog = new SqlBackupOptionDialog(optionInfo)) 
                {
                    dialog.RemoteServer = remoteServer;
                    dialog.ExchangeServer = exchangeServer;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // These values are read back from the optionInfo object that was given to
                        // the dialog, and they are saved only when the dialog closes with OK.
                        Settings.Default.SqlBackupOptionsLowDBChange = optionInfo.DbChange;
                        Settings.Default.SqlBackupOptionsBackupMethod = optionInfo.BackupMethod;
                        Settings.Default.SqlBackupOptionsBackupDestination = optionInfo.BackupDestination;                       
                        Settings.Default.SqlBackupOptionsBuffers = optionInfo.Buffers;
                        Settings.Default.SqlBackupOptionsBufferSize = optionInfo.BufferSize;
                        Settings.Default.SqlBackupOptionsMountWaitForData = optionInfo.MountWaitForData;
                        Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                // Resets the cursor here as well, because an exception thrown during the await
                // skips the reset after it.
                this.Cursor = Cursors.Default;
                // Turns the exception into a message for the error dialog.
                string errorMsg = ErrorCapView.TranslateError(null, ex, null);
                FmDialog msgBox = new FmDialog(
                    this,
                    errorMsg,
                    FmString.ErrorDialog,
                    MessageBoxButtons.OK,
                    MessageBoxDefaultButton.Button1,
                    DialogBoxIcon.Error);

                msgBox.Show();
            }
        }

        private void toolStripButtonFilterOptions_Click(object sender, EventArgs e)
        {
            // Toggles the filter panel. The button caption always names the action its next click
            // will perform.
            if (splitContainerSqlBackupFilter.Panel1Collapsed == true)
            {
                toolStripButtonFilterOptions.Text = FmString.HideFilterOptions;
                splitContainerSqlBackupFilter.Panel1Collapsed = false;
            }
            else
            {
                toolStripButtonFilterOptions.Text = FmString.ShowFilterOptions;
                splitContainerSqlBackupFilter.Panel1Collapsed = true;
            }
        }

        /// <summary>
        /// Update run mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripSplitButtonRunMode_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ((ToolStripDropDownButton)sender).Text = e.ClickedItem.Text;
            // The run-mode button's Tag takes the clicked item's Tag, and that Tag is what records
            // the chosen run mode.
            toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
        }

        private void toolStripButtonFrom_Click(object sender, EventArgs e)
        {
            // The From and To buttons share this helper call and differ only in the sender passed
            // to it.
            ToolbarUtils toolbarUtils = new ToolbarUtils();
            toolbarUtils.GetDateTime(this._workloadHostControl, sender);
        }

        private void toolStripButtonTo_Click(object sender, EventArgs e)
        {
            ToolbarUtils toolbarUtils = new ToolbarUtils();
            toolbarUtils.GetDateTime(this._workloadHostControl, sender);
        }

        /// <summary>
        /// Check whether the computer if remote or not
        /// </summary>
        /// <returns></returns>
        private bool IsARemoteComputer()
        {
            // A missing scope node counts as local, so only an existing node not flagged as local
            // returns true.
            if ((null != this.MyComputerScopeNode) && (true != this.MyComputerScopeNode.IsLocalComputerNode))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region "Utilities"

        /// <summary>
        /// Convert string list item into a string with delimit.
        /// For example: {"a", "b", "c"}--->"a, b, c"
        /// </summary>
        /// <param name="tempList"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        private static string ConvertStrListToStrWithDelimit(List<string> tempList, string delimiter)
        {
            // Appends each item followed by the delimiter, then trims the final delimiter. For
            // example, {"a", "b"} with ", " first builds "a, b, " (length 6); since 6 > 2, the
            // last 2 characters are removed, leaving "a, b".
            StringBuilder tmpResult = new StringBuilder();

            int delimitLen = delimiter.Length;

            // A null or empty list returns an empty string.
            if (tempList == null || tempList.Count == 0)
            {
                return string.Empty;
            }

            foreach (var item in tempList)
            {
                tmpResult.Append(item);
                tmpResult.Append(delimiter);
            }

            // Removes the trailing delimiter only when the built text is longer than one
            // delimiter.
            if (tmpResult.Length > delimitLen)
            {
                tmpResult.Remove(tmpResult.Length - delimitLen, delimitLen);
            }

            return tmpResult.ToString();
        }

        #region Default Options
        /// <summary>
        /// Get this client's default options from its CFG file.
        /// </summary>
        /// <returns></returns>
        private async Task<Capability.Contracts.Sql.ISqlBackupOptionsInfo> GetDefaultOptions()
        {
            // The options object is created first, so the method returns an object even when the
            // configuration query fails or returns nothing.
            ISqlBackupOptionsInfo sqlBackupOptions = new SqlBackupOptionsInfo();
            List<ISqlCfgItem> results = null;

            try
            {
                // Registers decryption for the assembly before the configuration query runs.
                Valmebex.Ux.Common.Helper.Common.RegisterWholeAssemblyDataProtectionDecrypt();
                // get all default options from cfg file.
                List<string> cmdList = new List<string>()
                    {
                        "query",
                        "tdp"
                    };

                ISqlContext scriptContext = new SqlContext();
                scriptContext.Command = cmdList.ToArray();
                // Asks for every key listed in SqlSettingConstants.ALLSQLCFGKEYS using the query
                // tdp command.
                scriptContext.CfgOptionNameList = new List<string>(SqlSettingConstants.ALLSQLCFGKEYS);
                
                ICapabilityManagerSql capMgrSql = CapabilityManagerSqlFactory.Create();
                capMgrSql.TraceMMC = TraceCallback;
                results = await capMgrSql.GetSqlCfgDataFromCfgFileAsync(scriptContext);
            }
            catch (Exception ex)
            {
                // A failed query is traced only. results stays null and the loop below then runs
                // over an empty list, so the defaults of the new options object are returned.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Each item is matched by its config name against one option. If a name repeats, the
            // later item overwrites the earlier value, and names that match no branch are ignored.
            foreach (ISqlCfgItem item in results ?? new List<ISqlCfgItem>())
            {
                if (item.ConfigName == SqlSettingConstants.SQLSERVER)
                {
                    sqlBackupOptions.SqlServerName = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.FROMSERVER)
                {
                    sqlBackupOptions.FromSqlServer = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.SQLAUTHENTICATION)
                {
                    sqlBackupOptions.SqlAuthentication = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.MOUNTWAITFORDATA)
                {
                   sqlBackupOptions.MountWaitForData = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.BACKUPMETHOD)
                {
                    // The backup method is set to VSS whenever this key is present, whatever its
                    // value in the file. The button handler then replaces it with the menu choice.
                    sqlBackupOptions.BackupMethod = SqlSettingConstants.VSS;
                }

                else if (item.ConfigName == SqlSettingConstants.DIFFESTIMATE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text. This loop
                        // sits outside the try, so the exception reaches the caller. Empty values
                        // keep the object's default.
                        sqlBackupOptions.DbChange = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.SQLCOMPRESS)
                {
                    sqlBackupOptions.SqlCompression = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.BUFFERS)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.Buffers = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.BUFFERSIZE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.BufferSize = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.SQLBUFFERS)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.SqlBuffers = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.SQLBUFFERSIZE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.SqlBufferSize = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.STRIPES)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.Stripes = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.LOGPRUNEENABLED)
                {
                    // LogPruneDays option is enabled only if LogPruneEnabled option is set.
                    if (SqlSettingConstants.YES == item.ConfigValue)
                    {
                        sqlBackupOptions.LogPruneEnabled = true;
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.LOGPRUNE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.LogPruneDays = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.BACKUPDESTINATION)
                {
                    sqlBackupOptions.BackupDestination = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.LOCALDSMAGENTNODE)
                {
                    sqlBackupOptions.LocalDsmAgentNode = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.REMOTEDSMAGENTNODE)
                {
                    sqlBackupOptions.RemoteDsmAgentNode = item.ConfigValue;
                }
            }
            return sqlBackupOptions;
        }

        /// <summary>
        /// Get this client's default options from its CFG file.
        /// </summary>
        /// <returns></returns>
        private ISqlBackupOptionsInfo GetDefaultOptionsOld()
        {
            // This is the synchronous form of GetDefaultOptions: it uses GetSqlCfgDataFromCfgFile,
            // sets no trace callback, and does not register assembly decryption first.
            ISqlBackupOptionsInfo sqlBackupOptions = new SqlBackupOptionsInfo();
            List<ISqlCfgItem> results = null;

            try
            {
                // get all default options from cfg file.
                List<string> cmdList = new List<string>()
                    {
                        "query",
                        "tdp"
                    };

                ISqlContext scriptContext = new SqlContext();
                scriptContext.Command = cmdList.ToArray();
                scriptContext.CfgOptionNameList = new List<string>(SqlSettingConstants.ALLSQLCFGKEYS);

                ICapabilityManagerSql capMgrSql = CapabilityManagerSqlFactory.Create();
                results = capMgrSql.GetSqlCfgDataFromCfgFile(scriptContext);
            }
            catch (Exception ex)
            {
                // A failed query is traced and execution continues to the loop below with results
                // unchanged.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Maps each configuration item to an option using the same key-by-key rules as
            // GetDefaultOptions.
            foreach (ISqlCfgItem item in results)
            {
                if (item.ConfigName == SqlSettingConstants.SQLSERVER)
                {
                    sqlBackupOptions.SqlServerName = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.FROMSERVER)
                {
                    sqlBackupOptions.FromSqlServer = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.SQLAUTHENTICATION)
                {
                    sqlBackupOptions.SqlAuthentication = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.MOUNTWAITFORDATA)
                {
                    sqlBackupOptions.MountWaitForData = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.BACKUPMETHOD)
                {
                    // As in the async version, the key's presence alone sets the method to VSS.
                    sqlBackupOptions.BackupMethod = SqlSettingConstants.VSS;
                }

                else if (item.ConfigName == SqlSettingConstants.DIFFESTIMATE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.DbChange = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.SQLCOMPRESS)
                {
                    sqlBackupOptions.SqlCompression = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.BUFFERS)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.Buffers = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.BUFFERSIZE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.BufferSize = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.SQLBUFFERS)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.SqlBuffers = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.SQLBUFFERSIZE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.SqlBufferSize = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.STRIPES)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.Stripes = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.LOGPRUNEENABLED)
                {
                    // LogPruneDays option is enabled only if LogPruneEnabled option is set.
                    if (SqlSettingConstants.YES == item.ConfigValue)
                    {
                        sqlBackupOptions.LogPruneEnabled = true;
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.LOGPRUNE)
                {
                    if (false == string.IsNullOrEmpty(item.ConfigValue))
                    {
                        sqlBackupOptions.LogPruneDays = Convert.ToInt32(item.ConfigValue);
                    }
                }

                else if (item.ConfigName == SqlSettingConstants.BACKUPDESTINATION)
                {
                    sqlBackupOptions.BackupDestination = item.ConfigValue;
                }

                else if (item.ConfigName == SqlSettingConstants.LOCALDSMAGENTNODE)
                {
                    sqlBackupOptions.LocalDsmAgentNode = item.ConfigValue;
                }      
                         
                else if (item.ConfigName == SqlSettingConstants.REMOTEDSMAGENTNODE)
                {
                    sqlBackupOptions.RemoteDsmAgentNode = item.ConfigValue;
                }              
            }
            return sqlBackupOptions;
        }
        #endregion



        private void automaticRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void manualRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Update run mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripDropDownButtonRefresh_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ((ToolStripDropDownButton)sender).Text = e.ClickedItem.Text;
            toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
        }





        private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Stopping and restarting the timer on every keystroke delays the search until
                // typing pauses for one timer interval.
                _textEntryTimer.Stop();
                _textEntryTimer.Start();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void textEntryTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stops the timer first, so each pause in typing runs the search only once.
                _textEntryTimer.Stop();

                // The search text is applied only to the list whose panel is visible. The other
                // list keeps its previous search filter until its view is shown and the search box
                // is cleared.
                if (panelDbView.Visible)
                {
                    if (null != this._listDataBases)
                    {
                        // The status label shows the searching text while the filter is set, then
                        // switches to the status message for the filtered list.
                        toolStripStatusLabel.Text = FmString.Searching;
                        this._listDataBases.SearchFilter = toolStripTextBoxSearch.Text;
                        toolStripStatusLabel.Text = GetStatusMessage();
                    }
                }
                else if (panelFileView.Visible)
                {
                    if (null != _listFileGroupAndFiles)
                    {
                        toolStripStatusLabel.Text = FmString.Searching;
                        this._listFileGroupAndFiles.SearchFilter = toolStripTextBoxSearch.Text;
                        toolStripStatusLabel.Text = GetStatusMessage();
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        #endregion

        #region "Background Task"

        /// <summary>
        /// Background task for Sql Backup
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public WorkloadTask BackupSqlBackgroundWork(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The task's data must be SqlData with at least one backup component option. Otherwise
            // the task is returned without running a backup.
            SqlData data = task.MyData as SqlData;

            if (null != data && null != data.Context && null != data.Context.BackupComponentOptionlst
                    && data.Context.BackupComponentOptionlst.Count > 0)
            {
                try
                {
                    // A status delegate or password callback that is already in the context is
                    // kept. New ones are wired to the task's callbacks only when missing.
                    if (null == data.Context.commonStatusDelegate)
                    {
                        data.Context.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);
                    }

                    if (null == ((IContext)data.Context).TsmPwdCallbackFunc)
                    {   
                        ((IContext)data.Context).TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                    }

                    // Remote server information
                    if (null != MyComputerScopeNode && true != MyComputerScopeNode.IsLocalComputerNode)
                    {
                        // For a remote node, the context carries that node's credential and
                        // computer name, so the backup runs against that machine.
                        data.Context.Credential = ScopeNodeManager.GetCredential(MyComputerScopeNode.NodeInstanceId);
                        data.Context.ComputerName= ScopeNodeManager.GetComputerName(MyComputerScopeNode.NodeInstanceId);
                    }

                    // Each backup gets its own capability manager instance, and that instance is
                    // the one handed to EnableCancel.
                    ICapabilityManagerSql sqlClient = CapabilityManagerSqlFactory.Create();
                    sqlClient.TraceMMC = TraceCallback;
                    // Cancel is enabled only while the backup call runs and disabled after it
                    // returns or throws.
                    EnableCancel(sqlClient);

                    // Only the first option's backup type chooses the call. Filegroup,
                    // archive-logs-only and proxied pre-processing types use the group-file
                    // backup, and every other type uses the database item backup.
                    switch (data.Context.BackupComponentOptionlst[0].BackupType)
                    {
                        case SqlSettingConstants.BackupType.ProtectDatabaseFilegroup:
                        case SqlSettingConstants.BackupType.ArchiveLogsOnly:
                        case SqlSettingConstants.BackupType.ProxiedPreProcessing:
                            sqlClient.BackupSqlDbGroupFileSetItems(data.Context);
                            break;
                        default:
                            sqlClient.BackupSqlDbItems(data.Context);
                            break;
                    }

                    // An exception jumps past this line to the catch, which traces it, marks the
                    // task failed and disables cancel.
                    DisableCancel();
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                    // Records the failure in the context with RC -1 and the exception message, so
                    // the task's caller can read the result.
                    data.Context.Status = new SqlStatus { RC = -1, Messages = { ex.Message } };
                    DisableCancel();
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
            // The same task object is returned, carrying its context updated with status.
            return task;
        }


        #endregion

        #region Boolean Helpers

        /// <summary>
        /// Sets the authentication mode on the options object. With SQL authentication, it also
        /// copies the user ID and password loaded by PopulateSqlInstanceUserIdPwd. A null
        /// optionInfo is left untouched.
        /// </summary>
        private void AddSqlAuthOptions(ref ISqlBackupOptionsInfo optionInfo)
        {
            if (_windowsAuthentication)
            {
                if (null != optionInfo)
                {
                    // Windows authentication uses the integrated mode and adds no credentials.
                    optionInfo.SqlAuthentication = SqlSettingConstants.INTEGRATED;
                }
            }
            else
            {
                if (null != optionInfo)
                {
                    optionInfo.SqlAuthentication = SqlSettingConstants.SQLUSERID;

                    //User Id and password are required only while backup immediately and backup from scheuler tokenizes pwd before save the affirmation in ADS
                    if (_runScheduled) 
                    {
                        // For a scheduled run, the user and password are left unset, and only the
                        // SQL user ID mode is recorded.
                        Tm.TraceInformation(Tm.TraceFm, "Skip SqlUser and SqlPassword for a scheduled command.");
                        return;
                    }

                    optionInfo.SqlUser = _sqlUserId;
                    optionInfo.SqlPassword = _sqlPassword;
                }
            }
        }

        #endregion

        #region XML Serialization
        /// <summary>
        /// Get userId and password from the SQL login settings file
        /// </summary>
        private void PopulateSqlInstanceUserIdPwd()
        {
            // Reads SqlLoginSettings.xml from the snap-in folder and loads the settings of the
            // first entry whose instance matches _sqlInstance, ignoring case.
            DataProtection fmEncrytionProtect = new DataProtection();
            SqlLoginList sqlLoginList = null;

            XmlUtils _xmlUtils = new XmlUtils();

            string filePathName = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinFolder, "SqlLoginSettings.xml");

            // If the file is missing, or no entry matches, the authentication fields keep the
            // values they already had.
            if (File.Exists(filePathName))
            {
                try
                {
                    sqlLoginList = _xmlUtils.Deserialize<SqlLoginList>(filePathName);

                    if (null != sqlLoginList)
                    {
                        foreach (var item in sqlLoginList)
                        {
                            // A null Instance on an entry would throw here. The catch below traces
                            // that, and the search stops at that point.
                            if (null != item && item.Instance.Equals(_sqlInstance, StringComparison.OrdinalIgnoreCase))
                            {
                                _windowsAuthentication = item.WindowsAuthentication;
                                _sqlUserId = item.Name;
                                // The stored password is decrypted through DataProtection before
                                // it is kept in memory. If this call throws, the two fields set
                                // above keep their new values.
                                _sqlPassword = fmEncrytionProtect.Unprotect(item.Pw2);
                                // Only the first matching entry is used.
                                break;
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

        #endregion

        #region CorePartData

        /// <summary>
        /// Runs after the file grid binds: it styles the rows of files that cannot be backed up,
        /// makes all rows read-only and turns off column sorting.
        /// </summary>
        private void sqlBackupItemGroupFileDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            ISqlBackupItemGroupFile item = null;

            try
            {
                foreach (DataGridViewRow row in sqlBackupItemGroupFileDataGridView.Rows)
                {
                    item = row.DataBoundItem as ISqlBackupItemGroupFile;

                    if (null != item)
                    {
                        if (item.FileAllowBackup == false)
                        {
                            // Setting the selection colours to match the normal colours means rows
                            // that cannot be backed up show no highlight when selected.
                            row.DefaultCellStyle.BackColor = _noneSelectableRowBackColor;
                            row.DefaultCellStyle.ForeColor = Color.Black;
                            row.DefaultCellStyle.SelectionBackColor = _noneSelectableRowBackColor;
                            row.DefaultCellStyle.SelectionForeColor = Color.Black;
                        }
                    }

                    // Every row is made read-only, including rows that are not bound to a
                    // group-file item.
                    row.ReadOnly = true;
                }

                // Make sure that columns are not sortable
                foreach (DataGridViewColumn column in sqlBackupItemGroupFileDataGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                if (toolStripButtonShowDbs.Enabled)
                {
                    // When the show-databases button is enabled, its caption picks the AAG or
                    // non-AAG display. When it is disabled, the non-AAG display is always used.
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                        DisplayAAGBackupItems();
                    else
                        DisplayNoneAAGBackupItems();
                }
                else
                    DisplayNoneAAGBackupItems();


                // Updates the status bar once the rows are bound.
                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        /// <summary>
        /// Runs after the database grid binds: it turns off column sorting and applies the same AAG
        /// display rule as the file grid.
        /// </summary>
        private void sqlBackupItemDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {

            try
            {
                // Make sure that columns are not sortable
                foreach (DataGridViewColumn column in sqlBackupItemDataGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                if (toolStripButtonShowDbs.Enabled)
                {
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                        DisplayAAGBackupItems();
                    else
                        DisplayNoneAAGBackupItems();
                }
                else
                    DisplayNoneAAGBackupItems();

                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        #endregion

        private void runInteractivelyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears the scheduled flag, so AddSqlAuthOptions includes the SQL user and password.
            _runScheduled = false;
        }

        private void runScheduledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sets the scheduled flag, so AddSqlAuthOptions leaves out the SQL user and password.
            _runScheduled = true;
        }

        private void legacyItem_Click(object sender, EventArgs e)
        {
            // Choosing Legacy also sets the destination to TSM.
            _backupMethod = "Legacy";
            _backupDestination = "TSM";
            UpdateActionMenus();
        }

        private void vssItem_Click(object sender, EventArgs e)
        {
            // Choosing VSS changes only the method and keeps the current destination.
            _backupMethod = "VSS";
            UpdateActionMenus();
        }

        private void localItem_Click(object sender, EventArgs e)
        {
            // Choosing Local also sets the method to VSS.
            _backupDestination = "Local";
            _backupMethod = "VSS";
            UpdateActionMenus();
        }

        private void tsmItem_Click(object sender, EventArgs e)
        {
            // Choosing TSM changes only the destination and keeps the current method.
            _backupDestination = "TSM";
            UpdateActionMenus();
        }

        private void bothItem_Click(object sender, EventArgs e)
        {
            // Choosing Both also sets the method to VSS, as Local does.
            _backupDestination = "Both";
            _backupMethod = "VSS";
            UpdateActionMenus();
        }
    }
}
