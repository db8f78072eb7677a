/*
 * Reports internet connectivity by downloading a page from a fixed web address; a download that
 * completes without an exception counts as connected. Each read of IsConnectedToInternet makes a
 * new blocking request.
 */
using System;
using System.Net;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Security
{
	public class Internet
	{
        public bool IsConnectedToInternet
        {
            get
            {
                return ComputerIsConnectedToInternet();
            }
        }

        private bool ComputerIsConnectedToInternet()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool connectedToInternet = false;
            var uri = new Uri(@"http://www.ibm.com");

            var webclient = new WebClient();
            try
            {
                // Any failure, such as a name lookup error, timeout or HTTP error status, is
                // caught below and leaves the result false.
                webclient.DownloadString(uri);
                connectedToInternet = true;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            string msg = string.Format("An internet connection {0} detected",
                                       (connectedToInternet) ? "was" : "was not");
            Tm.TraceInformation(Tm.TraceFm, msg);
            Tm.TraceReturn(Tm.TraceFm);
            return connectedToInternet;
        }
    }
}
