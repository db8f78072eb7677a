/*
 * Switches the SQL backup grids between availability-group items and standard items, for whichever
 * of the database panel or the file panel is visible. The toolbar handler saves the current filter
 * to a temporary XML file and clears it. It then flips the button text, calls the matching show or
 * hide routine, re-initializes the filter settings under a view key, and reopens the filter saved
 * for the target mode. The show and hide routines set grid columns 1 to 3 and each row's
 * visibility from the bound item's replica role, then refresh the status label.
 */
using System;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Sql;
using Capability.Manager.Exchange;
using Valmebex.Common;
using Valmebex.ProcessUtils;
using Valmebex.Ux.Workloads.Common;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Exchange;
using Valmebex.Xml;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Resources.Images;
using File = System.IO.File;

namespace Valmebex.Ux.Workloads.SQL.Forms
{
    public partial class UserSqlBackup : UserControl
    {
        /// <summary>
        /// The button text serves as the mode state, so each branch reads it first and then
        /// overwrites it; a toggle with neither panel visible, or with _sqlVersion2012 false,
        /// changes nothing.
        /// </summary>
        void toolStripButtonShowDbs_Click(object sender, EventArgs e)
        {
            if (_sqlVersion2012)
            {
                if (panelDbView.Visible)
                {
                    // Text equal to AAGBackupItems means availability-group rows are on screen
                    // now, so this branch switches to standard items.
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                    {
                        // The save comes before ClearFilter so that the availability filter can be
                        // reopened by the opposite branch on the next toggle.
                        userFilterControl1.SaveFile("tmpSqlAvailabilityDbProtectFilter.xml");
                        userFilterControl1.ClearFilter();

                        toolStripButtonShowDbs.Text = FmString.StandardBackupItems;

                        DisplayNoneAAGBackupItems();

                        // Filter settings are rebuilt for the standard view key before the
                        // standard filter file is opened, so the opened file applies to the
                        // freshly initialized settings.
                        InitializeFilterSettingsDatabaseView("SQLDatabaseViewProtect");

                        userFilterControl1.OpenFile("tmpSqlDbProtectFilter.xml");
                        return;
                    }

                    // Reaching here means standard items are shown; this mirrors the block above
                    // with the temporary file names and view key swapped.
                    userFilterControl1.SaveFile("tmpSqlDbProtectFilter.xml");
                    userFilterControl1.ClearFilter();

                    toolStripButtonShowDbs.Text = FmString.AAGBackupItems;

                    DisplayAAGBackupItems();

                    InitializeFilterSettingsDatabaseView("SQLAvailabilityDatabaseViewProtect");

                    userFilterControl1.OpenFile("tmpSqlAvailabilityDbProtectFilter.xml");
                    return;
                }

                // The file panel follows the same save, clear, relabel, redisplay, reinitialize
                // and reopen order, using its own temporary file names and view keys.
                if (panelFileView.Visible)
                {
                    if (toolStripButtonShowDbs.Text == FmString.AAGBackupItems)
                    {
                        userFilterControl1.SaveFile("tmpSqlAvailabilityDbFileProtectFilter.xml");
                        userFilterControl1.ClearFilter();

                        toolStripButtonShowDbs.Text = FmString.StandardBackupItems;

                        DisplayNoneAAGBackupItems();

                        InitializeFilterSettingsFilesView("SQLFilesViewProtect");

                        userFilterControl1.OpenFile("tmpSqlFileProtectFilter.xml");

                        return;
                    }

                    userFilterControl1.SaveFile("tmpSqlFileProtectFilter.xml");
                    userFilterControl1.ClearFilter();

                    toolStripButtonShowDbs.Text = FmString.AAGBackupItems;

                    DisplayAAGBackupItems();
                    InitializeFilterSettingsFilesView("SQLAvailabilityDatabaseFilesViewProtect");
                    userFilterControl1.OpenFile("tmpSqlAvailabilityDbFileProtectFilter.xml");
                }
            }
        }

