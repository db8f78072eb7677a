using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using Valmebex.Xml;
using Dp.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesDiagnostics // BACKGROUND RETRIEVING ITEMS CODE...
    {
        private async void buttonFetchDbFileInfo_ClickAsync(object sender, EventArgs e)
        {
            // The wait cursor is set here and never reset in this method.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string db = toolStripTextBoxDbName.Text;
                string instance = FmPropertySheet.InstanceName;
                // FIRST, if sql db info hasn't been entered yet in logserver tables, then do that...
                if (!(string.IsNullOrWhiteSpace(instance) || string.IsNullOrWhiteSpace(db)))
                    await GetAndSaveSqlDbInfoAsync(instance,db);
                // NOW, if this is local node, just do it, then return
                if (_isLocalNode)
                {
                    // A local node reads its files directly, with no share or copy step.
                    InitializeFileList();
                    return;
                }
                // NOW, we must retrieve 
                await InitializeFileListAsync();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async Task GetAndSaveSqlDbInfoAsync(string sqlInstance, string sqlDb)
        {
            try
            {
                // Errors are swallowed here, so a failure to save database info never stops the
                // caller.
                await _dppd.GetAndSaveSqlDbInfoAsync(sqlInstance, sqlDb);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }



        private async void buttonRetrieveOneFileAsync_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isLocalNode)
                {
                    ViewSelectedFile();
                    return;
                }
                // OK, we are remote...
                if (1 != dataGridViewFileInfo.SelectedRows.Count) // we're supposed to always have just one selected
                    return;
                bool ok = await createShare();
                if (!ok)
                    return; // Error already handled...
                // Files are copied into this local temp folder, and the viewer then opens them
                // from here.
                string destFolder = GetTempPath();
                DataGridViewRow row = dataGridViewFileInfo.SelectedRows[0];
                DiagnosticFileInfo dFileInfo = row.DataBoundItem as DiagnosticFileInfo;
                // first, create a file list with just the file in it...
                List<string> fileList = new List<string>();
                // The cast gives null if the bound item is not a DiagnosticFileInfo, and the Name
                // read here would then throw into the catch below.
                fileList.Add(dFileInfo.Name);
                // OK, IF we get the file successfully, then prompt the user as to what app to view it with (or use "default", if we can)...
                var b1 = await retrieveFiles(fileList, destFolder);
                // A failed copy has already been reported to the user, so the file is opened only
                // when every file arrived.
                if (b1)
                    ViewSelectedFile();
                // then remove the share...
                await removeShare();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async void buttonRetrieveSelectedAsync_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isLocalNode)
                {
                    ViewSelectedFile();
                    return;
                }
                // OK, we are remote...
                if (1 != dataGridViewFileInfo.SelectedRows.Count)
                    return;
                bool ok = await createShare();
                if (!ok)
                    return;
                string destFolder = GetTempPath();
                DataGridViewRow row = dataGridViewFileInfo.SelectedRows[0];
                DiagnosticFileInfo dFileInfo = row.DataBoundItem as DiagnosticFileInfo;
                // first, create a file list with just the file in it...
                List<string> fileList = new List<string>();
                fileList.Add(dFileInfo.Name);
                var b1 = await retrieveFiles(fileList, destFolder);
                if (b1)
                    ViewSelectedFile();
                // then remove the share...
                await removeShare();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private async Task<bool> retrieveFiles(List<string> fileList, string destFolder)
        {
            bool retval = true;
            List<string> errorFileList = new List<string>(); // we'll accumulate names of files that don't copy over...
            try
            {
                toolStripProgressBar1.Visible = true;
                FmPropertySheet.StartAsyncOperation(FmString.CopyDiagnosticFilesTitle);
                foreach (string file in fileList)
                {
                    try
                    {
                        List<string> list2 = new List<string>();
                        list2.Add(file);
                        // Files are fetched one per call so that a failure can be tied to a single
                        // file name and the rest can still be tried.
                        await _dppd.RetrieveFilesAsync(list2.ToArray(), destFolder);
                        // A failure shows up in _dppd.Errors rather than as an exception, so any
                        // message text marks this file as failed.
                        string msg1 = Root.ComputerManager.GetErrorMessage(_dppd.Errors);
                        if (!string.IsNullOrEmpty(msg1))
                        {
                            Tm.TraceError(Tm.TraceFm, -1, "RetrieveFilesAsync of file '{0}' failed RC={1}: {2}", file, -1, msg1);
                            errorFileList.Add(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file whose call throws is traced and added to errorFileList, so it
                        // makes the method return false.
                        Tm.TraceException(Tm.TraceFm, ex);
                        errorFileList.Add(file);
                    }
                    finally
                    {
                        // The progress bar moves on once per file, whether the file succeeds or
                        // fails.
                        toolStripProgressBar1.Increment(1);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                // The async operation is always ended and the bar hidden, even if the loop throws,
                // so the sheet is never left busy.
                FmPropertySheet.EndAsyncOperation();
                toolStripProgressBar1.Visible = false;
            }
            // All failed names go into a single error dialog, for example "a.log,b.log", and the
            // method then returns false.
            if (errorFileList.Count > 0)
            {
                retval = false;
                string msg2 = FmString.RetrieveError + ": " + string.Join(",", errorFileList.ToArray());
                MessageHandler.DisplayError(msg2, FmString.Error);
            }
            return retval;
        }

        private async Task buttonProcessCustomScriptAsync_Click(object sender, EventArgs e)
        {
            try
            {
                await _dppd.ProcessCustomDiagnosticScriptAsync();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
