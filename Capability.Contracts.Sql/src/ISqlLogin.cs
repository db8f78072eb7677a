namespace Capability.Contracts.Sql
{
    /// <summary>
    /// SQL Login
    /// </summary>
    public interface ISqlLogin
    {
        /// <summary>
        /// Sql Instance Name
        /// </summary>
        string Instance { get; set; }

        /// <summary>
        /// Is Windows Authentication
        /// </summary>
        bool WindowsAuthentication { get; set; }

        /// <summary>
        /// UserName for IBM TDP for SQL
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Password for IBM TDP for SQL
        /// </summary>
        string Pw2 { get; set; }

    }
}
