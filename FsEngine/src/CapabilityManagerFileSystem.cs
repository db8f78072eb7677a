/*
 * Exposes file-system backup operations through ICapabilityManagerFileSystem by turning each
 * IFsContext request into a command-line style argument list and running it against a native
 * FsFcmApi object held in m_api. Each command method builds its arguments with a matching
 * *GetParameters method, most of them layered on CommonGetParameters. It records a display copy
 * with passwords masked in context.CommandList and, unless GetCommandOnly is set, calls
 * Initialize, then Module1.ProcessCommand, then a result handler. Messages and the return code go
 * into an IFsStatus, and a Callback is built around m_api for the length of the call. Each method
 * that runs a command then calls EngineCleanup, which destroys m_api, so the object the
 * constructor creates serves one such call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using System.Management.Automation;
using System.Management;
using msclr.interop;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Common;
using Capability.Implementations.Common;
using Capability.Implementations.FileSystem;

namespace FsEngine
{
    public partial class CapabilityManagerFileSystem : ICapabilityManagerFileSystem, IDisposable
    {
        /// <summary>
        /// Native engine object created by the constructor and released by EngineCleanup, after
        /// which it is null. Each command method passes it straight to Module1 calls.
        /// StatusCallbackHandler also reads its first pointer-sized slot as a CStatus pointer.
        /// </summary>
        unsafe FsFcmApi * m_api = null;
        marshal_context m_context = null;
        unsafe void * m_argsNative = null;
        int m_argsNativeCount = 0; // Number of args in m_argsNative
        /// <summary>
        /// Cancel request state. EnableCancel and DisableCancel both reset it to false, so a
        /// request left over from an earlier operation cannot carry into the next one.
        /// </summary>
        bool m_cancel = false;
        /// <summary>
        /// Non-null only between EnableCancel and DisableCancel, which bracket the ProcessCommand
        /// call in BackupFsComponent. Outside that window it is null, meaning no cancellable
        /// operation is running.
        /// </summary>
        unsafe FsFcmApi * m_apiCancel = null; // same thing as m_api
        StatusEventHandler m_statusUnmanagedFP = null;
        System.Runtime.InteropServices.GCHandle m_gchStatusUnmanaged;
        System.Runtime.InteropServices.GCHandle m_gchStatusManaged;
        System.Runtime.InteropServices.GCHandle m_gchPwdManaged;
        /// <summary>
        /// Guards m_gchPwdManaged. GCHandle.Free throws InvalidOperationException on a handle that
        /// was never allocated, so UninstallPwdManagedCallback frees the handle only while this is
        /// true and clears it afterwards, which also turns a second uninstall into a no-op.
        /// </summary>
        bool m_managedPwdCallbackInstalled = false;
        /// <summary>
        /// Trace sink used by TraceMmc. It is public both as this field and through the TraceMMC
        /// property, which reads and writes the same value. Null, as the constructor sets it, turns
        /// tracing off.
        /// </summary>
        public System.Action<object> m_MmcTrace = null;

        // ***************************************************************
        // EnableCancel - called when processing an operation that can be cancel
        // This method is called before calling a long running operation.
        // ***************************************************************
        unsafe void EnableCancel(FsFcmApi * api)
        {
            // Pointing m_apiCancel at the native object opens the cancel window. The caller must
            // pair this with DisableCancel once the long call returns.
            this.m_apiCancel = api;
            this.m_cancel = false; //Make sure that the cancel state is False
        }

        // ***************************************************************
        // DisableCancel - restore the cancel state to a disable state
        // This method is called after a long running operation.
        // ***************************************************************
        unsafe void DisableCancel()
        {
            // Clearing m_apiCancel closes the cancel window, so the cancel state no longer refers
            // to the native object that EngineCleanup destroys shortly afterwards.
            this.m_apiCancel = null;
            this.m_cancel = false; //Make sure that the cancel state is False
        }

        /// <summary>
        /// Add double quotes to any component of a command string that contains whitespace
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        string AddQuote(string[] args)
        {
            // Builds one display string from the argument list. The result only goes to
            // context.CommandList for logging; Initialize receives the unmodified array. Example:
            // restore, C:\My Vol and /TSMPassword=abc become restore "C:\My Vol"
            // /TSMPassword=***** followed by a trailing space.
            StringBuilder sb = new StringBuilder();
            try
            {
                foreach (string arg in args)
                {
                    // Password switches are matched by prefix and masked before any quoting, so a
                    // matching password is not written even if it contains spaces. The match is
                    // case-sensitive, so only these exact spellings are masked.
                    if (arg.StartsWith("/TSMPassword=") || arg.StartsWith("/REMOTECOMPUTERPassword="))
                    {
                        // Keeps the text up to and including the first '=' and replaces the value
                        // with five asterisks, so the length of the secret is hidden as well.
                        sb.Append(arg.Substring(0, arg.IndexOf('=') + 1) + "*****");
                    }
                    else if (arg.Trim().StartsWith("\"") && arg.Trim().EndsWith("\""))
                    {
                        // An argument that is already wrapped in double quotes after trimming is
                        // kept, trimmed, so it is not quoted twice.
                        sb.Append(arg.Trim());
                    }
                    else if (arg.Contains(" "))
                    {
                       const string quote = "\"";
                       // Inner quotes are escaped with a backslash before the argument is wrapped.
                       // For example, a "b" c becomes "a \"b\" c".
                       sb.Append(quote + arg.Replace(quote, "\\\"") + quote);
                    }
                    else
                    {
                        sb.Append(arg);
                    }

                    // A separator follows every argument, including the last, so the result ends
                    // with a space and an empty array yields an empty string.
                    sb.Append(" ");
                }
            }
            catch (Exception ex)
            {
                // A failing argument, such as a null entry whose StartsWith throws, ends the loop.
                // The exception is traced, and the text built so far is returned rather than
                // thrown to the caller.
                TraceMmc(string.Format("CapabilityManagerFileSystem::AddQuote caught exception {0}", ex.Message));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Overridable accessor over m_MmcTrace. TraceMmc goes through this property, so a subclass
        /// that overrides it redirects all tracing in this class.
        /// </summary>
        public virtual System.Action<object> TraceMMC { get { return this.m_MmcTrace; } set { this.m_MmcTrace = value; } }

        // ***************************************************************
        // TraceMmc
        // 
        // Trace verbose messages to the console
        // ***************************************************************
        public void TraceMmc(string message)
        {
            // Tracing is optional: with no delegate set, messages are dropped silently.
            if (null != TraceMMC)
            {
              TraceMMC(message);
            }
        }
        
        // ***************************************************************
        // CapabilityManagerFileSystem
        // 
        // Constructor of the Powershell interface class
        // The constructor initializes the TSM API.
        // ***************************************************************
        public unsafe CapabilityManagerFileSystem()
        {
            // Allocates raw memory for the native engine object through Module1.@new, then builds
            // the object in place with Module1.Construct. The two steps are split so a failed
            // construction can still free the raw block.
            FsFcmApi* apiUnmanaged = (FsFcmApi*)Module1.@new(46192ul);
            FsFcmApi* api = null;
            bool constructed = false;
            try
            {
                if (apiUnmanaged != null)
                {
                    api = Module1.Construct(apiUnmanaged);
                }
                // Reached only when Construct did not throw, or was skipped because the allocation
                // returned null. The flag tells the finally block whether the raw block still
                // needs freeing.
                constructed = true;
            }
            finally
            {
                // If Construct threw, the raw block is deleted here and the exception leaves the
                // constructor, so no half-built object is ever stored in m_api.
                if (!constructed)
                {
                    Module1.delete((void*)apiUnmanaged);
                }
            }
            // If the allocation returned null, api is still null here and m_api starts out null.
            this.m_api = api;
            this.m_context = new marshal_context();
            this.m_managedPwdCallbackInstalled = false;
            this.m_cancel = false;
            // Goes through the virtual TraceMMC setter rather than the field, so a subclass that
            // overrides the property also sees this reset.
            this.TraceMMC = null;  // Default to no MMC trace
        }

        // Perform cleanup if an exception occurs
        public unsafe void EngineCleanup()
        {
            // Cancel state is reset, and ClearArgv and the password callback release run, while
            // the native object still exists. Only then is the object destructed and its memory
            // deleted. Every command method calls this once its work is done, so m_api is null
            // afterwards and a repeated call skips the native steps.
            if (this.m_api != null)
            {
                Module1.ResetCancel(this.m_api);
            }
            // ClearArgv and UninstallPwdManagedCallback run whether or not m_api is set, so each
            // must cope with nothing having been installed. UninstallPwdManagedCallback does so
            // through its flag.
            ClearArgv();
            UninstallPwdManagedCallback();

            FsFcmApi* apiUnmanaged = this.m_api;
            if (apiUnmanaged != null)
            {
                // Destruct tears down the object and delete frees the block from Module1.@new.
                // This mirrors the @new/Construct pair in the constructor, and the order must stay
                // reversed like this.
                Module1.Destruct(apiUnmanaged);
                Module1.delete((void*)apiUnmanaged);
            }

            // Nulling the fields keeps the native object from being destroyed twice. A later
            // Module1 call made with m_api receives a null pointer rather than freed memory.
            this.m_api = null;
            this.m_context = null;
        }

        /// <summary>
        /// Forwards a status record to the native status object and returns its result code. The
        /// first pointer-sized field of the FsFcmApi object is read as a CStatus pointer. If that
        /// pointer is null, or ReportStatus throws, the event is traced and rc stays 0, so
        /// status-reporting failures do not reach the caller as exceptions.
        /// </summary>
        public unsafe int StatusCallbackHandler(statusData_s statusInfo)
        {
            int rc = 0;
            try
            {
                CStatus* status = *(CStatus**)this.m_api;
                if (status != null)
                {
                    rc = Module1.ReportStatus(status, statusInfo);
                }
                else
                {
                    TraceMmc("CapabilityManagerFileSystem::StatusCallbackHandler: NULL status object");
                }
            }
            catch (Exception ex)
            {
                TraceMmc(string.Format("CapabilityManagerFileSystem::StatusCallbackHandler caught exception {0}", ex.Message));
            }
            return rc;
        }

        // Release the memory associated with the password callback
        public unsafe void UninstallPwdManagedCallback()
        {
            // Releases the GCHandle that keeps the managed password callback reachable and clears
            // the static Module1.TsmPwdCallback, so no stale delegate stays registered there.
            if (this.m_managedPwdCallbackInstalled)
            {
                this.m_gchPwdManaged.Free();
                this.m_managedPwdCallbackInstalled = false;
                Module1.TsmPwdCallback = null;
            }

        }

        /// <summary>
        /// Builds the switches shared by most commands. Each is added only when its value is
        /// non-empty, in a fixed order: config, log, log prune, node, option file, password, trace
        /// file, trace flags. Example: ConfigFile c.cfg and TsmNodename N1 give /CONFIGfile=c.cfg
        /// and /TSMNODe=N1. A null context returns an empty list. The password goes in as clear
        /// text; only the AddQuote display copy masks it.
        /// </summary>
        public virtual List<string> CommonGetParameters(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "CommonGetParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("/CONFIGfile={0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("/LOGfile={0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("/LOGPrune={0}", context.LogPrune));
                }
                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    parameters.Add(string.Format("/TSMNODe={0}", context.TsmNodename));
                }
                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    parameters.Add(string.Format("/TSMOPTFile={0}", context.TsmOptFile));
                }
                if (!string.IsNullOrEmpty(context.TsmPassword))
                {
                    parameters.Add(string.Format("/TSMPassword={0}", context.TsmPassword));
                }
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("/Tracefile={0}", context.TraceFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    parameters.Add(string.Format("/Traceflags={0}", context.TraceFlags));
                }
            }

            TraceMmc(string.Format("Exit={0}", "CommonGetParameters"));
            return parameters;
        }
        /// <summary>
        /// Queries components. The argument list is query component, then the requested volume
        /// names joined by commas when any are given, then the extra switches. For ComponentList
        /// volumes C: and D: the third argument is C:,D:; with an empty list it is omitted. After a
        /// successful run, the same ComponentList is passed to HandleQueryComponentResult.
        /// </summary>
        public virtual unsafe IFsStatus GetFsComponent(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetFsComponent"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            // The Callback is built around m_api for the length of the using block. That block
            // closes before EngineCleanup, so the Callback is disposed while the native object
            // still exists.
            using (var handler = new Callback(context.CommonStatusDelegate,null, this.m_api))
            {
                try
                {
                    if(null != context)
                    {
                        List<string> args = new List<string>();
                        args.Add("query");    // query component
                        args.Add("component");

                        if (context.ComponentList.Count > 0)
                        {
                            List<string> volNames = new List<string>();
                            foreach (IFsComponent component in context.ComponentList)
                            {
                                volNames.Add(component.VolumeName);
                            }
                            // All volumes go in one comma-joined argument rather than one argument
                            // each, so a name containing a space makes AddQuote quote the whole
                            // list for display.
                            args.Add(String.Join(",", volNames));  // Component to be queried
                        }

                        // Add any additional QUERY COMPONENT parameters
                        args.AddRange(this.GetFsComponentGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(args.ToArray()));

                        // In command-only mode the display string is still recorded, but nothing
                        // is initialized or executed. rc stays 0, so the status reports success
                        // along with whatever messages the native object already holds.
                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc);
                            // Each step runs only if the previous one returned 0, so rc ends as
                            // the first nonzero code from Initialize, ProcessCommand or the result
                            // handler.
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                                if (0 == rc)
                                {
                                    rc = Module1.HandleQueryComponentResult(this.m_api, context.ComponentList);
                                }
                            }
                        }

                        // Messages are collected whatever rc is, so a failure code comes back with
                        // the native object's own explanation.
                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    // An exception from building or running the command becomes RC -1 plus its
                    // message, so callers see failures through the returned status rather than as
                    // exceptions.
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            // Cleanup runs after the using block on both the success and the exception path,
            // because the catch inside the block absorbs the exception.
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetFsComponent", (null != status)?status.RC:-1));

            return status;
        }
        /// <summary>
        /// Component queries take only the shared switches. This virtual hook lets a subclass add
        /// more without touching GetFsComponent.
        /// </summary>
        public virtual List<string> GetFsComponentGetParameters(IFsContext context)
        {
            return CommonGetParameters(context);
        }

         /// <summary>
         /// Queries backups for the volumes in BackupItemList, joined by commas as the third
         /// argument when there are any. HandleQueryBackupResult receives context.BackupList after
         /// a successful run.
         /// </summary>
         public virtual unsafe IFsStatus GetFsBackup(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetFsBackup"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate,null, this.m_api))
            {
               try
               {
                    if(null != context)
                    {
                        List<string> parms = new List<string>();
                        List<string> volNames = new List<string>();
                        // BackupList is replaced with a new empty list before anything runs.
                        // Results from an earlier call are therefore dropped even in command-only
                        // mode or when the command fails.
                        context.BackupList = new List<IFsBackup>();

                        // Build the volume name string
                        foreach (IFsBackupItem item in context.BackupItemList)
                        {
                            volNames.Add(item.VolumeName);
                        }

                        parms.Add("query");    // query backup
                        parms.Add("backup");

                        if (volNames.Count > 0)
                        {
                            parms.Add(String.Join(",", volNames));
                        }

                        // Add any additional QUERY BACKUP parameters
                        parms.AddRange(this.GetFsBackupGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                                if (0 == rc)
                                {
                                    rc = Module1.HandleQueryBackupResult(this.m_api, context.BackupList);
                                }
                            }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetFsBackup", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// Adds /All when context.All is set. FromServer is tested only for null here, unlike the
        /// other builders, so an empty string still yields /FROMSERVER= with no value.
        /// </summary>
        public virtual List<string> GetFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (context != null)
            {
                if (context.All)
                {
                    parameters.Add("/All");
                }
                if (null != context.FromServer)
                {
                    parameters.Add(string.Format("/FROMSERVER={0}", context.FromServer));
                }
            }

            return parameters;
        }
        /// <summary>
        /// Queries managed capacity with no volume argument. ManagedCapacityDetails is replaced by
        /// a fresh CommonManagedCapacity holding an empty list before anything runs, so a failed or
        /// command-only call leaves that empty object in the context.
        /// </summary>
        public virtual unsafe IFsStatus GetFsManagedCapacity(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetFsManagedCapacity"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        context.ManagedCapacityDetails = new CommonManagedCapacity();
                        context.ManagedCapacityDetails.ManagedCapacity = new List<ICommonManagedCapacityItem>();
                        List<string> parms = new List<string>();

                        parms.Add("query");    // query managedcapacity
                        parms.Add("managedcapacity");
                        parms.AddRange(this.GetFsManagedCapacityGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                                if (0 == rc)
                                {
                                    // context.Detailed is passed to the result handler as well as
                                    // becoming the /DETAILED switch, so the handler is told the
                                    // same choice that was sent in the command.
                                    rc = Module1.HandleManagedCapacityResult(this.m_api, context.ManagedCapacityDetails, context.Detailed);
                                }
                            }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetFsManagedCapacity", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// /DETAILED and /RAW follow the shared switches; each appears only when its flag is true.
        /// </summary>
        public virtual List<string> GetFsManagedCapacityGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (context != null)
            {
                if (context.Detailed)
                {
                    parameters.Add("/DETAILED");
                }
                if (context.Raw)
                {
                    parameters.Add("/RAW");
                }
            }

            return parameters;
        }

        /// <summary>
        /// Runs a backup of the volumes in ComponentList. Unlike the query commands, the joined
        /// volume string is added whether or not it is empty, so an empty list sends an empty third
        /// argument. This is the one method in the class that opens the cancel window around
        /// ProcessCommand.
        /// </summary>
        public virtual unsafe IFsStatus BackupFsComponent(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "BackupFsComponent"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate,null,this.m_api))
            {
                try
                {
                    if(null != context)
                    {
                        // A local copy of m_api is used for both the cancel window and the
                        // command. It is the same pointer, cast back to FsFcmApi*.
                        void * api = this.m_api;
                        List<string> parms = new List<string>();
                        List<string> volNames = new List<string>();
                        foreach (IFsComponent component in context.ComponentList)
                        {
                            volNames.Add(component.VolumeName);
                        }

                        parms.Add("backup");    
                        parms.Add(string.Join(",", volNames));
                        parms.AddRange(this.BackupFsComponentGetParameters(context));
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);

                            // Enable cancel processing
                            var apiUnmanaged = (FsFcmApi *)api;
                            // The cancel window opens after Initialize, even when Initialize
                            // failed. DisableCancel then closes it whether or not ProcessCommand
                            // ran.
                            this.EnableCancel(apiUnmanaged);

                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand((FsFcmApi*)api); // Execute the command
                            }

                            // Disable cancel processing
                            this.DisableCancel();
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "BackupFsComponent", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// Each switch is added only when its value is non-empty, or for /OFFLOAD only when the
        /// flag is set. The pre- and post-snapshot commands each go in as a single argument, so
        /// AddQuote quotes them for display when they contain spaces.
        /// </summary>
        public virtual List<string> BackupFsComponentGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.BackupDestination))
                {
                    parameters.Add(string.Format("/BACKUPDESTINATION={0}", context.BackupDestination));
                }
                if (!string.IsNullOrEmpty(context.PreSnapshotCmd))
                {
                    parameters.Add(string.Format("/PRESNapshotcmd={0}", context.PreSnapshotCmd));
                }
                if (!string.IsNullOrEmpty(context.PostSnapshotCmd))
                {
                    parameters.Add(string.Format("/POSTSNapshotcmd={0}", context.PostSnapshotCmd));
                }
                if (context.Offload)
                {
                    parameters.Add("/OFFLOAD");
                }

            }
            return parameters;
        }

        /// <summary>
        /// Restores backups using one command per item that names a RestoreInto target, then at
        /// most one command for the remaining LOCAL items and one for all other remaining items.
        /// Example: A (LOCAL), B with object x (TSM), and C into D:\ (LOCAL) give restore C ...
        /// /INTO=D:\, then restore A /BACKUPDESTination=LOCAL, then restore B(x)
        /// /BACKUPDESTination=TSM. Each command ends with /NOPROMPT.
        /// </summary>
        public virtual unsafe IFsStatus RestoreFsBackup(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "RestoreFsBackup"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate,null, this.m_api))
            {
                try
                {
                   if(null != context)
                   {
                        rc = 0;

                        List<string> parms = new List<string>();
                        var ltuplelist = new List<Tuple<string, string, string>>();
                        StringBuilder succvols = new StringBuilder(); 
                        StringBuilder succobjvols = new StringBuilder();

                        // Simplify
                        foreach (IFsBackupItem item in context.BackupItemList)
                        {
                            // Each RestoreInto item is kept apart, because the /INTO switch added
                            // later carries that item's own target. It becomes a tuple of name,
                            // target and upper-cased destination.
                            if (!string.IsNullOrEmpty(item.RestoreInto))
                            {
                                if(!string.IsNullOrEmpty(item.ObjectName))
                                { 
                                   // An object is named as Volume(Object), for example C:(db1). A
                                   // null BackupDestination throws on ToUpper, and the outer catch
                                   // turns that into RC -1.
                                   ltuplelist.Add(new Tuple<string,string, string>($"{item.VolumeName}({item.ObjectName})", item.RestoreInto, item.BackupDestination.ToUpper()));
                                }
                                else
                                {
                                  ltuplelist.Add(new Tuple<string,string, string>(item.VolumeName, item.RestoreInto, item.BackupDestination.ToUpper()));
                                }
                            }
                            else
                            {
                                // Destination matching is case-insensitive through ToUpper.
                                // Anything other than LOCAL, including an empty string, goes to
                                // the second group, which is later sent with
                                // /BACKUPDESTination=TSM.
                                if (item.BackupDestination.ToUpper() == "LOCAL")
                                { 
                                    if(!string.IsNullOrEmpty(item.ObjectName))
                                    { 
                                       succvols.Append($"{item.VolumeName}({item.ObjectName}),");
                                    }
                                    else
                                    {
                                       succvols.Append($"{item.VolumeName},");  
                                    }

                                }
                                else
                                {
                                    if(!string.IsNullOrEmpty(item.ObjectName))
                                    { 
                                      succobjvols.Append($"{item.VolumeName}({item.ObjectName}),");
                                    }
                                    else
                                    {
                                      succobjvols.Append($"{item.VolumeName},");                                   
                                    }
                                }
                            }
                        }

                        // The per-item commands run before the grouped ones and keep the
                        // destination each item had, not the LOCAL/TSM split used below.
                        foreach(var rs in ltuplelist)
                        {
                            // CommandList is cleared before each command, so when the method
                            // returns it holds only the last command built, not the whole
                            // sequence.
                            context.CommandList.Clear();
                            parms.Clear();
                            parms.Add("restore");
                            parms.Add(rs.Item1);
                            parms.Add($"/BACKUPDESTination={rs.Item3}");
                            parms.AddRange(this.RestoreFsBackupGetParameters(context));
                            // /INTO and /NOPROMPT come after the shared restore switches, so the
                            // tuple's target is the last value switch on the line.
                            parms.Add($"/INTO={rs.Item2}");
                            parms.Add("/NOPROMPT");
                            context.CommandList.Add(AddQuote(parms.ToArray()));

                            if (!(context.GetCommandOnly))
                            {
                                // Initialize the arguments, execute the command and copy the results to the console output:
                                rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                                if (0 == rc)
                                {
                                    rc = Module1.ProcessCommand(this.m_api);
                                }
                            }
                            status.Messages.AddRange(Module1.GetMessages(this.m_api));

                            // status.RC keeps the larger of its current value and each command's
                            // rc, so a later success does not overwrite an earlier failure.
                            // Messages from every command accumulate.
                            if(status.RC < rc)
                            {
                                status.RC = rc;
                            }
                        }

                        // Each name was appended with a trailing comma, and removing the last
                        // character turns A,B, into A,B. The length test keeps Remove from being
                        // called with -1, which would throw.
                        if (succvols.Length > 0)
                        {
                          int lenvol = succvols.Length - 1;
                          succvols.Remove(lenvol, 1);
                        }

                        if(succobjvols.Length > 0)
                        {
                          int lenobj = succobjvols.Length - 1;
                          succobjvols.Remove(lenobj, 1);
                        }

                        // Two passes: i = 0 sends the LOCAL group and i = 1 sends the other group,
                        // and each is skipped when empty. If every item had a RestoreInto target,
                        // no grouped command is produced.
                        for(int i = 0; i < 2; i++)
                        {
                            if ( (i == 0) && (succvols.Length <= 0) )
                            {
                                 continue;
                            }
                            else if ( (i == 1) && (succobjvols.Length <= 0) )
                            {
                                 continue;
                            }

                            context.CommandList.Clear();
                            parms.Clear();
                            parms.Add("restore");
                            string bvol = ((i == 0) ? succvols.ToString() : succobjvols.ToString());
                            parms.Add($"{bvol}");
                            string bdest = ((i == 0) ? "LOCAL" : "TSM");
                            parms.Add($"/BACKUPDESTination={bdest}");
                            parms.AddRange(this.RestoreFsBackupGetParameters(context));
                            parms.Add("/NOPROMPT");
                            context.CommandList.Add(AddQuote(parms.ToArray()));

                            if (!(context.GetCommandOnly))
                            {
                                // Initialize the arguments, execute the command and copy the results to the console output:
                                rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                                if (0 == rc)
                                {
                                    rc = Module1.ProcessCommand(this.m_api);
                                }
                            }

                            status.Messages.AddRange(Module1.GetMessages(this.m_api));

                            if(status.RC < rc)
                            {
                                status.RC = rc;
                            }
                        }
                        // context.Status is set only after all commands have run, so it reflects
                        // their combined result.
                        context.Status = status;
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "RestoreFsBackup", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// Adds the shared switches, then /FROMSERVER, /INSTANTRESTore, /PITDate and /PITTime. The
        /// destination scan covers every item in BackupItemList, not only those in the command
        /// being built, so all restore commands in one call carry the same /INSTANTRESTore choice.
        /// </summary>
        public virtual List<string> RestoreFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (context != null)
            {
                // Stays true unless some item's destination contains TSM in any letter case; null
                // destinations are skipped. Example: LOCAL and LOCAL keep it true and add
                // /INSTANTRESTore=Yes or No, while LOCAL and tsm leave the switch out.
                bool tsmOnly = true;
               
                foreach (IFsBackupItem item in context.BackupItemList)
                {
                   var dest = item.BackupDestination;
                   if ((null != dest) && (dest.ToUpper().Contains("TSM")))
                   {
                       tsmOnly = false;
                       break;
                   }
                }

                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    parameters.Add(string.Format("/FROMSERVER={0}", context.FromServer));
                }
                if (tsmOnly)
                {
                    string iVal;
                    if (context.InstantRestore)
                    {
                      iVal = "Yes";
                    }
                    else
                    {
                      iVal = "No";
                    }
                    parameters.Add(string.Format("/INSTANTRESTore={0}", iVal));
                }
                if (!string.IsNullOrEmpty(context.PITDate))
                {
                    parameters.Add(string.Format("/PITDate={0}", context.PITDate));
                }
                if (!string.IsNullOrEmpty(context.PITTime))
                {
                    parameters.Add(string.Format("/PITTime={0}", context.PITTime));
                }

            }
            return parameters;
        }

        /// <summary>
        /// True when either a point-in-time date or a time is set, and false for a null context.
        /// The MarshalAs attribute marshals the returned bool as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPointInTimeRestore(IFsContext context)
        {
            // Is this a Point in Time restore?
            bool isPitType = false;
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.PITTime) || !string.IsNullOrEmpty(context.PITDate))
                {
                    isPitType = true;
                }
            }
            return isPitType;
        }

        /// <summary>
        /// Deletes backups in at most two commands: one for LOCAL items and one for all others,
        /// each as delete backup with the comma-joined names and a /BACKUPDESTination switch.
        /// Example: A (LOCAL), B (TSM) and C with object x (LOCAL) give delete backup A,C(x)
        /// /BACKUPDESTination=LOCAL and delete backup B /BACKUPDESTination=TSM. An empty item list
        /// runs nothing.
        /// </summary>
        public virtual unsafe IFsStatus DeleteFsBackup(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "DeleteFsBackup"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate,null, this.m_api))
            {
                try
                {
                    if(null != context)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();
                        StringBuilder localVolNames = new StringBuilder();
                        StringBuilder tsmVolNames = new StringBuilder();


                        // A null BackupDestination throws on ToUpper. Because this loop runs
                        // before any command, the method then ends through the catch with RC -1
                        // and nothing deleted.
                        foreach (IFsBackupItem item in context.BackupItemList)
                        {
                            if (item.BackupDestination.ToUpper() == "LOCAL")
                            {
                                if(!string.IsNullOrEmpty(item.ObjectName))
                                {
                                  localVolNames.Append($"{item.VolumeName}({item.ObjectName}),");
                                }
                                else
                                {
                                  localVolNames.Append($"{item.VolumeName},");   
                                }
                            }
                            else
                            {
                                if(!string.IsNullOrEmpty(item.ObjectName))
                                {
                                   tsmVolNames.Append($"{item.VolumeName}({item.ObjectName}),");
                                }
                                else
                                {
                                   tsmVolNames.Append($"{item.VolumeName},");       
                                }
                            }
                        }

                        if (localVolNames.Length > 0)
                        {
                          int lenlvol = localVolNames.Length - 1;
                          localVolNames.Remove(lenlvol, 1);    
                        }

                        if (tsmVolNames.Length > 0)
                        {
                          int lentvol = tsmVolNames.Length - 1;
                          tsmVolNames.Remove(lentvol, 1);                           
                        }


                        // As in RestoreFsBackup, CommandList is cleared on each pass, RC keeps the
                        // larger code, and messages accumulate. A failing first pass does not stop
                        // the second.
                        for(int i = 0; i < 2; i++)
                        {
                           if ( (i == 0) && (localVolNames.Length <= 0) )
                           {
                               continue;
                           }
                           else if ( (i == 1) && (tsmVolNames.Length <= 0) )
                           {
                               continue;
                           }

                           context.CommandList.Clear();
                           parms.Clear();
                           parms.Add("delete");    // delete backup
                           parms.Add("backup");
                           string bvol = ((i == 0) ? localVolNames.ToString() : tsmVolNames.ToString());
                           parms.Add(bvol); 
                           string bdest = ((i == 0) ? "LOCAL" : "TSM");
                           parms.Add($"/BACKUPDESTination={bdest}");
                           parms.AddRange(this.DeleteFsBackupGetParameters(context));
                           context.CommandList.Add(AddQuote(parms.ToArray()));

                           if (!(context.GetCommandOnly))
                           {
                                // Initialize the arguments, execute the command and copy the results to the console output:
                                rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                                if (0 == rc)
                                {
                                    rc = Module1.ProcessCommand(this.m_api);
                                }
                           }

                           status.Messages.AddRange(Module1.GetMessages(this.m_api));
                           if(status.RC < rc)
                           {
                               status.RC = rc;
                           }
                        }

                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "DeleteFsBackup", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// Only the shared switches and a non-empty /FROMSERVER are added. The destination switch
        /// comes from DeleteFsBackup itself.
        /// </summary>
        public virtual List<string> DeleteFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    parameters.Add(string.Format("/FROMSERVER={0}", context.FromServer));
                }
            }
            return parameters;
        }

        /// <summary>
        /// Mounts backups with a single mount backup command. Its third argument lists every mount
        /// item as Name=Value, or Name(ObjectId)=Value, joined by commas. Example: C: mounted at X:
        /// and D: with object 7 at Y: give C:=X:,D:(7)=Y:. An empty MountItemList still sends an
        /// empty third argument.
        /// </summary>
        public virtual unsafe IFsStatus MountFsBackup(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "MountFsBackup"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate,null, this.m_api))
            {
                try
                {
                   if(null != context)
                   {
                        rc = 0;
                        List<string> parms = new List<string>();
                        StringBuilder mntParms = new StringBuilder();
                        TraceMmc($"Context -> {context}");
                        foreach (IMountItem item in context.MountItemList)
                        {
                            if (!string.IsNullOrEmpty(item.ObjectId))
                            {
                                var combDest = $"{item.Name}({item.ObjectId})={item.Value},"; 
                                TraceMmc($"Created parameter -> {combDest}");
                                mntParms.Append(combDest);
                            }
                            else
                            {
                                var combDest = $"{item.Name}={item.Value},";
                                TraceMmc($"Created parameter -> {combDest}");
                                mntParms.Append($"{item.Name}={item.Value},"); 
                            }
                        }

                        // Drops the trailing comma left by the last item. The step is skipped when
                        // no items were added, so Remove is never called with -1.
                        if (mntParms.Length > 0)
                        {
                          int len = mntParms.Length - 1;
                          mntParms.Remove(len, 1);
                        }
                        parms.Add("mount");    // mount backup
                        parms.Add("backup");
                        parms.Add($"{mntParms.ToString()}");
                        parms.AddRange(this.MountFsBackupGetParameters(context));
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                              // Initialize the arguments, execute the command and copy the results to the console output:
                              rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                              if (0 == rc)
                              {
                                  rc = Module1.ProcessCommand(this.m_api);
                              }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api));
                        status.RC = rc;
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "MountFsBackup", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// Adds server, point-in-time and remote computer switches. The remote password goes in as
        /// clear text. AddQuote masks it in the display copy only because the
        /// /REMOTECOMPUTERPassword= prefix here matches its test exactly.
        /// </summary>
        public virtual List<string> MountFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    parameters.Add(string.Format("/FROMSERVER={0}", context.FromServer));
                }
                if (!string.IsNullOrEmpty(context.PITDate))
                {
                    parameters.Add(string.Format("/PITDate={0}", context.PITDate));
                }
                if (!string.IsNullOrEmpty(context.PITTime))
                {
                    parameters.Add(string.Format("/PITTime={0}", context.PITTime));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputer))
                {
                    parameters.Add(string.Format("/REMOTEComputer={0}", context.RemoteComputer));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    parameters.Add(string.Format("/REMOTECOMPUTERUser={0}", context.RemoteComputerUser));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    parameters.Add(string.Format("/REMOTECOMPUTERPassword={0}", context.RemoteComputerPwd));
                }
            }
            return parameters;
        }

        /// <summary>
        /// Unmounts by name only: the third argument is the MountItemList names joined by commas,
        /// so X: and Y: give X:,Y:. Values and object ids are not sent.
        /// </summary>
        public virtual unsafe IFsStatus UnmountFsBackup(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "UnmountFsBackup"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate,null, this.m_api))
            {
                try
                {
                    if(null != context)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();
                        StringBuilder mntVols = new StringBuilder();
                        // An empty MountItemList leaves the builder empty, so an empty string is
                        // sent as the target list.
                        foreach (IMountItem item in context.MountItemList)
                        {
                            mntVols.Append($"{item.Name},");
                        }
                        if (mntVols.Length > 0)
                        {
                          int length_mvols = mntVols.Length - 1;
                          mntVols.Remove(length_mvols, 1);
                        }
                        parms.Clear();
                        parms.Add("unmount"); // unmount backup
                        parms.Add("backup");
                        parms.Add(mntVols.ToString());
                        parms.AddRange(this.UnmountFsBackupGetParameters(context));
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                              // Initialize the arguments, execute the command and copy the results to the console output:
                              rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                              if (0 == rc)
                              {
                                  rc = Module1.ProcessCommand(this.m_api);
                              }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api));
                        status.RC = rc;
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "UnmountFsBackup", (null != status) ? status.RC : -1));

            return status;
        }
        /// <summary>
        /// Adds the same remote computer switches as mount, without the server or point-in-time
        /// ones.
        /// </summary>
        public virtual List<string> UnmountFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = CommonGetParameters(context);
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.RemoteComputer))
                {
                    parameters.Add(string.Format("/REMOTEComputer={0}", context.RemoteComputer));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    parameters.Add(string.Format("/REMOTECOMPUTERUser={0}", context.RemoteComputerUser));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    parameters.Add(string.Format("/REMOTECOMPUTERPassword={0}", context.RemoteComputerPwd));
                }
            }
            return parameters;
        }

        /// <summary>
        /// Runs query config and returns the parsed FsConfigFile rather than a status. The returned
        /// config is a new object on each call. It keeps its initial state when the command fails
        /// or only the display string is wanted, since the result handler is skipped then.
        /// </summary>
        public virtual unsafe IFsConfigFile GetFsConfig(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetFsConfig"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            IFsConfigFile config = new FsConfigFile();
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        // The status is attached to the context before the command runs. Later RC
                        // and messages, including the RC -1 set in the catch, are therefore
                        // visible to the caller through context.Status, the only route by which
                        // this method reports them.
                        context.Status = status;
                        List<string> parms = new List<string>();
                        rc = 0;
                        parms.Add("query");
                        parms.Add("config");
                        parms.AddRange(this.CommonGetParameters(context));
                        context.CommandList.Add(AddQuote(parms.ToArray()));
                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);
                                if (0 == rc)
                                {
                                    rc = Module1.HandleQueryConfigResult(this.m_api, config);
                                }
                            }
                        }
                        status.RC = rc;  // TSM API return code
                        status.Messages.AddRange(Module1.GetMessages(this.m_api));  // errors and messages received from API
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            }
            // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetFsConfig", (null != status) ? status.RC : -1));

            return config;
        }
        /// <summary>
        /// Virtual hook matching the others. GetFsConfig calls CommonGetParameters directly, so
        /// overriding this does not change that command.
        /// </summary>
        public virtual List<string> GetFsConfigGetParameters(IFsContext context)
        {
            return CommonGetParameters(context);
        }
        public virtual unsafe IFsStatus SetFsConfig(IFsContext context)
        {
            context.Status = new FsStatus();
            // Runs no command: it only copies the messages the native object currently holds into
            // a new status with RC 0, and it does not call EngineCleanup. After an earlier command
            // has run cleanup, m_api is null when passed here.
            context.Status.Messages.AddRange(Module1.GetMessages(this.m_api));  // Errors and messages received from API
            context.Status.RC = 0;
            return context.Status;
        }
        public virtual List<string> SetFsConfigGetParameters(IFsContext context)
        {
            return CommonGetParameters(context);
        }


        /// <summary>
        /// Get the TSM Connection information.
        /// </summary>
        /// <returns></returns>
        public virtual unsafe ITsmConnectionInfo GetFcmTsmConnectionInformation(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetFcmTsmConnectionInformation"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            // Shares the query config command with GetFsConfig but parses the result with
            // HandleConnectionResult into a new TsmConnectionInfo. As there, the status travels
            // only through context.Status.
            ITsmConnectionInfo tsmConnectInfo = new TsmConnectionInfo();
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        context.Status = status;
                        List<string> parms = new List<string>();
                        rc = 0;
                        parms.Add("query");
                        parms.Add("config");
                        parms.AddRange(this.CommonGetParameters(context));
                        context.CommandList.Add(AddQuote(parms.ToArray()));
                        if (!(context.GetCommandOnly))
                        {
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);
                                if (0 == rc)
                                {
                                    rc = Module1.HandleConnectionResult(this.m_api, tsmConnectInfo);
                                }
                            }
                        }
                        status.RC = rc;  // TSM API return code
                        status.Messages.AddRange(Module1.GetMessages(this.m_api));  // errors and messages received from API
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            }
            // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetFcmTsmConnectionInformation", (null != status) ? status.RC : -1));

            return tsmConnectInfo;
        }

        /// <summary>
        /// Construct and return the command line for the SetTsmPswd function
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public virtual List<string> SetTsmPswdGetParameters(IFsContext context)
        {
            // Matches CommonGetParameters except that /TSMPassword is omitted; SetTsmPswd supplies
            // the passwords as positional arguments instead.
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("/CONFIGfile={0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("/LOGfile={0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("/LOGPrune={0}", context.LogPrune));
                }
                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    parameters.Add(string.Format("/TSMNODe={0}", context.TsmNodename));
                }
                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    parameters.Add(string.Format("/TSMOPTFile={0}", context.TsmOptFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("/Tracefile={0}", context.TraceFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    parameters.Add(string.Format("/Traceflags={0}", context.TraceFlags));
                }

            }
            return parameters;
        }


        /// <summary>
        /// Set the TSM password to the given string and return the status; status is pass or fail.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public virtual unsafe IFsStatus SetTsmPswd(IFsContext context)
        {
            // Changes the password with changetsmpassword followed by the old, the new, and the
            // new password again as positional arguments. All three values must be non-null;
            // otherwise nothing runs and RC is -1 with a message. AddQuote's prefix masking does
            // not catch positional passwords, so a separate list with ***** in their places goes
            // to CommandList, while the real list goes to Initialize.
            TraceMmc(string.Format("Enter={0}", "SetTsmPswd"));
            IFsStatus status = new FsStatus();
            int rc = 0;

            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context && null != context.TsmPassword && null != context.newTsmPwd)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();
                        List<string> parmsRedact = new List<string>();
                        parms.Add("changetsmpassword");
                        parms.Add(context.TsmPassword);   /* TSM Password */
                        parms.Add(context.newTsmPwd);     /* New TSM Password */  
                        parms.Add(context.newTsmPwd);     /* Confirm new TSM Password */
                        // The old password is cleared from the context once it is in the argument
                        // list, so the context no longer holds it after the call, even if the
                        // command later fails.
                        context.TsmPassword = null;       /*Clear local variable to erase password*/
                        parms.AddRange(this.SetTsmPswdGetParameters(context));
                        parmsRedact.Add("changetsmpassword");
                        parmsRedact.Add("*****");           /* TSM Password */
                        parmsRedact.Add("*****");           /* New TSM Password */  
                        parmsRedact.Add("*****");           /* Confirm new TSM Password */                        
                        // Built from the same context after the password was cleared, so the real
                        // list and the redacted list end with identical switches.
                        parmsRedact.AddRange(this.SetTsmPswdGetParameters(context));
                        context.CommandList.Add(AddQuote(parmsRedact.ToArray()));

                        if (!context.GetCommandOnly)
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);
                            }
                        }
                        status.RC = rc;
                        status.Messages.AddRange(Module1.GetMessages(this.m_api));
                        context.Status = status;
                    }
                    else
                    {
                        status.RC = -1;
                        status.Messages.Add(string.Format("Passwords are NULL; rc = {0}", status.RC));
                        context.Status = status;
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            }
            // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "SetTsmPswd", (null != status) ? status.RC : -1));

            return status;
        }


        /// <summary>
        /// Returns a new default backup task-details object without querying the native engine.
        /// </summary>
        public virtual ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            ITsmTaskStatusDetailsBackup backupTask = new TsmTaskStatusDetailsBackup();
            return backupTask;
        }
        /// <summary>
        /// Returns a new default restore task-details object without running any command.
        /// </summary>
        public virtual ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            ITsmTaskStatusDetailsRestore restoreTask = new TsmTaskStatusDetailsRestore();
            return restoreTask;
        }  


        /// <summary>
        /// Returns an empty list; no command runs.
        /// </summary>
        public virtual List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            List<ITsmFcmVssBindingDB> result = new List<ITsmFcmVssBindingDB>();
            return result;
        }

        /// <summary>
        /// Returns an empty list; no command runs.
        /// </summary>
        public virtual List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            List<ITsmFcmVssBindingBackupType> result = new List<ITsmFcmVssBindingBackupType>();
            return result;
        }

        /// <summary>
        /// Runs Query VSSpolicy and fills the returned list through HandleVssPolicyResult. The list
        /// stays empty when any step fails or in command-only mode. The status reaches the caller
        /// only through context.Status.
        /// </summary>
        public virtual unsafe List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "GetTsmFcVSSBindingPolicy"));
            List<ITsmFcmVssBindingPolicy> result = new List<ITsmFcmVssBindingPolicy>();
            IFsStatus status;
            status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        context.Status = status;
                        List<string> args = new List<string>();
                        args.Add("Query");
                        args.Add("VSSpolicy");

                        args.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(args.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                                if (0 == rc)
                                {
                                    rc = Module1.HandleVssPolicyResult(this.m_api, result);
                                }
                            }
                        }

                        status.RC = rc;           // Return the API return code
                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetTsmFcVSSBindingPolicy", (null != status) ? status.RC : -1));

            return result;
        }

        /// <summary>
        /// Returns an empty list; no command runs.
        /// </summary>
        public virtual List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            List<ITsmFcmVssBindingInfo> result = new List<ITsmFcmVssBindingInfo>();
            return result;
        }

        /// <summary>
        /// Builds create policy with the policy name, then /VERSretain and /DAYSretain only when
        /// those strings are non-empty, then the shared switches. Example: name P1 with 5 versions
        /// and no days gives create policy P1 /VERSretain=5 followed by the shared switches. With a
        /// null Policy nothing runs, and the new status is returned without context.Status being
        /// set.
        /// </summary>
        public virtual unsafe IFsStatus AddFcmPolicyInfo(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "AddFcmPolicyInfo"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context && null != context.Policy)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();

                        parms.Add("create");    // create policy
                        parms.Add("policy");

                        parms.Add(context.Policy.PolicyName);

                        if (!string.IsNullOrEmpty(context.Policy.PolicyVersions))
                        {
                            parms.Add($"/VERSretain={context.Policy.PolicyVersions}");
                        }

                        if (!string.IsNullOrEmpty(context.Policy.PolicyDays))
                        {
                            parms.Add($"/DAYSretain={context.Policy.PolicyDays}");
                        }

                        parms.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "AddFcmPolicyInfo", (null != status) ? status.RC : -1));

            return status;
        }

        /// <summary>
        /// Copies the policy named by Policy to the name in newPolicy; both must be non-null, or
        /// nothing runs.
        /// </summary>
        public virtual unsafe IFsStatus CopyFcmPolicyInfo(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "CopyFcmPolicyInfo"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context && null != context.Policy && null != context.newPolicy)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();

                        parms.Add("copy");    // Copy policy
                        parms.Add("policy");
                        parms.Add(context.Policy.PolicyName);
                        parms.Add(context.newPolicy.PolicyName);
                        parms.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        // rc also stays 0 in command-only mode, so FillNewPolicy receives
                        // context.newPolicy there too, even though no copy ran.
                        if (0 == rc)
                        {
                            // Return the policyUUID for use building future calls
                            Module1.FillNewPolicy(this.m_api, context.newPolicy);
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "CopyFcmPolicyInfo", (null != status) ? status.RC : -1));

            return status;
        }

        /// <summary>
        /// Deletes the named policy with delete policy. It needs a non-null Policy; otherwise
        /// nothing runs and context.Status is left as it was.
        /// </summary>
        public virtual unsafe IFsStatus RemoveFcmPolicyInfo(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "RemoveFcmPolicyInfo"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context && null != context.Policy)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();

                        parms.Add("delete");    // Delete policy
                        parms.Add("policy");
                        parms.Add(context.Policy.PolicyName);

                        parms.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "RemoveFcmPolicyInfo", (null != status) ? status.RC : -1));

            return status;
        }

        /// <summary>
        /// Updates the policy named by Policy, using only the non-empty fields of newPolicy as
        /// switches. Example: newPolicy with name P2 and days 30 but no versions gives update
        /// policy P1 /NEWname=P2 /DAYSretain=30. A newPolicy with every field empty still sends
        /// update policy with just the name and the shared switches.
        /// </summary>
        public virtual unsafe IFsStatus UpdateFcmPolicyInfo(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "UpdateFcmPolicyInfo"));
            IFsStatus status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context && null != context.Policy && null != context.newPolicy)
                    {
                        rc = 0;
                        List<string> parms = new List<string>();

                        parms.Add("update");    // Update policy
                        parms.Add("policy");
                        parms.Add(context.Policy.PolicyName);
                        if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
                        {
                            parms.Add($"/NEWname={context.newPolicy.PolicyName}");
                        }
                        if (!string.IsNullOrEmpty(context.newPolicy.PolicyVersions))
                        {
                            parms.Add($"/VERSretain={context.newPolicy.PolicyVersions}");
                        }
                        if (!string.IsNullOrEmpty(context.newPolicy.PolicyDays))
                        {
                            parms.Add($"/DAYSretain={context.newPolicy.PolicyDays}");
                        }

                        parms.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(parms.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(parms.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                        status.RC = rc;           // Return the API return code
                        context.Status = status;  // set in the to pipeline context
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup(); 
            TraceMmc(string.Format("Exit={0} with rc = {1}", "UpdateFcmPolicyInfo", (null != status) ? status.RC : -1));

            return status;
        }

        /// <summary>
        /// Sends DELete VSSpolicy, with /SEQnumber only when vssBindingPolicy and its
        /// SequenceNumber are both set. Without them, the command goes out with just the shared
        /// switches.
        /// </summary>
        public virtual unsafe IFsStatus RemoveFcmVssBindingPolicy(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "RemoveFcmVssBindingPolicy"));
            IFsStatus status;
            status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        context.Status = status;
                        List<string> args = new List<string>();
                        args.Add("DELete");
                        args.Add("VSSpolicy");
                        if (context.vssBindingPolicy != null && context.vssBindingPolicy.SequenceNumber != null)
                        {
                            args.Add("/SEQnumber=" + context.vssBindingPolicy.SequenceNumber);
                        }

                        args.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(args.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        status.RC = rc;           // Return the API return code
                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "RemoveFcmVssBindingPolicy", (null != status) ? status.RC : -1));

            return context.Status;
        }

        public virtual unsafe IFsStatus AddFcmVssBindingPolicy(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "AddFcmVssBindingPolicy"));
            IFsStatus status;
            status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        context.Status = status;
                        List<string> args = new List<string>();
                        args.Add("Insert");
                        args.Add("VSSpolicy");
                        // Each part is skipped on its own when its value is null, so the command
                        // can go out with neither. Example: policy x with sequence 3 gives Insert
                        // VSSpolicy x /SEQnumber=3.
                        if (context.vssBindingPolicy != null && context.vssBindingPolicy.Policy != null)
                        {
                            args.Add(context.vssBindingPolicy.Policy);
                        }

                        if (context.vssBindingPolicy != null && context.vssBindingPolicy.SequenceNumber != null)
                        {
                            args.Add("/SEQnumber=" + context.vssBindingPolicy.SequenceNumber);
                        }

                        args.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(args.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        status.RC = rc;           // Return the API return code
                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "AddFcmVssBindingPolicy", (null != status) ? status.RC : -1));

            // context.Status was set to the local status at the start, so the caller gets the same
            // object that holds RC and messages.
            return context.Status;
        }

        /// <summary>
        /// Same argument shape as AddFcmVssBindingPolicy, with Update as the verb.
        /// </summary>
        public virtual unsafe IFsStatus UpdateFcmVssBindingPolicy(IFsContext context)
        {
            TraceMmc(string.Format("Enter={0}", "UpdateFcmVssBindingPolicy"));
            IFsStatus status;
            status = new FsStatus();
            int rc = 0;
            using (var handler = new Callback(context.CommonStatusDelegate, null, this.m_api))
            {
                try
                {
                    if (null != context)
                    {
                        context.Status = status;
                        List<string> args = new List<string>();
                        args.Add("Update");
                        args.Add("VSSpolicy");
                        if (context.vssBindingPolicy != null && context.vssBindingPolicy.Policy != null)
                        {
                            args.Add(context.vssBindingPolicy.Policy);
                        }

                        if (context.vssBindingPolicy != null && context.vssBindingPolicy.SequenceNumber != null)
                        {
                            args.Add("/SEQnumber=" + context.vssBindingPolicy.SequenceNumber);
                        }

                        args.AddRange(this.CommonGetParameters(context));

                        // string of concatenated parameters for Verbose Logging
                        context.CommandList.Add(AddQuote(args.ToArray()));

                        if (!(context.GetCommandOnly))
                        {
                            // Initialize the arguments, execute the command and copy the results to the console output:
                            rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc);
                            if (0 == rc)
                            {
                                rc = Module1.ProcessCommand(this.m_api);  // Execute the command
                            }
                        }

                        status.RC = rc;           // Return the API return code
                        status.Messages.AddRange(Module1.GetMessages(this.m_api)); // Copy errors and messages received from API
                    }
                }
                catch (Exception ex)
                {
                    if (null != status)
                    {
                        status.RC = -1;
                        status.Messages.Add(ex.Message);
                    }
                }
            } // Auto-Dispose of unmanaged status callbacks
            this.EngineCleanup();
            TraceMmc(string.Format("Exit={0} with rc = {1}", "UpdateFcmVssBindingPolicy", (null != status) ? status.RC : -1));

            return context.Status;
        }


        // ***************************************************************
        // Managed destructor
        // ***************************************************************
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        /// <summary>
        /// Dispose(bool) does nothing, so disposal releases no native state. The native object is
        /// freed by EngineCleanup, which each command-running method calls. SuppressFinalize tells
        /// the runtime not to finalize this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
