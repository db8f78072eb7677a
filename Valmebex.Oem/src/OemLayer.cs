/*
 * Works out which product brand, brand name and feature visibility to show by checking whether
 * known license files exist and match expected hash strings, first at installed locations and then
 * on install media. One private instance is built when the type initializes: it scans once, then
 * starts a file watcher on the component root. Every static property read runs Refresh again,
 * which detects licenses and then derives brand and visibility from the flags it just set.
 * Created, deleted or renamed .lic files trigger the same Refresh and then publish true on
 * TitlesRefreshed. The instance fields are shared between the property getters and the watcher
 * callbacks.
 */
using System;
using System.IO;

using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;

namespace Valmebex.Oem
{
    /// <summary>
    ///     Class name: OemLayer.
    /// </summary>
    public sealed class OemLayer
    {
        /// <summary>
        ///     OEM branding: FCM, TSM.
        /// </summary>
        public enum OemBrand
        {
            #region public enum OemBrand

            FCM,
            TSM,
            /// <summary>
            /// NONE is set only when no license passes at either the installed or the media tier;
            /// brand name and visibility then still take the FCM values.
            /// </summary>
            NONE

            #endregion
        }

        /// <summary>
        ///     OEM visibility: FCM, FCMTSM, TSM.
        /// </summary>
        public enum OemVisibility
        {
            #region public enum OemVisibility

            FCM,
            /// <summary>
            /// FCMTSM is chosen when an FCM license and at least one SQL or Exchange license pass
            /// at the same tier.
            /// </summary>
            FCMTSM,
            TSM

            #endregion
        }

        /// <summary>
        /// Each expected hash is compared verbatim against FileHash.Hash of a license file; one
        /// constant serves the media copy, the installed copy and any default copy of that license.
        /// </summary>
        private const string FcmLicenseHash = "D6-DF-68-16-41-05-EF-57-27-92-D9-B2-27-74-D4-01-DA-C2-24-7B";
        private const string DpSqlLicenseHash = "B3-57-AA-F4-21-BD-4B-F5-F6-24-B8-A8-CE-AF-9F-FB-2E-23-25-B3";
        private const string DpExchangeLicenseHash = "DD-E2-69-58-1C-9F-50-2B-10-45-20-B0-5E-8C-8D-B0-43-21-44-78";

        /// <summary>
        /// Built by the static initializer, so the first touch of any static member runs a full
        /// license scan and sets up the watcher.
        /// </summary>
        private static readonly OemLayer _instance = new OemLayer();
        /// <summary>
        /// HandleLicenseChange sets this to true after each re-scan; reading it never triggers a
        /// scan.
        /// </summary>
        private readonly FmObservable<bool> _titlesRefreshed = new FmObservable<bool>();

        /// <summary>
        /// Brand, brand name and visibility are rewritten by each DetermineBrandAndVisibility call,
        /// always as a set of three.
        /// </summary>
        private OemBrand _brand;
        /// <summary>
        /// The six license flags are overwritten on every DetectLicenses call and keep no earlier
        /// result.
        /// </summary>
        private bool _dpExchangeLicenseInstalled;
        private bool _dpExchangeLicenseOnMedia;
        private bool _dpSqlLicenseInstalled;
        private bool _dpSqlLicenseOnMedia;
        private bool _fcmLicenseInstalled;
        private bool _fcmLicenseOnMedia;
        /// <summary>
        /// Assigned even when the component root is missing, but in that case it is never
        /// configured or enabled.
        /// </summary>
        private FileSystemWatcher _licenseWatcher;

        private string _brandName;
        private OemVisibility _visibility;

        #region constructor

        private OemLayer()
        {
            #region Eab003 --- Enter

            Tm.TraceEnter(Tm.TraceFm);

            #endregion Eab003 --- Enter

            // Refresh runs before monitoring starts, so the fields hold values before any watcher
            // event can call Refresh.
            Refresh();
            EnableLicenseMonitoring();

            #region Eab003 --- Return

            Tm.TraceReturn(Tm.TraceFm);

            #endregion Eab003 --- Return
        }

        #endregion constructor

        #region public properties

        public static string BrandName
        {
            get
            {
                // Every read rescans the disk, with up to ten CheckLicense calls and the hashing
                // they do. Two property reads in a row are two separate scans, so their values can
                // differ if files change in between.
                _instance.Refresh();
                return _instance._brandName;
            }
        }

        public static OemBrand Brand
        {
            get
            {
                _instance.Refresh();
                return _instance._brand;
            }
        }

        public static OemVisibility Visibility
        {
            get
            {
                _instance.Refresh();
                return _instance._visibility;
            }
        }

