/*
 * Output shape of Get-DpSqlConfig in non-private mode, with one string property per known setting.
 * GetDpSqlConfig copies each loaded item's value into the property whose setting name matches it,
 * so a setting missing from the loaded list leaves its property null.
 */
using Capability.Contracts.Common;
using Capability.Contracts.Sql;


namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    public class DpSqlConfig
    {
        public string BACKUPDESTination { get; set; }
        public string BACKUPMETHod { get; set; }
        public string BUFFers { get; set; }
        public string BUFFERSIze { get; set; }
        public string CAPACITYINFOINTerval { get; set; }
        public string CAPACITYINFOLOCation { get; set; }
        public string DATEformat { get; set; }
        public string DIFFESTimate { get; set; }
        public string FROMSQLserver { get; set; }
        public string LANGuage { get; set; }
        public string LOCALDSMAgentnode { get; set; }
        public string LOGFile { get; set; }
        public string LOGPrune { get; set; }
        public string MOUNTWaitfordata { get; set; }
        public string NUMBERformat { get; set; }
        public string REMOTEDSMAgentnode { get; set; }
        public string SQLAUTHentication { get; set; }
        public string SQLBUFFers { get; set; }
        public string SQLBUFFERSIze { get; set; }
        public string SQLCOMPression { get; set; }
        public string SQLCHECKSum { get; set; }
        public string SQLSERVer { get; set; }
        public string STRIPes { get; set; }
        public string TIMEformat { get; set; }
        /// <summary>
        /// GetDpSqlConfig matches this property and the next two by literal strings equal to their
        /// names, and TIMEformat above by "TIMEFORMAT", rather than by SqlSettingConstants members.
        /// </summary>
        public string IMPORTVSSSNAPSHOTSONLYWhenneeded { get; set; }
        public string ALWAYSONNode { get; set; }
        public string USEALWAYSONnode { get; set; }
        public string VEBACKUPNode { get; set; }
    }
}
