/*
 * Carries one string per Exchange configuration setting so that a whole configuration can travel
 * through the pipeline. SetDpExcConfig accepts it as input and copies most of these properties
 * onto the configuration file, but STOPservicesonir, VEBACKUPNode, VMCHost, VMCUser and
 * VMCPassword are not copied there. Format settings such as DATEformat are plain strings with no
 * range checks.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcConfiguration
    {
        public string BACKUPDESTination { get; set; }
        public string CAPACITYINFOINTerval { get; set; }
        public string CAPACITYINFOLOCation { get; set; }
        public string CLIENTAccessserver { get; set; }

        public string DAGNODe { get; set; }
        public string DATEformat { get; set; }

        public string LANGuage { get; set; }
        public string LOCALDSMAgentnode { get; set; }
        public string LOGFile { get; set; }
        public string LOGPrune { get; set; }
        public string MOUNTWait { get; set; }
        public string NUMberformat { get; set; }
        public string REMOTEDSMAgentnode { get; set; }

        public string TEMPDBRestorepath { get; set; }
        public string TEMPLOGRestorepath { get; set; }
        public string TIMEformat { get; set; }

        public string IMPORTVSSSNAPSHOTSONLYWhenneeded { get; set; }

        public string STOREMAILBOXInfo { get; set; }

        public string STOPservicesonir { get; set; }
        public string VEBACKUPNode { get; set; }
        public string VMCHost { get; set; }
        public string VMCUser { get; set; }
        public string VMCPassword { get; set; }

    }
}
