/*
 * Login entry for an instance; every field is written as an XML attribute.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class SqlLogin
{
	[XmlAttribute]
	public string Instance;

	[XmlAttribute]
	public bool WindowsAuthentication;

	[XmlAttribute]
	public string Name;

	[XmlAttribute]
	public string Pw2;
}
