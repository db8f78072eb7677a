/*
 * Stores SQL login entries for XML serialization. SqlLoginList is a List of SqlLogin, and each
 * SqlLogin writes its four properties as XML attributes of its element. Both types have the public
 * parameterless constructors that XmlSerializer requires.
 */
using Capability.Contracts.Sql;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Capability.Implementations.Sql
{
    [Serializable]
    public class SqlLoginList : List<SqlLogin>
    {
        public SqlLoginList() { }        
    }
    [Serializable]
    public class SqlLogin : ISqlLogin 
    {
        public SqlLogin() {}

        #region ISqlLogin members

        [XmlAttribute]
        public string Instance { get; set; }
        [XmlAttribute]
        public bool WindowsAuthentication { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Pw2 { get; set; }     
        #endregion
    }
}
