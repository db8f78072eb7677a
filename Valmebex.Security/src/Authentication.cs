/*
 * Checks whether a user name, domain and password can log on to Windows by calling the native
 * LogonUser function for an interactive logon, then closes any token it returns. Failures and
 * exceptions are traced and reported as false rather than thrown.
 */
using System;
using System.Runtime.InteropServices;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Security
{
    public class Authentication
    {
        private const int LOGON32_PROVIDER_DEFAULT = 0;
        private const int LOGON32_LOGON_INTERACTIVE = 2;

        [DllImport("advapi32.dll", SetLastError=true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        public bool CanLogOn(string username, string domain, string password)
        {
            IntPtr ptr = IntPtr.Zero;
            bool LoggedOn = false;
            try
            {
                // The literals 2 and 0 equal LOGON32_LOGON_INTERACTIVE and
                // LOGON32_PROVIDER_DEFAULT; only the success flag is kept, not the token.
                LoggedOn = LogonUser(username, domain, password, 2, 0, out ptr);
                if (!LoggedOn)
                {
                    // Read straight after the failed call; this works only because the import
                    // declares SetLastError.
                    int error = Marshal.GetLastWin32Error();
                    Tm.TraceInformation(Tm.TraceFm, "LogonUser failed. Reason: {0}", new object[] { error });
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            finally
            {
                // Whenever a token was issued it is closed here, so a successful check leaves no
                // handle open.
                if (ptr != IntPtr.Zero)
                {
                    CloseHandle(ptr);
                }
            }

            return LoggedOn;
        }
    }
}
