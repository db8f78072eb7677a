/*
 * Serializable list of attach-clone records; XmlSerializer writes each entry as a child element.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
[DefaultMember("Item")]
public class SqlAttachCloneInfoList : List<SqlAttachCloneInfo>
{
}
