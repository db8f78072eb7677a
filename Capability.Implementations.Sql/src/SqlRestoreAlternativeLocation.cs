/*
 * SqlRestoreAlternativeLocation pairs a SqlRestoretoOpt with a SqlRelocateFileOpt, and both
 * classes have copying constructors.
 */
using Capability.Contracts.Sql;
using System.Collections.Generic;

namespace Capability.Implementations.Sql
{
    public class SqlRelocateFileOpt
    {
        public SqlRelocateFileOpt() { }
        /// <summary>
        /// Copies every property, but FilesLoclst stays the same list object as oriObj's.
        /// CloneFileLocLst replaces it with per-entry copies.
        /// </summary>
        public SqlRelocateFileOpt(SqlRelocateFileOpt oriObj) 
        {
            this.AllfiletoDir = oriObj.AllfiletoDir;
            this.FilesLoclst = oriObj.FilesLoclst;
            this.IsRelocateFileLoc = oriObj.IsRelocateFileLoc;
            this.LogfiletoDir = oriObj.LogfiletoDir;
            this.OtherfiletoDir = oriObj.OtherfiletoDir;
            this.RelocateType = oriObj.RelocateType;            
        }

        /// <summary>
        /// Builds a new list of SqlFileLoc copies. A null argument leaves FilesLoclst unchanged,
        /// and an empty one gives an empty list.
        /// </summary>
        public void CloneFileLocLst(List<SqlFileLoc> fileloclst) 
        {
            if (fileloclst != null)
            {
                FilesLoclst = new List<SqlFileLoc>();
                foreach (var file in fileloclst)
                {
                    var newFile = new SqlFileLoc(file);
                    FilesLoclst.Add(newFile);
                }
            }
        }

        public bool IsRelocateFileLoc { get; set; }             
        public SqlRelocateType RelocateType { get; set; }       
        public string AllfiletoDir { get; set; }        
        public string LogfiletoDir { get; set; }        
        public string OtherfiletoDir { get; set; }        
        public List<SqlFileLoc> FilesLoclst{ get; set; }
    }

    public class SqlRestoreAlternativeLocation
    {
        public SqlRestoreAlternativeLocation() { }
        /// <summary>
        /// Builds new objects from oriObj's two parts, so oriObj.RelocateFileOpt must not be null.
        /// The copied relocation options still share FilesLoclst with the source.
        /// </summary>
        public SqlRestoreAlternativeLocation(SqlRestoreAlternativeLocation oriObj) 
        {
            this.RelocateFileOpt = new SqlRelocateFileOpt(oriObj.RelocateFileOpt);
            this.RestoretoOpt = new SqlRestoretoOpt(oriObj.RestoretoOpt);

        }

        public SqlRestoretoOpt RestoretoOpt{ get; set; }       
        public SqlRelocateFileOpt RelocateFileOpt{ get; set; }
    }
}
