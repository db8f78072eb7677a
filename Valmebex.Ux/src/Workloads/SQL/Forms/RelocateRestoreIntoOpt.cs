/*
 * Runs the dialog that decides where a SQL database restore goes: to the original or a new
 * instance and database name, and whether its files stay in place, move to common directories, or
 * are placed one by one in a grid. The main constructor copies the given file locations into a
 * SqlRestoreAlternativeLocation. Load lays out the split panels by Settingtype, puts earlier
 * settings back on the controls and, when a context is given, submits a WorkloadTask that fetches
 * the backup's file list and rebinds the grids. Checkbox and radio handlers pass Enabled and
 * Checked changes down each chain of all, log and other directory rows. OK validates the text
 * boxes, writes the choices back through SaveSettings and closes with SubmitRestore true, after
 * which callers read RestoreAlterLoc and RestorePITOpt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Capability.Contracts.ManagedCapacity;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Model;
using Valmebex.Tasks;
using Valmebex.Ux.Workloads.SQL.Objects;
using Capability.Contracts.Common;
using Capability.Manager.Sql;
using Dp.Client;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class RelocateRestoreIntoOpt : Form
    {
        bool _bCollapsed;
        /// <summary>
        /// Chooses the layout in Load and paintForm, and decides whether getInstanceList runs; it
        /// keeps its default value, VSSOnly, when the one-argument constructor is used.
        /// </summary>
        Settingtype _inputType;
        String _strCurrentInstanceName;
        Guid _nodeInstanceId = Guid.Empty;
        /// <summary>
        /// Holds the result object that SaveSettings fills in; it is null after the one-argument
        /// constructor, which makes Load skip initDlgAsSettings.
        /// </summary>
        Capability.Implementations.Sql.SqlRestoreAlternativeLocation _objRestoreAlterLoc;
        /// <summary>
        /// Set to true only by buttonOK_Click after Check_Valid passes, so a cancelled or closed
        /// dialog reports false.
        /// </summary>
        bool _submitRestore;

        public SqlRestoreAlternativeLocation RestoreAlterLoc
        {
            get { return _objRestoreAlterLoc; }            
        }

        public bool SubmitRestore
        {
            get { return _submitRestore; }
        }

        /// <summary>
        /// Stays null until the point-in-time dialog returns OK; buttonSave_Click passes the
        /// current value back into that dialog so an earlier choice is shown again.
        /// </summary>
        SqlRestorePITOption _SqlRestorePITOption;
        public SqlRestorePITOption RestorePITOpt
        {
            get { return _SqlRestorePITOption; }
        }

        bool _supportPITRestore;
        ISqlContext _context;
        IComputer _computer = null;
        /// <summary>
        /// Set from the background file query through SetFileInfo; while it is false, the
        /// completion step shows a warning and PopulateFileInfoUpdateUI disables the relocation
        /// panel.
        /// </summary>
        bool _fileInfoAvailable;

        /// <summary>
        /// Builds the result object with empty relocate and restore-to options before copying any
        /// file list, so SaveSettings always finds both parts to write into.
        /// </summary>
        public RelocateRestoreIntoOpt
            (
              Settingtype inputType,
              string instanceName,
              bool bSupportPIT,
              List<SqlFileLoc> filesloc_lst,
              ISqlContext context,
              System.Guid NodeInstanceId
            )
        {
            InitializeComponent();
            NlsAdjustments();
            _nodeInstanceId = NodeInstanceId;
            _objRestoreAlterLoc = new SqlRestoreAlternativeLocation();
            _objRestoreAlterLoc.RelocateFileOpt = new SqlRelocateFileOpt();
            _objRestoreAlterLoc.RestoretoOpt = new SqlRestoretoOpt();            

            // A VSSOnly restore ignores the passed file list; a null list leaves the relocation
            // panel enabled, while an empty one disables it at once.
            if (filesloc_lst != null && inputType != Settingtype.VSSOnly)
            {
                if (filesloc_lst.Count > 0)
                {
                    _objRestoreAlterLoc.RelocateFileOpt.CloneFileLocLst(filesloc_lst);
                }
                else
                {                    
                    _fileInfoAvailable = false;
                    panel2.Enabled = false;
                }
            }
            
            _inputType = inputType;
            _supportPITRestore = bSupportPIT;
            _strCurrentInstanceName = instanceName;
            _context = context;
            // Resolves the target machine from the node id; SelectPath and the change-path buttons
            // branch on whether it is the local computer.
            _computer = ScopeNodeManager.GetIComputer(_nodeInstanceId);
        }

        /// <summary>
        /// Lighter constructor that builds the controls only; no file list, context or result
        /// object is set up, so Load runs just the layout and progress-bar setup.
        /// </summary>
        public RelocateRestoreIntoOpt(bool bCollapsed)
        {
            InitializeComponent();
            NlsAdjustments();
            _bCollapsed = bCollapsed;
        }

        /// <summary>
        /// The order matters: paintForm collapses one split panel before gray_individualRestore
        /// reads Panel1Collapsed to pick which panel's controls to disable. The grid is bound
        /// before initDlgAsSettings so restored settings act on filled rows.
        /// </summary>
        private async void RelocateRestoreIntoOpt_Load(object sender, EventArgs e)
        {
            switch (_inputType)
            {
                case Settingtype.LegacyOnly:
                    paintForm(false);
                    break;
                case Settingtype.VSSOnly:
                    // VSSOnly uses the single-grid layout and also disables the individual radio
                    // button and the grid controls, so per-file relocation cannot be chosen.
                    paintForm(false);
                    gray_individualRestore(true, true);
                    break;
                case Settingtype.VSSLegacy:
                    paintForm(true);
                    break;
            }

            // Binds both grids, which share sqlFileLocBindingSource, to the cloned list;
            // PopulateFileInfoUpdateUI rebinds the same list once the background query has
            // replaced it.
            if (_objRestoreAlterLoc != null && _objRestoreAlterLoc.RelocateFileOpt != null && _objRestoreAlterLoc.RelocateFileOpt.FilesLoclst != null)
            {
                sqlFileLocBindingSource.DataSource = _objRestoreAlterLoc.RelocateFileOpt.FilesLoclst;
            }

            if (_objRestoreAlterLoc != null)
            {
                await initDlgAsSettings();
            }
            if (_supportPITRestore)
            {
                buttonPITSetting.Enabled = true;
            }

            // The marquee bar keeps running until PopulateFileInfoUpdateUI hides it and sets the
            // header to Ready.
            progressBar1.Style = ProgressBarStyle.Marquee;
            if (_context != null)
            {
                PopulateFileInfo(_context);
                progressBar1.Show();
                labelProgressHeader.Text = FmString.InProgress2;
            }

            // The other-files browse button starts disabled, matching checkBoxRelocateOther, which
            // starts unchecked.
            buttonRelocateOther.Enabled = false;
        }

        /// <summary>
        /// Moves the three relocate text boxes to fit the label width of the UI language. Each row
        /// is 29 pixels below the last (57, 86, 115); Korean instead lines each box up 2 pixels
        /// below its browse button's Y.
        /// </summary>
        private void NlsAdjustments()
        {
            string tempLanguage = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            if (tempLanguage.Equals("enu") || tempLanguage.Equals("chs"))
            {
                Size size = new Size(287, 20);
                this.textBoxRelocateAll.Size = size;
                this.textBoxRelocateAll.Location = new Point(214, 57);
                this.textBoxRelocateLog.Size = size;
                this.textBoxRelocateLog.Location = new Point(214, 86);
                this.textBoxRelocateOther.Size = size;
                this.textBoxRelocateOther.Location = new Point(214, 115);
            }
            else if (tempLanguage.Equals("cht"))
            {
                Size size = new Size(264, 20);
                this.textBoxRelocateAll.Size = size;
                this.textBoxRelocateAll.Location = new Point(237, 57);
                this.textBoxRelocateLog.Size = size;
                this.textBoxRelocateLog.Location = new Point(237, 86);
                this.textBoxRelocateOther.Size = size;
                this.textBoxRelocateOther.Location = new Point(237, 115);
            }
            else if (tempLanguage.Equals("ita"))
            {
                Size size = new Size(275, 20);
                this.textBoxRelocateAll.Size = size;
                this.textBoxRelocateAll.Location = new Point(226, 57);
                this.textBoxRelocateLog.Size = size;
                this.textBoxRelocateLog.Location = new Point(226, 86);
                this.textBoxRelocateOther.Size = size;
                this.textBoxRelocateOther.Location = new Point(226, 115);
            }
            else if (tempLanguage.Equals("kor"))
            {
                Size size = new Size(270, 20);
                this.textBoxRelocateAll.Size = size;
                this.textBoxRelocateAll.Location = new Point(287, buttonRelocateAll.Location.Y+2);
                this.textBoxRelocateLog.Size = size;
                this.textBoxRelocateLog.Location = new Point(287, buttonRelocateLog.Location.Y+2);
                this.textBoxRelocateOther.Size = size;
                this.textBoxRelocateOther.Location = new Point(287, buttonRelocateOther.Location.Y + 2);
            }
            else if (tempLanguage.Equals("esp"))
            {
                Size size = new Size(237, 20);
                this.textBoxRelocateAll.Size = size;
                this.textBoxRelocateAll.Location = new Point(264, 57);
                this.textBoxRelocateLog.Size = size;
                this.textBoxRelocateLog.Location = new Point(264, 86);
                this.textBoxRelocateOther.Size = size;
                this.textBoxRelocateOther.Location = new Point(264, 115);
            }

            // Every non-English locale gets a taller form of 665 pixels, whatever branch above was
            // taken.
            if (!I18N.EnglishLocale())
            {
                this.Height = 665;
            }
            buttonPITSetting.Location = new Point(15, buttonPITSetting.Location.Y);

        }

        /// <summary>
        /// paint form according to restore type
        /// </summary>
        /// <param name="bShowforMix">true, if restore type is both VSS and Legacy. false, if solely VSS or Lecagy</param>
        private void paintForm(bool bShowforMix)
        {
            if (bShowforMix)
            {
                FilelocsplitContainer.Panel1Collapsed = true;

                //adjust size of dataGridViewfilesLegacy and buttonChangeLegacyPath
                dataGridViewfilesLegacy.Width = dataGridViewfilesLegacy.Parent.Width - 2 * dataGridViewfilesLegacy.Left - buttonChangeLegacyPath.Width - 5;
                buttonChangeLegacyPath.Left = dataGridViewfilesLegacy.Parent.Right - dataGridViewfilesLegacy.Left - buttonChangeLegacyPath.Width + 5;
                buttonChangeLegacyPath.Top = buttonChangeLegacyPath.Top;
            }
            else
            {
                FilelocsplitContainer.Panel2Collapsed = true;

                //adjust size of dataGridViewfiles and buttonChangePath
                dataGridViewfiles.Height = dataGridViewfiles.Parent.Height - 10;
                dataGridViewfiles.Width = dataGridViewfiles.Parent.Width - 2 * dataGridViewfiles.Left - buttonChangePath.Width - 5;
                buttonChangePath.Left = dataGridViewfiles.Parent.Right - dataGridViewfiles.Left - buttonChangePath.Width + 5;
                buttonChangePath.Top = dataGridViewfiles.Top;
            }
        }

        /// <summary>
        /// gray an control for VSSonly and LegacyOnly restore
        /// </summary>
        /// <param name="bgray">true, if need to gray. otherwise, if need to enable</param>
        /// <param name="includeRadio">true, if needed to gray or enable raido control for individual restore</param>
        private void gray_individualRestore(bool bgray, bool includeRadio)
        {
            Control.ControlCollection controls= null;
            if (FilelocsplitContainer.Panel1Collapsed)
            {
                controls = FilelocsplitContainer.Panel2.Controls;
            }
            else
            {
                controls = FilelocsplitContainer.Panel1.Controls;
            }

            if (includeRadio)
            {
                radioButtonRelocateIndi.Enabled = !bgray;
            }            
            foreach (Control control in controls)
            {
                control.Enabled = !bgray;
            }
        }

        /// <summary>
        /// Puts the stored restore-to and relocate settings back on the controls. Setting Checked
        /// raises the CheckedChanged handlers, which enable the matching rows, so each text box is
        /// set after its radio or checkbox.
        /// </summary>
        private async System.Threading.Tasks.Task initDlgAsSettings()
        {
            if (_objRestoreAlterLoc.RestoretoOpt != null && _objRestoreAlterLoc.RestoretoOpt.IsRestoretoNewLoc)
            {
                radioButtonRtoNew.Checked = true;
                comboBoxInstanceName.Text = _objRestoreAlterLoc.RestoretoOpt.NewInstName;
                textBoxDBName.Text = _objRestoreAlterLoc.RestoretoOpt.NewDBName;
            }

            // With no stored new instance name, the current instance is shown, so a later switch
            // to a new location starts from that name.
            if (comboBoxInstanceName.Text == string.Empty)
            {
                comboBoxInstanceName.Text = _strCurrentInstanceName;
            }

            switch (_inputType)
            {
                // Only a LegacyOnly restore queries the machine for every SQL Server instance; the
                // other types offer just the current instance.
                case Settingtype.LegacyOnly:
                    {
                        List<string> list = await getInstanceList();
                        comboBoxInstanceName.Items.AddRange(list.ToArray());
                    }
                    break;
                default:
                    comboBoxInstanceName.Items.Add(_strCurrentInstanceName);
                    break;
            }

            // Each stored RelocateType checks one more checkbox in the all, log, other chain;
            // checking the log box first is what enables the other box, so this order must be
            // kept.
            if (_objRestoreAlterLoc.RelocateFileOpt != null && _objRestoreAlterLoc.RelocateFileOpt.IsRelocateFileLoc)
            {
                switch (_objRestoreAlterLoc.RelocateFileOpt.RelocateType)
                {
                    case SqlRelocateType.BackupHomeDir:
                        radioButtonRelocateAll.Checked = true;
                        textBoxRelocateAll.Text = _objRestoreAlterLoc.RelocateFileOpt.AllfiletoDir;
                        break;
                    case SqlRelocateType.AllLogfiletoOneDir:
                        radioButtonRelocateAll.Checked = true;
                        textBoxRelocateAll.Text = _objRestoreAlterLoc.RelocateFileOpt.AllfiletoDir;
                        checkBoxRelcateLog.Checked = true;
                        textBoxRelocateLog.Text = _objRestoreAlterLoc.RelocateFileOpt.LogfiletoDir;
                        break;
                    case SqlRelocateType.AllfiletoSeLocation:
                        radioButtonRelocateAll.Checked = true;
                        textBoxRelocateAll.Text = _objRestoreAlterLoc.RelocateFileOpt.AllfiletoDir;
                        checkBoxRelcateLog.Checked = true;
                        textBoxRelocateLog.Text = _objRestoreAlterLoc.RelocateFileOpt.LogfiletoDir;
                        checkBoxRelocateOther.Checked = true;
                        textBoxRelocateOther.Text = _objRestoreAlterLoc.RelocateFileOpt.OtherfiletoDir;
                        break;
                    case SqlRelocateType.Individual:
                        // Individual mode turns the grid controls and the individual radio back
                        // on, undoing the disabling done for VSSOnly in Load.
                        gray_individualRestore(false, true);
                        radioButtonRelocateIndi.Checked = true;
                        break;
                }

            }
        }

        /// <summary>
        /// A local machine is read through the parameterless manager with no refresh; a remote one
        /// is built with the computer and refreshed asynchronously before its instances are read.
        /// Each instance adds its FullInstanceName.
        /// </summary>
        private async System.Threading.Tasks.Task<List<string>> getInstanceList()
        {
            List<string> listServerInstanceName = new List<string>();

            SqlServerManager sqlManager = null;

            if (_computer.IsLocalComputer)
            {
                sqlManager = new SqlServerManager();
            }
            else
            {                
                sqlManager = new SqlServerManager(_computer);
                await sqlManager.RefreshAsync();
            }            

            foreach (SqlServerManager.SqlServerInstanceInfo instanceInfo in sqlManager.ServerInstances)
            {
                string tempname = instanceInfo.FullInstanceName;
                listServerInstanceName.Add(tempname);
            }

            return listServerInstanceName;     
                        
        }


        private void radioButtonRtoNew_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonRtoNew.Checked)
            {
                comboBoxInstanceName.Enabled = true;
                textBoxDBName.Enabled = true;
                buttonOK.Enabled = true;
            }
        }

        /// <summary>
        /// Choosing the original location only disables the name fields; their text is kept, and
        /// SaveSettings ignores it while this button is checked.
        /// </summary>
        private void radioButtonRtoOri_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonRtoOri.Checked)
            {
                comboBoxInstanceName.Enabled = false;
                textBoxDBName.Enabled = false;
            }
        }

        /// <summary>
        /// Unchecking the log box here raises its own CheckedChanged, which in turn unchecks the
        /// other box, so leaving relocate-all clears the whole chain.
        /// </summary>
        private void radioButtonRelocateAll_CheckedChanged(object sender, EventArgs e)
        {
            textBoxRelocateAll.Enabled = radioButtonRelocateAll.Checked;
            buttonRelocateAll.Enabled = radioButtonRelocateAll.Checked;
            checkBoxRelcateLog.Enabled = radioButtonRelocateAll.Checked;
            checkBoxRelcateLog.Checked = false;
            buttonOK.Enabled = true;
        }

        private void checkBoxRelcateLog_CheckedChanged(object sender, EventArgs e)
        {
            textBoxRelocateLog.Enabled = checkBoxRelcateLog.Checked;
            buttonRelocateLog.Enabled = checkBoxRelcateLog.Checked;
            checkBoxRelocateOther.Enabled = checkBoxRelcateLog.Checked;
            checkBoxRelocateOther.Checked = false;
        }

        /// <summary>
        /// Disabling the log checkbox also disables its row and the other checkbox, whose
        /// EnabledChanged then disables the other row.
        /// </summary>
        private void checkBoxRelcateLog_EnabledChanged(object sender, EventArgs e)
        {
            if (!(checkBoxRelcateLog.Enabled))
            {
                textBoxRelocateLog.Enabled = false;
                buttonRelocateLog.Enabled = false;
                checkBoxRelocateOther.Enabled = false;
            }
        }

        private void checkBoxRelocateOther_CheckedChanged(object sender, EventArgs e)
        {
            textBoxRelocateOther.Enabled = checkBoxRelocateOther.Checked;
            buttonRelocateOther.Enabled = checkBoxRelocateOther.Checked;
        }

        private void checkBoxRelocateOther_EnabledChanged(object sender, EventArgs e)
        {
            if (!(checkBoxRelocateOther.Enabled))
            {
                textBoxRelocateOther.Enabled = false;
                buttonRelocateOther.Enabled = false;
            }
        }

        /// <summary>
        /// Panel1 is collapsed only in the mixed layout, so the legacy grid and its VSS checkbox
        /// are the controls that follow this radio button. The grid is enabled only when the radio
        /// is both checked and enabled, so the VSSOnly case stays disabled.
        /// </summary>
        private void radioButtonRelocateIndi_CheckedChanged(object sender, EventArgs e)
        {
            if (FilelocsplitContainer.Panel1Collapsed)
            {
                dataGridViewfilesLegacy.Enabled = radioButtonRelocateIndi.Checked & radioButtonRelocateIndi.Enabled;
                checkBoxVSSRelocateAll.Enabled = radioButtonRelocateIndi.Checked & radioButtonRelocateIndi.Enabled;
                checkBoxVSSRelocateAll.Checked = false;
                buttonChangeLegacyPath.Enabled = dataGridViewfilesLegacy.Enabled;
            }
            else
            {
                dataGridViewfiles.Enabled = radioButtonRelocateIndi.Checked & radioButtonRelocateIndi.Enabled;
                buttonChangePath.Enabled = dataGridViewfiles.Enabled;
            }
            buttonOK.Enabled = true;
        }
        private void checkBoxVSSRelcateLog_CheckedChanged(object sender, EventArgs e)
        {
            textBoxVSSRelocateLog.Enabled = checkBoxVSSRelcateLog.Checked;
            buttonVSSRelocateLog.Enabled = checkBoxVSSRelcateLog.Checked;
            checkBoxVSSRelocateOther.Enabled = checkBoxVSSRelcateLog.Checked;
            checkBoxVSSRelocateOther.Checked = false;
        }
        private void checkBoxVSSRelocateOther_CheckedChanged(object sender, EventArgs e)
        {
            textBoxVSSRelocateOther.Enabled = checkBoxVSSRelocateOther.Checked;
            buttonVSSRelocateOther.Enabled = checkBoxVSSRelocateOther.Checked;
        }
        private void checkBoxVSSRelocateAll_EnabledChanged(object sender, EventArgs e)
        {
            if (!(checkBoxVSSRelocateAll.Enabled))
            {
                textBoxVSSRelocateAll.Enabled = false;
                buttonVSSRelocateAll.Enabled = false;
                checkBoxVSSRelcateLog.Enabled = false;
            }
        }
        private void checkBoxVSSRelcateLog_EnabledChanged(object sender, EventArgs e)
        {
            if (!(checkBoxVSSRelcateLog.Enabled))
            {
                textBoxVSSRelocateLog.Enabled = false;
                buttonVSSRelocateLog.Enabled = false;
                checkBoxVSSRelocateOther.Enabled = false;
            }
        }
        private void checkBoxVSSRelocateOther_EnabledChanged(object sender, EventArgs e)
        {
            if (!(checkBoxVSSRelocateOther.Enabled))
            {
                textBoxVSSRelocateOther.Enabled = false;
                buttonVSSRelocateOther.Enabled = false;
            }
        }

        private void buttonRelocateAll_Click(object sender, EventArgs e)
        {
            SelectPath(textBoxRelocateAll);
        }
        private void buttonRelocateLog_Click(object sender, EventArgs e)
        {
            SelectPath(textBoxRelocateLog);
        }
        private void buttonRelocateOther_Click(object sender, EventArgs e)
        {
            SelectPath(textBoxRelocateOther);
        }
        private void buttonVSSRelocateAll_Click(object sender, EventArgs e)
        {
            SelectPath(textBoxVSSRelocateAll);
        }
        private void buttonVSSRelocateLog_Click(object sender, EventArgs e)
        {
            SelectPath(textBoxVSSRelocateLog);
        }
        private void buttonVSSRelocateOther_Click(object sender, EventArgs e)
        {
            SelectPath(textBoxVSSRelocateOther);
        }

        #region BrowserPath
        /// <summary>
        /// Seeds the browser with the box's current text, if any, and writes the path back only on
        /// OK. A local computer gets the standard folder dialog; otherwise FormPSFolderBrowser is
        /// used, and it is aimed at the computer's name and credential only when _computer is not
        /// null.
        /// </summary>
        private void SelectPath(TextBox textboxPath)
        {
            if (_computer != null && _computer.IsLocalComputer)
            {
                FolderBrowserDialog folder = new FolderBrowserDialog();
                folder.RootFolder = Environment.SpecialFolder.Desktop;
                folder.ShowNewFolderButton = true;
                if (textboxPath.Text != String.Empty)
                {
                    folder.SelectedPath = textboxPath.Text;
                }

                if (folder.ShowDialog() == DialogResult.OK)
                {
                    textboxPath.Text = folder.SelectedPath;
                }
            }
            else
            {
                FormPSFolderBrowser folderDlg = new FormPSFolderBrowser();
                folderDlg.ShowNewFolderButton = true;

                if (_computer != null)
                {
                    folderDlg.Computer = _computer.Name;
                    folderDlg.Credential = _computer.Credential;
                }

                folderDlg.ShowNewFolderButton = true;
                if (textboxPath.Text != String.Empty)
                {
                    folderDlg.SelectedPath = textboxPath.Text;
                }

                if (folderDlg.ShowDialog() == DialogResult.OK)
                {
                    textboxPath.Text = folderDlg.SelectedPath;
                }
            }
        }
        #endregion //BrowserPath

        private void dataGridViewfilesLegacy_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 2 is the PhysicalName column of the legacy grid; clicking it opens a browser
            // for the path cell one column to the left. RowIndex -1 is the header row, so header
            // clicks are skipped.
            if (e.ColumnIndex == 2 && e.RowIndex >= 0)
            {
                DataGridViewCell cell = dataGridViewfilesLegacy[e.ColumnIndex - 1, e.RowIndex] as DataGridViewCell;
                String strpath = cell.Value as string;

                if (_computer != null && _computer.IsLocalComputer)
                {
                    FolderBrowserDialog folder = new FolderBrowserDialog();
                    folder.SelectedPath = strpath;
                    folder.RootFolder = Environment.SpecialFolder.Desktop;
                    folder.ShowNewFolderButton = true;
                    if (folder.ShowDialog(dataGridViewfilesLegacy) == DialogResult.OK)
                    {
                        // The cell is bound through sqlFileLocBindingSource, so the new folder is
                        // written into the shared file location list that is later submitted.
                        cell.Value = folder.SelectedPath;
                    }
                }
                else
                {
                    FormPSFolderBrowser folderDlg = new FormPSFolderBrowser();
                    folderDlg.ShowNewFolderButton = true;

                    if (_computer != null)
                    {
                        folderDlg.Computer = _computer.Name;
                        folderDlg.Credential = _computer.Credential;
                    }

                    folderDlg.SelectedPath = strpath;
                    folderDlg.ShowNewFolderButton = true;
                    if (folderDlg.ShowDialog(dataGridViewfilesLegacy) == DialogResult.OK)
                    {
                        cell.Value = folderDlg.SelectedPath;
                    }
                }
            }
        }

        private void dataGridViewfiles_CellClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// DialogResult None keeps the dialog open after the error, so the user can correct the
        /// values without losing them.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if(Check_Valid())
            {
                SaveSettings();
                _submitRestore = true;
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageHandler.DisplayError(FmString.PleaseEnterValidValueToContinue, this.Text);
                this.DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, so focus ends on the last
        /// empty field found. The VSS rows are checked whatever radio is selected, because only
        /// their checkboxes decide whether they count.
        /// </summary>
        private bool Check_Valid()
        {
            bool bRet = true;
            if (radioButtonRtoNew.Checked)
            {
                if (comboBoxInstanceName.Text == string.Empty)
                {
                    comboBoxInstanceName.Focus();
                    bRet = false;
                }

                if (textBoxDBName.Text == string.Empty)
                {
                    textBoxDBName.Focus();
                    bRet = false;
                }
            }

            if (radioButtonRelocateAll.Checked)
            {
                if (textBoxRelocateAll.Text == string.Empty)
                {
                    textBoxRelocateAll.Focus();
                    bRet = false;
                }
                if (checkBoxRelcateLog.Checked && textBoxRelocateLog.Text == string.Empty)
                {
                    textBoxRelocateLog.Focus();
                    bRet = false;
                }
                if (checkBoxRelocateOther.Checked && textBoxRelocateOther.Text == string.Empty)
                {
                    textBoxRelocateOther.Focus();
                    bRet = false;
                }
            }
            if (checkBoxVSSRelocateAll.Checked && textBoxVSSRelocateAll.Text == string.Empty)
            {
                textBoxVSSRelocateAll.Focus();
                bRet = false;
            }
            if (checkBoxVSSRelcateLog.Checked && textBoxVSSRelocateLog.Text == string.Empty)
            {
                textBoxVSSRelocateLog.Focus();
                bRet = false;
            }
            if (checkBoxVSSRelocateOther.Checked && textBoxVSSRelocateOther.Text == string.Empty)
            {
                textBoxVSSRelocateOther.Focus();
                bRet = false;
            }

            return bRet;

        }

        /// <summary>
        /// Unlike the other checkbox handlers, this one also needs the checkbox to be enabled, so a
        /// disabled checkbox cannot enable its row.
        /// </summary>
        private void checkBoxVSSRelocateAll_CheckedChanged(object sender, EventArgs e)
        {
            textBoxVSSRelocateAll.Enabled = checkBoxVSSRelocateAll.Enabled & checkBoxVSSRelocateAll.Checked;
            buttonVSSRelocateAll.Enabled = checkBoxVSSRelocateAll.Enabled & checkBoxVSSRelocateAll.Checked;
            checkBoxVSSRelcateLog.Enabled = checkBoxVSSRelocateAll.Enabled & checkBoxVSSRelocateAll.Checked;
            checkBoxVSSRelcateLog.Checked = false;
        }

        /// <summary>
        /// Later checkboxes overwrite RelocateType: with relocate-all plus log plus other checked,
        /// BackupHomeDir becomes AllLogfiletoOneDir and then AllfiletoSeLocation, while all three
        /// directories are stored.
        /// </summary>
        private void SaveSettings()
        {
            SqlRestoretoOpt restoretoOpt = _objRestoreAlterLoc.RestoretoOpt;
            if (radioButtonRtoNew.Checked)
            {
                restoretoOpt.IsRestoretoNewLoc = true;
                restoretoOpt.NewDBName = textBoxDBName.Text;
                restoretoOpt.NewInstName = comboBoxInstanceName.Text;
            }
            else
            {
                restoretoOpt.IsRestoretoNewLoc = false;
            }

            SqlRelocateFileOpt opt = _objRestoreAlterLoc.RelocateFileOpt;

            // The three relocation radio buttons share panel2, so exactly one is checked, and the
            // final else branch covers the individual button.
            if (radioButtonRestorOri.Checked)
            {
                opt.IsRelocateFileLoc = false;

            }
            else if (radioButtonRelocateAll.Checked)
            {
                opt.IsRelocateFileLoc = true;
                opt.RelocateType = SqlRelocateType.BackupHomeDir;
                opt.AllfiletoDir = textBoxRelocateAll.Text;
                if (checkBoxRelcateLog.Checked)
                {
                    opt.RelocateType = SqlRelocateType.AllLogfiletoOneDir;
                    opt.LogfiletoDir = textBoxRelocateLog.Text;
                }
                if (checkBoxRelocateOther.Checked)
                {
                    opt.RelocateType = SqlRelocateType.AllfiletoSeLocation;
                    opt.OtherfiletoDir = textBoxRelocateOther.Text;
                }
            }
            else
            {
                opt.IsRelocateFileLoc = true;
                // A collapsed Panel1 means the mixed layout, where per-file relocation starts as
                // LegacyOnlyHome and the VSS checkboxes raise it to the one-directory or
                // separate-location types; otherwise only the grid paths apply and the type is
                // Individual.
                if (FilelocsplitContainer.Panel1Collapsed)
                {
                    opt.RelocateType = SqlRelocateType.LegacyOnlyHome;
                    if (checkBoxVSSRelocateAll.Checked)
                    {
                        opt.RelocateType = SqlRelocateType.VSSLegacyAllfiletoOneDir;
                        opt.AllfiletoDir = textBoxVSSRelocateAll.Text;
                    }

                    if (checkBoxVSSRelcateLog.Checked)
                    {
                        opt.RelocateType = SqlRelocateType.VSSLegacyLogfiletoOneDir;
                        opt.LogfiletoDir = textBoxVSSRelocateLog.Text;
                    }

                    if (checkBoxVSSRelocateOther.Checked)
                    {
                        opt.RelocateType = SqlRelocateType.VSSLegacyAllfiletoSeLocation;
                        opt.OtherfiletoDir = textBoxVSSRelocateOther.Text;
                    }
                }
                else
                {
                    opt.RelocateType = SqlRelocateType.Individual;
                }
            }

            this.DialogResult = DialogResult.OK;

        }

        /// <summary>
        /// Hooked to the point-in-time button; the option is replaced only when that dialog returns
        /// OK, so cancelling keeps the earlier choice.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            SqlRestorePIT dlg = new SqlRestorePIT(_SqlRestorePITOption);
            dlg.StartPosition = FormStartPosition.CenterParent;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                this._SqlRestorePITOption = dlg.getRestorePITOption();
            }
        }

        /// <summary>
        /// Redraws every displayed row, counting partly shown ones, from the first scrolled-to row,
        /// so the cells are painted again at the new column width.
        /// </summary>
        private void dataGridViewfilesLegacy_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            for (int i = 0; i < dataGridViewfilesLegacy.DisplayedRowCount(true); i++)
            {
                dataGridViewfilesLegacy.InvalidateRow(i + dataGridViewfilesLegacy.FirstDisplayedScrollingRowIndex);
            }            
        }

        #region GetFileInfo
        /// <summary>
        /// Packs the context and node id into SqlData and submits a WorkloadTask whose three
        /// callbacks do the query, refresh the grids and report the outcome. A null context is
        /// traced and nothing is submitted.
        /// </summary>
        private void PopulateFileInfo(ISqlContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (context == null)
                {
                    Tm.TraceError(Tm.TraceFm, -1, "context is null");
                    return;
                }
                SqlData data = new SqlData();
                data.Context = context;
                data.NodeInstanceId = _nodeInstanceId;
                data.ArgsList = new List<string>(); //add to make Arglist not null to modify TSM default setting                

                // populate data on a separate thread
                WorkloadTask task = new WorkloadTask
                {
                    Name = "GetSqlBackup",
                    MyData = data,
                    Description = FmString.GetFsBackupDescription,
                    BackgroundWork = PopulateFileInfoBackgroundWork,
                    UpdateUI = PopulateFileInfoUpdateUI,
                    BackgroundWorkComplete = PopulateFileInfoBackgroundWorkComplete
                };

                WorkloadTaskManager.SubmitTask(task);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// PopulateFileInfoBackgroundWork
        /// </summary>
        public WorkloadTask
            PopulateFileInfoBackgroundWork(
            WorkloadTask task
            )
        {
            // Asks the capability manager for every restore item that matches the context and
            // hands the first requested item to SetFileInfo, which sets _fileInfoAvailable. Any
            // exception is traced, so the task is still returned and the flag keeps its last
            // value.
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SqlData data = task.MyData as SqlData;
                ISqlContext context = data.Context;

                ICapabilityManagerSql manager = CapabilityManagerSqlFactory.Create(null);
                manager.TraceMMC = TraceCallback; //send traces to the log

                // add support for our PInvoke logging
                context.commonStatusDelegate = new CommonTaskStatus(task.CallbackFromUnmanaged);

                // Check to see if the app callback for tsm pwd has been set.
                // If not assign to default method.
                if (context.TsmPwdCallbackFunc == null)
                {
                    // ignore tsm password.
                    context.TsmPwdCallbackFunc = new TSMLoginInfoCheck(task.CallbackTSMPwdCheck);
                }

                List<ISqlRestoreItem> outItems = null;
                if (manager != null)
                {
                    outItems = manager.GetSqlRestoreItems(context);                    
                    // More or fewer than one requested restore item is only traced; the code goes
                    // on with the first item either way.
                    if (context.RestoreItems.Count != 1)
                    {
                        string msg = string.Format("the count of Restore item is {0}, but it should be 1", context.RestoreItems.Count);
                        Tm.TraceError(Tm.TraceFm, -1, msg);
                    }
                    _fileInfoAvailable = SetFileInfo(outItems, context.RestoreItems[0]);                    
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return task;
        }

        /// <summary>
        /// PopulateFileInfoBackgroundWorkWorkComplete
        /// </summary>
        public WorkloadTask
            PopulateFileInfoBackgroundWorkComplete(
            WorkloadTask task
            )
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Turns the context status into the task's result and messages before the
                // file-info warning is shown.
                UpdateTaskStatusFields(task);
                if (!_fileInfoAvailable)
                {
                    task.DisplayMessage(FmString.SqlDbFileInfoNotAvailable,
                        FmString.RestoreToAlternativeLoc, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);


            return task;
        }

        /// <summary>
        /// PopulateFileInfoUpdateUI
        /// </summary>        
        public void PopulateFileInfoUpdateUI(
            WorkloadTask task
            )
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Rebinds to the list that SetFileInfo cloned, so the grids show the query result;
                // the relocation panel is disabled when no files were found.
                sqlFileLocBindingSource.DataSource = _objRestoreAlterLoc.RelocateFileOpt.FilesLoclst;
                labelProgressHeader.Text = FmString.Ready;
                progressBar1.Hide();
                if (!_fileInfoAvailable)
                {
                    panel2.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Return code 0 gives Succeeded, 415 gives Canceled and any other gives Failed. Messages
        /// are joined with comma and space, trimmed, and line breaks are replaced by spaces:
        /// ["a\nb", "c"] becomes "a b, c". With no usable message, 415 gives the stopped text and
        /// every other code an empty string.
        /// </summary>
        private static void UpdateTaskStatusFields(WorkloadTask task)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                SqlData data = task.MyData as SqlData;
                ISqlContext context = data.Context;
                if (context != null && context.Status != null)
                {
                    ISqlStatus status = context.Status;
                    //
                    // Set task.Result
                    //
                    switch (status.RC)
                    {
                        case 0:
                            task.Result = FmString.Succeeded;
                            break;
                        case 415:
                            task.Result = FmString.Canceled;
                            break;
                        default:
                            task.Result = FmString.Failed;
                            break;
                    }
                    //
                    // Set task.Messages
                    //
                    if (status.Messages == null || status.Messages.Count == 0 || (1 == status.Messages.Count && string.IsNullOrEmpty(status.Messages[0])))
                    {
                        task.Messages = 415 == status.RC ? FmString.TheTaskWasStopped : string.Empty;
                    }
                    else
                    {
                        task.Messages = string.Join(", ", status.Messages.ToArray()).Trim().Replace("\n", " ");
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private bool SetFileInfo(List<ISqlRestoreItem> outItems, ISqlRestoreItem oriItem)
        {            
            Tm.TraceEnter(Tm.TraceFm);
            bool bRet = false;
            try
            {                
                // Invalid input is traced but not returned early; a null list then throws in the
                // loop, which the catch traces, and the result stays false.
                if (oriItem == null || outItems == null || outItems.Count <= 0)
                {
                    string msg = string.Format("input parameter is invalid, oriItem is {0}, outItems is {1}", oriItem, outItems);
                    Tm.TraceError(Tm.TraceFm, -1, msg);                    
                }

                foreach (ISqlRestoreItem outItem in outItems)
                {
                    // The first item matching on ObjectId without regard to case, backup method,
                    // backup type and name wins; its group and file details are copied onto the
                    // requested item and the loop stops.
                    if (string.Compare(oriItem.ObjectId, outItem.ObjectId, true) == 0 &&  //not case sensitive comparison                        
                        oriItem.BackupMethod == outItem.BackupMethod &&
                        oriItem.BackupType == outItem.BackupType &&
                        oriItem.Name == outItem.Name)
                    {
                        //file information will be used for display and final submit to restore. 
                        //So make sure the ordering is same.
                        oriItem.BackupGroupInfo = outItem.BackupGroupInfo; 
                        oriItem.BackupFileLoc = outItem.BackupFileLoc;                        
                        //fileLoc uses reference, so clone it
                        _objRestoreAlterLoc.RelocateFileOpt.CloneFileLocLst(outItem.BackupFileLoc);
                        // A match whose file list is empty still counts as not available, so the
                        // user is warned.
                        if (outItem.BackupFileLoc.Count > 0)
                        {
                            bRet = true;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);

            return bRet;
        }


        /// <summary>
        /// Sends manager trace messages to the form's trace log; a message that is not a string is
        /// passed on as null.
        /// </summary>
        public void TraceCallback (object message)        
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        #endregion // PopulateFileInfo

        /// <summary>
        /// Seeds the browser from the first selected row's physical path and writes the chosen
        /// folder into every selected row. With no row selected, no dialog is shown.
        /// </summary>
        private void buttonChangePath_Click(object sender, EventArgs e)
        {
            if (_computer.IsLocalComputer)
            {
                FolderBrowserDialog folder = new FolderBrowserDialog();
                folder.RootFolder = Environment.SpecialFolder.Desktop;
                folder.ShowNewFolderButton = true;
                if (dataGridViewfiles.SelectedRows.Count > 0)
                {
                    DataGridViewCell cell = dataGridViewfiles.SelectedRows[0].Cells[physicalPathDataGridViewTextBoxColumn1.Index];
                    string strpath = cell.Value as string;
                    if (strpath != string.Empty)
                    {
                        folder.SelectedPath = strpath;
                    }

                    if (folder.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewRow row in dataGridViewfiles.SelectedRows)
                        {
                            row.Cells[physicalPathDataGridViewTextBoxColumn1.Index].Value = folder.SelectedPath;
                        }
                    }
                }
            }
            else
            {
                FormPSFolderBrowser folderDlg = new FormPSFolderBrowser();
                folderDlg.ShowNewFolderButton = true;

                if (_computer != null)
                {
                    folderDlg.Computer = _computer.Name;
                    folderDlg.Credential = _computer.Credential;
                }

                folderDlg.ShowNewFolderButton = true;
                if (dataGridViewfiles.SelectedRows.Count > 0)
                {
                    DataGridViewCell cell = dataGridViewfiles.SelectedRows[0].Cells[physicalPathDataGridViewTextBoxColumn1.Index];
                    string strpath = cell.Value as string;
                    if (strpath != string.Empty)
                    {
                        folderDlg.SelectedPath = strpath;
                    }

                    if (folderDlg.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewRow row in dataGridViewfiles.SelectedRows)
                        {
                            row.Cells[physicalPathDataGridViewTextBoxColumn1.Index].Value = folderDlg.SelectedPath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as buttonChangePath_Click but on the legacy grid and its physical path column,
        /// used in the mixed layout where Panel1 is collapsed.
        /// </summary>
        private void buttonChangeLegacyPath_Click(object sender, EventArgs e)
        {
            if (this._computer.IsLocalComputer)
            {
                FolderBrowserDialog folder = new FolderBrowserDialog();
                folder.RootFolder = Environment.SpecialFolder.Desktop;
                folder.ShowNewFolderButton = true;
                if (dataGridViewfilesLegacy.SelectedRows.Count > 0)
                {
                    DataGridViewCell cell = dataGridViewfilesLegacy.SelectedRows[0].Cells[physicalPathDataGridViewTextBoxColumn.Index];
                    string strpath = cell.Value as string;
                    if (strpath != string.Empty)
                    {
                        folder.SelectedPath = strpath;
                    }

                    if (folder.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewRow row in dataGridViewfilesLegacy.SelectedRows)
                        {
                            row.Cells[physicalPathDataGridViewTextBoxColumn.Index].Value = folder.SelectedPath;
                        }
                    }
                }
            }
            else
            {
                FormPSFolderBrowser folderDlg = new FormPSFolderBrowser();
                folderDlg.ShowNewFolderButton = true;

                if (this._computer != null)
                {
                    folderDlg.Computer = this._computer.Name;
                    folderDlg.Credential = this._computer.Credential;
                }

                folderDlg.ShowNewFolderButton = true;
                if (dataGridViewfilesLegacy.SelectedRows.Count > 0)
                {
                    DataGridViewCell cell = dataGridViewfilesLegacy.SelectedRows[0].Cells[physicalPathDataGridViewTextBoxColumn.Index];
                    string strpath = cell.Value as string;
                    if (strpath != string.Empty)
                    {
                        folderDlg.SelectedPath = strpath;
                    }

                    if (folderDlg.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewRow row in dataGridViewfilesLegacy.SelectedRows)
                        {
                            row.Cells[physicalPathDataGridViewTextBoxColumn.Index].Value = folderDlg.SelectedPath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restore type given by the caller; VSSOnly is the first value and so the default for a
        /// field that is never set.
        /// </summary>
        public enum Settingtype
        {
            VSSOnly,
            LegacyOnly,
            VSSLegacy
        }
    }
}
