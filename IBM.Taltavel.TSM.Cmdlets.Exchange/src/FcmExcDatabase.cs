/*
 * Holds one database's name together with its circular logging, DAG status, recovery and online
 * status, all as strings.
 */
namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    public class FcmExcDatabase
    {
        public string Name { get; set; }
        public string CircularLogging { get; set; }
        public string DAGStatus { get; set; }
        public string Recovery { get; set; }
        public string OnlineStatus { get; set; }

    }
}
