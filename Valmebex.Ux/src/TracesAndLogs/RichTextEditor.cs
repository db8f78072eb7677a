/*
 * A user control that shows a text file in a rich text box and lets the user edit, save, mail or
 * copy it, reading either a local file directly or a file on another computer through _dcr.
 * LoadFile reads local files, keeping only the tail when a file is large, and falls back to
 * LoadLockedFile, which reads a temporary copy and leaves the document read-only. LoadFileAsync
 * and the remote save paths pass IComputer's name and credential to _dcr, so a computer is
 * expected to be assigned before they run. The flags _dirty, _readOnlyFile and _saveAsOnlyMode are
 * the shared state that HandleControls turns into toolbar enablement, and the context menu is
 * rebuilt from the same state each time it opens. Assigning IComputer sets _isLocalNode, which
 * decides whether saves write to disk or go through _dcr.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using Valmebex.Forms;
using Valmebex.Resources.Messages;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Dp.Client;
using System.Drawing;
using System.Text;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.TracesAndLogs
{
    public partial class RichTextEditor : UserControl
    {
        /// <summary>
        /// Created in the constructor and shown by the Font context-menu item; the chosen font
        /// replaces the box font only when the dialog is not cancelled.
        /// </summary>
        private FontDialog _fontDialog1;
        /// <summary>
        /// Set only after a successful LoadFile or LoadFileAsync; when set, the mail handler
        /// prefixes the message with this name.
        /// </summary>
        private String _fileName;
        /// <summary>
        /// True after a file was read through the locked-file copy; HandleControls then makes the
        /// box read-only, disables editing buttons and adds a read-only suffix to the file label.
        /// </summary>
        private bool _readOnlyFile;
        /// <summary>
        /// Set by every TextChanged, including the ones raised when a loader assigns Text, so
        /// loaders clear it again after assigning.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// Changed only through SetSaveAsOnlyMode; while true, Save always opens the save-as dialog
        /// and New is disabled.
        /// </summary>
        private bool _saveAsOnlyMode;
        private IComputer _icomputer;

        

        /// <summary>
        /// Remote file helper; its Errors collection is read right after each remote load or save
        /// to tell success from failure.
        /// </summary>
        private readonly DpCommonRemote _dcr = new DpCommonRemote();

        /// <summary>
        /// Starts true so saves write to local disk until a computer is assigned.
        /// </summary>
        private Boolean _isLocalNode = true;

        private Boolean _enableContextMenuStrip = true;

        /// <summary>
        /// Setting false detaches the menu from the box; setting true afterwards only updates the
        /// flag and leaves the menu detached.
        /// </summary>
        public Boolean EnableContextMenuStrip
        {
            set
            {
                _enableContextMenuStrip = value;
                //if false, detach any context menu
                if ( ! _enableContextMenuStrip)
                {
                    richTextBoxRichTextEditor.ContextMenuStrip = null;
                }
            }
            get { return _enableContextMenuStrip; }
        }
        
        /// <summary>
        /// Load log file(s) from the target computer
        /// </summary>
        public IComputer IComputer
        {
            // Also recomputes _isLocalNode, which the save handlers use to choose between local
            // SaveFile and the remote _dcr path.
            set
            {
                _icomputer = value;
                // A null computer yields false here, so later saves take the remote path.
                _isLocalNode = ( (value != null) && (value.IsLocalComputer));
            }
            get { return _icomputer; }
        }

        /// <summary>
        /// full file path
        /// </summary>
        public String FullPath { get; set; }

        /// <summary>
        /// The maximum number of Mb to view in the file
        /// </summary>
        public uint MaxMbToDisplay { get; set; }

        /// <summary>
        /// The maximum number of lines that we want to read in
        /// </summary>
        public uint MaxCountLinesToRead { get; set; }

        /// <summary>
        /// original display font
        /// </summary>
        public Font DisplayFont
        {
            // Reads and writes the box font directly, so the constructor's fixed-width font is
            // what this returns until it is changed.
            get { return richTextBoxRichTextEditor.Font; }
            set { richTextBoxRichTextEditor.Font = value; }
        }

        /// <summary>
        /// richTextBox text member for file creation. Set to string.Empty for no file content.
        /// </summary>
        public string TextBody
        {
            // RichTextBox keeps line breaks as a single \n, so the getter widens them to \r\n; for
            // example "a\nb" comes back as "a\r\nb".
            get
            {
                return richTextBoxRichTextEditor.Text.Replace("\n", "\r\n");
            }
            set
            {
                // Assigning raises TextChanged, which marks the document dirty.
                richTextBoxRichTextEditor.Text = value;
            }
        }

        /// <summary>
        /// Hide / show open button in tool strip
        /// </summary>
        public bool ShowOpenButton
        {
            get
            {
                // Hidden by the constructor; callers that want to open files must set this to
                // true.
                return openToolStripButton.Visible;
            }
            set
            {
                openToolStripButton.Visible = value;
            }
        }


        /// <summary>
        /// Hide / show save button in tool strip
        /// </summary>
        public bool ShowSaveButton
        {
            get 
            { 
                return saveToolStripButton.Visible; 
            }
            set 
            { 
                saveToolStripButton.Visible = value; 
            }
        }

        /// <summary>
        /// Builds the designer controls first, because every later step touches
        /// richTextBoxRichTextEditor or the toolbar buttons.
        /// </summary>
        public RichTextEditor()
        {
            InitializeComponent();
            _fontDialog1 = new FontDialog();
            
            // Only a starting value; LimitDisplayLength clamps it to 1 through 5 before each local
            // read.
            MaxMbToDisplay = 5;      // maximum 5 MB to display
            // Passed to the remote load as its line limit; local reads are limited by size
            // instead.
            MaxCountLinesToRead = 1000;    // maximum to display

            //this necessary to display the SPACE character correctly.
            int intNewSize = 10;
            // The size goes by ref, so the helper can replace the starting 10 along with choosing
            // the font name.
            var strFontName = I18N.GetFixedWidthFontName(ref intNewSize);
            richTextBoxRichTextEditor.Font = new Font(strFontName, intNewSize);

            richTextBoxRichTextEditor.Clear();
            ShowOpenButton = false;
            ShowSaveButton = true;
            // With no flags set this takes the normal branch; the box is empty, so Save, Cut, Copy
            // and Send Mail start disabled.
            HandleControls();
            
        }

        #region Clear,Display and Save methods

        /// <summary>
        /// Only the text and label are reset; FullPath, _fileName and _dirty keep their values, so
        /// a later HandleControls call writes FullPath back into the label.
        /// </summary>
        public void Clear()
        {
            richTextBoxRichTextEditor.Clear();
            toolStripLabelFilename.Text = string.Empty;
        }

        #region Load File Directly
        /// <summary>
        /// Loads the contents of a file in the corresponding window.
        /// </summary>
        /// <param name="filename">The path of the file</param>
        /// <returns></returns>
        public void LoadFileDirect(String filename)
        {
            // Reads the whole file as plain text with no size limit, no encoding choice and no
            // fallback, and leaves FullPath, _fileName and the read-only flag unchanged.
            richTextBoxRichTextEditor.LoadFile(filename, RichTextBoxStreamType.PlainText);
        }

        #endregion

        #region LoadFile

        /// <summary>
        /// Loads the contents of a file in the corresponding window.
        /// </summary>
        /// <param name="filename">The path of the file</param>
        /// <returns></returns>
        public void LoadFile()
        {
            // Reloads whatever FullPath currently holds.
            LoadFile(FullPath);
        }

        /// <summary>
        /// Loads the contents of a file in the corresponding window.
        /// </summary>
        /// <param name="filename">The path of the file</param>
        /// <returns></returns>
        public void LoadFile(String filename)
        {
            // Flow is a direct read first, then the locked-file copy if that throws, then the
            // state update unless the copy also threw.
            FileInfo _f;
            FileStream _fs;
            var firstTime = false;
            var fileNotFound = false;
            // Cleared before the attempt so a previous locked load does not carry over to this
            // file.
            _readOnlyFile = false;

            try
            {
                _f = new FileInfo(filename);
                // Any failure here or below, such as a missing file or a sharing violation, lands
                // in the catch and triggers the copy fallback.
                _fs = _f.OpenRead();

                // May move the stream near the end of the file; the return value says whether it
                // did.
                var blnLimitDisplayLength = LimitDisplayLength(_f, _fs);

                // When file contains non-English trace messages open the file in UTF-8 encoding
                var fileEncoding = Encoding.Default;
                // Default encoding unless the file is judged a non-English trace, in which case it
                // is read as UTF-8.
                if (FileIsNonEngFcmTrace(filename))
                {
                    fileEncoding = Encoding.UTF8;
                }

                // wrap stream with a reader
                using (var reader = new StreamReader(_fs, fileEncoding))
                {
                    // After a seek the position is usually mid-line, so the partial first line is
                    // dropped; for a 12 MB file with a 5 MB limit, reading starts at byte
                    // 7,340,032 and then skips to the next line.
                    if (blnLimitDisplayLength) // we are not reading from the beginning of the file
                        reader.ReadLine();     // so, discard the contents up to the next newline character

                    // and continuing reading the rest of the content
                    string strText = reader.ReadToEnd();
                    richTextBoxRichTextEditor.Text = strText;
                }
            }
            catch (Exception)
            {
                // Marks that the direct read failed so the locked-file fallback runs below.
                firstTime = true;
            }
            if (firstTime)
            {
                try
                {
                    // LoadLockedFile catches its own read errors and writes them into the box, so
                    // this catch only sees errors thrown outside that handling.
                    LoadLockedFile(filename);
                    // Set after LoadLockedFile returns, so its own HandleControls call has not yet
                    // seen the flag; the call at the end of this method applies the read-only
                    // state.
                    _readOnlyFile = true;
                }
                catch (Exception e)
                {
                    fileNotFound = true;
                    richTextBoxRichTextEditor.Text = string.Format("Error: File {0} could not be read. Reason: {1}\n", filename, e.Message);
                }
            }

            // Runs after a direct read or the fallback; _dirty is cleared here because assigning
            // Text already raised TextChanged and set it.
            if (!fileNotFound)
            {
                _fileName = filename;
                FullPath = filename;
                _dirty = false;
                HandleControls();
            }
        }

        /// <summary>
        /// Determines whether the specified filename is a file of outputting FCM traces in non-English language.
        /// </summary>
        /// <param name="filename">File name to check.</param>
        /// <returns>True if the check is positive.</returns>
        private Boolean FileIsNonEngFcmTrace(String filename)
        {
            // Returns false at once in an English locale, so the directory lookup below only runs
            // otherwise.
            var isNonEngFcmTrace = false;
            if (!I18N.EnglishLocale())
            {
                // When not US-English language it is necessary to read by UTF-8 encoding
                // File extension is .trc in the fcm component's log directory
                var directory = Path.GetDirectoryName(filename);
                // Lowercased so ".TRC" and ".trc" both match; a name with no extension gives an
                // empty string and never matches.
                var extension = Path.GetExtension(filename).ToLowerInvariant();
                var tracesAndLogsCommon = new DpTracesAndLogsCommon();
                // The component is found from the file's folder, not its name, so the same .trc
                // file name matches only when it sits in that component's folder.
                var component = tracesAndLogsCommon.LookupComponentFromFolder(directory);
                if (component == "fcm" && extension == ".trc")
                {
                    isNonEngFcmTrace = true;
                }
            }
            return isNonEngFcmTrace;
        }

        #region LoadFileContentAsync
        /// <summary>
        /// Load file content using the text encoding asynchronously
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="encoding">The text encoding</param>
        /// <returns></returns>
        private async Task<string> LoadFileContentAsync(string filePath, string encoding)
        {
            // Returns null when an exception is thrown; when _dcr reports errors it returns
            // whatever content came back while also writing error text into the box.
            string fileContent = null;
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // The remote read is limited by MaxCountLinesToRead rather than by size.
                fileContent = await _dcr.LoadFileContentAsync(filePath, encoding, MaxCountLinesToRead, IComputer.Name, IComputer.Credential);
                // Success is judged from _dcr.Errors after the call, not from the returned
                // content.
                string errors = ComputerManager.GetErrorMessage(_dcr.Errors);
                if (!string.IsNullOrEmpty(errors))
                {
                    // show errors when fail to load file content
                    Tm.TraceError(Tm.TraceFm, -1, "LoadFileContentAsync failed RC={0}: {1}", -1, errors);
                    // If content still came back, LoadFileAsync overwrites this error text with
                    // that content.
                    richTextBoxRichTextEditor.Text = string.Format("Error: File {0} on computer {1} could not be read. Reason: {2}\n", filePath, IComputer.Name, errors);
                }
                else
                {
                    // trace content
                    Tm.TraceInformation(Tm.TraceFm, "Load content from the file path '{0}' from computer '{1}'.", filePath, IComputer.Name);
                    // Empty or whitespace-only content is traced as "<null>".
                    Tm.TraceInformation(Tm.TraceFm, "Content:\n{0}\nEnd of content", (string.IsNullOrWhiteSpace(fileContent) ? "<null>" : fileContent));
                }
            }
            catch (Exception e)
            {
                // Reached when the remote call throws; the method then returns null, so the caller
                // leaves this message showing.
                richTextBoxRichTextEditor.Text = string.Format("Error: File {0} on computer {1} could not be read. Reason: {2}\n", filePath, IComputer.Name, e.Message);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return fileContent;
        }
        #endregion

        #region SaveFileContentAsync
        /// <summary>
        /// Save file content using the text ecnoding asynchronously
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="content">The file content text</param>
        /// <param name="encoding">The text encoding</param>
        /// <returns></returns>
        private async Task<int> SaveFileContentAsync(string filePath, string content, string encoding)
        {
            // Returns 0 on success and -1 when _dcr reports errors or the call throws; in both
            // failure cases a message box is shown here.
            int rc = 0;
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // filePath, content, and encoding
                var argList = new System.Collections.Generic.List<string>();
                // The arguments are positional: path first, then content, then encoding, which may
                // be null.
                argList.Add(filePath);
                argList.Add(content);
                argList.Add(encoding); // optional text encoding

                // Note the function will not return a return code because
                // each argument is meant to be a parameter for invoke-command PowerShell command
                await _dcr.SaveFileContentAsync(argList, IComputer.Name, IComputer.Credential);
                // As with loading, failure is read from _dcr.Errors after the call.
                string errors = ComputerManager.GetErrorMessage(_dcr.Errors);
                if (!string.IsNullOrEmpty(errors))
                {
                    // trace errors
                    rc = -1;
                    Tm.TraceError(Tm.TraceFm, -1, "SaveFileContentAsync failed RC={0}: {1}", -1, errors);
                    MessageBox.Show(string.Format("Error: File {0} on computer {1} could not be saved. Reason: {2}\n", filePath, IComputer.Name, errors));
                }
                else
                {
                    // trace content
                    Tm.TraceInformation(Tm.TraceFm, "Save content from the file path '{0}' from computer '{1}'.", filePath, IComputer.Name);
                    // Empty or whitespace-only content is traced as "<null>".
                    Tm.TraceInformation(Tm.TraceFm, "Content:\n{0}\nEnd of content", (string.IsNullOrWhiteSpace(content) ? "<null>" : content));
                }
            }
            catch (Exception e)
            {
                rc = -1;
                MessageBox.Show(string.Format("Error: File {0} on computer {1} could not be saved. Reason: {2}\n", filePath, IComputer.Name, e.Message));
            }
            Tm.TraceReturn(Tm.TraceFm);
            return rc;
        }
        #endregion

        #region LoadFileAsync
        /// <summary>
        /// Loads the contents of a file in the corresponding window using a separate thread
        /// </summary>
        /// <param name="filename">The path of the file</param>
        /// <returns></returns>
        public async Task LoadFileAsync(string filename)
        {
            // Stays false when LoadFileContentAsync returns content, so the path is recorded
            // below.
            bool fileNotFound = false;
            try
            {
                string fileContent = null;
                // Case-insensitive, so "Trace.XML" also loads as UTF8.
                if (filename.ToLowerInvariant().EndsWith(".xml"))
                {
                    // Load file content with UTF8 encoding if the file is an XML file
                    fileContent = await LoadFileContentAsync(filename, "UTF8");
                }
                else
                {
                    // Otherwise load file content with no encoding
                    fileContent = await LoadFileContentAsync(filename, null);
                }
                // A null result leaves the error text that LoadFileContentAsync wrote in the box.
                if (fileContent != null)
                    richTextBoxRichTextEditor.Text = fileContent;
                fileNotFound = (fileContent == null);
            }
            catch (Exception e)
            {
                // Exceptions are only traced; fileNotFound keeps its current value.
                Tm.TraceException(Tm.TraceFm, e);
            }

            if (!fileNotFound)
            {
                _fileName = filename;
                FullPath = filename;
            }
            // Unlike LoadFile, the dirty flag and buttons are reset whether or not the load
            // worked.
            _dirty = false;
            HandleControls();
        }
        #endregion

        /// <summary>
        /// Clamps MaxMbToDisplay to 1 through 5 and writes it back, then seeks the stream to the
        /// last that-many megabytes when the file is longer; the FileInfo supplies the length, the
        /// stream is the one that gets moved.
        /// </summary>
        private bool LimitDisplayLength(FileInfo _f, FileStream _fs)
        {
            var blnLimitDisplayLength = false;
            // enforce a range for number of Mb to read
            if (MaxMbToDisplay < 1)
                MaxMbToDisplay = 1;

            if (MaxMbToDisplay > 5)
                MaxMbToDisplay = 5;

            // translate MB into bytes
            long maxLength2Display = MaxMbToDisplay * 1048576;

            // Quite often we deal with files that are pushing a GB in size.
            // If this is the case we don't want to load the whole file.
            // Seek to the end of the file and only read the last maxToDisplay MB.
            // The anticipated time savings will be pretty significant. 
            // And besides, anyone passed the first 1 - 5 MB in the file is probably on a monster
            // log diving expedition 
            if (maxLength2Display > 0 && _f.Length > maxLength2Display)
            {
                // A negative offset from the end; a file of exactly the limit or smaller is read
                // from the start.
                _fs.Seek(-maxLength2Display, SeekOrigin.End);
                blnLimitDisplayLength = true;
            }

            return blnLimitDisplayLength;
        }

        /// <summary>
        /// Copies the file beside itself under a unique name, reads the copy with the same tail
        /// limit and encoding rules as LoadFile, and deletes the copy afterwards; read errors are
        /// written into the box instead of thrown.
        /// </summary>
        public void LoadLockedFile(string filename)
        {    // copy to .tmp file and read it

            string TempFilepath = string.Empty;
            try
            {
                FileInfo _f = new FileInfo(filename);
                // The GUID is appended directly to the full name, so "app.log" becomes "app.log"
                // followed by the GUID text in the same folder.
                TempFilepath = filename + System.Guid.NewGuid();
                FileInfo _copy_ft = _f.CopyTo(TempFilepath, true);
                FileStream _fs = _copy_ft.OpenRead();

                // The length check uses the original file's size while the seek applies to the
                // copy's stream.
                var blnLimitDisplayLength = LimitDisplayLength(_f, _fs);

                // When file contains non-English trace messages open the file in UTF-8 encoding
                var fileEncoding = Encoding.Default;
                if (FileIsNonEngFcmTrace(filename))
                {
                    fileEncoding = Encoding.UTF8;
                }

                // wrap stream with a reader
                using (var reader = new StreamReader(_fs, fileEncoding))
                {
                    String text = null;
                    if (blnLimitDisplayLength) // we are not reading from the beginning of the file
                        reader.ReadLine();     // so, discard the contents up to the next newline character

                    // and continuing reading the rest of the content
                    text = reader.ReadToEnd();

                    // The reader and its stream are closed when the using block ends, before the
                    // finally below tries to delete the copy.
                    richTextBoxRichTextEditor.Text = text;
                }
            }
            catch (Exception e)
            {
                richTextBoxRichTextEditor.Text = string.Format("Error: File {0} could not be read. Reason: {1}\n", filename, e.Message);
            }
            finally
            {
                // Empty only if the path was never built, for example when FileInfo threw on the
                // name.
                if (!string.IsNullOrEmpty(TempFilepath))
                {
                    FileInfo _fcopy = new FileInfo(TempFilepath);
                    if (_fcopy.Exists)
                        _fcopy.Delete();
                }
            }
            // Runs before LoadFile sets _readOnlyFile, so when called from LoadFile the read-only
            // state is applied by LoadFile's own HandleControls call.
            HandleControls();
        }

        #endregion

        #endregion

        #region Control actions

        /// <summary>
        /// Attached only by the context menu built in contextMenuStripRichTextBox_Opening; the
        /// toolbar has no undo button.
        /// </summary>
        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxRichTextEditor.Undo();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxRichTextEditor.Redo();
        }

        /// <summary>
        /// Also used by the context-menu Save item; the save-as dialog opens in save-as-only mode
        /// or when there is no usable path.
        /// </summary>
        private async void saveToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Save document
            try
            {
                if (_saveAsOnlyMode || string.IsNullOrWhiteSpace(FullPath))
                {
                    // PerformSaveAsAsync is async void and is not awaited, so the HandleControls
                    // call at the end here can run before that save finishes; it calls
                    // HandleControls again when done.
                    if (_isLocalNode)
                        PerformSaveAs();
                    else
                        PerformSaveAsAsync();
                }
                else
                {
                    if (_isLocalNode)
                    {
                        // Writes the box text as plain text to the current path.
                        richTextBoxRichTextEditor.SaveFile(FullPath, RichTextBoxStreamType.PlainText);
                    }
                    else
                    {
                        // Save a text file with UTF8 encoding if the file is an XML file
                        string encoding = null;
                        // Case-insensitive check, so remote ".XML" files are also written as UTF8;
                        // other files pass a null encoding.
                        if (FullPath.ToLowerInvariant().EndsWith(".xml"))
                        {
                            encoding = "UTF8";
                        }
                        await SaveFileContentAsync(FullPath, richTextBoxRichTextEditor.Text, encoding);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                // Falls back to this machine's name when no computer is assigned.
                MessageBox.Show(string.Format("Error: File {0} on computer {1} could not be saved. Reason: {2}\n", FullPath, IComputer != null ? IComputer.Name : Environment.MachineName, ex.Message));
            }
            HandleControls();
        }

        /// <summary>
        /// Reached only from the context-menu Save As item; the chosen routine does its own usage
        /// tracking.
        /// </summary>
        private void saveAsToolStripButton_Click(object sender, EventArgs e)
        {
            if (_isLocalNode)
                PerformSaveAs();
            else
                PerformSaveAsAsync();
        }

        private void newToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Clearing raises TextChanged and sets _dirty, so it is cleared again below.
            richTextBoxRichTextEditor.Clear();
            _readOnlyFile = false;
            _dirty = false;
            // Empty rather than null, so Save stays disabled while the box is empty and opens the
            // save-as dialog once there is text.
            FullPath = string.Empty;
            HandleControls();
        }

        private void cutToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxRichTextEditor.Cut();
        }

        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxRichTextEditor.Copy();
        }

        private void pasteToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // Pastes whatever format the clipboard holds; the Ctrl+V reduction to plain text in
            // the KeyDown handler does not apply here.
            richTextBoxRichTextEditor.Paste();
        }

        private void selectAllToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            richTextBoxRichTextEditor.SelectAll();
        }

        private void toolStripButtonOutputFont_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            if (_fontDialog1.ShowDialog() != DialogResult.Cancel)
            {
                richTextBoxRichTextEditor.Font = _fontDialog1.Font;
                // Forces a repaint so the new font shows at once.
                richTextBoxRichTextEditor.Invalidate();
            }
        }

        private void toolStripButtonOutputSendMail_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            var subject = string.Empty;
            var mesage = string.Empty;
            // With an empty box both subject and message stay empty, and the mail dialog still
            // opens.
            if (richTextBoxRichTextEditor.Text.Length > 0)
            {
                if (string.IsNullOrEmpty(_fileName))
                {
                    subject = string.Empty;
                    mesage = richTextBoxRichTextEditor.Text.Clone().ToString().Trim();
                }
                else
                {
                    // Passed through string.Format with no arguments, so the resource text must
                    // not contain unbalanced braces.
                    subject = string.Format(FmString.FileContent);
                    // For example, a loaded file gives "File: " plus the file name, a blank line,
                    // then the trimmed text.
                    mesage = string.Format("File: {0}\n\n{1}", _fileName, richTextBoxRichTextEditor.Text.Clone().ToString().Trim());
                }
            }

            var frmMail = new FormSendMail
            {
                Subject = subject,
                Message = mesage,
                FeedbackEnabled = true
            };
            var dialogResult = frmMail.ShowDialog();
        }

        /// <summary>
        /// Every edit, including the Text assignments made while loading, marks the document dirty;
        /// loaders and saves clear the flag afterwards.
        /// </summary>
        private void richTextBoxRichTextEditor_TextChanged(object sender, EventArgs e)
        {
            HandleControls();
            _dirty = true;
        }

        /// <summary>
        /// Keeps Cut and Copy in step with whether any text is selected.
        /// </summary>
        private void richTextBoxRichTextEditor_SelectionChanged(object sender, EventArgs e)
        {
            HandleControls();
        }
        #region Contextual menu

        /// <summary>
        /// Rebuilt on every opening so each item's enabled state reflects the current selection,
        /// clipboard and flags at that moment.
        /// </summary>
        private void contextMenuStripRichTextBox_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // first clear the existing items
            contextMenuStripRichTextBox.Items.Clear();

            // then add in new ones
            var newToolStripMenuItem = new ToolStripMenuItem();
            var saveToolStripMenuItem = new ToolStripMenuItem();
            var saveAsToolStripMenuItem = new ToolStripMenuItem();
            var toolStripMenuItem2 = new ToolStripSeparator();
            var cutToolStripMenuItem = new ToolStripMenuItem();
            var copyToolStripMenuItem = new ToolStripMenuItem();
            var pasteToolStripMenuItem = new ToolStripMenuItem();
            var toolStripMenuItem1 = new ToolStripSeparator();
            var sendEmailToolStripMenuItem = new ToolStripMenuItem();
            var toolStripMenuItem3 = new ToolStripSeparator();
            var undoToolStripMenuItem = new ToolStripMenuItem();
            var redoToolStripMenuItem = new ToolStripMenuItem();
            var toolStripMenuItem4 = new ToolStripSeparator();
            var toolStripMenuItem6 = new ToolStripSeparator();         
            var toolStripMenuItemSelectAll = new ToolStripMenuItem();

            undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            undoToolStripMenuItem.Text = FmString.Undo;
            undoToolStripMenuItem.Click += new EventHandler(undoToolStripMenuItem_Click);
            // Read from the box at opening time, so the item is disabled when there is nothing to
            // undo.
            undoToolStripMenuItem.Enabled = richTextBoxRichTextEditor.CanUndo;
            //
            // redoToolStripMenuItem
            //
            redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            redoToolStripMenuItem.Text = FmString.Redo;
            redoToolStripMenuItem.Click += new EventHandler(redoToolStripMenuItem_Click);
            redoToolStripMenuItem.Enabled = richTextBoxRichTextEditor.CanRedo;
            //
            // toolStripMenuItem3
            //
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            //
            // newToolStripMenuItem
            //
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.Text = FmString.NewShortcut;
            newToolStripMenuItem.Click += new EventHandler(newToolStripButton_Click);
            // Disabled in save-as-only mode to match the disabled New button.
            newToolStripMenuItem.Enabled = !_saveAsOnlyMode;
            //
            //saveToolStripMenuItem
            //
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.Text = FmString.SaveShortcut;
            saveToolStripMenuItem.Click += new EventHandler(saveToolStripButton_Click);
            // Requires the same text, dirty and path conditions as the toolbar Save button, plus
            // not read-only and not in save-as-only mode.
            saveToolStripMenuItem.Enabled = !_saveAsOnlyMode && richTextBoxRichTextEditor.Text.Length > 0 && _dirty && FullPath != null && !_readOnlyFile;
            //
            // saveasToolStripMenuItem
            //
            saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            saveAsToolStripMenuItem.Text = FmString.SaveAs;
            saveAsToolStripMenuItem.Click += new EventHandler(saveAsToolStripButton_Click);
            // Always enabled in save-as-only mode, otherwise only when the box has text.
            saveAsToolStripMenuItem.Enabled = _saveAsOnlyMode || richTextBoxRichTextEditor.TextLength > 0;
            //
            // toolStripMenuItem2
            //
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            //
            // cutToolStripMenuItem
            //
            cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            cutToolStripMenuItem.Text = FmString.CutShortcut;
            cutToolStripMenuItem.Click += new EventHandler(cutToolStripButton_Click);
            cutToolStripMenuItem.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
            //
            // copyToolStripMenuItem
            //
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Text = FmString.Copy;
            copyToolStripMenuItem.Click += new EventHandler(copyToolStripButton_Click);
            copyToolStripMenuItem.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
            //
            // pasteToolStripMenuItem
            // 
            pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            pasteToolStripMenuItem.Text = FmString.Paste;
            pasteToolStripMenuItem.Click += new EventHandler(pasteToolStripButton_Click);
            var unicodeFormat = DataFormats.GetFormat(DataFormats.UnicodeText);
            // Enabled only when the clipboard holds data the box can paste as Unicode text.
            pasteToolStripMenuItem.Enabled = richTextBoxRichTextEditor.CanPaste(unicodeFormat);
            //
            // toolStripMenuItem4
            // 
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            //
            // toolStripMenuItemSelectAll
            //
            toolStripMenuItemSelectAll.Name = "selectAllToolStripMenuItem";
            toolStripMenuItemSelectAll.Text = FmString.SelectAllShortcut;
            toolStripMenuItemSelectAll.Click += new EventHandler(selectAllToolStripButton_Click);
            //
            // sendEmailToolStripMenuItem
            //
            sendEmailToolStripMenuItem.Name = "sendEmailToolStripMenuItem";
            sendEmailToolStripMenuItem.Text = FmString.SendEmailShortcut;
            sendEmailToolStripMenuItem.Click += new EventHandler(toolStripButtonOutputSendMail_Click);
            //
            // fontToolStripMenuItem
            // 
            var fontToolStripMenuItem = new ToolStripMenuItem();
            fontToolStripMenuItem.Name = "fontToolStripMenuItem";
            // This label is the only literal one; the other items take their text from FmString.
            fontToolStripMenuItem.Text = "Font...";
            fontToolStripMenuItem.Click += new EventHandler(toolStripButtonOutputFont_Click);

            // The array order is the display order; separators are placed between the undo, file,
            // edit, select-all/font and mail groups.
            contextMenuStripRichTextBox.Items.AddRange(new ToolStripItem[] { undoToolStripMenuItem, redoToolStripMenuItem, toolStripMenuItem3,
            newToolStripMenuItem, saveToolStripMenuItem, saveAsToolStripMenuItem, toolStripMenuItem2,
            cutToolStripMenuItem, copyToolStripMenuItem, pasteToolStripMenuItem, toolStripMenuItem1, 
            toolStripMenuItemSelectAll, toolStripMenuItem4, fontToolStripMenuItem, toolStripMenuItem6, 
            sendEmailToolStripMenuItem });
            // The event arrives with Cancel already true when the strip had no items, so it is
            // reset to let the freshly built menu open.
            e.Cancel = false;
        }
        #endregion

        /// <summary>
        /// Applies one of three states in order of priority: save-as-only mode, then a read-only
        /// file, then normal editing; the file label is refreshed in every case.
        /// </summary>
        private void HandleControls()
        {
            // Save-as-only mode takes precedence, and SetSaveAsOnlyMode(true) re-applies its own
            // button states, so the mode survives every refresh.
            if (_saveAsOnlyMode)
            {
                SetSaveAsOnlyMode(true);
            }
            else if (_readOnlyFile)
            {
                newToolStripButton.Enabled = false;
                saveToolStripButton.Enabled = false;
                cutToolStripButton.Enabled = false;
                // Copy stays usable on a read-only file so text can still be taken out.
                copyToolStripButton.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
                pasteToolStripButton.Enabled = false;
                toolStripButtonOutputSendMail.Enabled = richTextBoxRichTextEditor.Text.Length > 0;
                richTextBoxRichTextEditor.ReadOnly = true;
            }
            else
            {
                var unicodeFormat = DataFormats.GetFormat(DataFormats.UnicodeText);

                newToolStripButton.Enabled = true;
                // FullPath being empty passes this null check, so with text and edits Save is
                // enabled and then opens the save-as dialog.
                saveToolStripButton.Enabled =
                    (richTextBoxRichTextEditor.Text.Length > 0) && _dirty && (null != FullPath);
                cutToolStripButton.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
                copyToolStripButton.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
                pasteToolStripButton.Enabled = (richTextBoxRichTextEditor.CanPaste(unicodeFormat));
                toolStripButtonOutputSendMail.Enabled = richTextBoxRichTextEditor.Text.Length > 0;
                richTextBoxRichTextEditor.ReadOnly = false;
            }

            if (string.IsNullOrEmpty(FullPath))
            {
                toolStripLabelFilename.Text = string.Empty;
            }
            else
            {
                // Lowercased for display; "C:\Logs\App.LOG" shows as "c:\logs\app.log", followed
                // by the read-only suffix when set.
                toolStripLabelFilename.Text = FullPath.ToLower();
                if (_readOnlyFile) toolStripLabelFilename.Text += string.Format(" ({0})", FmString.ReadOnly);
            }
            // It is a label which automatically adjusts its size to the text.
            toolStripLabelFilename.Enabled = false;
        }

        #endregion

        /// <summary>
        /// Runs before the box handles the key, so replacing the clipboard here makes the box's own
        /// paste insert plain text only.
        /// </summary>
        private void richTextBoxRichTextEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // On paste, keep only the plain Unicode text on the clipboard
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
            {
                IDataObject iData = Clipboard.GetDataObject();
                // Text is re-set on its own so formatting and other formats held alongside it are
                // dropped from the clipboard.
                if (iData.GetDataPresent(DataFormats.UnicodeText))
                {
                    Clipboard.SetText((string)iData.GetData(DataFormats.UnicodeText));
                    return;
                }

                // With no Unicode text the clipboard is emptied, so Ctrl+V pastes nothing, such as
                // an image; the modifier check is exact, so Ctrl+Shift+V is not affected.
                Clipboard.Clear();
            }
        }

        /// <summary>
        /// Local save-as: asks for a path, writes plain text, and on success makes the document
        /// clean and writable; exceptions are only traced, with no message to the user.
        /// </summary>
        private void PerformSaveAs()
        {
            Tm.TrackUx();
            try
            {
                // FilterIndex is 1-based, so 2 preselects "All files".
                var saveFileDialog1 = new SaveFileDialog
                {
                    Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                    FilterIndex = 2,
                    RestoreDirectory = true,
                    InitialDirectory = Folders.FmSnapinFolder
                };

                if (DialogResult.OK == saveFileDialog1.ShowDialog())
                {
                    // The chosen path replaces FullPath before writing, so the label shows it on
                    // the next refresh.
                    FullPath = saveFileDialog1.FileName;
                    if (FullPath != null)
                    {
                        richTextBoxRichTextEditor.SaveFile(FullPath, RichTextBoxStreamType.PlainText);
                        _dirty = false;
                        _readOnlyFile = false;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            HandleControls();
        }

        /// <summary>
        /// Remote counterpart of PerformSaveAs; async void, so callers cannot wait for it and its
        /// exceptions after the await are caught here.
        /// </summary>
        private async void PerformSaveAsAsync()
        {
            Tm.TrackUx();
            try
            {
                var saveFileDialog1 = new SaveFileDialog
                {
                    Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                    FilterIndex = 2,
                    RestoreDirectory = true,
                    InitialDirectory = Folders.FmSnapinFolder
                };

                if (DialogResult.OK == saveFileDialog1.ShowDialog())
                {
                    FullPath = saveFileDialog1.FileName;
                    if (FullPath != null)
                    {
                        // Use UTF-8 encoding if the file is an XML file
                        string encoding = null;
                        // Case-insensitive check, so ".XML" files are also saved as UTF8.
                        if (FullPath.ToLowerInvariant().EndsWith(".xml"))
                        {
                            encoding = "UTF8";
                        }
                        await SaveFileContentAsync(FullPath, richTextBoxRichTextEditor.Text, encoding);
                        _dirty = false;
                        _readOnlyFile = false;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            HandleControls();
        }

        /// <summary>
        /// True sets the mode and the buttons directly; false restores the Save tooltip and hands
        /// control back to HandleControls.
        /// </summary>
        public void SetSaveAsOnlyMode(bool value)
        {
            if (value)
            {
                _saveAsOnlyMode = true;
                var unicodeFormat = DataFormats.GetFormat(DataFormats.UnicodeText);
                newToolStripButton.Enabled = false;
                // No way to cancel the new document, cancel it in save as dialog box
                saveToolStripButton.Enabled = true;
                // The Save button's tooltip shows the save-as text while this mode is on.
                saveToolStripButton.ToolTipText = FmString.SaveAs;
                cutToolStripButton.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
                copyToolStripButton.Enabled = richTextBoxRichTextEditor.SelectedText.Length > 0;
                pasteToolStripButton.Enabled = (richTextBoxRichTextEditor.CanPaste(unicodeFormat));
                toolStripButtonOutputSendMail.Enabled = richTextBoxRichTextEditor.Text.Length > 0;
                // The box stays editable in this mode even if a read-only file was loaded.
                richTextBoxRichTextEditor.ReadOnly = false;
            }
            else
            {
                _saveAsOnlyMode = false;
                saveToolStripButton.ToolTipText = FmString.SaveShortcut;
                HandleControls();
            }
        }

        /// <summary>
        /// Opens a file into the editor through LoadFile, which chooses between the direct read and
        /// the locked-file copy.
        /// </summary>
        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            // A new dialog each time, starting in the scripts folder; FilterIndex 2 preselects
            // "All files" over the .ps1 filter.
            var openFileDialog1 = new OpenFileDialog
            {
                InitialDirectory = Folders.FmSnapinScriptsFolder,
                Filter = "ps1 files (*.ps1)|*.ps1|All files (*.*)|*.*",
                FilterIndex = 2,
                RestoreDirectory = true
            };

            if (DialogResult.OK == openFileDialog1.ShowDialog())
            {
                try
                {
                    LoadFile(openFileDialog1.FileName);
                }
                catch (Exception ex)
                {
                    // Exceptions that escape LoadFile are only traced.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }
    }
}
