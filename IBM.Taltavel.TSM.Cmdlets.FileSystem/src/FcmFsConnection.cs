namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
    /// <summary>
    /// <para type="description">
    /// Object class for Get-FcmFsConnection
    /// </para>
    /// </summary>
    public class FcmFsConnection
    {
        /// <summary>
        /// <para type="description">
        /// Node Name
        /// </para>
        /// </summary>
        public string NodeName { get; set; }


        /// <summary>
        /// <para type="description">
        /// Network Host Name of the Server
        /// </para>
        /// </summary>
        public string NetworkHostNameofServer { get; set; }

        /// <summary>
        /// <para type="description">
        /// TSM API Version
        /// </para>
        /// </summary>
       
        public string TSMAPIVersion { get; set; }

        /// <summary>
        /// <para type="description">
        /// Server Name
        /// </para>
        /// </summary>
        public string TSMServerName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Server Type
        /// </para>
        /// </summary>
        public string TSMServerType { get; set; }

        /// <summary>
        /// <para type="description">
        /// Server Version
        /// </para>
        /// </summary>
        public string TSMServerVersion { get; set; }


        /// <summary>
        /// <para type="description">
        /// Compression Mode
        /// </para>
        /// </summary>
        public string CompressionMode { get; set; }

        /// <summary>
        /// <para type="description">
        /// Domain Name
        /// </para>
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Active Policy Set
        /// </para>
        /// </summary>
        public string ActivePolicySet { get; set; }

        /// <summary>
        /// <para type="description">
        /// Default Management Class
        /// </para>
        /// </summary>       
        public string DefaultManagementClass { get; set; }
    }
}
