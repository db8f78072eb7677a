/*
 * Shows the configuration wizards a user can start for a computer in the console. When the view
 * initializes, it takes its control and shows a waiting row. It then queries the computer through
 * OemLayer and picks one of four wizard lists from the OS type, the licenses found and whether the
 * machine runs 32-bit Windows 6.0. A selection action tagged Start asks the control to run the
 * chosen wizard, and refresh failures during initialization are traced and shown in a message box.
 */
using System;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Valmebex.Ux.Parts.Root;
using Valmebex.Model;
using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Xml;
using Dp.Client;

namespace Valmebex.Ux.Views
{
    public class ConfigurationFormView : Valmebex.Ux.BaseClasses.FmFormView
    {
        /// <summary>
        /// Set in OnInitialize, and both RefreshAsync and OnSelectionAction use it, so both rely on
        /// initialization having run first.
        /// </summary>
        private ConfigurationControl _selectionControl = null;

        public ConfigurationFormView()
        {
        }

        protected override async void OnInitialize(AsyncStatus Configuration)
        {
            base.OnInitialize(Configuration);

            // This is a direct cast outside the try block, so a control of any other type throws
            // InvalidCastException here.
            _selectionControl = (ConfigurationControl)this.Control;
            try
            {
                await this.RefreshAsync();
            }
            catch (Exception ex)
            {
                // If the failure comes after the waiting row was shown, the control keeps showing
                // that row.
                Tm.TraceInformation(Tm.TraceFm, "Loading configuration information failed: {0}", ex);
                MessageBox.Show(ex.Message);
            }
        }

        protected async System.Threading.Tasks.Task RefreshAsync()
        {

            // Each inner array is one row for RefreshData: a tag, a title and a description. The
            // tags tsm, local and exchangeMR recur across the four lists.
            string[][] baseSelection = new string[][]
            {
            new string[] {"tsm", string.Format(FmString.TSMConfiguration, "TSM"), string.Format(FmString.TsmConfigurationDescription, "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager")}
            };

            string[][] baseExchangeSelection = new string[][]
           {
            new string[] {"tsm", string.Format(FmString.TSMConfiguration, "TSM"), string.Format(FmString.TsmConfigurationDescription, "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager")},
            new string[] {"exchangeMR", FmString.ExchangeMRConfiguration, string.Format(FmString.ExchangeMRConfigurationDescription, "Taltavel Storage FlashCopy Manager")}
           };

            string[][] advancedSelection = new string[][]
            {
            new string[] {"tsm", string.Format(FmString.TSMConfiguration, "TSM"), string.Format(FmString.TsmConfigurationDescription, "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager")},
            new string[] {"local", FmString.LocalConfiguration, string.Format(FmString.LocalConfigurationDescription, "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager")}
            };
            string[][] advancedExchangeSelection = new string[][]
            {
            new string[] {"tsm", string.Format(FmString.TSMConfiguration, "TSM"), string.Format(FmString.TsmConfigurationDescription, "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager")},
            new string[] {"local", FmString.LocalConfiguration, string.Format(FmString.LocalConfigurationDescription, "Taltavel Storage FlashCopy Manager", "Taltavel Storage Manager")},
            new string[] {"exchangeMR", FmString.ExchangeMRConfiguration, string.Format(FmString.ExchangeMRConfigurationDescription, "Taltavel Storage FlashCopy Manager")}
            };

            string[][] waitingSelection = new string[][]
            {
            new string[] {"waiting", FmString.InProgress2, FmString.LoadingConfigurationInformation}
            };


            // Shown first so the control has content while the computer details are fetched below.
            _selectionControl.RefreshData(waitingSelection);

            IComputer computer = ScopeNodeManager.GetIComputer((Valmebex.Ux.BaseClasses.FmScopeNode)this.ScopeNode);
            OemLayer oemLayer = new OemLayer(computer);
            bool isWin2008x32OnRemoteClient = false;

            await oemLayer.RefreshAsync();

            // A null computer is treated as local, so the check uses this process's own OS version
            // and bitness.
            if (oemLayer.Computer == null || oemLayer.Computer.IsLocalComputer)
            {
                isWin2008x32OnRemoteClient = System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 0 && !System.Environment.Is64BitOperatingSystem;

                Tm.TraceInformation(Tm.TraceFm, "OSVersion is {0} {1}, Is64BitOperatingSystem = {2}", System.Environment.OSVersion.Version.Major, System.Environment.OSVersion.Version.Minor, System.Environment.Is64BitOperatingSystem);
            }
            else
            {
                // For a remote computer, the reported strings are compared instead. An OsVersion
                // of 6.0.6002 with OsArchitecture 32-bit sets the flag, while 6.1.7601 or 64-bit
                // clears it, and Equals is exact and case-sensitive.
                isWin2008x32OnRemoteClient = oemLayer.Computer.Details.OsVersion.StartsWith("6.0") && oemLayer.Computer.Details.OsArchitecture.Equals("32-bit");

                Tm.TraceInformation(Tm.TraceFm, "OSVersion is {0}, OsArchitecture is {1}", oemLayer.Computer.Details.OsVersion, oemLayer.Computer.Details.OsArchitecture);
            }

            // A Windows client OS gets only tsm. Without an Fcm license installed or on media,
            // exchangeMR is added only when a DpExchange license is found and the flag is clear.
            // With an Fcm license, local is added, and exchangeMR too unless the flag is set. For
            // example, a 64-bit server with an Fcm license on media gets tsm, local and
            // exchangeMR.
            if (oemLayer.IsWindowsClientOS)
            {
                _selectionControl.RefreshData(baseSelection);
            }
            else if (!oemLayer.FcmLicenseInstalled && !oemLayer.FcmLicenseOnMedia)
            {
                if (oemLayer.DpExchangeLicenseInstalled || oemLayer.DpExchangeLicenseOnMedia)
                {
                    if (!isWin2008x32OnRemoteClient)
                        _selectionControl.RefreshData(baseExchangeSelection);
                    else
                        _selectionControl.RefreshData(baseSelection);
                }
                else
                {
                    _selectionControl.RefreshData(baseSelection);
                }
            }
            else if (isWin2008x32OnRemoteClient)
            {
                _selectionControl.RefreshData(advancedSelection);
            }
            else
            {
                _selectionControl.RefreshData(advancedExchangeSelection);
            }

        }

        protected override async void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            string actionTag = (string)action.Tag;
            // Only the Start tag is handled, and any other tag does nothing.
            switch (actionTag)
            {
                case "Start":
                    await _selectionControl.StartSelectedWizard();
                    break;
            }
        }
    }
}
