/*
 * Builds the rows of a WinForms details list that shows, for Exchange, SQL Server and the file
 * system, whether the application is installed, its version, whether it is configured for the
 * chosen wizard, and the Dp version. InitializeListView creates five columns, and each
 * Initialize*SubItems method returns one row whose text and four subitems fill those columns in
 * the same order. Each row's ImageIndex points into the images that LoadImages adds, so the strip
 * order there must match the ImageIndex enum. Each row also carries a StatusTag holding the raw
 * installed flags and versions, which the display text does not keep.
 */
namespace Valmebex.Ux.Wizards
{
    using System;
    using System.Windows.Forms;
    using Dp.Client;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Resources.Images;
    using Valmebex.Resources.Messages;

    public class LocalConfigurationCommon
    {
        public void InitializeListView(ListView listView)
        {
            listView.View = View.Details;
            // Clearing first lets the list be set up again without doubling its columns. The order
            // of the Add calls fixes which subitem lands under which header.
            listView.Columns.Clear();
            listView.Columns.Add(new ColumnHeader { Text = FmString.Application, Width = 150 });
            listView.Columns.Add(new ColumnHeader { Text = FmString.Status, Width = 75 });
            listView.Columns.Add(new ColumnHeader { Text = FmString.Version, Width = 75 });
            listView.Columns.Add(new ColumnHeader { Text = FmString.TaltavelDataProtection, Width = 125 });
            listView.Columns.Add(new ColumnHeader { Text = FmString.DpVersion, Width = 75 });
        }

        /// <summary>
        /// Each AddStrip call splits its bitmap into pieces as wide as the list's ImageSize. The
        /// enum values 0, 1 and 2 only line up if each strip gives exactly one image on an empty
        /// list. A wider strip would shift every later index, and a second call appends copies
        /// after the first set.
        /// </summary>
        public void LoadImages(ImageList imageList)
        {
            imageList.Images.AddStrip(FmImage.Dbs.ToBitmap());
            imageList.Images.AddStrip(FmImage.Messages.ToBitmap());
            imageList.Images.AddStrip(FmImage.Disk.ToBitmap());
        }

        /// <summary>
        /// Reads the installed state and versions from both managers and asks the helper about
        /// configuration. A null wizardType throws at ToLower.
        /// </summary>
        public ListViewItem InitializeExchangeSubItems(string wizardType, ExchangeManager excMgr, DpExchangeManager dpExcMgr, DpExchangeManagerHelper dpExcMgrHlpr)
        {
            // Stays false when wizardType is not one of the three cases below, so the row then
            // shows not configured.
            var configured = false;

            // Captured once here, so the tag does not follow later changes in the managers.
            var status = new StatusTag(DpCommon.DpAppType.Exchange, excMgr.IsInstalled, excMgr.Version, dpExcMgr.IsInstalled, dpExcMgr.Version);

            var lvi = new ListViewItem
                      {
                          Tag = status,
                          Text = FmString.ExchangeServer,
                          ImageIndex = (int)ImageIndex.Messages
                      };

            // ToLower makes the match case-insensitive, so "Local" and "LOCAL" both choose the
            // first case.
            switch (wizardType.ToLower())
            {
                case "local":
                    configured = dpExcMgrHlpr.IsFcmConfiguredForLocal.isConfigured;
                    break;
                case "tsm":
                    configured = dpExcMgrHlpr.IsFcmConfiguredForTsm.isConfigured;
                    break;
                // Only the Exchange row knows this wizard type. The SQL and file-system builders
                // send "exchangemr" to their default branch, which traces an error and shows not
                // configured.
                case "exchangemr":
                    configured = dpExcMgrHlpr.IsFcmConfiguredForExchangeMR.isConfigured;
                    break;
                default:
                    // GetCurrentMethod puts this method's signature into the trace text, so the
                    // log shows which of the three builders rejected the type.
                    Tm.TraceError(Tm.TraceFm, 1, "{0} invalid wizardType", System.Reflection.MethodBase.GetCurrentMethod().ToString());
                    break;
            }

            lvi.SubItems.Add(excMgr.IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse);
            lvi.SubItems.Add(excMgr.Version);
            // This fills the column headed by the data-protection string, so that column shows
            // configuration, not whether the Dp side is installed. That flag is kept only in the
            // tag.
            lvi.SubItems.Add(configured ? FmString.ConfiguredTrue : FmString.ConfiguredFalse);
            lvi.SubItems.Add(dpExcMgr.Version);

            return lvi;
        }

