/*
 * Holds one shadow copy's details as plain strings, so CreationTime, IDs and attributes are
 * neither parsed nor validated here; it links the shadow copy volume to its original volume and
 * the machines involved.
 */
using System;

namespace Valmebex.Vss
{
    public class VssSnapshot
    {
        public string ShadowCopySetId { get; set; }
        public string CreationTime { get; set; }
        public string ShadowCopyId { get; set; }
        public string OriginalVolume { get; set; }
        public string ShadowCopyVolume { get; set; }
        public string OriginatingMachine { get; set; }
        public string ServiceMachine { get; set; }
        public string Provider { get; set; }
        public string Type { get; set; }
        public string Attributes { get; set; }

        #region Constructors
        public VssSnapshot()
        {
        }
        #endregion Constructors
    }
}
