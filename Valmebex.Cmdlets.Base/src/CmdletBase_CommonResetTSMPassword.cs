/*
 * Declares the parameters of a cmdlet that resets a TSM password. The old, new and confirmation
 * passwords can be given at positions 0 to 2, and a node name, an options file and a Force switch
 * are optional. The only behaviour it adds is resolving the path of the options file.
 */
using System.Management.Automation;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonResetTSMPassword : CmdletBaseG1
    {
        [Parameter(Position = 0, Mandatory = false)]
        public string OldPassword { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public string NewPassword { get; set; }

        [Parameter(Position = 2, Mandatory = false)]
        public string VerifyPassword { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmNode { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmOptFile
        {
            // Each read passes the stored raw value through GetResolvedPathFromPS, so callers get
            // the resolved path and not the text the user typed.
            get { return GetResolvedPathFromPS(_tsmOptFile); }
            set { _tsmOptFile = value; }
        }
        private string _tsmOptFile;

        [Parameter(Mandatory = false)]
        public SwitchParameter Force;

    }
}
