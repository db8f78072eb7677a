/*
 * Decides which product licenses are present by hashing license files and comparing them with
 * expected values, then derives a brand, display name and visibility from those flags and reads
 * connection and operating system state. Refresh runs these steps in a fixed order: license
 * detection first, because branding reads the license flags, and branding before the standalone
 * check, because that check reads Visibility. EnableLicenseMonitoring watches for license files
 * under the component root and, on any create, delete or rename, reruns Refresh and sets
 * _titlesRefreshed to true.
 */
using System;
using System.IO;

using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Wmi;
using Valmebex.Security;
using System.Data;

namespace Dp.Client
{
    public class OemLayerBase
    {
        public string BrandName
        {
            get;
            set;
        }

        public OemBrand Brand
        {
            get;
            set;
        }

        public OemVisibility Visibility
        {
            get;
            set;
        }

        public bool FcmLicenseInstalled
        {
            get;
            set;
        }

        public bool DpSqlLicenseInstalled
        {
            get;
            set;
        }

        public bool DpExchangeLicenseInstalled
        {
            get;
            set;
        }

        public bool FcmLicenseOnMedia
        {
            get;
            set;
        }

        public bool DpSqlLicenseOnMedia
        {
            get;
            set;
        }

        public bool DpExchangeLicenseOnMedia
        {
            get;
            set;
        }

        /// <summary>
        /// License changes are signalled through the _titlesRefreshed field, not through this
        /// property.
        /// </summary>
        public FmObservable<bool> TitlesRefreshed
        {
            get;
            set;
        }

        public bool DpVmwLicenseInstalled
        {
            get;
            set;
        }

        public bool IsConnectedToFcmServer
        {
            get;
            set;
        }

        public bool InStandaloneMode
        {
            get;
            set;
        }

        public bool IsWindowsClientOS
        {
            get;
            set;
        }

        /// <summary>
        /// Created by EnableLicenseMonitoring and replaced each time it is called.
        /// </summary>
        protected FileSystemWatcher _licenseWatcher;

        /// <summary>
        /// Set to true by HandleLicenseChange after each refresh caused by a license file change.
        /// </summary>
        protected FmObservable<bool> _titlesRefreshed = new FmObservable<bool>();

        public OemLayerBase()
        {
        }