        /// <summary>
        /// Shows columns 1 to 3 and only rows whose bound item has a replica role. For example,
        /// "PRIMARY" is shown, while null, "" or "N/A (none)" are hidden. Rows not bound to the
        /// expected item type are hidden.
        /// </summary>
        void DisplayAAGBackupItems()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (panelDbView.Visible)
                {
                    sqlBackupItemDataGridView.Columns[1].Visible = true;
                    sqlBackupItemDataGridView.Columns[2].Visible = true;
                    sqlBackupItemDataGridView.Columns[3].Visible = true;
                    // Clearing the current cell before hiding rows matters because DataGridView
                    // refuses to hide the row that holds the current cell.
                    sqlBackupItemDataGridView.CurrentCell = null;

                    foreach (DataGridViewRow row in sqlBackupItemDataGridView.Rows)
                    {
                        var item = row.DataBoundItem as SqlBackupItem;
                        if (item != null)
                        {
                            // StartsWith here is case-sensitive, so a role of "n/a" counts as a
                            // real role and its row is shown; isAAGDatabase instead ignores case.
                            if (string.IsNullOrEmpty(item.SqlReplicaRole) ||
                                item.SqlReplicaRole.StartsWith("N/A"))
                            {
                                row.Visible = false;
                            }
                            else
                            {
                                row.Visible = true;
                            }
                        }
                        else
                        {
                            row.Visible = false;
                        }
                    }
                }
                else if (panelFileView.Visible)
                {
                    sqlBackupItemGroupFileDataGridView.Columns[1].Visible = true;
                    sqlBackupItemGroupFileDataGridView.Columns[2].Visible = true;
                    sqlBackupItemGroupFileDataGridView.Columns[3].Visible = true;
                    sqlBackupItemGroupFileDataGridView.CurrentCell = null;

                    foreach (DataGridViewRow row in sqlBackupItemGroupFileDataGridView.Rows)
                    {
                        var item = row.DataBoundItem as SqlBackupItemGroupFile;
                        if (item != null)
                        {
                            if (string.IsNullOrEmpty(item.SqlReplicaRole) ||
                                item.SqlReplicaRole.StartsWith("N/A"))
                            {
                                row.Visible = false;
                            }
                            else
                            {
                                row.Visible = true;
                            }
                        }
                        else
                        {
                            row.Visible = false;
                        }
                    }
                }

                // The status label is refreshed only after the row pass completes.
                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed. By then the caller has already changed the
                // button text, so the grid may be left partly updated while the label already
                // names the new mode.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This is the inverse of DisplayAAGBackupItems: it hides columns 1 to 3 and shows rows
        /// whose replica role is empty or starts with "N/A". Unbound rows stay hidden here too, so
        /// they are never visible in either mode.
        /// </summary>
        void DisplayNoneAAGBackupItems()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                if (panelDbView.Visible)
                {
                    sqlBackupItemDataGridView.Columns[1].Visible = false;
                    sqlBackupItemDataGridView.Columns[2].Visible = false;
                    sqlBackupItemDataGridView.Columns[3].Visible = false;
                    sqlBackupItemDataGridView.CurrentCell = null;

                    foreach (DataGridViewRow row in sqlBackupItemDataGridView.Rows)
                    {
                        var item = row.DataBoundItem as SqlBackupItem;
                        if (item != null)
                        {
                            if (string.IsNullOrEmpty(item.SqlReplicaRole) ||
                                item.SqlReplicaRole.StartsWith("N/A"))
                            {
                                row.Visible = true;
                            }
                            else
                            {
                                row.Visible = false;
                            }
                        }
                        else
                        {
                            row.Visible = false;
                        }
                    }
                }
                else if (panelFileView.Visible)
                {
                    sqlBackupItemGroupFileDataGridView.Columns[1].Visible = false;
                    sqlBackupItemGroupFileDataGridView.Columns[2].Visible = false;
                    sqlBackupItemGroupFileDataGridView.Columns[3].Visible = false;
                    sqlBackupItemGroupFileDataGridView.CurrentCell = null;

                    foreach (DataGridViewRow row in sqlBackupItemGroupFileDataGridView.Rows)
                    {
                        var item = row.DataBoundItem as SqlBackupItemGroupFile;
                        if (item != null)
                        {
                            if (string.IsNullOrEmpty(item.SqlReplicaRole) ||
                                item.SqlReplicaRole.StartsWith("N/A"))
                            {
                                row.Visible = true;
                            }
                            else
                            {
                                row.Visible = false;
                            }
                        }
                        else
                        {
                            row.Visible = false;
                        }
                    }
                }

                toolStripStatusLabel.Text = GetStatusMessage();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Returns false for a null or empty availability group name, or for an exact "N/A" in any
        /// case, such as "n/a". A name like "N/A-1" returns true because this is a whole-string
        /// comparison, unlike the prefix test on replica roles. The method dereferences item
        /// without a null check.
        /// </summary>
        bool isAAGDatabase(ISqlBackupItem item)
        {
            if (string.IsNullOrEmpty(item.SqlAagName) ||
                (string.Compare(item.SqlAagName, "N/A", true) == 0))
            {
                return false;
            }

            return true;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer-created components container is disposed only on explicit disposal, not
            // from a finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