        public static bool FcmLicenseInstalled
        {
            #region Eab005 --- public static bool FcmLicenseInstalled { get; }

            get
            {
                _instance.Refresh();
                return _instance._fcmLicenseInstalled;
            }

            #endregion Eab005 --- public static bool FcmLicenseInstalled { get; }
        }

        public static bool DpSqlLicenseInstalled
        {
            #region Eab006 --- public static bool DpSqlLicenseInstalled { get; }

            get
            {
                _instance.Refresh();
                return _instance._dpSqlLicenseInstalled;
            }

            #endregion Eab006 --- public static bool DpSqlLicenseInstalled { get; }
        }

        public static bool DpExchangeLicenseInstalled
        {
            #region Eab007 --- public static bool DpExchangeLicenseInstalled { get; }

            get
            {
                _instance.Refresh();
                return _instance._dpExchangeLicenseInstalled;
            }

            #endregion Eab007 --- public static bool DpExchangeLicenseInstalled { get; }
        }

        public static bool FcmLicenseOnMedia
        {
            #region Eab008 --- public static bool FcmLicenseOnMedia { get; }

            get
            {
                _instance.Refresh();
                return _instance._fcmLicenseOnMedia;
            }

            #endregion Eab008 --- public static bool FcmLicenseOnMedia { get; }
        }

        public static bool DpSqlLicenseOnMedia
        {
            #region Eab009 --- public static bool DpSqlLicenseOnMedia { get; }

            get
            {
                _instance.Refresh();
                return _instance._dpSqlLicenseOnMedia;
            }

            #endregion Eab009 --- public static bool DpSqlLicenseOnMedia { get; }
        }

        public static bool DpExchangeLicenseOnMedia
        {
            #region Eab010 --- public static bool DpExchangeLicenseOnMedia { get; }

            get
            {
                _instance.Refresh();
                return _instance._dpExchangeLicenseOnMedia;
            }

            #endregion Eab010 --- public static bool DpExchangeLicenseOnMedia { get; }
        }

        #endregion public properties

        #region public static FmObservable<bool> TitlesRefreshed;

        public static FmObservable<bool> TitlesRefreshed
        {
            #region public static FmObservable<bool> TitlesRefreshed { get; }

            // Returns the observable directly without a refresh, unlike the other properties.
            get { return _instance._titlesRefreshed; }

            #endregion public static FmObservable<bool> TitlesRefreshed { get; }
        }

        #endregion public static FmObservable<bool> TitlesRefreshed

        //--------------------------------------------------------------------------
        //
        //  METHODS
        //
        //--------------------------------------------------------------------------

        #region public static methods

