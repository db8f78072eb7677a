/*
 * The editor opens with the script file of SelectedItem, or empty for a new query, and saves while
 * the form closes with OK. An existing script is overwritten in the scripts folder; a new one
 * needs a file name from a save dialog. If that dialog is cancelled or the write fails, the close
 * is cancelled and the text stays in the editor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Dp.Client.SystemInformation;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Forms;

namespace Valmebex.Ux.Parts.SystemInformation.PropertySheet
{
    /// <summary>
    /// Writes a system information query: the script of SelectedItem, or a new script (null
    /// SelectedItem) saved under a name chosen in the scripts folder. OK comes back only once
    /// the script is saved, so the caller can list it.
    /// </summary>
    public class FormSystemInformationCmdEditor : FormRichTextEditor
    {
        public IComputer MyIComputer { get; set; }
        public QueryItem SelectedItem { get; set; }

        public bool EnableContextMenuStrip
        {
            get { return TextEditor.EnableContextMenuStrip; }
            set { TextEditor.EnableContextMenuStrip = value; }
        }

        /// <summary>
        /// The editor's own save and open buttons are hidden, which leaves saving to the OK button.
        /// </summary>
        public FormSystemInformationCmdEditor()
        {
            TextEditor.ShowSaveButton = false;
            TextEditor.ShowOpenButton = false;
            // MyIComputer and SelectedItem are read at Load, so they must be set before the dialog
            // is shown.
            Load += (s, e) =>
            {
                TextEditor.IComputer = MyIComputer;
                if (SelectedItem != null)
                {
                    Title = SelectedItem.Name;
                    TextEditor.TextBody = SystemInformationUtils.GetSystemInformationCommandFile(SelectedItem.Filename);
                }
            };
            FormClosing += FormSystemInformationCmdEditor_FormClosing;
        }

        private void FormSystemInformationCmdEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, or the window's close button, leaves without writing anything.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }
            var path = SelectedItem != null ? Files.PathCombine(Folders.FmSnapinScriptsFolder, SelectedItem.Filename) : null;
            if (path == null)
            {
                // The dialog offers .ps1 and .tsm files and starts in the scripts folder;
                // RestoreDirectory puts the process's current directory back afterwards.
                using (var dialog = new SaveFileDialog { InitialDirectory = Folders.FmSnapinScriptsFolder, Filter = "PowerShell (*.ps1)|*.ps1|Tsm (*.tsm)|*.tsm", RestoreDirectory = true })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        e.Cancel = true;
                        return;
                    }
                    path = dialog.FileName;
                }
            }
            try
            {
                // The whole text replaces any file already at the path.
                File.WriteAllText(path, TextEditor.TextBody);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                MessageHandler.DisplayError(ex.Message);
                // Cancelling the close keeps the form open with the unsaved text, so the user can
                // try OK again or cancel.
                e.Cancel = true;
            }
        }
    }
}
