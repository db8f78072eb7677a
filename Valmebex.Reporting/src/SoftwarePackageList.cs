#region Header

// SoftwarePackageList.cs - Fm

#endregion Header

#region Using Directives

using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;
using Valmebex.ManagedCapacity;
using Valmebex.Model;
using Valmebex.Diagnostics.Tracing;
using Dp.Client;
using Valmebex.Resources.Messages;
using Ibm.Vss;

#endregion Using Directives

namespace Valmebex.Reporting
{
    /// <summary>
    /// Rows of installed software for one computer. RefreshAsync queries a fixed sequence of
    /// product managers and copies their errors into Errors instead of throwing them.
    /// </summary>
    public class SoftwarePackageList : List<SoftwarePackage>
    {
        /// <summary>
        /// Stores PowerShell errors that occur during the asynchronous call. You can
        /// examine this collection to obtain detailed information about each error, including
        /// the error message and position within the call.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }

        /// <summary>
        /// This is the target machine. It is passed unchanged to every manager constructor; when it
        /// is null, rows are labelled with the local machine name.
        /// </summary>
        public IComputer Computer { get; set; }

        /// <summary>
        /// This sets Computer and an empty Errors list, which is the same state GetDataSource
        /// builds with the parameterless constructor and an initializer.
        /// </summary>
        public SoftwarePackageList(IComputer Computer)
        {
          this.Errors = new List<ErrorRecord>();
          this.Computer = Computer;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public SoftwarePackageList()
        {
            Errors = new List<ErrorRecord>();
        }

        /// <summary>
        /// Rows are appended and existing ones are kept, so a second call adds a second set. The
        /// managers run one after another, each awaited before the next is created.
        /// </summary>
        public async Task RefreshAsync()
        {
            try
            {
                Tm.TraceEnter(Tm.TraceFm);

                Tm.TraceInformation(Tm.TraceFm, "FCM");

                string tmpName;

                if (Computer != null)
                {
                    // Only the first dot-separated label is kept: "host.domain.local" becomes
                    // "host", and a name with no dot stays whole. A null Name throws here and ends
                    // in the catch block.
                    tmpName = Computer.Name.Split('.')[0];
                }
                else
                {
                    tmpName = Environment.MachineName;
                }
          var name = tmpName;
                

                // The base product row below is added without any installed check, using whatever
                // Version this manager reports.
                DpFsManager dpManagerTemp = new DpFsManager(Computer);
                await dpManagerTemp.RefreshAsync();
                // Manager errors are appended and the refresh goes on, so one failing product does
                // not stop the later ones. A null Errors list is tolerated.
                if (dpManagerTemp.Errors != null && dpManagerTemp.Errors.Count > 0)
                    Errors.AddRange(dpManagerTemp.Errors);

                var version = dpManagerTemp.Version;
                this.Add(new SoftwarePackage() { Computer = name, Name = "Taltavel Storage FlashCopy Manager", Version = version , Description = FmString.SnapshotManagement});

                var languagePacks = dpManagerTemp.LanguagePacks;
                // Each language code other than ENU, in any letter case, adds a row that reuses
                // the base version. For example, packs {"ENU", "DEU"} add one row named "... -
                // DEU".
                foreach (string lang in languagePacks)
                {
                    if(!lang.Equals("ENU", StringComparison.OrdinalIgnoreCase))
                        this.Add(new SoftwarePackage() { Computer = name, Name = "Taltavel Storage FlashCopy Manager - " + lang, Version = version, Description = FmString.LanguagePack });
                }


                Tm.TraceInformation(Tm.TraceFm, "SQL");
                DpSqlServerManager dpSqlServerManagerTemp = new DpSqlServerManager(Computer);
                await dpSqlServerManagerTemp.RefreshAsync();
                if (dpSqlServerManagerTemp.Errors != null && dpSqlServerManagerTemp.Errors.Count > 0)
                    Errors.AddRange(dpSqlServerManagerTemp.Errors);


                // SQL, Exchange and VSS Requestor get a main row only when IsInstalled is true.
                if (dpSqlServerManagerTemp.IsInstalled)
                    this.Add(new SoftwarePackage() { Computer = name, Name = FmString.DataProtectionForSQL, Version = dpSqlServerManagerTemp.Version, Description = FmString.ProtectsSQLServerData });

                // These language-pack rows do not depend on IsInstalled, so they are added
                // whenever the manager lists packs.
                foreach (string lang in dpSqlServerManagerTemp.LanguagePacks)
                {
                    if (!lang.Equals("ENU", StringComparison.OrdinalIgnoreCase))
                        this.Add(new SoftwarePackage() { Computer = name, Name = FmString.DataProtectionForSQL + " - " + lang, Version = dpSqlServerManagerTemp.Version, Description = FmString.LanguagePack});
                }


                Tm.TraceInformation(Tm.TraceFm, "Exchange");
                DpExchangeManager dpExchangeManager = new DpExchangeManager(Computer);
                await dpExchangeManager.RefreshAsync();
                if (dpExchangeManager.Errors != null && dpExchangeManager.Errors.Count > 0)
                    Errors.AddRange(dpExchangeManager.Errors);


                if (dpExchangeManager.IsInstalled)
                    this.Add(new SoftwarePackage() { Computer = name, Name = FmString.DataProtectionForExchange, Version = dpExchangeManager.Version, Description = FmString.ProtectsExchangeServerData });

                foreach (string lang in dpExchangeManager.LanguagePacks)
                {
                    if (!lang.Equals("ENU", StringComparison.OrdinalIgnoreCase))
                        this.Add(new SoftwarePackage() { Computer = name, Name = FmString.DataProtectionForExchange + " - " + lang, Version = dpExchangeManager.Version, Description = FmString.LanguagePack });
                }

                Tm.TraceInformation(Tm.TraceFm, "VSS");
                VssRequestorManager vssRequestorManager = new VssRequestorManager(Computer);
                await vssRequestorManager.RefreshAsync();
                if (vssRequestorManager.Errors != null && vssRequestorManager.Errors.Count > 0)
                    Errors.AddRange(vssRequestorManager.Errors);


                if (vssRequestorManager.IsInstalled)
                  this.Add(new SoftwarePackage() { Computer = name, Name = FmString.VSSRequestor , Version = vssRequestorManager.Version, Description = FmString.ProvidesVSSRequestorSnapshotSupport});

                foreach (string lang in vssRequestorManager.LanguagePacks)
                {
                    if (!lang.Equals("ENU", StringComparison.OrdinalIgnoreCase))
                        this.Add(new SoftwarePackage() { Computer = name, Name = FmString.VSSRequestor + " - " + lang, Version = vssRequestorManager.Version, Description = FmString.LanguagePack });
                }

                Tm.TraceInformation(Tm.TraceFm, "IBM VSS Provider");
                IbmVss ibmVss = new IbmVss(Computer);
                await ibmVss.RefreshAsync();
                if (ibmVss.Errors != null && ibmVss.Errors.Count > 0)
                  Errors.AddRange(ibmVss.Errors);

                // The IBM providers expose no IsInstalled flag, so a non-null, non-empty Version
                // is the presence test.
                if (ibmVss.Version != null && ibmVss.Version.Length > 0)
                    this.Add(new SoftwarePackage() { Computer = name, Name = FmString.IBMSystemStorageForVSSAndVDSProvider, Version = ibmVss.Version, Description = FmString.ProvidesVSSSupportForDSxxxxAndSVC });

                Tm.TraceInformation(Tm.TraceFm, "IBM XIV VSS Provider");
                IbmXivVss ibmXivVss = new IbmXivVss(Computer);
                await ibmXivVss.RefreshAsync();
                if (ibmXivVss.Errors != null && ibmXivVss.Errors.Count > 0)
                  Errors.AddRange(ibmXivVss.Errors);

                if (ibmXivVss.Version != null && ibmXivVss.Version.Length > 0)
                    this.Add(new SoftwarePackage() { Computer = name, Name = FmString.IbmXivVssProvider, Version = ibmXivVss.Version, Description = FmString.ProvidesVssSupportForXiv });

            }
            catch (Exception x)
            {
                // The exception is traced and added to Errors, so callers see an error for it.
                Tm.TraceException(Tm.TraceFm, x);
                // Any exception skips every manager after the failing one. Rows added before it
                // stay in the list.
                Errors.Add(new ErrorRecord(x, "SoftwarePackageListRefresh", ErrorCategory.NotSpecified, Computer));
            }
            // This runs on both paths, because the catch block does not rethrow.
            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
