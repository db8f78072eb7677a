using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Security;
using Valmebex.Tasks;
using Valmebex.Ux.Common;
using Valmebex.Ux.Parts.Root;
using Dp.Client;
using Valmebex.ProcessUtils;
using System;
using System.Collections.Generic;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// This holds the settings for one diagnostic workload request, with every field set by the
    /// caller.
    /// </summary>
    internal class DiagnosticData : IMyData
    {
        public DiagnosticData() {}
        #region Properties
        public DpCommon.WorkloadType WorkloadType { get; set; }

        public string Command { get; set; }

        public Object Context { get; set; }

        public bool PowerShellCommand { get; set; }

        public List<String> Components { get; set; } // only used by some

        // NOTE: This (object) can contain filename we write user-selected info to...
        public object Data { get; set; }

        /// <summary>
        /// The file name to open once the workload finishes.
        /// </summary>
        public string ViewFilename { get; set; }

        // NOTE: if this is 'Guid.Empty', then we'll assume it's the local node...
        public Guid NodeInstanceId { get; set; }
        #endregion
    }
}
