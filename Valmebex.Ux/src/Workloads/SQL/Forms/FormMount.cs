/*
 * Shows a dialog that asks for a folder to use as a mount point and checks it before the dialog
 * closes with OK. Clicking OK clears the _cancelling flag, and FormClosing then runs ValidateData,
 * which stops the close if the check fails. A Cancel click or a close reported as UserClosing
 * skips the check. ValidateData turns down an empty folder or one listed in MountPointsInUse, then
 * offers to create a missing folder and requires the folder's drive to be NTFS. When Computer is
 * null this uses System.IO on the local machine; otherwise it calls DpCommonRemote with
 * Credential. MountAsItem is set only on success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management.Automation;
using System.Windows.Forms;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Dp.Client;

using Valmebex.Ux.Common;
using Valmebex.Ux.Workloads.Common.Forms;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class FormMount : Form
    {
        #region Fields (2)

        /// <summary>
        /// When true, FormClosing lets the dialog close without validation. The Cancel button and a
        /// UserClosing close set it, and the OK button clears it.
        /// </summary>
        private bool _cancelling = false;

        /// <summary>
        /// Runs the remote path test, folder creation and drive query used by ValidateData when
        /// Computer is not null.
        /// </summary>
        private DpCommonRemote _dpCommpnRemote = new DpCommonRemote();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Result of the dialog: the text box value, set only when ValidateData succeeds.
        /// </summary>
        public string MountAsItem { get; set; }
        /// <summary>
        /// The check compares the lower-cased folder text with List.Contains, which is
        /// case-sensitive, so entries must already be lower-case to match.
        /// </summary>
        public List<string> MountPointsInUse { get; set; }
        /// <summary>
        /// A null value makes ValidateData check the folder locally. The browse button also treats
        /// an empty string as local.
        /// </summary>
        public string Computer { get; set; }
        /// <summary>
        /// Passed to every remote call and to the remote folder browser, and used only when
        /// Computer is set.
        /// </summary>
        public PSCredential Credential { get; set; }

        #endregion Properties

        #region Constructors (1)

        public FormMount()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because it moves and resizes the controls
            // created there.
            NlsAdjustments();

            //set to local machine
            Computer = null;
            Credential = null;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// In non-English locales the form, the text box and the Browse button gain 100 pixels of
        /// width or offset. Example: if Cancel is at X=300 and OK is 75 wide, Cancel moves to 400
        /// and OK to 400-6-75=319. Both buttons are anchored top-right so they follow the right
        /// edge.
        /// </summary>
        private void NlsAdjustments()
        {
            if (!I18N.EnglishLocale())
            {
                int deltax = 100;
                int deltaButton = 6;

                this.Size = new Size(this.Size.Width + deltax, this.Size.Height);
                this.buttonBrowse.Location = new Point(this.buttonBrowse.Location.X + deltax, this.buttonBrowse.Location.Y);
                this.textBoxFolder.Size = new Size(this.textBoxFolder.Size.Width + deltax, this.textBoxFolder.Size.Height);

                this.buttonCancel.Location = new Point(this.buttonCancel.Location.X + deltax, this.buttonCancel.Location.Y);
                this.buttonCancel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);

                // Uses Cancel's position after it has moved, so this line must come after the
                // Cancel move.
                this.buttonOK.Location = new Point(this.buttonCancel.Location.X - deltaButton - this.buttonOK.Size.Width, this.buttonOK.Location.Y);
                this.buttonOK.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            }
        }

        private void FormMount_Load(object sender, EventArgs e)
        {
            HandleControls();
        }

        private void FormMount_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (CloseReason.UserClosing == e.CloseReason)
            {
                _cancelling = true;
            }

            if (!_cancelling)
            {
                // A failed check sets e.Cancel, which keeps the dialog open so the user can
                // correct the folder.
                bool res = ValidateData();

                if (!res)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Runs on Load and enables the folder input and the Browse button.
        /// </summary>
        private void HandleControls()
        {
            this.textBoxFolder.Enabled = true;
            this.buttonBrowse.Enabled = true;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Cleared here so that FormClosing, which follows the OK result, runs the validation.
            _cancelling = false;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _cancelling = true;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // Uses the standard local folder dialog when no computer is given. Otherwise it uses
            // the designer's remote browser with Computer and Credential. Either dialog starts at
            // the current text and changes the text only when the user confirms.
            if (String.IsNullOrEmpty(Computer))
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.ShowNewFolderButton = true;
                folderBrowserDialog.SelectedPath = this.textBoxFolder.Text;

                if (DialogResult.OK == folderBrowserDialog.ShowDialog())
                {
                    this.textBoxFolder.Text = folderBrowserDialog.SelectedPath;
                }
            }
            else
            {
                folderBrowserDialog1.ShowNewFolderButton = true;
                folderBrowserDialog1.SelectedPath = this.textBoxFolder.Text;
                folderBrowserDialog1.Computer = Computer;
                folderBrowserDialog1.Credential = Credential;

                if (DialogResult.OK == folderBrowserDialog1.ShowDialog())
                {
                    this.textBoxFolder.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Returns true only when the folder exists, or was created, on an NTFS drive. Each failure
        /// shows one error and focuses the text box. Any exception is traced, reported with the
        /// generic message, and returns false.
        /// </summary>
        private bool ValidateData()
        {
            bool result = false;

            string msg = String.Empty;

            try
            {
                String folder = this.textBoxFolder.Text;

                // Null or empty text fails at once, without touching the file system.
                if (String.IsNullOrEmpty(folder))
                {
                    msg = FmString.AnEmptyNtfsFolderIsRequired;
                    MessageHandler.DisplayError(msg, null);
                    this.textBoxFolder.Focus();
                }
                else if (MountPointsInUse != null && MountPointsInUse.Contains(folder.ToLowerInvariant()))
                {
                    //Mount Point already used
                    msg = String.Format(FmString.MountPointInUse, folder);
                    MessageHandler.DisplayError(msg, null);
                    this.textBoxFolder.Focus();
                }
                else
                {
                    // The remote branch is chosen by Computer != null, so an empty Computer string
                    // still goes down the remote path.
                    Boolean checkFolderExists = false;
                    List<String> psParams = null;
                    Capability.Contracts.Common.IStatus retObj;

                    //Check from remote if given folder is valid
                    if (Computer != null)
                    {
                        checkFolderExists = false;
                        psParams = new List<String>();
                        psParams.Add(folder);

                        // TestPathCmdlet fills checkFolderExists, while the returned status is
                        // only traced.
                        retObj = _dpCommpnRemote.TestPathCmdlet(out checkFolderExists, ref psParams, Computer, Credential);
                        
                        Tm.TraceInformation(Tm.TraceFm, "Checking if Folder '{0}' exists on computer '{1}'. Exists:{2} RC:{3} Message:{4}", folder, Computer, checkFolderExists, retObj.RC, retObj.Messages.ToArray());

                        if (!checkFolderExists)
                        {
                            // The format string receives the folder and a line break as its two
                            // arguments.
                            DialogResult dialogResultYesNo = MessageHandler.DisplayQuestionYesNo(String.Format(FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine), null);

                            if (DialogResult.Yes == dialogResultYesNo)
                            {
                                psParams = new List<String>();
                                psParams.Add(folder);

                                // The second parameter asks for a directory rather than a file.
                                psParams.Add("-type directory");
                                retObj = _dpCommpnRemote.NewItemCmdlet(ref psParams, Computer, Credential);

                                Tm.TraceInformation(Tm.TraceFm, "Creating new Folder '{0}' on computer '{1}'. RC:{2} Message:{3}", folder, Computer, retObj.RC, retObj.Messages.ToArray());

                                // A return code of 0 counts as created. Any other code sets msg,
                                // which also blocks the "does not exist" error further down, so
                                // only one error is shown.
                                if (retObj.RC == 0)
                                {
                                    checkFolderExists = true;
                                }
                                else
                                {
                                    msg = FmString.AnEmptyNtfsFolderIsRequired;
                                }

                                if (!String.IsNullOrEmpty(msg))
                                {
                                    MessageHandler.DisplayError(msg, null);
                                    this.textBoxFolder.Focus();
                                }
                            }
                        }

                        // If the user declined to create the folder, msg is still empty and the
                        // TheFolderDoesNotExist branch below reports it.
                        if (checkFolderExists)
                        {
                            List<DpDriveInfo> driveList;
                            retObj = _dpCommpnRemote.GetDriveInfo(out driveList, Computer, Credential);

                            Tm.TraceInformation(Tm.TraceFm, "Getting Drive Info on computer '{0}'. RC:{1} Message:{2}", Computer, retObj.RC, retObj.Messages.ToArray());

                            // The root is worked out on the local machine from the text, for
                            // example "D:\Data\Mnt" gives "D:\". It is then matched against the
                            // remote drive roots.
                            String folderRootOfMount = Path.GetPathRoot(Path.GetFullPath(folder));

                            // Only a drive whose root equals the folder's root, ignoring case, is
                            // checked. If none matches, result stays false and no error is shown.
                            foreach (DpDriveInfo d in driveList)
                            {
                                Tm.TraceInformation(Tm.TraceFm, "Mount Folder Root:{0}' Drive Root:{1}", folderRootOfMount, d.RootDirectory);

                                if (folderRootOfMount.Equals(d.RootDirectory, StringComparison.OrdinalIgnoreCase))
                                {
                                    // The format name is compared case-sensitively with "NTFS".
                                    if (d.DriveFormat.Equals("NTFS"))
                                    {
                                        Tm.TraceInformation(Tm.TraceFm, "Mount Folder Drive Format is NTFS");

                                        MountAsItem = this.textBoxFolder.Text;
                                        result = true;
                                    }
                                    else
                                    {
                                        Tm.TraceInformation(Tm.TraceFm, "Mount Folder Drive Format is NOT NTFS");

                                        msg = FmString.TheEmptyFolderMustResideOnNTFS;

                                        if (!String.IsNullOrEmpty(msg))
                                        {
                                            MessageHandler.DisplayError(msg, null);
                                            this.textBoxFolder.Focus();
                                        }
                                    }
                                }
                            }
                        }
                        else if (String.IsNullOrEmpty(msg))
                        {
                            msg = String.Format(FmString.TheFolderDoesNotExist, folder);
                            MessageHandler.DisplayError(msg, null);
                            this.textBoxFolder.Focus();
                        }
                    }
                    else
                    {
                        // Local branch: the folder is checked directly on this machine.
                        System.IO.DirectoryInfo di = new DirectoryInfo(folder);

                        // A missing folder leads to an offer to create it, and Create also makes
                        // any missing parent folders.
                        if (di == null || !di.Exists)
                        {
                            DialogResult dialogResultYesNo = MessageHandler.DisplayQuestionYesNo(String.Format(FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine), null);

                            if (DialogResult.Yes == dialogResultYesNo)
                            {
                                di.Create();
                            }

                            // Refresh is needed because DirectoryInfo caches Exists. Without it
                            // the check below would still see the folder as missing after Create.
                            di.Refresh();
                        }

                        // Reached with a missing folder when the user answers No, so that case
                        // gets the "does not exist" error.
                        if (di == null || !di.Exists)
                        {
                            msg = String.Format(FmString.TheFolderDoesNotExist, folder);
                            MessageHandler.DisplayError(msg, null);
                            this.textBoxFolder.Focus();
                        }
                        else
                        {
                            // DriveInfo takes its drive from the folder path, for example
                            // "C:\Mounts\Db1" gives drive C.
                            System.IO.DriveInfo d = new System.IO.DriveInfo(folder);

                            if (!d.DriveFormat.Equals("NTFS"))
                            {
                                msg = FmString.TheEmptyFolderMustResideOnNTFS;

                                if (!String.IsNullOrEmpty(msg))
                                {
                                    MessageHandler.DisplayError(msg, null);
                                    this.textBoxFolder.Focus();
                                }
                            }
                            else
                            {
                                MountAsItem = this.textBoxFolder.Text;
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Every failure in the checks ends here, including drive queries and folder
                // creation, and shows the same generic message as an empty folder.
                Tm.TraceException(Tm.TraceFm, exception);
                msg = FmString.AnEmptyNtfsFolderIsRequired;

                if (!String.IsNullOrEmpty(msg))
                {
                    MessageHandler.DisplayError(msg, null);
                    this.textBoxFolder.Focus();
                }
            }

            return result;
        }
        #endregion Methods
    }
}
