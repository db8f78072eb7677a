/*
 * Shows the closing wizard page, which reports the state of the SQL Server, Exchange and file
 * system components. SetActive first fills the list with three placeholder rows marked as in
 * progress. Load starts a one-shot timer, and its tick runs InitializePage. InitializePage
 * refreshes a series of Dp.Client managers for the wizard's computer, gathers their errors and
 * rebuilds the rows according to the license flags. IsOkayToContinue turns the VSS diagnostics
 * checkbox into the dialog result and stores it in settings, and double-clicking the list opens
 * the UX trace log.
 */
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Model;
using Valmebex.Models;
using Valmebex.Resources.Messages;
using System.Management.Automation;
using System.Diagnostics;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Common;
using System.Threading.Tasks;

namespace Valmebex.Ux.Wizards
{
    public partial class LocalConfigurationPage4 : WizardPageBase
    {
        // fields
        bool _pageIsInitialized = false;
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the UI thread and the handler may touch
        /// controls directly; it is used once to start InitializePage after the page has loaded.
        /// </summary>
        Timer _timer1 = new Timer();

        // constructors, et al.
        public LocalConfigurationPage4()
        {
            this.InitializeComponent();
        }

        // event handlers
        void LocalConfigurationPage4_Load(object sender, EventArgs e)
        {
            // The first tick fires about 500 ms after Load.
            _timer1.Interval = 500;
            _timer1.Tick += new EventHandler(timer1_Tick);
            _timer1.Enabled = true;
            _timer1.Start();
        }

        /// <summary>
        /// The timer is stopped before the await, so later ticks cannot start a second
        /// InitializePage while the refreshes are still running.
        /// </summary>
        async void timer1_Tick(object sender, EventArgs e)
        {
            _timer1.Stop();
            _timer1.Enabled = false;
            await InitializePage();
        }

