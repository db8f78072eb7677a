/*
 * Serializable list of login entries; XmlSerializer writes each entry as a child element.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
[DefaultMember("Item")]
public class SqlLoginList : List<SqlLogin>
{
}
