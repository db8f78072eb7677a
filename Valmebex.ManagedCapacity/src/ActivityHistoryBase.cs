/*
 * Loads an installation path and the pruning and retention settings for two kinds of history from
 * values under one fixed HKEY_LOCAL_MACHINE key.
 */
namespace Valmebex.ManagedCapacity
{
    using System;
    using Microsoft.Win32 ;

    using Valmebex.Diagnostics.Tracing;

    public class ActivityHistoryBase
    {
        private string _propertiesKey = @"HKEY_LOCAL_MACHINE\software\ibm\flashcopymanager\currentversion\mmc";

        public string FcmSnapinInstallationPath { get; set; }
        public bool AutomaticPruningManagedCapacityHistory { get; set; }
        public uint RetentionDaysManagedCapacityHistory { get; set; }
        public bool AutomaticPruningScheduledActivityHistory { get; set; }
        public uint RetentionDaysScheduledActivityHistory { get; set; }

        public void Refresh()
        {
            try
            {
                // Assignments run in order and any conversion that throws ends the sequence, so
                // later properties keep their earlier values; a missing value comes back as an
                // empty string, which Convert.ToBoolean and Convert.ToUInt32 reject.
                this.FcmSnapinInstallationPath = Convert.ToString(GetValueHelper("path"));
                AutomaticPruningManagedCapacityHistory = Convert.ToBoolean(GetValueHelper("PruningEnabledManagedCapacityHistory"));
                RetentionDaysManagedCapacityHistory = Convert.ToUInt32(GetValueHelper("DaysToKeepManagedCapacityHistory"));
                AutomaticPruningScheduledActivityHistory = Convert.ToBoolean(GetValueHelper("PruningEnabledScheduledTaskHistory"));
                RetentionDaysScheduledActivityHistory = Convert.ToUInt32(GetValueHelper("DaysToKeepScheduledTaskHistory"));
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
        }

        private object GetValueHelper(string subKey)
        {
            object o = null;

            try
            {
                // Registry.GetValue returns null when the key itself is absent, which the
                // conversions above turn into an empty string, false and 0.
                o = Registry.GetValue(this._propertiesKey, subKey, "");
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }

            return o;
        }
    }
}
