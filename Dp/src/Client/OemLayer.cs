/*
 * Reports OEM branding, visibility and license state for a target computer. For the local machine
 * it reads these through the base class's Refresh. For a remote computer it runs the
 * Get-FcmMmcPrivateInfo cmdlet over PowerShell and copies the first returned object's values onto
 * this instance. License checks use the same local-or-remote split. Remote failures never
 * propagate: exceptions are traced and swallowed, the last call's PowerShell error records are
 * kept in Errors, and default or fallback values are returned.
 */
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Xml;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;

namespace Dp.Client
{
    public sealed class OemLayer : OemLayerBase
    {
        /// <summary>
        /// Replaced, not appended to, by every remote call, so it holds only the error records from
        /// the most recent remote RefreshAsync or CheckLicenseAsync that reached PowerShell.
        /// </summary>
        public List<System.Management.Automation.ErrorRecord> Errors { get; set; }

        public Valmebex.Model.IComputer Computer { get; set; }

        /// <summary>
        /// One PowerShell helper per instance, shared by both remote paths.
        /// </summary>
        private fm.PowerShellSupport.PoSh _ps = new fm.PowerShellSupport.PoSh();

        /// <summary>
        /// Loads values at once through the base Refresh, so the fallback instance built in
        /// RefreshAsyncHelper already holds locally refreshed values.
        /// </summary>
        public OemLayer()
        {
            Refresh();
        }

        /// <summary>
        /// Constructor OemLayer
        /// </summary>
        /// <param name="Computer"></param>
        public OemLayer(IComputer Computer)
        {
            // Loads no values here; call RefreshAsync before reading the properties.
            this.Computer = Computer;
        }

        public async Task RefreshAsync()
        {
            try
            {
                // A null Computer is treated the same as the local machine.
                if (Computer == null || Computer.IsLocalComputer)
                {
                    Refresh();
                    return;
                }

                // Only the properties listed below are copied from the remote result; Computer
                // keeps this instance's value, and Errors was already set on this instance by the
                // helper.
                OemLayer oemLayer = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                BrandName = oemLayer.BrandName;
                Brand = oemLayer.Brand;
                Visibility = oemLayer.Visibility;
                FcmLicenseInstalled = oemLayer.FcmLicenseInstalled;
                DpSqlLicenseInstalled = oemLayer.DpSqlLicenseInstalled;
                DpExchangeLicenseInstalled = oemLayer.DpExchangeLicenseInstalled;
                DpVmwLicenseInstalled = oemLayer.DpVmwLicenseInstalled;
                FcmLicenseOnMedia = oemLayer.FcmLicenseOnMedia;
                DpSqlLicenseOnMedia = oemLayer.DpSqlLicenseOnMedia;
                DpExchangeLicenseOnMedia = oemLayer.DpExchangeLicenseOnMedia;
                IsConnectedToFcmServer = oemLayer.IsConnectedToFcmServer;
                InStandaloneMode = oemLayer.InStandaloneMode;
                IsWindowsClientOS = oemLayer.IsWindowsClientOS;
            }
            catch (Exception e)
            {
                // On failure the properties keep whatever values they had before the call.
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        private async Task<OemLayer> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            // Returned unchanged when the command yields no objects or throws, which means the
            // caller then copies locally refreshed values.
            OemLayer oemLayer = new OemLayer();

            try
            {
                List<string> computers = new List<string>();

                computers.Add(computerName);
                const string cmd = "Get-FcmMmcPrivateInfo -Name {0}";
                const string piOemLayer = "PiOemLayer";
                // Produces the command text Get-FcmMmcPrivateInfo -Name PiOemLayer.
                string psCommand = string.Format(cmd, piOemLayer);

                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, psCommand, computers, credential, null, null, null);
                Errors = results.Item2;

                // Only the first converted object is used; any further results are ignored.
                List<OemLayer> oemLayers = _ps.GetBaseObjectList<OemLayer>(results.Item1);

                if (oemLayers.Count > 0)
                {
                    oemLayer = oemLayers[0];
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return oemLayer;
        }

        public async Task<bool> CheckLicenseAsync(string licenseFile, string hash)
        {
            bool licenseCheck = false;

            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    //do local
                    licenseCheck = CheckLicense(licenseFile, hash);
                    return licenseCheck;
                }

                licenseCheck = await CheckLicenseAsyncHelper(Computer.Credential, Computer.Name, licenseFile, hash);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return licenseCheck;
        }

        private async Task<bool> CheckLicenseAsyncHelper(PSCredential credential, string computerName, string licenseFile, string hash)
        {
            bool success = false;

            try
            {
                List<string> computers = new List<string>();

                computers.Add(computerName);
                // Builds a PowerShell hashtable literal with each value in single quotes, doubling
                // embedded quotes so they stay literal. For example, licenseFile a'b.lic with hash
                // x gives @{'PiParamLicenseFile'='a''b.lic';'PiParamHash'='x'}. A null argument
                // formats as an empty string.
                string strParameters = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamLicenseFile", licenseFile?.Replace("'", "''"), "PiParamHash", hash?.Replace("'", "''"));
                string cmd = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiCheckLicense", strParameters);

                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, cmd, computers, credential, null, null, null);
                Errors = results.Item2;

                // The first returned value decides the result; with no output the check reports
                // false.
                List<bool> checks = _ps.GetBaseObjectList<bool>(results.Item1);

                if (checks.Count > 0)
                {
                    success = checks[0];
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return success;
        }
    }
}
