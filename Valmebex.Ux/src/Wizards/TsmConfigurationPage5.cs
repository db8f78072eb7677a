/*
 * Serves as the wizard's closing summary page. SetActive first fills the list with placeholder
 * rows and picks which of two panels to show from the "executeMacros" context value. After Load, a
 * one-shot 500 ms timer runs InitializePage, which refreshes the SQL, Exchange, file system and
 * OEM managers, rebuilds the list according to the licenses found, fills in the texts and decides
 * whether the VSS diagnostics option is offered. IsOkayToContinue turns the visible panel's
 * checkbox into the page result, and the link lets the user edit the "tsmMacro" context text and
 * write it to a file.
 */
namespace Valmebex.Ux.Wizards
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for TsmConfigurationPage5.
	/// </summary>
	public partial class TsmConfigurationPage5 : WizardPageBase
	{

		/// <summary>
		/// Set before the list is built, so the placeholder rows are added once even if that setup
		/// throws.
		/// </summary>
		private bool _pageIsInitialized;

		public TsmConfigurationPage5()
		{
			InitializeComponent();
		}

		private void TsmConfigurationPage5_Load(object sender, EventArgs e)
		{

			// The refresh starts from the timer's first tick, which comes on the UI thread at
			// least 500 ms after Load returns, so Load itself does none of that work.
			_timer1.Interval = 500;
			_timer1.Tick += new System.EventHandler(this.timer1_Tick);
			_timer1.Enabled = true;
			_timer1.Start();

		}

		private async void timer1_Tick(object sender, EventArgs e)
		{

			// Stopping first makes this a one-shot tick, so InitializePage runs once per Load.
			// Exceptions inside InitializePage's try block are caught there, so they do not escape
			// this async void handler.
			_timer1.Stop();
			_timer1.Enabled = false;

			await InitializePage();

		}


		/// <summary>
		/// The panel choice below sits outside the try block, so it runs on every activation even
		/// if the list setup fails. The context must hold an "executeMacros" value, because ToLower
		/// is called on it without a null check.
		/// </summary>
		public override void SetActive()
		{


			try
			{



				if (!this._pageIsInitialized)
				{

					this._pageIsInitialized = true;

					LocalConfigurationCommon l = new LocalConfigurationCommon();


					l.InitializeListView(this.listView1);

					l.LoadImages(this.imageList1);
					this.listView1.Items.Clear();

					// The three rows use image 1 and the in-progress text, and they stay only
					// until InitializePage clears the list and adds the real rows.
					ListViewItem s1 = new ListViewItem();
					s1.Tag = null;
					s1.Text = Valmebex.Resources.Messages.FmString.SQLServer;
					s1.ImageIndex = 1;
					s1.SubItems.Add(Valmebex.Resources.Messages.FmString.InProgress2);
					this.listView1.Items.Add(s1);

					ListViewItem s2 = new ListViewItem();
					s2.Tag = null;
					s2.Text = Valmebex.Resources.Messages.FmString.ExchangeServer;
					s2.ImageIndex = 1;
					s2.SubItems.Add(Valmebex.Resources.Messages.FmString.InProgress2);
					this.listView1.Items.Add(s2);


					ListViewItem s3 = new ListViewItem();
					s3.Tag = null;
					s3.Text = Valmebex.Resources.Messages.FmString.FileSystem;
					s3.ImageIndex = 1;
					s3.SubItems.Add(Valmebex.Resources.Messages.FmString.InProgress2);
					this.listView1.Items.Add(s3);

				}
			}
			catch (Exception Ex)
			{
				Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, Ex);


			}
			// The test ignores case, so "True" or "TRUE" shows panelNoServerConfigFiles, and any
			// other text shows panelServerConfigFiles.
			if ("true".Equals(this.WizardForm.Context["executeMacros"].ToLower()))
			{
				this.panelServerConfigFiles.Visible = false;

				this.panelNoServerConfigFiles.Visible = true;
			}
			else
			{
				this.panelServerConfigFiles.Visible = true;

				this.panelNoServerConfigFiles.Visible = false;
			}


		}

		/// <summary>
		/// Each manager is created on the same computer and awaited before the next starts, so the
		/// refreshes run one after another. Errors from every manager that reports a non-null list
		/// are gathered into errorList.
		/// </summary>
		async System.Threading.Tasks.Task InitializePage()
		{

			System.Collections.Generic.List<System.Management.Automation.ErrorRecord> errorList = new System.Collections.Generic.List<System.Management.Automation.ErrorRecord>();



			try
			{



				ListViewItem lvi = null;

				// This single computer object is passed to every manager below and is read again
				// for the Windows client test.
				Valmebex.Model.IComputer IComputer = Valmebex.Ux.Parts.Root.ScopeNodeManager.GetIComputer(this.WizardForm.MyComputerScopeNode);

				Dp.Client.SqlServerManager SqlServerManager = new Dp.Client.SqlServerManager(IComputer);

				await SqlServerManager.RefreshAsync();

				if (null != SqlServerManager.Errors) errorList.AddRange(SqlServerManager.Errors);


				Dp.Client.DpSqlServerManager DpSqlServerManager = new Dp.Client.DpSqlServerManager(IComputer);

				await DpSqlServerManager.RefreshAsync();

				if (null != DpSqlServerManager.Errors) errorList.AddRange(DpSqlServerManager.Errors);

				Dp.Client.DpSqlServerManagerHelper DpSqlServerManagerHelper = new Dp.Client.DpSqlServerManagerHelper(IComputer);


				await DpSqlServerManagerHelper.RefreshAsync();

				if (null != DpSqlServerManagerHelper.Errors) errorList.AddRange(DpSqlServerManagerHelper.Errors);

				Dp.Client.ExchangeManager ExchangeManager = new Dp.Client.ExchangeManager(IComputer);

				await ExchangeManager.RefreshAsync();

				if (null != ExchangeManager.Errors) errorList.AddRange(ExchangeManager.Errors);

				Dp.Client.DpExchangeManager DpExchangeManager = new Dp.Client.DpExchangeManager(IComputer);

				await DpExchangeManager.RefreshAsync();

				if (null != DpExchangeManager.Errors) errorList.AddRange(DpExchangeManager.Errors);

				Dp.Client.DpExchangeManagerHelper DpExchangeManagerHelper = new Dp.Client.DpExchangeManagerHelper(IComputer);

				await DpExchangeManagerHelper.RefreshAsync();

				if (null != DpExchangeManagerHelper.Errors) errorList.AddRange(DpExchangeManagerHelper.Errors);

				Dp.Client.FsManager FsManager = new Dp.Client.FsManager(IComputer);

				await FsManager.RefreshAsync();

				if (null != FsManager.Errors) errorList.AddRange(FsManager.Errors);

				Dp.Client.DpFsManager DpFsManager = new Dp.Client.DpFsManager(IComputer);

				await DpFsManager.RefreshAsync();

				if (null != DpFsManager.Errors) errorList.AddRange(DpFsManager.Errors);

				Dp.Client.DpFsManagerHelper DpFsManagerHelper = new Dp.Client.DpFsManagerHelper(IComputer);

				await DpFsManagerHelper.RefreshAsync();

				if (null != DpFsManagerHelper.Errors) errorList.AddRange(DpFsManagerHelper.Errors);

				Dp.Client.OemLayer oemLayer = new Dp.Client.OemLayer(IComputer);


				await oemLayer.RefreshAsync();

				if (null != oemLayer.Errors) errorList.AddRange(oemLayer.Errors);

				


				int countOfErrors = errorList.Count;

				// Fill in the data in the list box.
				LocalConfigurationCommon l = new LocalConfigurationCommon();


				l.InitializeListView(this.listView1);

				l.LoadImages(this.imageList1);
				// Removes the placeholder rows that SetActive added.
				this.listView1.Items.Clear();

				// Shows the SQL row if the FCM license is installed, or the DP SQL license is
				// installed with DP SQL present, or either license is on the media. For example,
				// with only DpSqlLicenseInstalled true and DpSqlServerManager.IsInstalled false,
				// the row is left out.
				if (oemLayer.FcmLicenseInstalled || ((oemLayer.DpSqlLicenseInstalled && DpSqlServerManager.IsInstalled) || (oemLayer.FcmLicenseOnMedia || oemLayer.DpSqlLicenseOnMedia)))
				{

					lvi = l.InitializeSqlSubItems(this.WizardForm.Context["wizardType"], SqlServerManager, DpSqlServerManager, DpSqlServerManagerHelper);

					this.listView1.Items.Add(lvi);

				}

				// Uses the same three-way rule as the SQL row, with the Exchange license and
				// manager.
				if (oemLayer.FcmLicenseInstalled || ((oemLayer.DpExchangeLicenseInstalled && DpExchangeManager.IsInstalled) || (oemLayer.FcmLicenseOnMedia || oemLayer.DpExchangeLicenseOnMedia)))
				{


					lvi = l.InitializeExchangeSubItems(this.WizardForm.Context["wizardType"], ExchangeManager, DpExchangeManager, DpExchangeManagerHelper);

					this.listView1.Items.Add(lvi);

				}

				// The file system row depends only on the FCM license, installed or on the media.
				if (
					oemLayer.FcmLicenseInstalled || oemLayer.FcmLicenseOnMedia
				)
				{

					lvi = l.InitializeFsSubItems(this.WizardForm.Context["wizardType"], FsManager, DpFsManager, DpFsManagerHelper);

					this.listView1.Items.Add(lvi);

				}



				// The default name is kept unless the OEM visibility is TSM or FCMTSM. The chosen
				// name is formatted into the ready-to-use and VSS diagnostics texts.
				string theEdition = "Taltavel Storage FlashCopy Manager";

				if (
					(Dp.Client.OemLayerBase.OemVisibility.TSM == oemLayer.Visibility)
					||
					(Dp.Client.OemLayerBase.OemVisibility.FCMTSM == oemLayer.Visibility)


					)
				{
					theEdition = "Taltavel Storage Manager";

				}



				// Fill in the informational text.
				this.labelCongratulations.Text = Valmebex.Resources.Messages.FmString.CongratsTitle;
				this.labelReadyToUse.Text = string.Format(Valmebex.Resources.Messages.FmString.ProductIsReadyToUse, theEdition);

				string s = string.Format(Valmebex.Resources.Messages.FmString.BestPracticeVssDiagnostics, theEdition);

				this.labelVssDiagnostics.Text = s;
				this.labelVssDiagnostics1.Text = s;



				this.label11.Text = string.Format(Valmebex.Resources.Messages.FmString.ConfigureTsmBeforeVerifying, "TSM");



				// Windows Vista and later report a major version of 6 or higher, while Windows XP
				// reports 5.
				bool osIsVistaOrHigher = (System.Environment.OSVersion.Version.Major >= 6);

				Dp.Client.VssRequestorManager vssRequestorManager = new Dp.Client.VssRequestorManager();

				// A computer with null Details counts as not a Windows client.
				bool isWindowsClient = (null != IComputer.Details) && IComputer.Details.OnWindowsClient;

				// If any of the three conditions holds, both checkboxes are hidden and also
				// unchecked. Unchecking matters because IsOkayToContinue reads Checked, so a
				// hidden box gives DialogResult.OK instead of the designer's default of checked.
				if (!osIsVistaOrHigher || (!vssRequestorManager.IsInstalled) || isWindowsClient)
				{
					// Stop repair on Windows Xp (aka 5.X) doesn't work.
					// Stop repair when not installed.
					this.labelVssDiagnostics.Visible = false;
					this.checkBoxRunVssDiagnostics.Visible = false;
					this.checkBoxRunVssDiagnostics.Checked = false;
					this.labelVssDiagnostics1.Visible = false;
					this.checkBoxRunVssDiagnostics1.Visible = false;
					this.checkBoxRunVssDiagnostics1.Checked = false;

				}
				else
				{
					this.labelVssDiagnostics.Visible = true;
					this.checkBoxRunVssDiagnostics.Visible = true;
					// Restores the last choice, which IsOkayToContinue writes back to the same
					// setting.
					this.checkBoxRunVssDiagnostics.Checked = Valmebex.Ux.Properties.Settings.Default.SelectVssDiagnostics;

					this.labelVssDiagnostics1.Visible = true;
					this.checkBoxRunVssDiagnostics1.Visible = true;
					this.checkBoxRunVssDiagnostics1.Checked = Valmebex.Ux.Properties.Settings.Default.SelectVssDiagnostics;
				}



			}
			catch (Exception Ex)
			{
				Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, Ex);


			}

		}

		/// <summary>
		/// Always allows the wizard to continue. The choice is passed back through result: Yes when
		/// diagnostics are selected, OK otherwise. It reads the checkbox in the panel that
		/// SetActive showed, using the same executeMacros test, and stores that choice in the
		/// setting.
		/// </summary>
		public override bool IsOkayToContinue(ref System.Windows.Forms.DialogResult result)
		{
			bool bReturn = true;

			if ("true".Equals(this.WizardForm.Context["executeMacros"].ToLower()))
			{
				if (this.checkBoxRunVssDiagnostics.Checked)
				{
					result = DialogResult.Yes;

					Valmebex.Ux.Properties.Settings.Default.SelectVssDiagnostics = true;

				}
				else
				{
					result = DialogResult.OK;

					Valmebex.Ux.Properties.Settings.Default.SelectVssDiagnostics = false;
				}
			}
			else
			{

				if (this.checkBoxRunVssDiagnostics1.Checked)
				{
					result = DialogResult.Yes;

					Valmebex.Ux.Properties.Settings.Default.SelectVssDiagnostics = true;

				}
				else
				{
					result = DialogResult.OK;

					Valmebex.Ux.Properties.Settings.Default.SelectVssDiagnostics = false;
				}

			}

			return bReturn;



		}

		/// <summary>
		/// Opens the context's "tsmMacro" text in a modal editor with its save button hidden.
		/// </summary>
		private void linkLabelTsmServerConfiguration_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Valmebex.Diagnostics.Tracing.Tm.TrackUx();



			try
			{


				Valmebex.Ux.Parts.Forms.FormRichTextEditor formTextEditor = new Valmebex.Ux.Parts.Forms.FormRichTextEditor();

				System.Windows.Forms.DialogResult result = DialogResult.None;



				formTextEditor.TextEditor.TextBody = this.WizardForm.Context["tsmMacro"];

				formTextEditor.TextEditor.ShowSaveButton = false;

				result = formTextEditor.ShowDialog();


				if (DialogResult.OK == result)
				{

					// The context is updated before the file is written, so if the write fails the
					// edited text stays in the context but not on disk.
					this.WizardForm.Context["tsmMacro"] = formTextEditor.TextEditor.TextBody;

					// Each piece split on '\n' is written as its own line with the system default
					// encoding, to the path held in "tsmMacroFilename".
					string[] parameters = this.WizardForm.Context["tsmMacro"].Split('\n');

					System.IO.File.WriteAllLines(
						this.WizardForm.Context["tsmMacroFilename"],
						parameters, System.Text.Encoding.Default
					);

				}



			}
			catch (Exception Ex)
			{
				// Failures such as a bad path or a write error are only traced, and nothing is
				// shown to the user.
				Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, Ex);


			}




		}




	}
}
