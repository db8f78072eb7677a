/*
 * Deletes, emails or copies the diagnostic files selected in the grid, taking one of two paths in
 * each action depending on _isLocalNode. For a local node, each action works directly on the file
 * system, using each row's DiagnosticFileInfo.FullName. For a remote node, the work goes through
 * _dppd, and after each call the result is read from _dppd.Errors via
 * ComputerManager.GetErrorMessage, where an empty message means success. On a remote node, sending
 * and copying wrap retrieveFiles between createShare and removeShare, which share one fixed share
 * name, and removeShare is reached only when createShare returned true. The three actions are
 * async void, so each catches and traces its own exceptions instead of letting them escape to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Forms;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// The User properties DiagnosticsTab.
    /// </summary>
    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        /// <summary>
        /// Deletes the files list async.
        /// </summary>
        private async void DeleteFileListAsync()
        {
            // The outer catch stops an exception from leaving this async void method, but it also
            // skips the status update and leaves the progress bar visible.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                toolStripProgressBar1.Visible = true;
                toolStripProgressBar1.Minimum = 0;
                // The bar runs from zero to the number of selected rows, so with three rows
                // selected the local branch's three single increments fill it exactly.
                toolStripProgressBar1.Maximum = dataGridViewFileInfo.SelectedRows.Count;
                toolStripProgressBar1.Value = 0;

                if (_isLocalNode)
                {
                    foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
                    {
                        // Each file gets its own try, so a locked or inaccessible file is traced
                        // and the remaining deletions still run. A row whose bound item is not a
                        // DiagnosticFileInfo leaves info null, and that exception is also caught
                        // here.
                        try
                        {
                            var info = row.DataBoundItem as DiagnosticFileInfo;
                            var fileInfo = new FileInfo(info.FullName);

                            // FileInfo.Delete does nothing when the file no longer exists, so a
                            // row for a file that was already removed is not reported as an error.
                            fileInfo?.Delete();
                        }
                        catch (Exception ex)
                        {
                            Tm.TraceException(Tm.TraceFm, ex);
                        }
                        finally
                        {
                            toolStripProgressBar1.Increment(1);
                        }
                    }
                }
                else
                {
                    try
                    {
                        // A remote node receives every selected name in a single request, so
                        // progress cannot be tracked per file.
                        var fileList = new List<string>();

                        // Create the list of fully qualified filenames
                        foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
                        {
                            var info = row.DataBoundItem as DiagnosticFileInfo;
                            fileList.Add(info.FullName);
                        }

                        // Success is judged only from _dppd.Errors after the await: an empty
                        // message from GetErrorMessage counts as success, and only then is the
                        // grid reloaded.
                        await _dppd.RemoveFilesAsync(fileList.ToArray());
                        var errorMsg = ComputerManager.GetErrorMessage(_dppd.Errors);

                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            // The -1 supplies both the trace code and the RC placeholder in the
                            // format string.
                            Tm.TraceError(Tm.TraceFm, -1, "RemoveFilesAsync failed RC={0}: {1}", -1, errorMsg);
                            MessageHandler.DisplayError(errorMsg, FmString.Error);
                        }
                        else
                        {
                            // Refresh the File list after the deletion
                            await InitializeFileListAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                    finally
                    {
                        // This adds the whole selection count in one step so the bar shows as
                        // full, and it runs whether the removal succeeded or failed.
                        toolStripProgressBar1.Increment(dataGridViewFileInfo.SelectedRows.Count);
                    }
                }

                // The status text is refreshed and the bar hidden after either branch, so they
                // reflect the list after the deletion.
                toolStripStatusLabel1.Text = GetStatusMessage();
                toolStripProgressBar1.Visible = false;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Sends the files list async.
        /// </summary>
        private async void SendFileListAsync()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var form = new FormSendMail();

                form.Subject = FmString.ProblemDeterminationInformationSubject;
                form.Message = FmString.ProblemDeterminationInformationMessage;
                // sendMailForm and form refer to the same instance.
                var sendMailForm = form;
                // The attachment list is cleared first so that only the rows selected now are
                // attached.
                sendMailForm.ClearAttachments();
                sendMailForm.FeedbackEnabled = false;

                if (_isLocalNode)
                {
                    foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
                    {
                        // Local files are attached in place by their full path, without being
                        // copied first.
                        var info = row.DataBoundItem as DiagnosticFileInfo;
                        sendMailForm.AddAttachment(info.FullName);
                    }
                }
                else
                {
                    // The share must exist before retrieveFiles runs. If it cannot be created, an
                    // error has already been shown, no files are attached and the mail dialog
                    // still opens.
                    var rc = await createShare();
                    if (rc)
                    {
                        var folderPath = GetTempPath();

                        foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
                        {
                            var info = row.DataBoundItem as DiagnosticFileInfo;
                            // Each file is fetched in its own one-item list, so a failed retrieval
                            // drops only that attachment and the others still go through.
                            var fileList = new List<string>();
                            fileList.Add(info.Name);
                            var acquired = await retrieveFiles(fileList, folderPath);
                            if (acquired)
                            {
                                // The attachment path assumes the fetched file sits directly under
                                // the temp folder with its plain name, for example the temp folder
                                // plus "trace.log".
                                var path = Files.PathCombine(folderPath, info.Name);
                                sendMailForm.AddAttachment(path);
                            }
                        }

                        // The share is removed only after every selected file has been requested.
                        await removeShare();
                    }
                }
                // The dialog opens in every case that reaches here, including with no attachments.
                var result = sendMailForm.ShowDialog();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Copies the files list async.
        /// </summary>
        private async void CopyFileListAsync()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;
                folderBrowserDialog1.ShowNewFolderButton = true;
                folderBrowserDialog1.Description = FmString.SelectTheFolderToCopyFiles;

                var result = folderBrowserDialog1.ShowDialog();
                // Any result other than OK ends the action with nothing copied.
                if (result == DialogResult.OK)
                {
                    var folder = folderBrowserDialog1.SelectedPath;

                    // If the user declines to create the missing folder, it stays missing and the
                    // check below skips the copy without a further message.
                    if (!Directory.Exists(folder))
                    {
                        // Ask the user if it is ok to create the directory
                        var msg = string.Format(FmString.FolderDoesNotExistCreateIt, folder, Environment.NewLine);
                        var resultYesNo = MessageHandler.DisplayQuestionYesNo(msg, FmString.CopyDiagnosticFilesTitle);
                        if (resultYesNo == DialogResult.Yes)
                        {
                            Directory.CreateDirectory(folder);
                        }
                    }

                    // This second check covers both a folder that already existed and one just
                    // created above.
                    if (Directory.Exists(folder))
                    {
                        // Overwrite existing files
                        var overwrite = true;

                        toolStripProgressBar1.Visible = true;
                        toolStripProgressBar1.Minimum = 0;
                        toolStripProgressBar1.Maximum = dataGridViewFileInfo.SelectedRows.Count;
                        toolStripProgressBar1.Value = 0;

                        if (_isLocalNode)
                        {
                            foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
                            {
                                try
                                {
                                    var info = row.DataBoundItem as DiagnosticFileInfo;
                                    // Each copy keeps the source file name in the chosen folder
                                    // and replaces any existing file there, since overwrite is
                                    // true.
                                    File.Copy(info.FullName, Files.PathCombine(folder, info.Name), overwrite);
                                }
                                catch (Exception ex)
                                {
                                    Tm.TraceException(Tm.TraceFm, ex);
                                }
                                finally
                                {
                                    toolStripProgressBar1.Increment(1);
                                }
                            }
                        }
                        else
                        {
                            // On a remote node, all selected names are fetched in one
                            // retrieveFiles call straight into the chosen folder. The bar is not
                            // advanced in this branch, so it stays at zero until it is hidden.
                            var rc = await createShare();
                            if (rc)
                            {
                                var fileList = new List<string>();

                                foreach (DataGridViewRow row in dataGridViewFileInfo.SelectedRows)
                                {
                                    var info = row.DataBoundItem as DiagnosticFileInfo;
                                    fileList.Add(info.Name);
                                }

                                await retrieveFiles(fileList, folder);
                                // The share is removed once retrieveFiles returns, whatever that
                                // call reported.
                                await removeShare();
                            }
                        }

                        toolStripStatusLabel1.Text = GetStatusMessage();
                        toolStripProgressBar1.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Creates the share.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        private async Task<bool> createShare()
        {
            // The method returns true only when the problem determination folder is known and the
            // share over it was created. It returns false for any error or exception, and it shows
            // errors to the user as well as tracing them.
            try
            {
                // Get the Folder containing the actual FCM Diagnostic files and
                // create a local share that can be used to copy the files.
                var folderPath = await _dppd.GetProblemDeterminationFolderAsync();
                var errorMsg = ComputerManager.GetErrorMessage(_dppd.Errors);

                // A call that reports no error but returns an empty folder path still counts as a
                // failure, because there is nothing to share.
                bool ok = string.IsNullOrEmpty(errorMsg) && !string.IsNullOrEmpty(folderPath);

                if (!ok)
                {
                    Tm.TraceError(Tm.TraceFm, -1, "GetProblemDeterminationFolderAsync failed RC={0}: {1}", -1, errorMsg);
                    MessageHandler.DisplayError(errorMsg, FmString.Error);
                }
                else
                {
                    // The share name here must match the one removeShare removes, or the share
                    // would be left in place.
                    await _dppd.CreateShareAsync(folderPath, "FcmPdShare");
                    errorMsg = ComputerManager.GetErrorMessage(_dppd.Errors);
                    ok = string.IsNullOrEmpty(errorMsg);

                    if (!ok)
                    {
                        Tm.TraceError(Tm.TraceFm, -1, "CreateShareAsync failed RC={0}: {1}", -1, errorMsg);
                        MessageHandler.DisplayError(errorMsg, FmString.Error);
                    }
                }

                return ok;
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            // This is reached only after an exception, which has already been traced.
            return false;
        }

        /// <summary>
        /// Removes the share.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        private async Task<bool> removeShare()
        {
            // Unlike createShare, a failure here is only traced and never shown to the user, since
            // the files have already been retrieved.
            try
            {
                await _dppd.RemoveShareAsync("FcmPdShare");
                var errorMsg = ComputerManager.GetErrorMessage(_dppd.Errors);
                var ok = string.IsNullOrEmpty(errorMsg);
                if (!ok)
                {
                    Tm.TraceError(Tm.TraceFm, -1, "RemoveShareAsync failed RC={0}: {1}", -1, errorMsg);
                }
                // True only when GetErrorMessage reported nothing for the removal.
                return ok;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return false;
        }
    }
}
