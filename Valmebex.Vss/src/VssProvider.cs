/*
 * Carries one shadow copy provider's details as strings; VssProviderList sets only Id and Name,
 * leaving Type and Version null.
 */
using System;

namespace Valmebex.Vss
{
    public class VssProvider
    {
        public string Type { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        
        public string Id { get; set; }

        #region Constructors
        public VssProvider()
        {
        }
        #endregion Constructors
    }
}
