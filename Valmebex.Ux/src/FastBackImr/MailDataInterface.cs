/*
 * Drives an out-of-process MAPI backend through a MAPIInterface proxy, together with an Exchange
 * capability manager, to list mailboxes, folders and messages, extract content and attachments,
 * and restore messages between mailboxes. Initialize stores the node id and Exchange context that
 * Start and the data methods pass on, so it has to run first. Each method that asks the proxy for
 * mailbox data does three things: it starts the backend if MapiMonitor reports it stopped, takes
 * the write lock, and calls the proxy in a loop that restarts the backend on retryable return
 * codes. The final code goes into lastRC, which Failed reads. The lock, ProcessStatus and
 * isShuttingDown are shared by these loops and by the start, restart and shutdown methods.
 */
namespace Valmebex.Ux.FastBackImr
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net.Mail;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using Capability.Contracts.Exchange;
    using Capability.Implementations.Exchange;
    using Capability.Manager.Exchange;

    using Dp.Client;

    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Mapi;
    using EnumMAPIRC = Valmebex.Mapi.MAPIInterface;
    using Valmebex.Model;
    using Valmebex.Ux.Parts.Root;

    using Microsoft.Win32;

    /// <summary>
    ///   Communicates with MAPI manager.
    /// </summary>
    public class MailDataInterface
    {
        /// <summary>
        /// Upper bound on restart-and-retry passes in the counting, message listing, content,
        /// attachment and temp-folder loops. Each retryable failure there costs one backend
        /// restart, so at most five restarts happen per call.
        /// </summary>
        private const int MAX_RETRIES = 5;

        /// <summary>
        /// Number of one-second polls Restart makes while waiting for the backend to exit. It is
        /// also the number of Shutdown attempts RestartMAPIBackEnd makes, so the wait is bounded at
        /// roughly fifteen seconds per loop.
        /// </summary>
        private const int MAX_RESTART_RETRIES = 15;

        /// <summary>
        /// Batch size for RestoreMailboxMessages. A list of 12000 messages is sent as three backend
        /// calls of 5000, 5000 and 2000 messages.
        /// </summary>
        private const int MAX_MESSAGE_PER_MSGRESTORE = 5000;

        public static string NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX = "NON_IPM_RECOVERABLE_ITEMS_FOLDER_PREFIX";

        public static string RECOVERABLE_ITEMS_FOLDER_NAME = "Recoverable Items";

        /// <summary>
        /// Proxy to the backend process. It is created once in the constructor, and every backend
        /// request in this class goes through it.
        /// </summary>
        private MAPIInterface mapiInterface;

        /// <summary>
        /// Set once a shutdown request has been sent, so Shutdown does not send a second one.
        /// Restart, ForceRestart and RestartMAPIBackEnd clear it before starting a new backend.
        /// RestartMAPIBackEnd only loops over Shutdown while it is set.
        /// </summary>
        private bool isShuttingDown;

        /// <summary>
        /// Exchange context supplied by Initialize and handed to every capability manager call.
        /// Methods that run before Initialize pass null.
        /// </summary>
        private IExcContext _context;

        /// <summary>
        /// Read once in Initialize. When true, the loops skip the step that grants the current user
        /// AD permission on a database.
        /// </summary>
        private bool _isUserInOrganizationManagementGroup;

        /// <summary>
        /// Alias of a temporary mailbox. DeleteTempFolder does nothing while it is null or empty
        /// and resets it to empty after deleting the folder.
        /// </summary>
        public string TempMailboxAlias { get; set; }

        /// <summary>
        /// Passed to both restore calls on the proxy. Initialize derives it from the configuration
        /// value MailboxRestoreUnread.
        /// </summary>
        public bool RestoreAsUnread { get; set; }

        /// <summary>
        /// Coarse state for callers. Lock sets it to BUSY, Unlock to CONNECT, and Initialize,
        /// Shutdown and ForceShutdown to DISCONNECT.
        /// </summary>
        public MAPIProcessStatus ProcessStatus { get; private set; }

        /// <summary>
        /// Serialises backend access by entering the write lock, which blocks until no other thread
        /// holds it, and then marks the process busy. Take it before any proxy call and pair it
        /// with Unlock.
        /// </summary>
        public void Lock()
        {
            // Exceptions are traced and swallowed, so a caller continues even when the lock was
            // not taken. One example is the LockRecursionException that a default
            // ReaderWriterLockSlim throws when the same thread enters twice. In that case
            // ProcessStatus is left unchanged.
            try
            {
                Tm.TraceInformation(Tm.TraceFm, "Try to acquire lock, ProcessStatus: {0}", this.ProcessStatus);
                if (this._lock != null)
                {
                    this._lock.EnterWriteLock();
                }

                this.ProcessStatus = MAPIProcessStatus.MAPI_PROCESS_BUSY;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Marks the process connected, then leaves the write lock. Exceptions are traced and not
        /// rethrown. This includes SynchronizationLockException, raised when the thread does not
        /// hold the lock, which lets finally blocks call Unlock unconditionally.
        /// </summary>
        public void Unlock()
        {
            try
            {
                // Status is set before the lock is released. A caller that must report DISCONNECT,
                // as Shutdown does, has to assign it after Unlock returns.
                this.ProcessStatus = MAPIProcessStatus.MAPI_PROCESS_CONNECT;
                if (this._lock != null)
                {
                    this._lock.ExitWriteLock();
                }

                Tm.TraceInformation(Tm.TraceFm, "Released lock");
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Optional server name. When it is set, Start passes it as the initial server value to
        /// getMAPIConnectionInfo, which may replace it through the ref parameter.
        /// </summary>
        public string _CASServer { get; set; }

        /// <summary>
        /// Lazily filled cache of the local server's legacy DN, used by PopulateMailbox for RDB
        /// mailboxes on Exchange below 2013. Shutdown empties it so the next use queries again.
        /// </summary>
        private string _localServerLegacyDN = String.Empty;

        /// <summary>
        /// Lazily filled cache of the remote Exchange version name. Shutdown empties it alongside
        /// the legacy DN.
        /// </summary>
        private string _excVersionString = String.Empty;

        /// <summary>
        /// Return code of the most recent backend operation. It starts at -1, so Failed reports a
        /// failure until a call succeeds. Several methods also write MAPI_RC_SUCCESS or
        /// MAPI_RC_FAILURE here directly.
        /// </summary>
        public int lastRC = -1;

        /// <summary>
        /// Write lock guarding the single backend. Only one thread at a time may drive the proxy
        /// through Lock and Unlock. The finalizer disposes it.
        /// </summary>
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        /// <summary>
        /// Identifies the scope node whose computer GetRemoteExchangeVersion and
        /// GetLocalServerLegacyDN look up. It stays Guid.Empty until Initialize.
        /// </summary>
        private Guid _nodeInstanceId = Guid.Empty;

        /// <summary>
        ///   Constructor
        /// </summary>
        public MailDataInterface()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (this.mapiInterface == null)
            {
                this.mapiInterface = new MAPIInterface();
            }

            // UNKNOWN marks an object that has been built but not yet initialized. Initialize
            // moves it to DISCONNECT.
            this.ProcessStatus = MAPIProcessStatus.MAPI_PROCESS_UNKNOWN;

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        ///   Destructor where we stop the MAPI backend before destroying.
        /// </summary>
        ~MailDataInterface()
        {
            // Runs on the finalizer thread. Shutdown still takes the lock and may wait up to three
            // seconds or kill the backend before the lock is disposed.
            Tm.TraceEnter(Tm.TraceFm);
            this.Shutdown();

            if (this._lock != null)
            {
                this._lock.Dispose();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Must precede Start and the data methods, because they use the context and node id stored
        /// here. It also fixes group membership and unread behaviour for the object's lifetime.
        /// </summary>
        public void Initialize(Guid nodeInstanceId, IExcContext imrContext)
        {
            this._nodeInstanceId = nodeInstanceId;
            this._context = imrContext;

            // Passing null to the factory is the pattern used throughout this class. Every later
            // step relies on the manager it returns.
            var mgr = CapabilityManagerExcFactory.Create(null);

            this._isUserInOrganizationManagementGroup = mgr.isUserInOrganizationManagementGroup(this._context);

            var ef = mgr.GetTdpConfig(this._context);
            var mailboxRestoreUnread = ef.MailboxRestoreUnread;
            // Messages are restored as unread unless the setting equals NO ignoring case. For
            // example, null gives true, "no" gives false, and "Yes" or "" give true.
            this.RestoreAsUnread = mailboxRestoreUnread == null || (mailboxRestoreUnread.ToUpper().CompareTo("NO") != 0);

            Tm.TraceInformation(Tm.TraceFm, "Initialize object id: {0} context.ComputerName: {1} ", GetHashCode(), this._context.ComputerName);

            this.ProcessStatus = MAPIProcessStatus.MAPI_PROCESS_DISCONNECT;
        }

        /// <summary>
        /// Classifies a return code. Zero and the initialize, load-library, timeout and generic
        /// failure codes are final, and every other code is worth a retry. For example,
        /// MAPI_RC_LOGON_FAILED gives true and MAPI_RC_TIMEOUT_EXCEEDED gives false. A timeout
        /// therefore ends the retry loops at once and is handled afterwards by
        /// IsIPCTimeoutExceeded.
        /// </summary>
        private bool IsRetryableRC(int rc)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool isRetryable = !(rc == 0 || rc == (int)EnumMAPIRC.MAPI_RC_INITIALIZE_ERROR
                                 || rc == (int)EnumMAPIRC.MAPI_RC_LOADLIBRARY_ERROR
                                 || rc == (int)EnumMAPIRC.MAPI_RC_TIMEOUT_EXCEEDED || rc == (int)EnumMAPIRC.MAPI_RC_FAILURE);

            Tm.TraceInformation(Tm.TraceFm, "RC is retryable: {0}", isRetryable);

            Tm.TraceReturn(Tm.TraceFm);

            return isRetryable;
        }

        /// <summary>
        /// Side-effect-free timeout test for callers. Unlike IsIPCTimeoutExceeded, it neither
        /// restarts the backend nor touches lastRC.
        /// </summary>
        public bool IsIPCTimeoutExceededRC(int rc)
        {
            bool result = false;
            if (rc == (int)EnumMAPIRC.MAPI_RC_TIMEOUT_EXCEEDED)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Called after a retry loop ends. On a timeout it force-restarts the backend and stores
        /// the timeout code in lastRC, overriding the code the loop recorded. Any other code leaves
        /// the state untouched.
        /// </summary>
        private bool IsIPCTimeoutExceeded(int rc)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool isIPCTimeout = false;
            if (rc == (int)EnumMAPIRC.MAPI_RC_TIMEOUT_EXCEEDED)
            {
                Tm.TraceInformation(Tm.TraceFm, "IPC timeout exceeded {0}. Restart back end", rc);
                isIPCTimeout = true;
                this.ForceRestart();
                this.lastRC = (int)EnumMAPIRC.MAPI_RC_TIMEOUT_EXCEEDED;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return isIPCTimeout;
        }

        /// <summary>
        /// Reports whether lastRC differs from MAPI_RC_SUCCESS and supplies its name. Before any
        /// backend call, lastRC is -1, so this returns true with "MAPI_RC_FAILURE".
        /// </summary>
        public bool Failed(out string message)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool isFailed = false;

            if (this.lastRC != (int)EnumMAPIRC.MAPI_RC_SUCCESS)
            {
                message = this.MAPIError(this.lastRC);
                isFailed = true;
            }
            else
            {
                message = string.Empty;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return isFailed;
        }

        /// <summary>
        /// Maps a return code to its constant name, for Failed and for retry progress text. Codes
        /// not listed here, such as -1 or success, fall into the default and read
        /// "MAPI_RC_FAILURE".
        /// </summary>
        private string MAPIError(int mapiRC)
        {
            string msg;

            switch (mapiRC)
            {
                case (int)EnumMAPIRC.MAPI_RC_FAILURE:
                    msg = "MAPI_RC_FAILURE";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_LOADLIBRARY_ERROR:
                    msg = "MAPI_RC_LOADLIBRARY_ERROR";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_INITIALIZE_ERROR:
                    msg = "MAPI_RC_INITIALIZE_ERROR";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_PROFILE_CREATE_FAILED:
                    msg = "MAPI_RC_PROFILE_CREATE_FAILED";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_LOGON_FAILED:
                    msg = "MAPI_RC_LOGON_FAILED";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_ONE_PROVIDER_FAILURE:
                    msg = "MAPI_RC_ONE_PROVIDER_FAILURE";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_NETWORK_ERROR:
                    msg = "MAPI_RC_NETWORK_ERROR";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_UNKNOWN_ERROR:
                    msg = "MAPI_RC_UNKNOWN_ERROR";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_MESSAGE_SERVICE_NOT_FOUND:
                    msg = "MAPI_RC_MESSAGE_SERVICE_NOT_FOUND";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_PARTIAL_COMPLETION:
                    msg = "MAPI_RC_PARTIAL_COMPLETION";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_NOT_ENOUGH_RESOURCE:
                    msg = "MAPI_RC_NOT_ENOUGH_RESOURCE";
                    break;
                case (int)EnumMAPIRC.MAPI_RC_TIMEOUT_EXCEEDED:
                    msg = "MAPI_RC_TIMEOUT_EXCEEDED";
                    break;
                default:
                    msg = "MAPI_RC_FAILURE";
                    break;
            }

            return msg;
        }

        /// <summary>
        /// Brings up a fresh backend. It gives a pending shutdown time to finish, kills a backend
        /// that is still running, clears isShuttingDown and starts a new process if none is
        /// running. Exceptions are traced, not thrown.
        /// </summary>
        private void RestartMAPIBackEnd()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Trace output is passed to the backend only when the ExcTraceEnableDp setting is on.
            // Otherwise both the file name and the flags are null.
            string fileName = Valmebex.Ux.Properties.Settings.Default.ExcTraceEnableDp ? StringUtils.Quoted(Files.TraceFileExc) : null;
            string flags = Valmebex.Ux.Properties.Settings.Default.ExcTraceEnableDp ? Ux.Properties.Settings.Default.ExcTraceFlags : null;

            if (this.mapiInterface != null)
            {
                try
                {
                    int i = 0;
                    // Runs only when a shutdown was already requested. Each pass calls Shutdown,
                    // which itself polls for three seconds and kills a stuck backend, then sleeps
                    // one second. The post-increment allows up to 15 passes.
                    while (this.isShuttingDown && MapiMonitor.IsMAPIBackEndRunning() && (i++ < MAX_RESTART_RETRIES))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Attempt to shutdown the MAPI backend...");
                        this.Shutdown();
                        Thread.Sleep(1000);
                    }

                    // Final fallback: a backend that survived the shutdown attempts is killed,
                    // with a short pause so the process table reflects the kill.
                    if (MapiMonitor.IsMAPIBackEndRunning())
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Kill MAPI backend...");
                        MapiMonitor.KillMapiBackEnd();
                        Thread.Sleep(100);
                    }

                    // Cleared before starting, so a later Shutdown sends a real request to the new
                    // backend instead of assuming one is pending.
                    this.isShuttingDown = false;

                    // Start is skipped if a backend is somehow still running, so two backends are
                    // not launched.
                    if (!MapiMonitor.IsMAPIBackEndRunning())
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Start up backend MAPI process...");
                        this.mapiInterface.Start(fileName, flags);
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        ///   Creates the MAPI backend, sets the MAPI profile and logs in.
        /// </summary>
        public void Start()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (this.mapiInterface != null)
            {
                try
                {
                    // Defaults passed by ref. getMAPIConnectionInfo overwrites the version,
                    // server, mailbox and database GUID it resolves. The GUID is fetched but not
                    // used below.
                    IExcVersion mailboxVersion = new ExcVersion();
                    var mailboxServer = string.Empty;
                    var mailbox = string.Empty;
                    var mailboxMdbGuid = string.Empty;

                    if (!string.IsNullOrEmpty(this._CASServer))
                    {
                        mailboxServer = this._CASServer;
                    }

                    ICapabilityManagerExc cm = CapabilityManagerExcFactory.Create(null);
                    cm.getMAPIConnectionInfo(ref mailboxVersion, ref mailboxServer, ref mailbox, ref mailboxMdbGuid, this._context);

                    // The backend is restarted before the profile is set, so the profile is
                    // created on a clean process.
                    this.RestartMAPIBackEnd();

                    // The lock is held around SetProfile. The finally block's Unlock runs even
                    // when an exception fires before Lock was reached, which Unlock tolerates.
                    this.Lock();
                    this.SetProfile(mailboxVersion.version, mailboxServer, mailbox);
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    this.Unlock();
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        ///   Restart the MAPI Backend process.
        /// </summary>
        public void Restart()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // A graceful shutdown request is sent only if none is pending and the backend is up.
            // Shutdown itself waits three seconds and kills it if needed.
            if (!this.isShuttingDown && MapiMonitor.IsMAPIBackEndRunning())
            {
                this.Shutdown();
            }

            int i = 0;
            // Waits up to 15 one-second polls for the backend to disappear.
            while (MapiMonitor.IsMAPIBackEndRunning() && i++ < MAX_RESTART_RETRIES)
            {
                Thread.Sleep(1000);
            }

            this.isShuttingDown = false;
            // A new backend is started only if the old one is gone. If it outlived the wait, Start
            // is skipped and the running process stays in use.
            if (!MapiMonitor.IsMAPIBackEndRunning())
            {
                this.Start();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Harsher restart used after an IPC timeout. It sends a force-shutdown, kills whatever
        /// still runs and starts a new backend through Start, without a polling wait.
        /// isShuttingDown is cleared only after Start returns.
        /// </summary>
        public void ForceRestart()
        {
            Tm.TraceEnter(Tm.TraceFm);

            if (MapiMonitor.IsMAPIBackEndRunning())
            {
                this.ForceShutdown();
            }

            if (MapiMonitor.IsMAPIBackEndRunning())
            {
                MapiMonitor.KillMapiBackEnd();
                Thread.Sleep(100);
            }

            if (!MapiMonitor.IsMAPIBackEndRunning())
            {
                this.Start();
            }
            this.isShuttingDown = false;

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Sends the backend's forced shutdown without taking the lock and pauses one second. The
        /// status becomes DISCONNECT even when no backend was running.
        /// </summary>
        public void ForceShutdown()
        {
            Tm.TraceEnter(Tm.TraceFm);
            if (this.mapiInterface != null && MapiMonitor.IsMAPIBackEndRunning())
            {
                // shutdown Mapi process
                this.mapiInterface.ForceShutdown();
                this.isShuttingDown = true;
                Thread.Sleep(1000);
            }

            this.ProcessStatus = MAPIProcessStatus.MAPI_PROCESS_DISCONNECT;

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        ///   Shutsdown the MAPI backend process.
        /// </summary>
        public void Shutdown()
        {
            Tm.TraceEnter(Tm.TraceFm);

            // Caches are cleared first, so any server DN or version read after a restart is
            // queried again.
            this._localServerLegacyDN = String.Empty;
            this._excVersionString = String.Empty;
            this.Lock();
            // The shutdown request is sent once. If isShuttingDown is already set, only the wait
            // and kill steps below run.
            if (this.mapiInterface != null && !this.isShuttingDown && MapiMonitor.IsMAPIBackEndRunning())
            {
                this.mapiInterface.Shutdown();
                this.isShuttingDown = true;
            }

            int i = 0;
            // Polls up to three times at one-second intervals before falling back to a kill.
            while (MapiMonitor.IsMAPIBackEndRunning() && i++ < 3)
            {
                Thread.Sleep(1000);
            }

            if (MapiMonitor.IsMAPIBackEndRunning())
            {
                // back end still running, just kill it
                Tm.TraceInformation(Tm.TraceFm, "Failed to shutdown mapi backend within allow time. Kill it directly");
                MapiMonitor.KillMapiBackEnd();
                Thread.Sleep(100);
            }

            this.Unlock();
            // Must follow Unlock, which sets CONNECT. Reversing these two lines would leave the
            // status as connected after shutdown.
            this.ProcessStatus = MAPIProcessStatus.MAPI_PROCESS_DISCONNECT;

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Creates the backend profile "FCMPROFILE" for a server and mailbox and returns true only
        /// on MAPI_RC_SUCCESS. Empty or null server or mailbox returns false without touching the
        /// backend. A stopped backend is restarted first.
        /// </summary>
        private bool SetProfile(int version, string server, string mailbox)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;

            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(mailbox))
            {
                Tm.TraceInformation(
                    Tm.TraceFm,
                    "SetProfile(): server is NULL or mailbox is NULL, exit!");

                return result;
            }

            try
            {
                int rc = -1;
                if (this.mapiInterface != null)
                {
                    if (!MapiMonitor.IsMAPIBackEndRunning())
                    {
                        this.RestartMAPIBackEnd();
                    }

                    rc = this.mapiInterface.SetProfile(version, "FCMPROFILE", server, mailbox);
                    result = rc == (int)EnumMAPIRC.MAPI_RC_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return result;
        }

        /// <summary>
        /// Asks the capability manager to fill the mailbox's DN fields in place and returns true
        /// when that yields a GUID. For mailboxes in the recovery database it replaces ServerDN:
        /// Exchange 2013 and later use the mailbox's personalized server, and older versions use
        /// the local server's legacy DN. Exceptions return false.
        /// </summary>
        public bool PopulateMailbox(Mailbox mailbox)
        {
            Tm.TraceEnter(Tm.TraceFm);

            Tm.TraceInformation(Tm.TraceFm, $"{"PopulateMailbox()"} In Values -> Alias:{mailbox.Alias} inRDB:{mailbox.InRDB} GUID:{mailbox.Guid}");

            var result = false;
            try
            {
                ICapabilityManagerExc mgr = CapabilityManagerExcFactory.Create(null);

                this.Lock();

                // getMailboxDN works by ref and fills the mailbox's GUID, server DN and mailbox
                // DN. Callers see these changes on the object they passed in.
                mgr.getMailboxDN(ref mailbox, this._context);

                if (mailbox.Guid == null)
                {
                    Tm.TraceError(Tm.TraceFm, Errors.ERROR_SUCCESS, $"failed to get valid data for mailbox:{(mailbox.Alias == null ? mailbox.Guid : mailbox.Alias)}");
                }
                else
                {
                    if (mailbox.InRDB)
                    {
                        Tm.TraceInformation(Tm.TraceFm, $"{"PopulateMailbox()"} RSG is True, try override ServerDN");

                        string version = string.Empty;

                        var excServer2013 = false;

                        // The remote version is queried only when the context names a computer.
                        // With no computer name, excServer2013 stays false and the legacy DN
                        // branch runs.
                        if (!string.IsNullOrEmpty(this._context.ComputerName))
                        {
                            version = this.GetRemoteExchangeVersion();
                            if (!string.IsNullOrEmpty(version))
                            {
                                // The version string must match an ExchangeLevel member name. Any
                                // other value makes Enum.Parse throw, which the outer catch turns
                                // into a false result.
                                ExchangeManagerBase.ExchangeLevel versionEnum = (ExchangeManagerBase.ExchangeLevel)Enum.Parse(typeof(ExchangeManagerBase.ExchangeLevel), version);
                                excServer2013 = versionEnum >= ExchangeManagerBase.ExchangeLevel.Exchange2013;
                            }
                        }

                        if (excServer2013)
                        {
                            string personalizedServer = mgr.getPersonalizedServer(mailbox.Guid, this._context);

                            Tm.TraceInformation(Tm.TraceFm, $"{"PopulateMailbox()"} accessing remote RDB on Exchange 2013, using personalized server <{personalizedServer}>");
                            // Builds a configuration path from the personalized server name. For a
                            // name of srv01 this yields "/cn=Configuration/cn=Servers/cn=srv01".
                            mailbox.ServerDN = "/cn=Configuration/cn=Servers/cn=" + personalizedServer;
                        }
                        else
                        {
                            mailbox.ServerDN = this.GetLocalServerLegacyDN();
                        }
                    }
                    result = true;

                    Tm.TraceInformation(Tm.TraceFm, $"{"PopulateMailbox()"} mailbox.ServerDN:{mailbox.ServerDN} mailbox.MailboxDN:{mailbox.MailboxDN} mailbox.InRDB:{mailbox.InRDB}");
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Returns the mailboxes in the recovery database, sorted, with aliases taken from the
        /// latest mailbox history where one exists. A null list from the manager, or an exception
        /// before assignment, yields null.
        /// </summary>
        public List<Mailbox> GetMailBoxes()
        {
            Tm.TraceEnter(Tm.TraceFm);

            List<Mailbox> mailboxes = null;
            try
            {
                ICapabilityManagerExc mgr = CapabilityManagerExcFactory.Create(null);

                this.Lock();

                mailboxes = mgr.getRDBMailboxes(this._context);

                if (mailboxes != null)
                {
                    mailboxes.Sort();

                    List<IExcMailBoxInfoItem> mailboxupdatedHistory = mgr.queryMailboxHistory(_context);

                    // Reduces the raw history to the latest entry per mailbox using
                    // ExchangeUtilHelper, before the GUID lookup table is built.
                    List<IExcMailBoxInfoItem> mailboxUniqueHistory = ExchangeUtilHelper.getLatestMailboxHistory(mailboxupdatedHistory);

                    if (mailboxUniqueHistory != null && mailboxUniqueHistory.Count > 0)
                    {
                        // Keys are GUID strings compared ignoring case, so history GUIDs and
                        // mailbox GUIDs match even when their letter case differs.
                        Hashtable combindHistory = new Hashtable(StringComparer.CurrentCultureIgnoreCase);

                        foreach (var item in mailboxUniqueHistory)
                        {
                            // Only the first entry per GUID is kept, so a later duplicate does not
                            // overwrite an alias already stored.
                            if (!combindHistory.ContainsKey(item.mailboxGUID))
                            {
                                combindHistory.Add(item.mailboxGUID, item.mailboxAlias);
                            }
                        }

                        foreach (Mailbox mailbox in mailboxes)
                        {
                            // The Hashtable indexer returns null for a missing key rather than
                            // throwing. Mailboxes without history keep their existing alias,
                            // normally a display name.
                            var alias = combindHistory[mailbox.Guid] as string;
                            if (alias != null)
                            {
                                mailbox.Alias = alias;
                            }
                            else
                            {
                                Tm.TraceInformation(Tm.TraceFm, @"Cannot find alias for mailbox <{0}>", mailbox.Guid);
                            }
                        }
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "No mailbox history information. Show display name for all mailboxes.");
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);

            return mailboxes;
        }

        /// <summary>
        /// Lists a mailbox's folders. DN fields are filled for non-PST mailboxes, then the backend
        /// enumerates folders in a retry loop that can grant database permission and detect deleted
        /// RDB mailboxes. The result can be narrowed to a subtree and to folders holding matching
        /// messages. The list is also stored on mailbox.Folders, and null may be returned on
        /// failure.
        /// </summary>
        public List<MailboxFolder> GetMailboxFolders(Mailbox mailbox, MapiFilter filter)
        {
            Tm.TraceEnter(Tm.TraceFm);
            var isDNResolved = false;
            var isDBPermissionSet = false;
            // The retry limit starts at 5. After a permission grant it rises to 180 passes of at
            // least ten seconds each, which allows about half an hour for AD replication.
            var maxRetryForPermission = 5;

            List<MailboxFolder> folders = null;
            try
            {
                int rc = -1;
                var retryCounter = 0;

                var excMgr = CapabilityManagerExcFactory.Create(null);

                if (!mailbox.IsPST)
                {
                    // Missing DN fields are resolved through PopulateMailbox. If that fails,
                    // enumeration still goes ahead and the backend's return code decides what
                    // happens.
                    if (string.IsNullOrEmpty(mailbox.ServerDN) || string.IsNullOrEmpty(mailbox.MailboxDN))
                    {
                        if (!this.PopulateMailbox(mailbox))
                        {
                            Tm.TraceInformation(Tm.TraceFm, "PopulateMailbox for {0} failed", mailbox.Alias);
                        }
                    }
                }

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    Tm.TraceInformation(Tm.TraceFm, $"Calling mapiInterface.EnumerateFolders  Mailbox:{mailbox}");
                    rc = this.mapiInterface.EnumerateFolders(mailbox, filter, out folders);

                    // Happens at most once per call. A provider failure or a missing message
                    // service is taken as a permission problem. For Exchange mailboxes, unless the
                    // user is already in Organization Management, AD permission is granted on the
                    // recovery database by name or on the mailbox's database by GUID.
                    if (!isDBPermissionSet && (rc == (int)EnumMAPIRC.MAPI_RC_ONE_PROVIDER_FAILURE || rc == (int)EnumMAPIRC.MAPI_RC_MESSAGE_SERVICE_NOT_FOUND))
                    {
                        if (string.IsNullOrEmpty(mailbox.PstPath) && !_isUserInOrganizationManagementGroup)
                        {
                            string databaseName = null;
                            if (mailbox.InRDB)
                            {
                                databaseName = excMgr.getRDBName(_context);
                                excMgr.addADPermissionToDB(databaseName, false, _context);
                                isDBPermissionSet = true;
                                // Raising the limit turns the remaining loop into a wait for the
                                // new permission to replicate.
                                maxRetryForPermission = 180;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(mailbox.Guid))
                                {
                                    excMgr.getMailboxDN(ref mailbox, _context);
                                }

                                if (!string.IsNullOrEmpty(mailbox.Guid))
                                {
                                    excMgr.addADPermissionToDB(mailbox.Guid, true, _context);
                                    isDBPermissionSet = true;
                                    maxRetryForPermission = 180;
                                }
                                else
                                {
                                    Tm.TraceInformation(Tm.TraceFm, $"error when get guid for mailbox {mailbox.Alias}.");
                                }
                            }

                            // databaseName is only assigned in the recovery-database branch, so
                            // the two mountDatabase calls stay under the same InRDB test.
                            if (mailbox.InRDB)
                            {
                                excMgr.mountDatabase(databaseName, false, _context);
                                excMgr.mountDatabase(databaseName, true, _context);
                            }
                        }

                    }

                    // Once permission has been granted, every later pass sleeps ten seconds after
                    // its enumeration call, whether or not that call failed.
                    if (isDBPermissionSet)
                    {
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Sleep some time to wait for AD update. retryCount = {0}", retryCounter));
                        Thread.Sleep(10000);
                    }

                    // Runs at most once, for recovery-database mailboxes that fail with a provider
                    // failure or an unknown error. The mailbox is treated as deleted when it has a
                    // display name but no alias, or when the manager reports it deleted.
                    if (!isDNResolved && mailbox.InRDB && (rc == (int)EnumMAPIRC.MAPI_RC_ONE_PROVIDER_FAILURE || rc == (int)EnumMAPIRC.MAPI_RC_UNKNOWN_ERROR))
                    {
                        Tm.TraceInformation(Tm.TraceFm, string.Format("mapiInterface.EnumerateFolders failed with MAPI_RC_ONE_PROVIDER_FAILURE or MAPI_RC_UNKNOWN_ERROR : {0}", rc));
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Calling isDeletedMailbox with Context -> {0}", _context));
                        var isMailboxDeleted = excMgr.isDeletedMailbox(mailbox.Guid, this._context);

                        isDNResolved = true;
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Mailbox.Alias Empty:{0} Mailbox.DisplayName Empty:{1} MailboxDeleted: {2}", string.IsNullOrEmpty(mailbox.Alias), string.IsNullOrEmpty(mailbox.DisplayName), isMailboxDeleted));
                        if ((string.IsNullOrEmpty(mailbox.Alias) && !string.IsNullOrEmpty(mailbox.DisplayName)) || isMailboxDeleted)
                        {
                            // A deleted mailbox counts as success. Folder paths are later compared
                            // with their first two segments stripped, and the loop exits at once.
                            mailbox.IsDeletedMailbox = true;
                            this.lastRC = (int)EnumMAPIRC.MAPI_RC_SUCCESS;
                            break;
                        }

                        retryCounter++;
                        this.lastRC = rc;
                        // In a do-while, continue jumps straight to the loop condition. This pass
                        // skips the sleep-or-restart step but still counts toward the retry limit.
                        continue;
                    }

                    if (this.IsRetryableRC(rc))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "EnumerateFolders Failed: {0}", rc);
                        // Recovery alternates by retry count. An even count restarts the backend
                        // and an odd count waits five seconds, so counts 0, 1, 2 give restart,
                        // wait, restart.
                        if (retryCounter % 2 == 1)
                        {
                            Tm.TraceInformation(Tm.TraceFm, "sleep some time and try again");
                            Thread.Sleep(5000);
                        }
                        else
                        {
                            Tm.TraceInformation(Tm.TraceFm, "restart backend to try again");
                            // The lock is released around Restart because Shutdown and Start
                            // inside it take the lock themselves.
                            this.Unlock();
                            this.Restart();
                            this.Lock();
                        }

                        retryCounter++;
                    }

                    this.lastRC = rc;
                } while (this.IsRetryableRC(rc) && retryCounter < maxRetryForPermission);

                // With a FilterFolder, only folders whose path begins with the filter path are
                // kept. The '\a' character separates path segments.
                if (rc == (int)EnumMAPIRC.MAPI_RC_SUCCESS && filter != null && filter.FilterFolder != null)
                {
                    if (!mailbox.IsDeletedMailbox)
                    {
                        folders = folders.Where(x => x.Path.StartsWith(filter.FilterFolder.Path)).ToList();
                    }
                    else
                    {
                        // For deleted mailboxes the first two segments of each path are dropped
                        // before comparing. A filter of "A\aB\aInbox" becomes "Inbox", and a
                        // folder "X\aY\aInbox\aSub" becomes "Inbox\aSub", which matches.
                        var filterPath = filter.FilterFolder.Path;
                        var index = filterPath.IndexOf('\a');
                        index = filterPath.IndexOf('\a', index + 1);
                        filterPath = filterPath.Substring(index + 1);

                        var mailboxFolders = new List<MailboxFolder>();

                        foreach (var item in folders)
                        {
                            var itemPath = item.Path;
                            int itemIndex = itemPath.IndexOf('\a');
                            itemIndex = itemPath.IndexOf('\a', itemIndex + 1);
                            itemPath = itemPath.Substring(itemIndex + 1);
                            if (itemPath.StartsWith(filterPath))
                            {
                                mailboxFolders.Add(item);
                            }
                        }
                        folders = mailboxFolders;
                    }
                }

                // A message filter keeps only folders with at least one matching message. The lock
                // is released first because GetNumberMailboxMessages locks and unlocks on its own.
                if (rc == (int)EnumMAPIRC.MAPI_RC_SUCCESS && filter != null && filter.IsMessageFilter())
                {
                    var filteredFolders = new List<MailboxFolder>();
                    this.Unlock();
                    foreach (var item in folders)
                    {
                        if (this.GetNumberMailboxMessages(mailbox, item, filter) > 0)
                        {
                            // The ancestors of each matching folder are added as well so the tree
                            // stays connected. For "Top\aInbox\aSub", the folders "Top" and
                            // "Top\aInbox" are added if present, then the folder itself.
                            string[] pathStack = item.GetFolders();
                            if (pathStack.Length > 1)
                            {
                                var tempPath = pathStack[0];
                                for (int i = 0; i < pathStack.Length - 1; i++)
                                {
                                    var fld = folders.Where(x => x.Path == tempPath).FirstOrDefault();
                                    if (fld != null)
                                    {
                                        filteredFolders.Add(fld);
                                    }
                                    tempPath = string.Concat(tempPath, '\a', pathStack[i + 1]);
                                }
                            }
                            filteredFolders.Add(item);
                        }
                    }
                    // Ancestors shared by several matches are added more than once. Distinct drops
                    // the repeated entries.
                    folders = filteredFolders.Distinct().ToList();
                    this.Lock();
                }

                // Assigned whatever the outcome, so a failed enumeration can leave mailbox.Folders
                // null.
                mailbox.Folders = folders;
                this.IsIPCTimeoutExceeded(rc);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                // Exceptions are recorded as a generic failure so that Failed reports them.
                this.lastRC = (int)EnumMAPIRC.MAPI_RC_FAILURE;
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceInformation(Tm.TraceFm, string.Format("Number of mailbox folders returning: {0}", folders == null ? 0 : folders.Count));

            Tm.TraceReturn(Tm.TraceFm);
            return folders;
        }

        /// <summary>
        /// Returns every folder below the given one at any depth, not only its direct children. It
        /// re-enumerates the whole mailbox without a filter and keeps paths that start with the
        /// current path but are not equal to it. A null enumeration result is treated as empty.
        /// </summary>
        public List<MailboxFolder> GetSubFolders(Mailbox mailbox, MailboxFolder currentfolder)
        {
            var methodName = MethodBase.GetCurrentMethod().ReflectedType.ToString() + " - " + MethodBase.GetCurrentMethod();

            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", methodName);

            List<MailboxFolder> subFolders = new List<MailboxFolder>();
            foreach (var folder in this.GetMailboxFolders(mailbox, null) ?? new List<MailboxFolder>())
            {
                var path = folder.Path;
                if (path.StartsWith(currentfolder.Path) && path.CompareTo(currentfolder.Path) != 0)
                {
                    subFolders.Add(folder);
                }
            }

            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", methodName);

            return subFolders;
        }

        /// <summary>
        /// Counts the messages in one folder that match the filter. Every retryable code restarts
        /// the backend, up to MAX_RETRIES passes, and timeouts are handled afterwards. An exception
        /// returns the count reached so far, normally 0.
        /// </summary>
        private long GetNumberMailboxMessages(Mailbox mailbox, MailboxFolder folder, MapiFilter filter)
        {
            Tm.TraceEnter(Tm.TraceFm);

            long count = 0;
            try
            {
                int rc = -1;
                int retryCounter = 0;

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    rc = this.mapiInterface.GetNumberFolderMessages(mailbox, folder, filter, out count);
                    if (this.IsRetryableRC(rc))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "GetNumberFolderMessages Failed: {0}", rc);
                        this.Unlock();
                        this.Restart();
                        this.Lock();

                        retryCounter++;
                    }
                    this.lastRC = rc;
                } while (this.IsRetryableRC(rc) && retryCounter < MAX_RETRIES);

                this.IsIPCTimeoutExceeded(rc);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return count;
        }

        /// <summary>
        /// Lists a folder's messages with the same start, lock, restart-and-retry pattern. The
        /// result is also stored on folder.Messages, even after a failure or an exception.
        /// </summary>
        public List<Message> GetMailboxMessages(Mailbox mailbox, MailboxFolder folder, MapiFilter filter)
        {
            Tm.TraceEnter(Tm.TraceFm);

            List<Message> messages = new List<Message>();
            try
            {
                int rc = -1;
                int retryCounter = 0;

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    rc = this.mapiInterface.EnumerateFolderMessages(mailbox, folder, filter, out messages);
                    if (this.IsRetryableRC(rc))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "EnumerateFolderMessages Failed: {0}", rc);
                        this.Unlock();
                        this.Restart();
                        this.Lock();
                        retryCounter++;
                    }
                    this.lastRC = rc;
                } while (this.IsRetryableRC(rc) && retryCounter < MAX_RETRIES);

                this.IsIPCTimeoutExceeded(rc);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            folder.Messages = messages;

            Tm.TraceReturn(Tm.TraceFm);

            return messages;
        }

        /// <summary>
        /// Creates a folder in the mailbox and reports the outcome only through lastRC. A provider
        /// failure or missing message service triggers a one-time AD permission grant on the
        /// mailbox's database, which raises the retry limit from 5 to 180.
        /// </summary>
        public void CreateNewMailboxFolder(Mailbox mailbox, MailboxFolder folder)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int rc = -1;
                var retryCounter = 0;
                var isFolderCreationPermissionSet = false;
                var maxRetryForPermission = 5;

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    rc = this.mapiInterface.CreateNewFolder(mailbox, folder);

                    if (!isFolderCreationPermissionSet && (rc == (int)EnumMAPIRC.MAPI_RC_ONE_PROVIDER_FAILURE || rc == (int)EnumMAPIRC.MAPI_RC_MESSAGE_SERVICE_NOT_FOUND))
                    {
                        if (string.IsNullOrEmpty(mailbox.PstPath) && !_isUserInOrganizationManagementGroup)
                        {
                            var excMgr = CapabilityManagerExcFactory.Create(null);

                            if (string.IsNullOrEmpty(mailbox.Guid))
                            {
                                excMgr.getMailboxDN(ref mailbox, _context);
                            }

                            if (!string.IsNullOrEmpty(mailbox.Guid))
                            {
                                excMgr.addADPermissionToDB(mailbox.Guid, true, _context);
                                isFolderCreationPermissionSet = true;
                                maxRetryForPermission = 180;
                            }
                            else
                            {
                                Tm.TraceInformation(Tm.TraceFm, $"error when get guid for mailbox {mailbox.Alias}.");
                            }
                        }
                    }

                    // After a grant, each pass sleeps ten seconds to let AD catch up before the
                    // result is checked.
                    if (isFolderCreationPermissionSet)
                    {
                        Tm.TraceInformation(Tm.TraceFm, $"Sleep some time to wait for AD update. retryCount = {retryCounter}");
                        Thread.Sleep(10000);
                    }

                    if (this.IsRetryableRC(rc))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "CreateNewFolder Failed: {0}", rc);
                        this.Unlock();
                        this.Restart();
                        this.Lock();
                        retryCounter++;
                    }
                    this.lastRC = rc;
                } while (this.IsRetryableRC(rc) && retryCounter < maxRetryForPermission);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Fills the given message's content in place through the backend, with up to MAX_RETRIES
        /// restart-and-retry passes. The outcome is left in lastRC.
        /// </summary>
        public void GetMessageContent(Mailbox mailbox, MailboxFolder folder, Message message)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int rc = -1;
                int retryCounter = 0;

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    rc = this.mapiInterface.GetMessageContent(mailbox, folder, message);
                    if (this.IsRetryableRC(rc))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "GetMessageContent Failed: {0}", rc);
                        this.Unlock();
                        this.Restart();
                        this.Lock();
                        retryCounter++;
                    }
                    this.lastRC = rc;
                } while (this.IsRetryableRC(rc) && retryCounter < MAX_RETRIES);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Extracts attachments in one of two ways. With attachment empty, every name in
        /// message.Attachments (split on '|') is saved as path/name, after a check that the name
        /// stays inside path. With attachment given, that single attachment is saved to path
        /// itself. Each file is first written to a temp file and then copied into place.
        /// </summary>
        public void SaveMessageAttachments(Mailbox mailbox, MailboxFolder folder, Message message, string path, string attachment)
        {
            Tm.TraceEnter(Tm.TraceFm);

            string[] attachments = null;
            string tempPath = Path.GetTempPath();

            if (string.IsNullOrEmpty(attachment))
            {
                if (message.Attachments != null)
                {
                    attachments = message.Attachments.Split('|');
                }
            }
            else
            {
                attachments = new string[] { attachment };
            }

            foreach (string att in attachments ?? new string[0])
            {
                // The containment check applies only to names taken from the message. A single
                // named attachment goes to the exact path the caller supplied.
                if (string.IsNullOrEmpty(attachment) && !IsPathInsideFolder(path, att))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Attachment name {0} does not resolve inside {1}, skipped", att, path);
                    continue;
                }

                try
                {
                    int rc = -1;
                    int retryCounter = 0;

                    // Temp names come from the clock, using hh (12-hour) and four
                    // fractional-second digits, so successive extractions in one call get
                    // different names.
                    string randomName = DateTime.Now.ToString("yyyyMMddhhmmssffff_") + "attachment";
                    string tempFilePath = Files.PathCombine(tempPath, randomName);
                    // In single-attachment mode, path is the full target file name. Otherwise it
                    // is a directory joined with the attachment name.
                    string targetfilePath = string.IsNullOrEmpty(attachment) ? Files.PathCombine(path, att) : path;

                    if (!MapiMonitor.IsMAPIBackEndRunning())
                    {
                        this.Start();
                    }

                    // The lock is taken per attachment, and the finally block releases it before
                    // the next one, so other threads can reach the backend between attachments.
                    this.Lock();

                    // Extraction.
                    do
                    {
                        rc = this.mapiInterface.SaveMessageAttachments(mailbox, folder, message, tempFilePath, att);
                        if (this.IsRetryableRC(rc))
                        {
                            Tm.TraceInformation(Tm.TraceFm, "SaveMessageAttachments Failed: {0}", rc);
                            this.Unlock();
                            this.Restart();
                            this.Lock();

                            retryCounter++;
                        }
                        this.lastRC = rc;
                    } while (this.IsRetryableRC(rc) && retryCounter < MAX_RETRIES);

                    // Save to final path if succeeded.
                    if (rc == (int)EnumMAPIRC.MAPI_RC_SUCCESS && string.Compare(tempFilePath, targetfilePath) != 0)
                    {
                        File.Copy(tempFilePath, targetfilePath, true);
                        File.Delete(tempFilePath);
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                finally
                {
                    this.Unlock();
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Restores a list of messages into a destination folder in batches of
        /// MAX_MESSAGE_PER_MSGRESTORE and returns the number restored. A failing batch may grant
        /// destination permission, restart the backend and retry from the same batch until the
        /// retry limit is reached.
        /// </summary>
        public int RestoreMailboxMessages(Mailbox source, MailboxFolder sourceFolder, Mailbox destination, MailboxFolder destinationFolder, List<Message> messages, IProgress<MessageCopyStatus> msgProgress)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int totalRestored = 0;
            try
            {
                int rc = 0;
                int retryCounter = 0;
                int from = 0;
                int count = 0;
                int restored = 0;
                bool loop;
                bool isRestoreFolderPermissionSet = false;
                var maxRetryForPermission = 5;

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    loop = false;
                    // The outer loop resets the total on each pass, while from keeps its place. A
                    // retry therefore resumes at the failed batch instead of resending earlier
                    // ones.
                    totalRestored = 0;

                    while (from < messages.Count)
                    {
                        // Each batch is the remainder or 5000, whichever is smaller. For 12000
                        // messages, from goes 0, 5000, 10000 and the counts are 5000, 5000, 2000.
                        count = Math.Min(messages.Count - from, MAX_MESSAGE_PER_MSGRESTORE);

                        // Batch progress is reported only when the list needs more than one batch.
                        if (messages.Count > MAX_MESSAGE_PER_MSGRESTORE)
                        {
                            msgProgress.Report(new MessageCopyStatus(sourceFolder.Path, totalRestored, string.Format("Restore messages [#{0} - #{1}]", from, from + count)));
                        }

                        var msgs = messages.GetRange(from, count);

                        rc = this.mapiInterface.RestoreFolderMessages(source, sourceFolder, destination, destinationFolder, RestoreAsUnread, msgs, msgProgress, out restored);
                        // from advances only on success, so a failed batch is resent whole on the
                        // next pass.
                        if (rc == (int)EnumMAPIRC.MAPI_RC_SUCCESS)
                        {
                            from += count;
                            totalRestored += restored;

                            Tm.TraceInformation(Tm.TraceFm, string.Format("Restored {0} messages successfully, total: {1}", restored, totalRestored));
                        }
                        else
                        {
                            Tm.TraceInformation(Tm.TraceFm, "RestoreFolderMessages Failed: {0}", rc);

                            // At most once per call, a provider failure or missing service
                            // triggers an AD permission grant on the destination database. This is
                            // skipped for PST destinations and for users already in Organization
                            // Management, and it raises the retry limit to 180.
                            if (!isRestoreFolderPermissionSet && (rc == (int)EnumMAPIRC.MAPI_RC_ONE_PROVIDER_FAILURE || rc == (int)EnumMAPIRC.MAPI_RC_MESSAGE_SERVICE_NOT_FOUND))
                            {
                                if (string.IsNullOrEmpty(destination.PstPath) && !_isUserInOrganizationManagementGroup)
                                {
                                    var excMgr = CapabilityManagerExcFactory.Create(null);

                                    if (string.IsNullOrEmpty(destination.Guid))
                                    {
                                        excMgr.getMailboxDN(ref destination, _context);
                                    }

                                    if (!string.IsNullOrEmpty(destination.Guid))
                                    {
                                        excMgr.addADPermissionToDB(destination.Guid, true, _context);
                                        isRestoreFolderPermissionSet = true;
                                        maxRetryForPermission = 180;
                                    }
                                    else
                                    {
                                        Tm.TraceInformation(Tm.TraceFm, $"error when get guid for mailbox {destination.Alias}.");
                                    }
                                }
                            }

                            if (isRestoreFolderPermissionSet)
                            {
                                Tm.TraceInformation(Tm.TraceFm, $"Sleep some time to wait for AD update. retryCount = {retryCounter}");
                                Thread.Sleep(10000);
                            }

                            // A non-retryable code ends both loops with loop still false, and the
                            // code is recorded in lastRC.
                            if (!this.IsRetryableRC(rc))
                            {
                                break;
                            }

                            this.Unlock();
                            this.Restart();
                            this.Lock();

                            retryCounter++;
                            // Retries continue while the count stays under the limit. The inner
                            // while is then left so the outer do-while starts a new pass.
                            loop = retryCounter < maxRetryForPermission;

                            if (!loop)
                            {
                                break;
                            }

                            msgProgress.Report(new MessageCopyStatus(sourceFolder.Path, restored, string.Format("Restore messages failed, rc = {0}. retry ...", this.MAPIError(rc))));

                            Tm.TraceInformation(Tm.TraceFm, "RestoreMailboxMessages: retry times {0}...", retryCounter);

                            break;
                        }
                    }

                    this.lastRC = rc;
                } while (loop);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return totalRestored;
        }

        /// <summary>
        /// Restores a whole source folder, selected by filter, in one backend call and returns the
        /// total reported across passes. Failures follow the same permission-grant and
        /// restart-and-retry path as RestoreMailboxMessages.
        /// </summary>
        public int RestoreMailbox(Mailbox source, MailboxFolder sourceFolder, Mailbox destination, MailboxFolder destinationFolder, MapiFilter filter, IProgress<MessageCopyStatus> msgProgress)
        {
            Tm.TraceEnter(Tm.TraceFm);

            int restored = 0;
            int totalRestored = 0;
            try
            {
                int rc = -1;
                int retryCounter = 0;
                bool loop;
                bool isRestoreFolderPermissionSet = false;
                var maxRetryForPermission = 5;

                if (!MapiMonitor.IsMAPIBackEndRunning())
                {
                    this.Start();
                }

                this.Lock();

                do
                {
                    rc = this.mapiInterface.RestoreMailboxMessages(source, sourceFolder, destination, destinationFolder, filter, RestoreAsUnread, msgProgress, out restored);
                    if (rc == (int)EnumMAPIRC.MAPI_RC_SUCCESS)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Restored {0} messages successfully", restored);
                        loop = false;
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "RestoreFolderMessages Failed: {0}", rc);

                        if (!isRestoreFolderPermissionSet && (rc == (int)EnumMAPIRC.MAPI_RC_ONE_PROVIDER_FAILURE || rc == (int)EnumMAPIRC.MAPI_RC_MESSAGE_SERVICE_NOT_FOUND))
                        {
                            if (string.IsNullOrEmpty(destination.PstPath) && !_isUserInOrganizationManagementGroup)
                            {
                                var excMgr = CapabilityManagerExcFactory.Create(null);

                                if (string.IsNullOrEmpty(destination.Guid))
                                {
                                    excMgr.getMailboxDN(ref destination, _context);
                                }

                                if (!string.IsNullOrEmpty(destination.Guid))
                                {
                                    excMgr.addADPermissionToDB(destination.Guid, true, _context);
                                    isRestoreFolderPermissionSet = true;
                                    maxRetryForPermission = 180;
                                }
                                else
                                {
                                    Tm.TraceInformation(Tm.TraceFm, $"error when get guid for mailbox {destination.Alias}.");
                                }
                            }
                        }

                        if (isRestoreFolderPermissionSet)
                        {
                            Tm.TraceInformation(Tm.TraceFm, $"Sleep some time to wait for AD update. retryCount = {retryCounter}");
                            Thread.Sleep(10000);
                        }

                        if (this.IsRetryableRC(rc))
                        {
                            this.Unlock();
                            this.Restart();
                            this.Lock();

                            retryCounter++;
                            // The loop repeats only for retryable codes under the limit. For
                            // example, with the limit at 5, the fifth failed retry sets loop to
                            // false.
                            loop = retryCounter < maxRetryForPermission;
                        }
                        else
                        {
                            loop = false;
                        }

                        if (loop)
                        {
                            // update message..

                            var str = string.Format("Restore folder message failed, rc = {0}. retry ...", this.MAPIError(rc));

                            msgProgress.Report(new MessageCopyStatus(sourceFolder.Path, restored, str));

                            Tm.TraceInformation(Tm.TraceFm, "RestoreFolderMessages: retry times {0}...", retryCounter);
                        }
                    }

                    this.lastRC = rc;

                    // The count from each pass is added to the total, including passes that
                    // failed, using whatever the backend reported in restored.
                    totalRestored += restored;
                } while (loop);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                this.Unlock();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return totalRestored;
        }

        /// <summary>
        /// Writes the message's RawContent bytes to the file when Content is not null and returns
        /// true. It returns false when there is no content or the write throws.
        /// </summary>
        public bool SaveMessageContent(string filePath, Message message)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;

            try
            {
                if (message.Content != null)
                {
                    File.WriteAllBytes(filePath, message.RawContent);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Builds a System.Net.Mail message from a fetched message and writes it to filePath as a
        /// MIME file. Returns false on any exception.
        /// </summary>
        public bool SaveMessage(string filePath, Message message, string attachmentDirectory)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool result = false;

            try
            {
                // Sender and recipient names without '@' get the local machine's domain appended.
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;

                MailMessage mailMessage = new MailMessage();

                try
                {
                    // Sender and From are always given the same address.
                    if (message.Sender.IndexOf('@') != -1)
                    {
                        mailMessage.Sender = new MailAddress(message.Sender);
                        mailMessage.From = new MailAddress(message.Sender);
                    }
                    else
                    {
                        mailMessage.Sender = new MailAddress(message.Sender + "@" + domainName);
                        mailMessage.From = new MailAddress(message.Sender + "@" + domainName);
                    }
                }
                catch (FormatException)
                {
                    Tm.TraceInformation(Tm.TraceFm, "DIAG: Sender/From: exception gotten on creating mail address. RE-TRY with ASCII header");

                    if (message.Sender.IndexOf('@') != -1)
                    {
                        // On a FormatException the address is converted to ASCII, where
                        // Encoding.ASCII turns each non-ASCII character into '?', and the original
                        // text is kept as the display name. For example, "josé@x" becomes the
                        // address "jos?@x" with display name "josé@x".
                        byte[] safeSenderBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(message.Sender));
                        mailMessage.Sender = new MailAddress(Encoding.ASCII.GetString(safeSenderBytes), message.Sender);
                        mailMessage.From = new MailAddress(Encoding.ASCII.GetString(safeSenderBytes), message.Sender);
                    }
                    else
                    {
                        byte[] safeSenderBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(message.Sender + "@" + domainName));
                        mailMessage.Sender = new MailAddress(Encoding.ASCII.GetString(safeSenderBytes), message.Sender);
                        mailMessage.From = new MailAddress(Encoding.ASCII.GetString(safeSenderBytes), message.Sender);
                    }

                    Tm.TraceInformation(Tm.TraceFm, "mailMessage.Sender {0}.", mailMessage.Sender);
                    Tm.TraceInformation(Tm.TraceFm, "mailMessage.From {0}.", mailMessage.From);
                }

                try
                {
                    if (message.Recipient.IndexOf('@') != -1)
                    {
                        mailMessage.To.Add(new MailAddress(message.Recipient));
                    }
                    else
                    {
                        mailMessage.To.Add(new MailAddress(message.Recipient + "@" + domainName));
                    }
                }
                catch (FormatException)
                {
                    Tm.TraceInformation(
                        Tm.TraceFm, "DIAG: Recipient: exception gotten on creating mail address. RE-TRY with ASCII header");

                    if (message.Recipient.IndexOf('@') != -1)
                    {
                        byte[] safeRecipientBytes = Encoding.Convert(
                            Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(message.Recipient));
                        mailMessage.To.Add(
                            new MailAddress(Encoding.ASCII.GetString(safeRecipientBytes), message.Recipient));
                    }
                    else
                    {
                        byte[] safeRecipientBytes = Encoding.Convert(
                            Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(message.Recipient + "@" + domainName));
                        mailMessage.To.Add(
                            new MailAddress(Encoding.ASCII.GetString(safeRecipientBytes), message.Recipient));
                    }

                    Tm.TraceInformation(Tm.TraceFm, "mailMessage.To {0}.", mailMessage.To);
                }

                mailMessage.Subject = message.Subject;
                mailMessage.SubjectEncoding = Encoding.UTF8;

                // HTML content becomes the UTF-8 body. RTF content is saved as an attachment named
                // body.rtf with a placeholder body. Other body types leave the body empty.
                if (message.ContentType == Message.BodyType.HTML)
                {
                    mailMessage.Body = new String(message.Content);
                    mailMessage.IsBodyHtml = true;
                    mailMessage.BodyEncoding = Encoding.UTF8;
                }
                else if (message.ContentType == Message.BodyType.RTF)
                {
                    mailMessage.Body = "RTF body content saved as attachment body.rtf";

                    string bodyRtfFile = Files.PathCombine(attachmentDirectory, "body.rtf");

                    // The RTF file is written into attachmentDirectory first and then reopened as
                    // a read stream for the attachment.
                    if (this.SaveMessageContent(bodyRtfFile, message))
                    {
                        string contentType = this.GetContentType("body.rtf");

                        FileStream bodyRtfStream = new FileStream(bodyRtfFile, FileMode.Open, FileAccess.Read);

                        Attachment bodyRtfAtt = new Attachment(bodyRtfStream, contentType);
                        bodyRtfAtt.Name = "body.rtf";

                        mailMessage.Attachments.Add(bodyRtfAtt);
                    }
                    else
                    {
                        result = false;
                    }
                }

                if (!string.IsNullOrEmpty(message.Attachments))
                {
                    string[] attachmentList = message.Attachments.Split('|');
                    foreach (string attachmentFile in attachmentList)
                    {
                        // Attachment names that resolve outside attachmentDirectory, such as
                        // "..\x", are skipped rather than read.
                        if (!IsPathInsideFolder(attachmentDirectory, attachmentFile))
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Attachment name {0} does not resolve inside {1}, skipped", attachmentFile, attachmentDirectory);
                            continue;
                        }

                        string contentType = this.GetContentType(attachmentFile);
                        string filename = Files.PathCombine(attachmentDirectory, attachmentFile);

                        FileStream attachmentStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                        // GetContentType returns null when the registry has no mapping. Such files
                        // fall back to application/octet-stream.
                        Attachment attachment = string.IsNullOrEmpty(contentType) ? new Attachment(attachmentStream, "application/octet-stream") : new Attachment(attachmentStream, contentType);

                        attachment.Name = Path.GetFileName(filename);
                        mailMessage.Attachments.Add(attachment);
                    }
                }

                // System.Net.Mail has no public API for writing a message to a file, so reflection
                // reaches the internal MailWriter type, its Stream constructor, the non-public
                // MailMessage.Send and MailWriter.Close. This depends on the framework build
                // exposing those members.
                Assembly assembly = typeof(SmtpClient).Assembly;

                Type mailWriterType = assembly.GetType("System.Net.Mail.MailWriter");

                using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                {
                    // create a mail writer that uses our the file stream
                    ConstructorInfo mailWriterContructor = mailWriterType.GetConstructor(
                        BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Stream) }, null);
                    // The writer wraps the file stream, so Send writes the encoded message
                    // straight into filePath.
                    object mailWriter = mailWriterContructor.Invoke(new object[] { fileStream });

                    // get a reference to the Send method of the mail message
                    MethodInfo sendMethod = typeof(MailMessage).GetMethod(
                        "Send", BindingFlags.Instance | BindingFlags.NonPublic);

                    // call the method mail message send method to write the message to disk.
                    sendMethod.Invoke(
                        mailMessage, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { mailWriter, true, true }, null);

                    // get a reference to the Close method of the mail writer and close it
                    MethodInfo closeMethod = mailWriter.GetType().GetMethod(
                        "Close", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Close flushes the writer before the using block disposes the file stream,
                    // and only then is success reported.
                    closeMethod.Invoke(mailWriter, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { }, null);

                    result = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                result = false;
            }

            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Deletes the recovery target folder from the temporary mailbox named by TempMailboxAlias,
        /// with restart-and-retry, then clears the alias and the ExcTempMailboxInUsed setting. It
        /// does nothing when no alias is set.
        /// </summary>
        public void DeleteTempFolder()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (!string.IsNullOrEmpty(this.TempMailboxAlias))
                {
                    int rc = -1;
                    int retryCounter = 0;

                    var mgr = CapabilityManagerExcFactory.Create(null);
                    var mailbox = new Mailbox() { Alias = this.TempMailboxAlias, InRDB = false };
                    var mailboxFolder = new MailboxFolder();
                    var folderName = string.Empty;

                    this.PopulateMailbox(mailbox);
                    // The mailbox is marked deleted before DeleteFolder is called, after its DN
                    // fields have been filled.
                    mailbox.IsDeletedMailbox = true;
                    // getRecoveryTargetName fills the folder name by ref, and the result becomes
                    // the path of the folder to delete.
                    mgr.getRecoveryTargetName(ref folderName, this._context);
                    mailboxFolder.Path = folderName;

                    if (!MapiMonitor.IsMAPIBackEndRunning())
                    {
                        this.Start();
                    }

                    do
                    {
                        // Unlike the other loops, the lock is held only around the backend call
                        // itself.
                        this.Lock();
                        rc = this.mapiInterface.DeleteFolder(mailbox, mailboxFolder);
                        this.Unlock();
                        if (this.IsRetryableRC(rc))
                        {
                            Tm.TraceInformation(Tm.TraceFm, "Delete temp folder Failed: {0}", rc);
                            this.Unlock();
                            this.Restart();
                            this.Lock();

                            retryCounter++;
                        }
                        this.lastRC = rc;
                    } while (this.IsRetryableRC(rc) && retryCounter < MAX_RETRIES);

                    // Releases the lock if this thread still holds it after the loop, so the
                    // method returns without owning it.
                    if (this._lock != null && this._lock.IsWriteLockHeld)
                    {
                        this.Unlock();
                    }

                    this.TempMailboxAlias = string.Empty;

                    Valmebex.Ux.Properties.Settings.Default.ExcTempMailboxInUsed = false;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Checks that name, combined with folder, resolves to a path under folder. The base gets a
        /// trailing separator so "C:\out" does not match "C:\outx\f". The comparison ignores case.
        /// For example, "..\f.txt" under "C:\out" resolves to "C:\f.txt" and gives false. An empty
        /// folder means the current directory, and any exception from an invalid path gives false.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string name)
        {
            try
            {
                string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }

                string full = Path.GetFullPath(Files.PathCombine(folder, name));
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                return false;
            }
        }

        /// <summary>
        /// Finds a MIME type for a file extension in the registry. It first reads the "Content
        /// Type" value of the HKEY_CLASSES_ROOT key for the extension, lower-cased. Failing that,
        /// it scans MIME\Database\Content Type for an entry whose Extension value matches. It
        /// returns null when neither source has a match.
        /// </summary>
        private string GetContentType(string filePath)
        {
            Tm.TraceEnter(Tm.TraceFm);

            string result = null;

            string fileExtension = Path.GetExtension(filePath).ToLower();

            RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(fileExtension);
            if (extensionKey != null)
            {
                object contentTypeObject = extensionKey.GetValue("Content Type");
                if (contentTypeObject != null)
                {
                    result = contentTypeObject.ToString().ToLower();
                }
            }

            if (result == null)
            {
                RegistryKey mimeTypesKey = Registry.ClassesRoot.OpenSubKey("MIME\\Database\\Content Type");

                // The scan does not stop at the first hit, so when several MIME types list the
                // same extension, the last one enumerated wins.
                foreach (string mimeTypeKeyName in mimeTypesKey.GetSubKeyNames())
                {
                    RegistryKey mimeTypeKey = mimeTypesKey.OpenSubKey(mimeTypeKeyName);
                    if (mimeTypeKey != null)
                    {
                        object extensionObject = mimeTypeKey.GetValue("Extension");
                        if (extensionObject != null && extensionObject.ToString().ToLower() == fileExtension)
                        {
                            result = mimeTypeKeyName;
                        }
                    }
                }
            }

            Tm.TraceReturn(Tm.TraceFm);

            return result;
        }

        /// <summary>
        /// Returns the Exchange version name of the node's computer, querying only while the cache
        /// is empty. A failed query is traced and leaves the cached value, normally empty, in
        /// place.
        /// </summary>
        private string GetRemoteExchangeVersion()
        {
            try
            {
                if (string.IsNullOrEmpty(this._excVersionString))
                {
                    IComputer iComputer = ScopeNodeManager.GetIComputer(_nodeInstanceId);
                    ExchangeManager excMgr = new ExchangeManager(iComputer);

                    Tm.TraceInformation(Tm.TraceFm, $"{"GetLocalServerLegacyDN()"} _excVersionString is null or empty, populating...");
                    this._excVersionString = excMgr.GetExchangeVersion();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return this._excVersionString;
        }

        /// <summary>
        /// Returns the local Exchange server's legacy DN, querying only while the cache is empty. A
        /// failure is traced, and the current cached value is returned, normally empty.
        /// </summary>
        private string GetLocalServerLegacyDN()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (string.IsNullOrEmpty(this._localServerLegacyDN))
                {
                    Tm.TraceInformation(Tm.TraceFm, $"{"GetLocalServerLegacyDN()"} _localServerLegacyDN is null or empty, populating...");

                    IComputer iComputer = ScopeNodeManager.GetIComputer(_nodeInstanceId);
                    ExchangeManager excMgr = new ExchangeManager(iComputer);

                    this._localServerLegacyDN = excMgr.GetLocalServerLegacyDN();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return this._localServerLegacyDN;
        }

        /// <summary>
        /// Values of ProcessStatus. The constructor sets UNKNOWN, Lock sets BUSY, Unlock sets
        /// CONNECT, and Initialize, Shutdown and ForceShutdown set DISCONNECT.
        /// </summary>
        public enum MAPIProcessStatus
        {
            MAPI_PROCESS_DISCONNECT = 0,
            MAPI_PROCESS_CONNECT = 1,
            MAPI_PROCESS_BUSY = 2,
            MAPI_PROCESS_UNKNOWN = 3,
        }
    }
}
