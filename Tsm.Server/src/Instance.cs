/*
 * Holds the name, Id, Pa, address and port used to reach a server, filled either from the
 * user-scoped Settings defaults or from constructor arguments.
 */
using Tsm.Server.Properties;

namespace Tsm.Server
{
  public class Instance
  {
    #region Constructors

    public Instance()
    {
      Name = Settings.Default.ServerName;
      Id = Settings.Default.Id;
      Pa = Settings.Default.Pa;
      ServerAddress = Settings.Default.ServerAddress;
      ServerPort = Settings.Default.ServerPort;
    }

    public Instance(string name, string id, string pa, string serverAddress, string serverPort)
    {
      Name = name;
      Id = id;
      Pa = pa;
      ServerAddress = serverAddress;
      ServerPort = serverPort;
    }

    #endregion

    #region Properties

    public string Name { get; set; }
    public string Id { get; set; }
    public string Pa { get; set; }
    public string ServerAddress { get; set; }
    /// <summary>
    /// Command.Start replaces an empty value here with "1500" on this same object.
    /// </summary>
    public string ServerPort { get; set; }

    #endregion
  }
}
