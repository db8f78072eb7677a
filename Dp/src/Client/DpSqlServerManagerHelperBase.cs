/*
 * Holds two configuration statuses for the SQL workload, one for Tsm and one for Local. Refresh
 * fills them by querying DpCommon in-process. SerializeConfigurationStatus copies both into string
 * properties, and DeserializeConfigurationStatus reads those strings back into the status
 * properties. The string forms let a derived instance obtained from PowerShell recover its
 * statuses. Failures inside Refresh are traced rather than thrown.
 */
using System;

using System.Management.Automation.Runspaces;
using System.Management.Automation;

using Tm = Valmebex.Diagnostics.Tracing.Tm;

namespace Dp.Client

{
    public class DpSqlServerManagerHelperBase
    {
        #region Attributes

        public DpCommon.ConfigurationStatus IsFcmConfiguredForTsm { get; set; }
        public DpCommon.ConfigurationStatus IsFcmConfiguredForLocal { get; set; }


        #endregion

        #region Construction

        public DpSqlServerManagerHelperBase() { }

        #endregion Construction
        #region Serialization

        /// <summary>
        /// String counterparts of the two statuses; only the serialize and deserialize methods here
        /// keep them in step with the status properties.
        /// </summary>
        public string IsFcmConfiguredForTsm_serialized { get; set; }
        public string IsFcmConfiguredForLocal_serialized { get; set; }

        public void SerializeConfigurationStatus()
        {
            Tm.TraceEnter(Tm.TraceFm);

            IsFcmConfiguredForTsm_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForTsm);
            IsFcmConfiguredForLocal_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForLocal);

            Tm.TraceReturn(Tm.TraceFm);
        }

        public void DeserializeConfigurationStatus()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // A null or empty string leaves the matching status unchanged, so an object carrying
            // only one string updates only that status.
            if (!string.IsNullOrEmpty(IsFcmConfiguredForTsm_serialized))
            {
                IsFcmConfiguredForTsm = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForTsm_serialized);
            }

            if (!string.IsNullOrEmpty(IsFcmConfiguredForLocal_serialized))
            {
                IsFcmConfiguredForLocal = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForLocal_serialized);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }


        #endregion Serialization

        #region Methods

        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // Local is fetched first: if it throws, neither value changes; if only the Tsm
                // call throws, Local is updated and Tsm keeps its old value.
                IsFcmConfiguredForLocal = GetIsFcmConfiguredForLocal();
                IsFcmConfiguredForTsm = GetIsFcmConfiguredForTsm();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Each call creates its own DpCommon instance; no state is cached between the two queries.
        /// </summary>
        private DpCommon.ConfigurationStatus GetIsFcmConfiguredForLocal()
        {
            DpCommon obj = new DpCommon();
            return obj.IsFcmConfiguredForLocal(DpCommon.WorkloadType.SQL);
        }

        private DpCommon.ConfigurationStatus GetIsFcmConfiguredForTsm()
        {
            DpCommon obj = new DpCommon();
            return obj.IsFcmConfiguredForTsm(DpCommon.WorkloadType.SQL);
        }
        #endregion
    }
}