        public static bool CheckLicense(string licenseFile, string hash)
        {
            // Stays false unless a file is found and its hash matches; a null or empty path
            // returns false without touching the disk.
            bool licenseValid = false;

            if (!string.IsNullOrEmpty(licenseFile))
            {
                lock (new object())
                {
                    try
                    {
                        var licenseDir = Path.GetDirectoryName(licenseFile);
                        // GetDirectoryName gives null for a root path, so a root path or a missing
                        // folder counts as not licensed.
                        if (licenseDir == null || !Directory.Exists(licenseDir))
                        {
                            licenseValid = false;
                        }
                        else if (File.Exists(licenseFile))
                        {
                            var licenseHash = new FileHash(licenseFile);
                            // The comparison is exact and case-sensitive, so a hash that differs
                            // only in letter case or separators does not match.
                            licenseValid = licenseHash.Hash.Equals(hash);
                        }
                    }
                    catch (Exception ex)
                    {
                        // IO or access errors are traced and the method returns false instead of
                        // throwing.
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }

            return licenseValid;
        }

        public static bool IsConnectedToFcmServer()
        {
            // The TCPS option is upper-cased before an ordinal compare, so "FlashCopyManager" in
            // the option file also yields true.
            var qsServerType = DpCommon.GetOption(Files.VssRequestorOptFile, "TCPS").ToUpperInvariant();

            if (qsServerType.Equals("FLASHCOPYMANAGER", StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        #endregion public static methods

        //--------------------------------------------------------------------------
        //
        //  METHODS
        //
        //--------------------------------------------------------------------------

        #region private methods

        private void Refresh()
        {
            #region Eab013 --- Enter

            Tm.TraceEnter(Tm.TraceFm);

            #endregion Eab013 --- Enter

            // DetermineBrandAndVisibility reads the flags set here, so this call has to come
            // first.
            DetectLicenses();
            DetermineBrandAndVisibility();

            #region Eab013 --- Return

            Tm.TraceReturn(Tm.TraceFm);

            #endregion Eab013 --- Return
        }

        private void DetectLicenses()
        {
            #region Eab014 --- Enter

            Tm.TraceEnter(Tm.TraceFm);

            #endregion Eab014 --- Enter

            try
            {
                // Media results are computed on every scan but only decide the brand when no
                // installed license passes.
                _fcmLicenseOnMedia = CheckLicense(Files.FcmLicenseFileOnMedia, FcmLicenseHash);
                Tm.TraceInformation(Tm.TraceFm, "{0} - fcm license on media: {1}",
                                    _fcmLicenseOnMedia, Files.FcmLicenseFileOnMedia);

                _dpSqlLicenseOnMedia = CheckLicense(Files.DpSqlLicenseFileOnMedia, DpSqlLicenseHash);
                Tm.TraceInformation(Tm.TraceFm, "{0} - dp sql license on media: {1}",
                                    _dpSqlLicenseOnMedia, Files.DpSqlLicenseFileOnMedia);

                _dpExchangeLicenseOnMedia = CheckLicense(Files.DpExchangeLicenseFileOnMedia, DpExchangeLicenseHash);
                Tm.TraceInformation(Tm.TraceFm, "{0} - dp exchange license on media: {1}",
                                    _dpExchangeLicenseOnMedia, Files.DpExchangeLicenseFileOnMedia);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // The FCM license has no default-location fallback, unlike the SQL and Exchange
            // licenses below.
            _fcmLicenseInstalled = CheckLicense(Files.FcmLicenseFile, FcmLicenseHash);
            Tm.TraceInformation(Tm.TraceFm, "fcm license: {0}", _fcmLicenseInstalled);

            _dpSqlLicenseInstalled = CheckLicense(Files.DpSqlLicenseFile, DpSqlLicenseHash);
            if (!_dpSqlLicenseInstalled)
            {
                // If the installed SQL license is missing or does not match, the default copy is
                // checked instead.
                _dpSqlLicenseInstalled = CheckLicense(Files.DpSqlLicenseFileDefault, DpSqlLicenseHash);
                if (_dpSqlLicenseInstalled)
                {
                    try
                    {
                        // A valid default copy is copied to the installed location without
                        // overwriting, and the copy is checked again. With no installed file this
                        // gives true. If a non-matching installed file is already there, Copy
                        // throws, the error is traced and the flag stays true from the default
                        // check.
                        File.Copy(Files.DpSqlLicenseFileDefault, Files.DpSqlLicenseFile, false);
                        _dpSqlLicenseInstalled = CheckLicense(Files.DpSqlLicenseFile, DpSqlLicenseHash);
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
            Tm.TraceInformation(Tm.TraceFm, "dp sql license: {0}", _dpSqlLicenseInstalled);

            _dpExchangeLicenseInstalled = CheckLicense(Files.DpExchangeLicenseFile, DpExchangeLicenseHash);
            if (!_dpExchangeLicenseInstalled)
            {
                // The same default-copy fallback as for SQL, applied to the Exchange license.
                _dpExchangeLicenseInstalled = CheckLicense(Files.DpExchangeLicenseFileDefault, DpExchangeLicenseHash);
                if (_dpExchangeLicenseInstalled)
                {
                    try
                    {
                        File.Copy(Files.DpExchangeLicenseFileDefault, Files.DpExchangeLicenseFile, false);
                        _dpExchangeLicenseInstalled = CheckLicense(Files.DpExchangeLicenseFile, DpExchangeLicenseHash);
                    }
                    catch (Exception ex)
                    {
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
            }
            Tm.TraceInformation(Tm.TraceFm, "dp exchange license: {0}", _dpExchangeLicenseInstalled);

            #region Eab014 --- Return

            Tm.TraceReturn(Tm.TraceFm);

            #endregion Eab014 --- Return
        }

        private void DetermineBrandAndVisibility()
        {
            #region Eab015 --- Enter

            Tm.TraceEnter(Tm.TraceFm);

            #endregion Eab015 --- Enter

            // Worked cases for installed licenses: SQL plus FCM gives TSM with FCMTSM visibility;
            // Exchange only gives TSM with TSM visibility; FCM only gives FCM with FCM visibility.
            if ((_dpSqlLicenseInstalled || _dpExchangeLicenseInstalled) && _fcmLicenseInstalled)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM.ToString());
                _brand = OemBrand.TSM;
                _brandName = FmString.BrandNameTSM;
                _visibility = OemVisibility.FCMTSM;
            }
            else if ((_dpSqlLicenseInstalled || _dpExchangeLicenseInstalled) && !_fcmLicenseInstalled)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM.ToString());
                _brand = OemBrand.TSM;
                _brandName = FmString.BrandNameTSM;
                _visibility = OemVisibility.TSM;
            }
            else if (_fcmLicenseInstalled)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.FCM.ToString());
                _brand = OemBrand.FCM;
                _brandName = FmString.BrandNameFCM;
                _visibility = OemVisibility.FCM;
            }
            else
            {
                // Reached only when no installed license passed, so media licenses decide the
                // brand.
                DetermineBrandAndVisibilityOnMedia();
            }

            #region Eab015 --- Return

            Tm.TraceReturn(Tm.TraceFm);

            #endregion Eab015 --- Return
        }

        private void DetermineBrandAndVisibilityOnMedia()
        {
            #region Eab: OnMedia --- Enter

            Tm.TraceEnter(Tm.TraceFm);

            #endregion Eab: OnMedia --- Enter

            // The same decision table as for installed licenses, applied to the media flags.
            if ((_dpSqlLicenseOnMedia || _dpExchangeLicenseOnMedia) && _fcmLicenseOnMedia)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM.ToString());
                _brand = OemBrand.TSM;
                _brandName = FmString.BrandNameTSM;
                _visibility = OemVisibility.FCMTSM;
            }
            else if ((_dpSqlLicenseOnMedia || _dpExchangeLicenseOnMedia) && !_fcmLicenseOnMedia)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.TSM.ToString());
                _brand = OemBrand.TSM;
                _brandName = FmString.BrandNameTSM;
                _visibility = OemVisibility.TSM;
            }
            else if (_fcmLicenseOnMedia)
            {
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.FCM.ToString());
                _brand = OemBrand.FCM;
                _brandName = FmString.BrandNameFCM;
                _visibility = OemVisibility.FCM;
            }
            else
            {
                // No license passed at either tier; FCM naming and visibility are used with the
                // NONE brand.
                Tm.TraceInformation(Tm.TraceFm, "brand: {0}", OemBrand.NONE.ToString());
                _brand = OemBrand.NONE;
                _brandName = FmString.BrandNameFCM;
                _visibility = OemVisibility.FCM;
            }

            #region Eab: OnMedia --- Return

            Tm.TraceReturn(Tm.TraceFm);

            #endregion Eab: OnMedia --- Return
        }