        /// <summary>
        /// Returns true only if licenseFile is non-empty, its folder and the file both exist, and
        /// the computed hash string equals hash under ordinal comparison, so case and separator
        /// format must match what FileHash.Hash yields. A missing folder, a missing file or any
        /// exception gives false.
        /// </summary>
        public bool CheckLicense(string licenseFile, string hash)
        {
            var retVal = false;
            object syncObject;

            if (!string.IsNullOrEmpty(licenseFile))
            {
                syncObject = new System.Object();

                lock (syncObject)
                {
                    try
                    {
                        var licenseFolder = Path.GetDirectoryName(licenseFile);

                        // GetDirectoryName returns null for a root path, which is treated the same
                        // as a missing folder.
                        if (licenseFolder == null || !Directory.Exists(licenseFolder))
                        {
                            retVal = false;
                        }
                        else if (File.Exists(licenseFile))
                        {
                            var fileHash = new FileHash(licenseFile);
                            retVal = fileHash.Hash.Equals(hash);
                        }
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The watcher is created before the folder check, so the field is non-null even when
        /// monitoring could not be enabled; in that case no events are attached.
        /// </summary>
        public void EnableLicenseMonitoring()
        {
            _licenseWatcher = new FileSystemWatcher();

            if (string.IsNullOrEmpty(Folders.ComponentRoot) || !Directory.Exists(Folders.ComponentRoot))
            {
                Tm.TraceInformation(Tm.TraceFm, "Could not enable license monitoring. {0} does not exist", Folders.ComponentRoot);
                return;
            }

            _licenseWatcher.Path = Folders.ComponentRoot;
            _licenseWatcher.Filter = "*.lic";
            // Subfolders are included, so a license file anywhere below the component root
            // triggers a refresh.
            _licenseWatcher.IncludeSubdirectories = true;

            _licenseWatcher.Created += OnCreatedOrDeleted;
            _licenseWatcher.Deleted += OnCreatedOrDeleted;
            _licenseWatcher.Renamed += OnRenamed;
            // Raising is switched on only after all handlers are attached, so no event arrives
            // before its handler exists.
            _licenseWatcher.EnableRaisingEvents = true;
        }

        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);

            DetectLicenses();
            DetermineBrandAndVisibility();

            IsConnectedToFcmServer = IsConnectedToFcmServerEx();
            InStandaloneMode = InStandaloneModeEx();
            IsWindowsClientOS = TestForWindowsClientOs();

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Sets the three on-media flags, then the four installed flags. For SQL and Exchange, when
        /// the installed file does not match, the default file is checked instead. If the default
        /// file matches and a target path is configured, it is copied there without overwriting and
        /// the target is checked again. If the copy throws, for example because a file already
        /// exists at the target, the flag stays true from the default check. If the copy succeeds
        /// but the target does not match, the flag becomes false.
        /// </summary>
        private void DetectLicenses()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // These three checks share one try block, so an exception in one skips the
                // on-media flags after it.
                FcmLicenseOnMedia = CheckLicense(Files.FcmLicenseFileOnMedia, "D6-DF-68-16-41-05-EF-57-27-92-D9-B2-27-74-D4-01-DA-C2-24-7B");
                Tm.TraceInformation(Tm.TraceFm, "{0} - fcm license on media: {1}", FcmLicenseOnMedia, Files.FcmLicenseFileOnMedia);

                DpSqlLicenseOnMedia = CheckLicense(Files.DpSqlLicenseFileOnMedia, "B3-57-AA-F4-21-BD-4B-F5-F6-24-B8-A8-CE-AF-9F-FB-2E-23-25-B3");
                Tm.TraceInformation(Tm.TraceFm, "{0} - dp sql license on media: {1}", DpSqlLicenseOnMedia, Files.DpSqlLicenseFileOnMedia);

                DpExchangeLicenseOnMedia = CheckLicense(Files.DpExchangeLicenseFileOnMedia, "DD-E2-69-58-1C-9F-50-2B-10-45-20-B0-5E-8C-8D-B0-43-21-44-78");
                Tm.TraceInformation(Tm.TraceFm, "{0} - dp exchange license on media: {1}", DpExchangeLicenseOnMedia, Files.DpExchangeLicenseFileOnMedia);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // The FCM license has no default-file fallback, unlike SQL and Exchange below.
            FcmLicenseInstalled = CheckLicense(Files.FcmLicenseFile, "D6-DF-68-16-41-05-EF-57-27-92-D9-B2-27-74-D4-01-DA-C2-24-7B");
            Tm.TraceInformation(Tm.TraceFm, "fcm license: {0}", FcmLicenseInstalled);

            DpSqlLicenseInstalled = CheckLicense(Files.DpSqlLicenseFile, "B3-57-AA-F4-21-BD-4B-F5-F6-24-B8-A8-CE-AF-9F-FB-2E-23-25-B3");

            // this is a bit crude, but i just don't know how else to version the license
            // after installation
            if (!DpSqlLicenseInstalled)
            {
                DpSqlLicenseInstalled = CheckLicense(Files.DpSqlLicenseFileDefault, "B3-57-AA-F4-21-BD-4B-F5-F6-24-B8-A8-CE-AF-9F-FB-2E-23-25-B3");

                if (DpSqlLicenseInstalled && !string.IsNullOrEmpty(Files.DpSqlLicenseFile))
                {
                    try
                    {
                        File.Copy(Files.DpSqlLicenseFileDefault, Files.DpSqlLicenseFile, false);
                        DpSqlLicenseInstalled = CheckLicense(Files.DpSqlLicenseFile, "B3-57-AA-F4-21-BD-4B-F5-F6-24-B8-A8-CE-AF-9F-FB-2E-23-25-B3");
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }

            Tm.TraceInformation(Tm.TraceFm, "dp sql license: {0}", DpSqlLicenseInstalled);

            // The VMware flag is traced but plays no part in brand or visibility selection.
            DpVmwLicenseInstalled = CheckLicense(Files.DpVmwLicenseFile, "FE-65-7F-9C-A1-07-93-DA-B4-BD-0A-BF-40-07-53-34-3B-2F-3C-49");
            Tm.TraceInformation(Tm.TraceFm, "dp vmw license: {0}", DpVmwLicenseInstalled);

            // this is a bit crude, but i just don't know how else to version the license
            // after installation
            DpExchangeLicenseInstalled = CheckLicense(Files.DpExchangeLicenseFile, "DD-E2-69-58-1C-9F-50-2B-10-45-20-B0-5E-8C-8D-B0-43-21-44-78");

            if (!DpExchangeLicenseInstalled)
            {
                DpExchangeLicenseInstalled = CheckLicense(Files.DpExchangeLicenseFileDefault, "DD-E2-69-58-1C-9F-50-2B-10-45-20-B0-5E-8C-8D-B0-43-21-44-78");

                if (DpExchangeLicenseInstalled && !string.IsNullOrEmpty(Files.DpExchangeLicenseFile))
                {
                    try
                    {
                        File.Copy(Files.DpExchangeLicenseFileDefault, Files.DpExchangeLicenseFile, false);
                        DpExchangeLicenseInstalled = CheckLicense(Files.DpExchangeLicenseFile, "DD-E2-69-58-1C-9F-50-2B-10-45-20-B0-5E-8C-8D-B0-43-21-44-78");
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }

            Tm.TraceInformation(Tm.TraceFm, "dp exchange license: {0}", DpExchangeLicenseInstalled);

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Picks brand and visibility from the installed flags. SQL or Exchange together with FCM
        /// gives brand TSM and visibility FCMTSM; SQL or Exchange without FCM gives TSM and TSM;
        /// FCM alone gives FCM and FCM. When none of these is installed, the on-media flags decide
        /// instead. Example: only Exchange installed gives brand TSM with visibility TSM.
        /// </summary>
        private void DetermineBrandAndVisibility()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if ((DpSqlLicenseInstalled || DpExchangeLicenseInstalled) && FcmLicenseInstalled)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM);
                Brand = OemBrand.TSM;
                BrandName = "Taltavel Storage Manager";
                Visibility = OemVisibility.FCMTSM;
            }
            else if ((DpSqlLicenseInstalled || DpExchangeLicenseInstalled) && !FcmLicenseInstalled)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM);
                Brand = OemBrand.TSM;
                BrandName = "Taltavel Storage Manager";
                Visibility = OemVisibility.TSM;
            }
            else if (FcmLicenseInstalled)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.FCM);
                Brand = OemBrand.FCM;
                BrandName = "Taltavel Storage FlashCopy Manager";
                Visibility = OemVisibility.FCM;
            }
            else
            {
                DetermineBrandAndVisibilityOnMedia();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Applies the same rules to the on-media flags. When nothing is found, Brand is NONE but
        /// the display name and visibility still take the FCM values, so Visibility is never left
        /// unset here.
        /// </summary>
        private void DetermineBrandAndVisibilityOnMedia()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if ((DpSqlLicenseOnMedia || DpExchangeLicenseOnMedia) && FcmLicenseOnMedia)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM);
                Brand = OemBrand.TSM;
                BrandName = "Taltavel Storage Manager";
                Visibility = OemVisibility.FCMTSM;
            }
            else if ((DpSqlLicenseOnMedia || DpExchangeLicenseOnMedia) && !FcmLicenseOnMedia)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM);
                Brand = OemBrand.TSM;
                BrandName = "Taltavel Storage Manager";
                Visibility = OemVisibility.TSM;
            }
            else if (FcmLicenseOnMedia)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.FCM);
                Brand = OemBrand.FCM;
                BrandName = "Taltavel Storage FlashCopy Manager";
                Visibility = OemVisibility.FCM;
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.NONE);
                Brand = OemBrand.NONE;
                BrandName = "Taltavel Storage FlashCopy Manager";
                Visibility = OemVisibility.FCM;
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        private bool IsConnectedToFcmServerEx()
        {
            // The TCPS option is upper-cased before comparison, so any casing of the value
            // matches.
            bool retVal = DpCommon.GetOption(Files.VssRequestorOptFile, "TCPS").ToUpperInvariant().Equals("FLASHCOPYMANAGER");

            return retVal;
        }

        /// <summary>
        /// True only when Visibility is FCM or FCMTSM and the option check above also passes, so it
        /// depends on DetermineBrandAndVisibility having run first.
        /// </summary>
        private bool InStandaloneModeEx()
        {
            bool retVal = false;

            if ((Visibility == OemVisibility.FCM) || (Visibility == OemVisibility.FCMTSM))
            {
                if (IsConnectedToFcmServerEx())
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// FileSystemWatcher raises this on a thread pool thread, so Refresh and the observable
        /// update run off the caller's thread.
        /// </summary>
        private void OnCreatedOrDeleted(object sender, FileSystemEventArgs e)
        {
            HandleLicenseChange(e.FullPath, e.ChangeType.ToString());
        }

        /// <summary>
        /// For a rename, FullPath is the new path, so the trace shows the name the file now has.
        /// </summary>
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            HandleLicenseChange(e.FullPath, e.ChangeType.ToString());
        }

        /// <summary>
        /// Recomputes every flag rather than only the one for the changed file, then signals
        /// observers through _titlesRefreshed.
        /// </summary>
        private void HandleLicenseChange(string fullPath, string changeType)
        {
            Tm.TraceInformation(Tm.TraceFm, "License File {0} was {1}", fullPath, changeType);

            Refresh();
            _titlesRefreshed.Update(true);
        }

        /// <summary>
        /// Only FCM, FCMTSM and TSM have explicit values (0 to 2); the remaining members take 3 to
        /// 8 in declaration order. This class only assigns the first three.
        /// </summary>
        public enum OemVisibility
        {
            FCM = 0,
            FCMTSM = 1,
            TSM = 2,
            Exchange,
            Read,
            Enable,
            Hide,
            StandAloneVisible,
            WorkstationVisible
        }

        public enum OemBrand
        {
            FCM = 0,
            TSM = 1,
            NONE = 2
        }

        /// <summary>
        /// These numeric values do not match the ProductType codes that WMI returns;
        /// TestForWindowsClientOs maps the codes through an explicit switch instead of casting
        /// them.
        /// </summary>
        public enum WinProductType
        {
            VER_NT_DOMAIN_CONTROLLER = 0,
            VER_NT_SERVER = 1,
            VER_NT_WORKSTATION = 2,
            VER_UNKNOWN = 3
        }

        /// <summary>
        /// Returns false at once if the flag file exists in the snap-in folder. Otherwise it reads
        /// ProductType from each Win32_OperatingSystem row, where WMI uses 1 for a workstation, 2
        /// for a domain controller and 3 for a server. The last row that parses decides the result,
        /// and a non-numeric value leaves the previous mapping in place. A null query result or any
        /// exception gives false.
        /// </summary>
        private bool TestForWindowsClientOs()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var retval = false;

            try
            {
                var testFlagFile = File.Exists(
                    Files.PathCombine(Folders.FmSnapinFolder, "enableMmcOnClientOs.txt"));

                if (!testFlagFile)
                {
                    var os = WinProductType.VER_UNKNOWN;
                    var osType = 0;
                    var teststring = string.Empty;

                    var winManagementProxy = new FmWmi();
                    DataTable osProp = winManagementProxy.RunQuery("SELECT * FROM Win32_OperatingSystem");
                    if (osProp != null)
                    {
                        foreach (DataRow row in osProp.Rows)
                        {
                            teststring = row["ProductType"].ToString();

                            if (int.TryParse(teststring, out osType))
                            {
                                switch (osType)
                                {
                                    case 1:
                                        os = WinProductType.VER_NT_WORKSTATION;
                                        break;
                                    case 2:
                                        os = WinProductType.VER_NT_DOMAIN_CONTROLLER;
                                        break;
                                    case 3:
                                        os = WinProductType.VER_NT_SERVER;
                                        break;
                                    default:
                                        os = WinProductType.VER_UNKNOWN;
                                        break;
                                }
                            }
                        }

                        // Example: ProductType "1" maps to VER_NT_WORKSTATION and gives true,
                        // while "3" maps to VER_NT_SERVER and gives false.
                        retval = (os == WinProductType.VER_NT_WORKSTATION);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return retval;
        }
    }
}
