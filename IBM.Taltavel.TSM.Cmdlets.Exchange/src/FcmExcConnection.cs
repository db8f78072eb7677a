/*
 * Holds connection facts as plain strings: node name, server host name, API version, server name,
 * type and version, compression mode, domain, active policy set and default management class.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
	public class FcmExcConnection
	{
		public string Nodename { get; set; }
		public string NetWorkHostNameofServer { get; set; }
		public string TSMAPIVersion { get; set; }
		public string ServerName { get; set; }
		public string ServerType { get; set; }
		public string ServerVersion { get; set; }
		public string CompressionMode { get; set; }
		public string DomainName { get; set; }
		public string ActivePolicySet { get; set; }
		public string DefaultManagementClass { get; set; }


	}
}