        private void EnableLicenseMonitoring()
        {
            #region Eab016 --- Initialize FileSystemWatcher

            // Without a valid root the method returns before setting Path or enabling events, so
            // later license changes trigger no refresh.
            _licenseWatcher = new FileSystemWatcher();
            if (String.IsNullOrEmpty(Folders.ComponentRoot) || !Directory.Exists(Folders.ComponentRoot))
            {
                Tm.TraceInformation(Tm.TraceFm, "Could not enable license monitoring. {0} does not exist", Folders.ComponentRoot);
                return;
            }
            _licenseWatcher.Path = Folders.ComponentRoot;
            // All .lic files under the root and its subfolders are watched. Changed events are not
            // subscribed, so rewriting a license file in place does not trigger a refresh.
            _licenseWatcher.Filter = "*.lic";
            _licenseWatcher.IncludeSubdirectories = true;

            #endregion Eab016 --- Initialize FileSystemWatcher

            #region Eab016 --- Add Event Handlers

            _licenseWatcher.Created += OnCreatedOrDeleted;
            _licenseWatcher.Deleted += OnCreatedOrDeleted;
            _licenseWatcher.Renamed += OnRenamed;

            #endregion Eab016 --- Add Event Handlers

            // Events start only after the path, filter and handlers are set.
            _licenseWatcher.EnableRaisingEvents = true;
        }

        private void OnCreatedOrDeleted(Object sender, FileSystemEventArgs e)
        {
            // ChangeType text such as "Created" or "Deleted" is used only in the trace message.
            HandleLicenseChange(e.FullPath, e.ChangeType.ToString());
        }

        private void OnRenamed(Object sender, RenamedEventArgs e)
        {
            // For a rename, FullPath is the file's new path.
            HandleLicenseChange(e.FullPath, e.ChangeType.ToString());
        }

        private void HandleLicenseChange(String fullPath, String changeType)
        {
            Tm.TraceInformation(Tm.TraceFm, "License File {0} was {1}", fullPath, changeType);

            // Refresh runs before the observable update, so subscribers reacting to true find
            // fields that already reflect the change.
            Refresh();
            _titlesRefreshed.Update(true);
        }

        #endregion private methods
    }
}
