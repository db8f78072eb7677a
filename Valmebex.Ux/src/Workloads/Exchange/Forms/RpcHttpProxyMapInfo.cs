namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// The parts of an RPC over HTTP proxy map, 'domain=(prefix)://CSAServer:443,authMode'.
    /// ToString joins them back in that form.
    /// </summary>
    public class RpcHttpProxyMapInfo
    {
        public string domain = string.Empty;

        public string predix = string.Empty;

        public string csaserver = string.Empty;

        public string authMode = string.Empty;

        public override string ToString()
        {
            return domain + "=" + predix + "://" + csaserver + "," + authMode;
        }
    }
}
