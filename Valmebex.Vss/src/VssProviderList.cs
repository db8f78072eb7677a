/*
 * Fills the list itself with shadow copy providers from a WMI Win32_ShadowProvider query,
 * replacing earlier contents and returning the new count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Wmi;

namespace Valmebex.Vss
{
    public class VssProviderList : List<VssProvider>
    {
        /// <summary>
        /// Only empties the list, so it always returns zero.
        /// </summary>
        public int GetProvidersNew()
        {
            Clear();
            return Count;
        }
        
        public int GetProviders()
        {
            Clear();
            try
            {
                var fw = new FmWmi();
                var dt = fw.RunQuery("select ID,Name from Win32_ShadowProvider");
                // Maps each result row's ID and Name columns to a new VssProvider.
                var r = from dr in dt.AsEnumerable()
                        select new VssProvider
                        {
                            Id = dr.Field<string>("ID"),
                            Name = dr.Field<string>("Name"),
                        };
                // ToList builds every item before AddRange, so a mapping error adds nothing.
                this.AddRange(r.ToList<VssProvider>());
            }
            catch(Exception Ex)
            {
                // Errors are traced and swallowed, so callers get a count of 0 instead of an
                // exception.
                Tm.TraceException(Tm.TraceFm, Ex);
            }
            
            return Count;
        }

    }
}