        // overrides
        public override void SetActive()
        {
            try
            {
                // The placeholder rows are built only on the first activation, so a later
                // SetActive does not overwrite rows that InitializePage has already written.
                if (false == _pageIsInitialized)
                {
                    // The flag is set before the work, so if building the rows throws, the attempt
                    // is not repeated on the next activation.
                    _pageIsInitialized = true;

                    LocalConfigurationCommon lcc = new LocalConfigurationCommon();
                    lcc.InitializeListView(listView1);
                    lcc.LoadImages(imageList1); 

                    listView1.Items.Clear();
                    // Each row gets image 1 from the list loaded by LoadImages and an in-progress
                    // status subitem; Tag stays null.
                    ListViewItem item = new ListViewItem() { Tag = null, Text = FmString.SQLServer, ImageIndex = 1 };
                    item.SubItems.Add(FmString.InProgress2);
                    listView1.Items.Add(item);
                    item = new ListViewItem() { Tag = null, Text = FmString.ExchangeServer, ImageIndex = 1 };
                    item.SubItems.Add(FmString.InProgress2);
                    listView1.Items.Add(item);
                    item = new ListViewItem() { Tag = null, Text = FmString.FileSystem, ImageIndex = 1 };
                    item.SubItems.Add(FmString.InProgress2);
                    listView1.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed, so the page still activates.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns Yes when diagnostics are checked and OK otherwise, and always returns true, so
        /// this page never blocks moving on; the stored setting presets the checkbox in
        /// InitializePage.
        /// </summary>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            bool okayToContinue = true;

            if (checkBoxRunVssDiagnostics.Checked)
            {
                result = DialogResult.Yes;
                Settings.Default.SelectVssDiagnostics = true;
            }
            else
            {
                result = DialogResult.OK;
                Settings.Default.SelectVssDiagnostics = false; 
            }
            return okayToContinue;
        }

        // methods
        private async System.Threading.Tasks.Task InitializePage()
        {
            // An OS major version below 6 hides the VSS option and unchecks it, so
            // IsOkayToContinue then returns OK; from 6 up the checkbox takes the saved setting.
            bool isVista = Environment.OSVersion.Version.Major >= 6;

            if (false == isVista)
            {
                labelVssDiagnostics.Visible = false;
                checkBoxRunVssDiagnostics.Visible = false;
                checkBoxRunVssDiagnostics.Checked = false;
            }
            else
            {
                labelVssDiagnostics.Visible = true;
                checkBoxRunVssDiagnostics.Visible = true;
                checkBoxRunVssDiagnostics.Checked = Settings.Default.SelectVssDiagnostics;
            }

            var errors = new List<ErrorRecord>();

            ListViewItem item = null;
            // Every manager below targets this same IComputer and is refreshed in turn; each await
            // finishes before the next manager is created.
            IComputer ithis = ScopeNodeManager.GetIComputer(this.WizardForm.MyComputerScopeNode);

            var sqlManager = new Dp.Client.SqlServerManager(ithis);
            await sqlManager.RefreshAsync();
            if (null != sqlManager.Errors)
            {
                errors.AddRange(sqlManager.Errors); 
            }

            var dpSqlManager = new Dp.Client.DpSqlServerManager(ithis);
            await dpSqlManager.RefreshAsync();
            if (null != dpSqlManager.Errors)
            {
                errors.AddRange(dpSqlManager.Errors); 
            }

            var dpSqlManagerH = new Dp.Client.DpSqlServerManagerHelper(ithis);
            await dpSqlManagerH.RefreshAsync();
            if (null != dpSqlManagerH.Errors)
            {
                errors.AddRange(dpSqlManagerH.Errors); 
            }

            var exchangeManager = new Dp.Client.ExchangeManager(ithis);
            await exchangeManager.RefreshAsync();
            if (null != exchangeManager.Errors)
            {
                errors.AddRange(exchangeManager.Errors); 
            }

            var dpExchangeManager = new Dp.Client.DpExchangeManager(ithis);
            await dpExchangeManager.RefreshAsync();
            if (null != dpExchangeManager.Errors)
            {
                errors.AddRange(dpExchangeManager.Errors); 
            }

            var dpExchangeManagerH = new Dp.Client.DpExchangeManagerHelper(ithis);
            await dpExchangeManagerH.RefreshAsync();
            if (null != dpExchangeManagerH.Errors)
            {
                errors.AddRange(dpExchangeManagerH.Errors); 
            }

            var fsManager = new Dp.Client.FsManager(ithis);
            await fsManager.RefreshAsync();
            if (null != fsManager.Errors)
            {
                errors.AddRange(fsManager.Errors); 
            }

            var dpFsManager = new Dp.Client.DpFsManager(ithis);
            await dpFsManager.RefreshAsync();
            if (null != dpFsManager.Errors)
            {
                errors.AddRange(dpFsManager.Errors); 
            }

            var dpFsManagerH = new Dp.Client.DpFsManagerHelper(ithis);
            await dpFsManagerH.RefreshAsync();
            if (null != dpFsManagerH.Errors)
            {
                errors.AddRange(dpFsManagerH.Errors); 
            }

            var oemLayer = new Dp.Client.OemLayer(ithis);
            await oemLayer.RefreshAsync();
            if (null != oemLayer.Errors)
            {
                errors.AddRange(oemLayer.Errors); 
            }

            int errCount = errors.Count;

            // The list view and images are set up again and the rows cleared, which replaces the
            // placeholder rows from SetActive.
            LocalConfigurationCommon lcc = new LocalConfigurationCommon();
            lcc.InitializeListView(listView1);
            lcc.LoadImages(imageList1);

            this.listView1.Items.Clear();

            // For example, if only DpSqlLicenseInstalled is true while dpSqlManager.IsInstalled is
            // false and no license is on media, no SQL row is added.
            if ( oemLayer.FcmLicenseInstalled || 
                (oemLayer.DpSqlLicenseInstalled && dpSqlManager.IsInstalled) || 
                // Add in the on media case also
                oemLayer.FcmLicenseOnMedia || oemLayer.DpSqlLicenseOnMedia )
            {
                // The wizard type from the form context goes to the shared helper, which builds
                // the row and its subitems from the three SQL managers.
                item = lcc.InitializeSqlSubItems(this.WizardForm.Context["wizardType"], sqlManager, dpSqlManager, dpSqlManagerH);
                listView1.Items.Add(item);
            }

            // Same rule as the SQL row, using the Exchange license and
            // dpExchangeManager.IsInstalled.
            if (oemLayer.FcmLicenseInstalled ||
               (oemLayer.DpExchangeLicenseInstalled && dpExchangeManager.IsInstalled) || 
                // Add in the on media case also
                oemLayer.FcmLicenseOnMedia || oemLayer.DpExchangeLicenseOnMedia)
            {
                item = lcc.InitializeExchangeSubItems(this.WizardForm.Context["wizardType"], exchangeManager, dpExchangeManager, dpExchangeManagerH);
                listView1.Items.Add(item);
            }

            // The file system row depends only on the Fcm license being installed or on media.
            if (oemLayer.FcmLicenseInstalled || oemLayer.FcmLicenseOnMedia)
            {
                item = lcc.InitializeFsSubItems(this.WizardForm.Context["wizardType"], fsManager, dpFsManager, dpFsManagerH);
                listView1.Items.Add(item);
            }


            // Default product name, replaced below when the OEM visibility is TSM.
            string productName = "Taltavel Storage FlashCopy Manager";

            // Override according to Visibility type
            if (OemLayerBase.OemVisibility.TSM == oemLayer.Visibility)
            {
                productName = "Taltavel Storage Manager";
            }

            labelCongratulations.Text = FmString.CongratsTitle;
            // The chosen product name is passed to string.Format as its only argument.
            labelReadyToUse.Text = string.Format(FmString.ProductIsReadyToUse, productName);
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            // The tracking call runs before the try, so it is not covered by the handler below.
            Tm.TrackUx(); // trace track
            try
            {
                // The log path is built under the snap-in folder; the file is opened with
                // Process.Start, and any failure, such as a missing file, is traced to TraceUx and
                // ignored.
                string logFile = Files.PathCombine(Folders.FmSnapinFolder, "TraceUx.log");

                Process.Start(logFile);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceUx, ex);
            }
        }
    }
}
