/*
 * Describes the local machine as a file-system application and exposes it as a single workload.
 * Refresh fills the properties, taking the version from WMI operating-system data and the machine
 * name from the environment. GetWorkloads reads MachineName, so Refresh must run first, or the
 * workload name is null.
 */
using System;
using System.Collections.Generic;
using Valmebex.Model;
using Valmebex.Diagnostics.Tracing;
using System.Management;
using Valmebex.Wmi;
using Valmebex.Resources.Messages;
using System.Management.Automation;

namespace Dp.Client
{
    public class FsManagerBase : IApplication
    {
        public bool IsModel { get; set; }
        public string ModelFilename { get; set; }

        public string Name { get; set; }
        public string Version { get; set; }
        public bool IsInstalled { get; set; }
        public string MachineName { get; set; }

        #region Public Methods
        /// <summary>
        /// Resets the model flags and repopulates every property. If the WMI version lookup throws,
        /// the properties already assigned keep their new values, MachineName keeps its previous
        /// value, and the exception is only traced.
        /// </summary>
        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                this.IsModel = false;
                this.ModelFilename = String.Empty;
                this.Name = FmString.FileSystem;
                this.IsInstalled = true;
                this.Version = GetVersion();
                this.MachineName = System.Environment.MachineName;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        /// <summary>
        /// Always returns a list holding exactly one non-clustered file-system workload, named
        /// after MachineName.
        /// </summary>
        public List<IDataWorkload> GetWorkloads()
        {
            Tm.TraceEnter(Tm.TraceFm);
            List<IDataWorkload> dataWorkloads = new List<IDataWorkload>();
            DataWorkload dataWorkload = new DataWorkload()
            {
                Type = DataWorkLoadType.FileSystem,
                Name = this.MachineName,
                IsClustered = false,
                Filename = String.Empty,
            };
            dataWorkloads.Add(dataWorkload);
            Tm.TraceReturn(Tm.TraceFm);
            return dataWorkloads;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Queries operating-system information through FmWmi and returns only the OS version
        /// string; the product type and service pack outputs are discarded.
        /// </summary>
        string GetVersion()
        {
            string productType;
            string servicePack;
            string servicePackMajorNumber;
            string servicePackMinorNumber;
            string osVersion;
            FmWmi wmi = new FmWmi();
            wmi.GetOsInfo(out productType, out servicePack, out servicePackMajorNumber, out servicePackMinorNumber, out osVersion);
            return osVersion;
        }
        #endregion
    }
}