        /// <summary>
        /// Works like the Exchange builder but accepts only "local" and "tsm".
        /// </summary>
        public ListViewItem InitializeSqlSubItems(string wizardType, SqlServerManager sqlMgr, DpSqlServerManager dpSqlMgr, DpSqlServerManagerHelper dpSqlMgrHlpr)
        {
            var status = new StatusTag(DpCommon.DpAppType.Sql, sqlMgr.IsInstalled, sqlMgr.Version, dpSqlMgr.IsInstalled, dpSqlMgr.Version);

            var lvi = new ListViewItem
            {
                Tag = status,
                Text = FmString.SQLServer,
                ImageIndex = (int)ImageIndex.Dbs
            };

            var configured = false;

            switch (wizardType.ToLower())
            {
                case "local":
                    configured = dpSqlMgrHlpr.IsFcmConfiguredForLocal.isConfigured;
                    break;
                case "tsm":
                    configured = dpSqlMgrHlpr.IsFcmConfiguredForTsm.isConfigured;
                    break;
                default:
                    Tm.TraceError(Tm.TraceFm, 1, "{0} invalid wizardType", System.Reflection.MethodBase.GetCurrentMethod().ToString());
                    break;
            }

            lvi.SubItems.Add(sqlMgr.IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse);
            lvi.SubItems.Add(sqlMgr.Version);
            lvi.SubItems.Add(configured ? FmString.ConfiguredTrue : FmString.ConfiguredFalse);
            lvi.SubItems.Add(dpSqlMgr.Version);

            return lvi;
        }

        public ListViewItem InitializeFsSubItems(string wizardType, FsManager fsMgr, DpFsManager dpFsMgr, DpFsManagerHelper dpFsMgrHlpr)
        {
            var status = new StatusTag(DpCommon.DpAppType.FileSystem, fsMgr.IsInstalled, fsMgr.Version, dpFsMgr.IsInstalled, dpFsMgr.Version);

            var lvi = new ListViewItem
            {
                Tag = status,
                Text = FmString.FileSystem,
                ImageIndex = (int)ImageIndex.Disk
            };

            // Like the other two rows, this starts as false, so an unrecognised wizardType shows
            // the file system as not configured.
            var configured = false;

            switch (wizardType.ToLower())
            {
                case "local":
                    configured = dpFsMgrHlpr.IsFcmConfiguredForLocal.isConfigured;
                    break;
                case "tsm":
                    configured = dpFsMgrHlpr.IsFcmConfiguredForTsm.isConfigured;
                    break;
                default:
                    Tm.TraceError(Tm.TraceFm, 1, "{0} invalid wizardType", System.Reflection.MethodBase.GetCurrentMethod().ToString());
                    break;
            }

            lvi.SubItems.Add(fsMgr.IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse);
            lvi.SubItems.Add(fsMgr.Version);
            lvi.SubItems.Add(configured ? FmString.ConfiguredTrue : FmString.ConfiguredFalse);
            lvi.SubItems.Add(dpFsMgr.Version);

            return lvi;
        }

        /// <summary>
        /// Item's Tag is typed as object, so readers must cast it back to this type to get these
        /// values.
        /// </summary>
        public class StatusTag
        {
            public DpCommon.DpAppType DpAppType { get; set; }
            public bool AppInstalled { get; set; }
            public string AppVersion { get; set; }
            public bool DpInstalled { get; set; }
            public string DpVersion { get; set; }

            public StatusTag(DpCommon.DpAppType appType, bool appInstalled, string appVersion, bool dpInstalled, string dpVersion)
            {
                this.DpAppType = appType;
                this.AppInstalled = appInstalled;
                this.AppVersion = appVersion;
                this.DpInstalled = dpInstalled;
                this.DpVersion = dpVersion;
            }
        }

        /// <summary>
        /// The values 0, 1, 2 index the images in the order LoadImages adds them.
        /// </summary>
        public enum ImageIndex
        {
            Dbs,
            Messages,
            Disk
        }
    }
}
