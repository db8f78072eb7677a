/*
 * Links a backup's database to its attach target; every field is written as an XML attribute.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class SqlAttachCloneInfo
{
	[XmlAttribute]
	public string BackupID;

	[XmlAttribute]
	public string DBName;

	[XmlAttribute]
	public string AttachedInstance;

	[XmlAttribute]
	public string AttachedDBName;
}
