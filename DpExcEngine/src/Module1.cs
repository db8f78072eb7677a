/*
 * Parses a caret-separated VSS policy string into a single XML POLICY element after checking the
 * field count and backup type. It also matches mailbox aliases against fixed name prefixes. The
 * remaining methods are thin wrappers that forward to other members, store a flag, or print a
 * native string.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

internal partial class Module1
{
	/// <summary>
	/// Returns uint.MaxValue for null input, 2003 for a wrong field count or an unknown backup
	/// type, and 0 on success. For example, "S1^C1^full^D^M" yields &lt;POLICY SERVER="S1"
	/// COMPONENT="C1" BACKUPTYPE="full" BACKUPDESTINATION="D" MGMTCLASS="M" /&gt;.
	/// </summary>
	internal static uint parseVSSPolicy(string hStr, ref string hStrXml)
	{
		string[] keywords = new string[] { "SERVER", "COMPONENT", "BACKUPTYPE", "BACKUPDESTINATION", "MGMTCLASS" };
		string[] backupTypes = new string[] { "FULL", "COPY", "INCREMENTAL", "DIFFERENTIAL", "*" };
		char[] separators = new char[] { '^' };

		if (hStr == null)
		{
			return uint.MaxValue;
		}

		// This is set before validation, so a 2003 result leaves hStrXml holding only "<POLICY ".
		hStrXml = "<POLICY ";
		// Empty fields are dropped, so "a^^b" gives two values, and a blank field ends as a count
		// mismatch.
		string[] values = hStr.Split(separators, StringSplitOptions.RemoveEmptyEntries);
		if (values.Length != keywords.Length)
		{
			return 2003u;
		}

		for (int i = 0; i < values.Length; i++)
		{
			// The backup type is matched without regard to case, but the XML keeps the input's own
			// casing.
			if (string.Compare(keywords[i], "BACKUPTYPE", true) == 0)
			{
				bool valid = false;
				foreach (string backupType in backupTypes)
				{
					if (string.Compare(values[i], backupType, true) == 0)
					{
						valid = true;
						break;
					}
				}
				if (!valid)
				{
					return 2003u;
				}
			}
			// Values are inserted with XML special characters escaped.
			hStrXml = string.Concat(new string[] { hStrXml, keywords[i], "=\"", System.Security.SecurityElement.Escape(values[i]), "\" " });
		}

		hStrXml = string.Concat(hStrXml, "/>");
		return 0u;
	}

	internal unsafe static int IsSystemMailbox(sbyte* szAlias)
	{
		return IsSystemMailbox(new string(szAlias));
	}

	/// <summary>
	/// Returns 1 if the alias begins with any listed prefix, compared case-sensitively, and 0
	/// otherwise.
	/// </summary>
	internal static int IsSystemMailbox(string hstrAlias)
	{
		if (hstrAlias.StartsWith("SystemMailbox")
			|| hstrAlias.StartsWith("DiscoverySearchMailbox{")
			|| hstrAlias.StartsWith("FederatedEmail.")
			|| hstrAlias.StartsWith("HealthMailbox")
			|| hstrAlias.StartsWith("Personal Archive - HealthMailbox")
			|| hstrAlias.StartsWith("In-Place Archive - HealthMailbox"))
		{
			return 1;
		}
		return 0;
	}

	internal unsafe static int RunPowerShellCommand(Runspace hRunSpace, Command hCommand, ref ICollection<PSObject> hResults, sbyte* szMessageBuffer)
	{
		return ebd(hRunSpace, hCommand, ref hResults, szMessageBuffer);
	}

	internal unsafe static int ExchangeGetRecoveryTargetName(sbyte* szServerName, sbyte* szTargetName)
	{
		return ExchangeGetRecoveryTargetName(szServerName, null, szTargetName);
	}

	internal static void KeepExchangePowershellSession(int keepSession)
	{
		bsc = keepSession;
	}

	internal unsafe static int HasTraceClassName(trTab* table, byte* cname)
	{
		// The result depends only on whether the first byte of cname is zero.
		if (*cname == 0)
		{
			return 0;
		}
		return 1;
	}

	internal unsafe static bool IsRemotePSStatusOk(RemotePS* remotePS)
	{
		return dst(remotePS) == 0;
	}

	internal unsafe static void PrintMessage(TdpExcApi* api, sbyte* buffer)
	{
		// The buffer is read as a null-terminated string, and no newline is added.
		Console.Write(new string(buffer));
	}
}
