namespace Valmebex.Common
{
    /// <summary>
    /// Which capability manager each workload uses: memory, powershell or engine. Read from
    /// Files.FactorySettings by Valmebex.Xml XmlUtils.GetFactorySettings.
    /// </summary>
    public class FactorySettings
    {
        public string ImplementationSql { get; set; }
        public string ImplementationExchange { get; set; }
        public string ImplementationFileSystem { get; set; }
    }
}
