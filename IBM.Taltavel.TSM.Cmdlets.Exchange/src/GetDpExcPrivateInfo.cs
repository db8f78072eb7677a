/*
 * Runs one named mail-server operation per pipeline record and writes its results to the pipeline.
 * ProcessRecord first runs the base processing, then creates a capability manager and a context
 * wrapped around the base context, and hands both the trace and status callbacks before
 * dispatching on Name. Most branches pull string arguments out of FunctionParams, call one
 * capability-manager method with the shared context, and either write the returned values or copy
 * ref results into a small nested output class. Operations that report failure only through
 * vcContext.Status.RC are checked after the call and passed to HandleErrorReporting. The
 * exchangeManger branch instead uses a separate ExchangeManager object and dispatches a second
 * time on the functionName entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using Valmebex.Common;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;
using Dp.Client;
using Valmebex.Mapi;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    /// <summary>
    /// Cmdlet that runs one internal mail-server function selected by Name. Its arguments arrive as
    /// string values in FunctionParams, and each result goes to the pipeline as the output of that
    /// function.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DpExcPrivateInfo")]
    public class GetDpExcPrivateInfo : CmdletBaseG1G2
    {
        #region Cmdlet Arguments
        /// <summary>
        /// Selects the branch in ProcessRecord, for example "getRDBName" runs one getRDBName call.
        /// "exchangeManger" starts a second dispatch on FunctionParams["functionName"], and
        /// "PiPruneLog" goes to HandlePruneLog.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public string Name { get; set; }

        /// <summary>
        /// Optional, but most branches read it without a null check. Only getMAPIConnectionInfo
        /// tolerates its absence; elsewhere a missing table throws and ends up as an error record.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false)]
        public Hashtable FunctionParams { get; set; }
        #endregion

        #region Inner Classes

        /// <summary>
        /// Output shape for getMAPIConnectionInfo: the profile server, mailbox DN and alias, plus
        /// the four version parts.
        /// </summary>
        protected class ExcMapiConnectionInfo
        {
            /// <summary>
            /// Receives whatever is left in the ref variable after getMAPIConnectionInfo. That
            /// variable starts as the FunctionParams entry when one is given and as an empty string
            /// otherwise.
            /// </summary>
            public string profileServerName { get; set; }
            public string mailboxDN { get; set; }
            public string mailboxAlias { get; set; }
            /// <summary>
            /// Each of the four version fields is a short copied from the matching part of the
            /// version object. The parts are kept separate and are never joined into one version
            /// string here.
            /// </summary>
            public short Exc_level { get; set; }
            public short Exc_modification { get; set; }
            public short Exc_release { get; set; }
            public short Exc_version { get; set; }
        }

        /// <summary>
        /// Output shape for getCurUserMailbox. Each property takes the string left in the matching
        /// ref variable, and every one of those variables starts empty, so a value the call does
        /// not set comes out as an empty string.
        /// </summary>
        protected class UserMailboxInfo
        {
            public string profileServer { get; set; }
            public string mailboxAlias { get; set; }
            public string databaseName { get; set; }
            public string databaseStatus { get; set; }

        }

        protected class ExcLegacyDNInfo
        {
            public string legacyExchangeDN { get; set; }
            public string serverDN { get; set; }
        }

        /// <summary>
        /// Output for RecoveryStorageGroupExists: the group name and the messages collected during
        /// the lookup.
        /// </summary>
        protected class ExcPrivateInfo_RSG
        {
            /// <summary>
            /// Takes the value RecoveryStorageGroupExists leaves in its ref argument, which starts
            /// empty.
            /// </summary>
            public string rsg { get; set; }
            /// <summary>
            /// A new list filled with AddRange, so the output object holds its own list rather than
            /// the one handed to the manager.
            /// </summary>
            public List<string> messages { get; set; }
        }

         /// <summary>
         /// One record per database returned by GetmailboxDataBase. Every record carries the same
         /// full message list.
         /// </summary>
         protected class ExcPrivateInfo_MailboxDatabase
        {
            /// <summary>
            /// Holds Item1 of the tuple. recovery and mounted hold Item2 and Item3 as plain
            /// strings, and no yes/no parsing is applied to them here.
            /// </summary>
            public string name { get; set; }
            public string recovery { get; set; }
            public string mounted { get; set; }
            /// <summary>
            /// Each record gets its own copy of the messages, so editing one record's list leaves
            /// the others unchanged.
            /// </summary>
            public List<string> messages { get; set; }
        }

        #endregion

        /// <summary>
        /// Get IContext from base.
        /// </summary>
        /// <returns>Input Context</returns>
        private IExcContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // A new ExcContext object is built on every call. ProcessRecord and HandlePruneLog
            // each call this method, so they work on different context objects and settings such
            // as EDBFilePath or LogFile are not shared between them.
            IExcContext inContext = new ExcContext(base.GetContext());
            // The context is formatted through String.Format, which uses its ToString result for
            // the trace text.
            Tm.TraceInformation(Tm.TraceFm, String.Format("Context -> {0}", inContext));
            Tm.TraceReturn(Tm.TraceFm);
            return inContext;
        }

        /// <summary>
        /// Runs once per input record. Each run creates its own manager and context, so no call
        /// state carries over from one record to the next inside this class.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Register process
            Tm.TraceEnter(Tm.TraceFm);

            // One try block covers base processing and every branch. An exception ends only the
            // current branch, and any output that branch already wrote stays in the pipeline.
            try
            {
                // Called before any manager or context exists. If it throws, nothing else runs and
                // the catch below reports the exception.
                base.ProcessRecord();

                // A fresh manager is created for every record. HandlePruneLog does not reuse this
                // instance; it creates its own.
                ICapabilityManagerExc capManager = CapabilityManagerExcFactory.CreatePosh();
                // Trace and status callbacks are wired before any call, so the unmanaged layer can
                // report back during the call.
                capManager.TraceMMC = TraceCallback;

                // Init Context
                IExcContext vcContext = GetContext();
                // The delegate is set on the context rather than on the manager, so only calls
                // that receive vcContext can use it. The exchangeManger branch never passes
                // vcContext anywhere.
                vcContext.commonStatusDelegate = CallbackFromUnmanaged; // From unmanage to managed callback function

                // Names are matched case-sensitively. An unknown name only writes a debug line and
                // produces no error.
                switch (Name)
                {

                    // Neither capManager nor vcContext is handed to ExchangeManager. Results come
                    // back only as return values or as lists the methods fill.
                    case "exchangeManger":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger");

                            ExchangeManager exchangeManger = new ExchangeManager();
                            // Result holders shared by the nested cases. Every case assigns them
                            // before writing, so the initial false and empty values are never
                            // output.
                            bool rc_boolean = false;
                            List<string> outputList = new List<string>();
                            string responseString = string.Empty;

                            // Without functionName this branch writes nothing and reports nothing.
                            if (FunctionParams.Contains("functionName"))
                            {
                                // A direct cast: a non-string value throws InvalidCastException,
                                // which the outer catch reports. A null value casts to null and
                                // falls through to the default case.
                                string functionName = (string)FunctionParams["functionName"];
                                switch (functionName)
                                {
                                    // Each of the three checks that follow writes exactly one
                                    // boolean.
                                    case "CheckForValidCdoMapiFile": // checkforvalidmapi
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> CheckForValidCdoMapiFile");

                                            rc_boolean = exchangeManger.CheckForValidCdoMapiFile();
                                      
                                            base.WriteObject(rc_boolean);
                                            break;
                                        }

                                    case "CheckForMailbox":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> CheckForMailbox");

                                            rc_boolean = exchangeManger.CheckForMailbox();
                                       
                                            base.WriteObject(rc_boolean);
                                            break;
                                        }
                                
                                    case "CheckForOutlook":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> CheckForOutlook");
                                            rc_boolean = exchangeManger.CheckForOutlook();
                                        
                                            base.WriteObject(rc_boolean);
                                            break;
                                        }

                                    case "CheckForUserRoles":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> CheckForUserRoles");

                                            outputList.Clear();
                                            // The list is enumerated, so each role is written as a
                                            // separate pipeline object.
                                            outputList = exchangeManger.CheckForUserRoles();
                                            base.WriteObject(outputList, true);
                                            break;
                                        }

                                    case "RecoveryStorageGroupExists":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> RecoveryStorageGroupExists");

                                            // Starts empty and is passed by ref, so the output
                                            // shows whatever RecoveryStorageGroupExists assigns,
                                            // or an empty string if it assigns nothing.
                                            string rsg = string.Empty;
                                            List<string> messages = new List<string>();
                                            // The boolean result is not part of the output; only
                                            // the group name and the messages are written.
                                            rc_boolean = exchangeManger.RecoveryStorageGroupExists(ref rsg, messages);

                                            // The messages are copied into a new list instead of
                                            // being referenced, so the output object does not
                                            // share the list passed to the manager.
                                            ExcPrivateInfo_RSG erp = new ExcPrivateInfo_RSG();
                                            erp.rsg = rsg;
                                            erp.messages = new List<string>();
                                            erp.messages.AddRange(messages);

                                            base.WriteObject(erp);
                                            break;
                                        }

                                    case "GetmailboxDataBase":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> GetmailboxDataBase");

                                            // GetmailboxDataBase requires the servers entry, and
                                            // without it the case ends without output. An entry
                                            // such as "A, B" yields "A" and " B", with the leading
                                            // space kept.
                                            if (FunctionParams.Contains("servers"))
                                            {
                                                // Cast directly, so a non-string value throws and is
                                                // reported by the outer catch.
                                                string inputServers = (string)FunctionParams["servers"];

                                                // Servers arrive as one comma-separated string, for
                                                // example "A,B" gives two entries. Spaces are not
                                                // trimmed, and when "servers" is absent nothing is
                                                // written.
                                                List<string> servers = inputServers.Split(',').ToList(); // convert string -> IEnumerable<> -> List<>
                                                List<string> messages = new List<string>();

                                                // Call output
                                                List<Tuple<string, string, string>>  storageGroupToRecovery = new List<Tuple<string, string, string>>();
                                                // Both lists start empty and are read only after
                                                // this call. Each tuple in storageGroupToRecovery
                                                // becomes one output record, and when there are no
                                                // tuples the messages are not written at all.
                                                exchangeManger.GetmailboxDataBase(storageGroupToRecovery, messages, servers);

                                                // outputs: a new object for each database
                                                foreach (Tuple<string, string, string> t in storageGroupToRecovery)
                                                {
                                                    // Example: two tuples and three messages produce two
                                                    // records, each with its own copy of the same three
                                                    // messages.
                                                    ExcPrivateInfo_MailboxDatabase fmOutputContext = new ExcPrivateInfo_MailboxDatabase();
                                                    fmOutputContext.name = t.Item1;
                                                    fmOutputContext.recovery = t.Item2;
                                                    fmOutputContext.mounted = t.Item3;

                                                    fmOutputContext.messages = new List<string>();
                                                    fmOutputContext.messages.AddRange(messages);

                                                    base.WriteObject(fmOutputContext);
                                                }
                                            }

                                            break;
                                        }

                                    // This case and the three string queries after it take nothing
                                    // from FunctionParams. Each writes the returned string as a
                                    // single object.
                                    case "GetCASServer":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> GetCASServer");

                                            responseString = exchangeManger.GetCASServer();
                                           
                                            base.WriteObject(responseString);
                                            break;
                                        }

                                    case "GetLocalServerLegacyDN":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> GetLocalServerLegacyDN");


                                            responseString = exchangeManger.GetLocalServerLegacyDN();
                                        
                                            base.WriteObject(responseString);
                                            break;
                                        }

                                    case "GetExchangeVersion":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> GetExchangeVersion");

                                            responseString = exchangeManger.GetExchangeVersion();
                                        
                                            base.WriteObject(responseString);
                                            break;
                                        }

                                    case "GetDAGName":
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> exchangeManger -> GetDAGName");


                                            responseString = exchangeManger.GetDAGName();
                                         
                                            base.WriteObject(responseString);
                                            break;
                                        }

                                    // An unknown functionName shows up only in trace and debug
                                    // output. With the debug preference off, the caller sees
                                    // nothing at all.
                                    default:
                                        // The embedded newline splits the message into two lines
                                        // in the trace.
                                        Tm.TraceInformation(Tm.TraceFm, String.Format("Function={0}\nDoes not exist", functionName));
                                        base.WriteDebug(String.Format("Function={0}\nDoes not exist", functionName));
                                        break;
                                }
                            }
                            break;
                        }

                    // Apart from profileServerName, every value written by this case comes from
                    // ref arguments filled by the single manager call.
                    case "getMAPIConnectionInfo":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getMAPIConnectionInfo");

                            // call pi_getMAPIConnectionInfo
                            string profileServerName = string.Empty;
                            string mailboxDN = string.Empty;
                            string mailboxAlias = string.Empty;
                            // Passed by ref, so the fields read after the call come from whatever
                            // object pi_version refers to at that point, which may differ from the
                            // one created here.
                            IExcVersion pi_version = new ExcVersion();

                            // This is the only branch that checks FunctionParams for null.
                            if ((null != FunctionParams) && (FunctionParams.Contains("profileServerName")))
                            {
                                // Used as both input and output. The same variable is sent in by
                                // ref and then copied into the output object.
                                profileServerName = (string)FunctionParams["profileServerName"];
                            }

                            // The version comes back as four short parts, copied individually into
                            // the output object.
                            capManager.getMAPIConnectionInfo(ref pi_version, ref profileServerName, ref mailboxDN, ref mailboxAlias, vcContext);

                            ExcMapiConnectionInfo fmOutputContext = new ExcMapiConnectionInfo();
                            fmOutputContext.profileServerName = profileServerName;
                            fmOutputContext.mailboxDN = mailboxDN;
                            fmOutputContext.mailboxAlias = mailboxAlias;

                            fmOutputContext.Exc_level = pi_version.level;
                            fmOutputContext.Exc_modification = pi_version.modification;
                            fmOutputContext.Exc_release = pi_version.release;
                            fmOutputContext.Exc_version = pi_version.version;

                            base.WriteObject(fmOutputContext);

                            break;
                        }


                    // This case reads nothing from FunctionParams, so it works whether or not the
                    // table is given.
                    case "getCurUserMailbox":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getCurUserMailbox");

                            string profileServer = string.Empty;
                            string mailboxAlias = string.Empty;
                            string databaseName = string.Empty;
                            string databaseStatus = string.Empty;

                            // All four ref strings start empty, and after the call they are copied
                            // one by one into a UserMailboxInfo.
                            capManager.getCurUserMailbox(ref profileServer, ref mailboxAlias, ref databaseName, ref databaseStatus, vcContext);

                            GetDpExcPrivateInfo.UserMailboxInfo fmOutputContext = new GetDpExcPrivateInfo.UserMailboxInfo();
                            fmOutputContext.profileServer = profileServer;
                            fmOutputContext.mailboxAlias = mailboxAlias;
                            fmOutputContext.databaseName = databaseName;
                            fmOutputContext.databaseStatus = databaseStatus;

                            base.WriteObject(fmOutputContext);
                            break;
                        }

                    // A single Mailbox object acts as both the input and the output of
                    // getMailboxDN.
                    case "getMailboxDN":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getMailboxDN");


                            // call capability - getMailboxDN()

                            Mailbox mailboxArgs = new Mailbox();

                            // Alias and Guid are each optional. When one is absent, its property
                            // keeps whatever value a new Mailbox has.
                            if (FunctionParams.Contains("Alias"))
                            {
                                mailboxArgs.Alias = (string)FunctionParams["Alias"];
                            }

                            if (FunctionParams.Contains("Guid"))
                            {
                                mailboxArgs.Guid = (string)FunctionParams["Guid"];                                        
                            }

                            // call capability ( capManager.getMailboxDN )
                            capManager.getMailboxDN(ref mailboxArgs, vcContext); // by reference = out & modify

                            // The same Mailbox instance that carried Alias and Guid in is written
                            // out, now holding whatever getMailboxDN left in it through the ref
                            // argument.
                            base.WriteObject(mailboxArgs);

                            break;
                        }

                    // Writes no output and does not read vcContext.Status afterwards, so the
                    // caller sees a problem only if an exception reaches the catch below.
                    case "addADPermissionToDB":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> addADPermissionToDB");

                            string identity = string.Empty;
                            // Defaults to true. For example, "false" or "FALSE" clears it, while
                            // "no" or "0" leaves it true.
                            Boolean inputIsMailbox = true;
                            // When "identity" is present, "inputIsMailbox" must also be present,
                            // because calling Equals on a missing value throws. Only "False", in
                            // any case, clears the flag; any other value keeps it true.
                            if (FunctionParams.Contains("identity"))
                            {
                                identity = (string)FunctionParams["identity"];
                                string inputIsMailboxStr = (string)FunctionParams["inputIsMailbox"];

                                if (inputIsMailboxStr.Equals("False", StringComparison.OrdinalIgnoreCase))
                                {
                                    inputIsMailbox = false;
                                }

                                // Called only inside the identity check. Without identity, the
                                // case does nothing.
                                capManager.addADPermissionToDB(identity, inputIsMailbox, vcContext);

                            }
                            
                            break;
                        }

                    // Like addADPermissionToDB, this case writes nothing and skips the status
                    // check. For example, "FALSE" unmounts, while "0" or "no" still mounts.
                    case "mountDatabase":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> mountDatabase");

                            string identity = string.Empty;
                            Boolean mount = true;
                            if (FunctionParams.Contains("identity"))
                            {
                                identity = (string)FunctionParams["identity"];
                                string mountStr = (string)FunctionParams["mount"];

                                // Same pattern as above: only "False" unmounts, and "mount" must
                                // accompany "identity".
                                if (mountStr.Equals("False", StringComparison.OrdinalIgnoreCase))
                                {
                                    mount = false;
                                }
                                capManager.mountDatabase(identity, mount, vcContext);

                            }
                            
                            break;
                        }

                    case "removeRDB":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> removeRDB");

                            // Defaults to false. For example, "TRUE" deletes the files, while
                            // "yes" or "1" keeps them.
                            Boolean deleteFile = false;
                            // Without "deleteFile" removeRDB is not called at all. Only "True", in
                            // any case, deletes the files.
                            if (FunctionParams.Contains("deleteFile"))
                            {
                                string deleteFileStr = (string)FunctionParams["deleteFile"];
                                if (deleteFileStr.Equals("True", StringComparison.OrdinalIgnoreCase))
                                {
                                    deleteFile = true;
                                }
                                capManager.removeRDB(deleteFile, vcContext);
                            }
                            
                            break;
                        }

                    // Reads no FunctionParams. Because the list is enumerated, each Mailbox is
                    // written as its own object, and an empty list writes nothing.
                    case "getRDBMailboxes":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getRDBMailboxes");

                            List<Mailbox> mailbox_list = capManager.getRDBMailboxes(vcContext);

                            base.WriteObject(mailbox_list, true);
                            break;
                        }

                    // Reads only the context and writes the returned name as a single string.
                    // getRDBPath below follows the same pattern.
                    case "getRDBName":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getRDBName");


                            string rdbName = capManager.getRDBName(vcContext);

                            base.WriteObject(rdbName);
                            break;
                        }

                    case "getRDBPath":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getRDBPath");


                            string rdbPath = capManager.getRDBPath(vcContext);

                            base.WriteObject(rdbPath);
                            break;
                        }

                    // The call is made even without mailboxGuid; in that case an empty string is
                    // passed.
                    case "getPersonalizedServer":
                        {

                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getPersonalizedServer");

                            string mailboxGuid = String.Empty;
                            if (FunctionParams.Contains("mailboxGuid"))
                            {
                                mailboxGuid = (string)FunctionParams["mailboxGuid"];
                            }


                            string response = capManager.getPersonalizedServer( mailboxGuid, vcContext);

                            base.WriteObject(response);
                            break;
                        }

                    // Without alias the manager is never called. The boolean is written only after
                    // a real call.
                    case "isDeletedMailbox":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> isDeletedMailbox");

                            string alias = String.Empty;

                            Boolean rc = false;
                            // Without "alias" nothing is written, so a caller cannot tell this
                            // case apart from an unknown function.
                            if (FunctionParams.Contains("alias"))
                            {
                                alias = (string)FunctionParams["alias"];
                                rc = capManager.isDeletedMailbox(alias, vcContext);
                                base.WriteObject(rc);
                            }

                            break;
                        }

                    // Takes no arguments from FunctionParams and writes the boolean result
                    // directly.
                    case "isUserInOrganizationManagementGroup":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> isUserInOrganizationManagementGroup");

                            Boolean rc = capManager.isUserInOrganizationManagementGroup(vcContext);
                            base.WriteObject(rc);

                            break;
                        }


                    case "restoreMailboxToFolder":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> restoreMailboxToFolder");

                            string targetAlias = String.Empty;
                            string sourceDisplayName = String.Empty;
                            string identity = String.Empty;
                            // Starts at 0 and changes only when mailboxBadItemLimit is given. For
                            // example, "25" gives 25, and " 25 " also works because
                            // Convert.ToInt32 allows surrounding white space.
                            int mailboxBadItemLimit = 0;

                            // targetAlias and sourceDisplayName each default to an empty string,
                            // and the call runs with those empty values when the keys are absent.
                            if (FunctionParams.Contains("targetAlias"))
                            {
                                targetAlias = (string)FunctionParams["targetAlias"];
                            }
                            if (FunctionParams.Contains("sourceDisplayName"))
                            {
                                sourceDisplayName = (string)FunctionParams["sourceDisplayName"];
                            }
                            if (FunctionParams.Contains("mailboxBadItemLimit"))
                            {
                                string mailboxBadItemLimitTemp = (string)FunctionParams["mailboxBadItemLimit"];
                                // Convert.ToInt32 throws on non-numeric text; the outer catch
                                // turns that into an error record. The default limit is 0.
                                mailboxBadItemLimit = Convert.ToInt32(mailboxBadItemLimitTemp);

                            }
                            // identity starts empty and is filled only through the ref argument,
                            // so it serves purely as output.
                            capManager.restoreMailboxToFolder(targetAlias, sourceDisplayName, ref identity, mailboxBadItemLimit, vcContext);
                            
                            // The identity is written before the status check, so a caller can
                            // receive output even when the status reports a failure.
                            base.WriteObject(identity);

                            // A nonzero RC means failure and is turned into an error record. When
                            // RC is zero, the identity written above is the only result.
                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                            }

                            break;
                        }


                    // Reads no FunctionParams. rsg starts empty and is written after the call
                    // without any status check.
                    case "getRecoveryTargetName":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> getRecoveryTargetName");


                            String rsg = String.Empty;
                            capManager.getRecoveryTargetName(ref rsg, vcContext);

                            base.WriteObject(rsg);

                            break;
                        }

                    case "openMailEDBFile":
                        {
                           
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> openMailEDBFile");

                            // The path is set on the shared context, which is the way the
                            // capability manager receives it.
                            if (FunctionParams.Contains("EDBFilePath"))
                            {
                                vcContext.EDBFilePath = (string)FunctionParams["EDBFilePath"];
                            }

                            // This call's result reaches the caller only through vcContext.Status,
                            // so on success the case writes no output.
                            capManager.openMailEDBFile(vcContext);

                            // Only a nonzero RC produces an error record. Zero leaves the pipeline
                            // empty.
                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                                // Call HandleErrorReporting method from the base class
                            }
                            break;
                        }

                    // Both paths go onto the context before the call. A missing key leaves that
                    // context property unchanged rather than clearing it.
                    case "recoverEDB":
                        {

                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> recoverEDB");
                            if (FunctionParams.Contains("EDBFilePath"))
                            {
                                vcContext.EDBFilePath = (string)FunctionParams["EDBFilePath"];
                            }
                            if (FunctionParams.Contains("EDBLogFilePath"))
                            {
                                vcContext.EDBLogFilePath = (string)FunctionParams["EDBLogFilePath"];
                            }

                            capManager.recoverEDB(vcContext);

                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                                // Call HandleErrorReporting method from the base class
                            }
                            break;
                        }

                    // Same pattern as recoverEDB, but only EDBFilePath is read.
                    case "repairEDB":
                        {

                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> repairEDB");

                            if (FunctionParams.Contains("EDBFilePath"))
                            {
                                vcContext.EDBFilePath = (string)FunctionParams["EDBFilePath"];
                            }

                            capManager.repairEDB(vcContext);

                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                                // Call HandleErrorReporting method from the base class
                            }          

                            break;
                        }

                    // Arguments are split into two groups. server, databaseName and backupLocation
                    // build the restore item; mailbox and backupDateParam are passed directly;
                    // every other option travels on vcContext.
                    case "restoreMailboxDBintoRDB":
                        {

                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> restoreMailboxDBintoRDB");

                            string server = String.Empty;
                            string databaseName = String.Empty;
                            string backupLocation = String.Empty;
                            string backupDateParam = String.Empty;
                            // Passed to the manager as is, so an absent key sends an empty string.
                            string mailbox = String.Empty;

                            // Build Application Input parameters from the incoming FMText
                            if (FunctionParams.Contains("mailbox"))
                            {
                                mailbox = (string)FunctionParams["mailbox"];
                            }
                            if (FunctionParams.Contains("backupDateParam"))
                            {
                                backupDateParam = (string)FunctionParams["backupDateParam"];
                            }
                            if (FunctionParams.Contains("server"))
                            {
                                server = (string)FunctionParams["server"];
                            }
                            if (FunctionParams.Contains("databaseName"))
                            {
                                databaseName = (string)FunctionParams["databaseName"];
                            }

                            // These three strings go onto the context untouched. backupDate and
                            // backupTime stay separate from backupDateParam, which is the only
                            // value parsed into a DateTime.
                            if (FunctionParams.Contains("mailboxDestination"))
                            {
                                vcContext.mailboxDestination = (string)FunctionParams["mailboxDestination"];
                            }
                            if (FunctionParams.Contains("backupDate"))
                            {
                                vcContext.backupDate = (string)FunctionParams["backupDate"];
                            }
                            if (FunctionParams.Contains("backupTime"))
                            {
                                vcContext.backupTime = (string)FunctionParams["backupTime"];
                            }
                            if (FunctionParams.Contains("backupLocation"))
                            {
                                backupLocation = (string)FunctionParams["backupLocation"];

                            }
                            if (FunctionParams.Contains("mailboxOrigLocation"))
                            {
                                vcContext.mailboxOrigLocation = (string)FunctionParams["mailboxOrigLocation"];
                            }

                            // For mailboxRestoreUnread and mountWait only the presence of the key
                            // matters; its value is ignored.
                            if (FunctionParams.Contains("mailboxRestoreUnread"))
                            {
                                vcContext.MailboxRestoreUnread = true;
                            }

                            // For example, "yes" or "YES" sets UseExistingRDB, while "true" or "1"
                            // clears it.
                            if (FunctionParams.Contains("useExistingRDB"))
                            {
                                // Comparison is case-insensitive, so "yes" enables the option. Any
                                // other value turns it off explicitly, while an absent key leaves
                                // the context default in place.
                                if (String.Compare((string)FunctionParams["useExistingRDB"], "Yes", true) == 0)
                                    vcContext.UseExistingRDB = true;
                                else
                                    vcContext.UseExistingRDB = false;
                            }

                            // Same rule as useExistingRDB: "Yes" in any case keeps the database,
                            // and "true" does not.
                            if (FunctionParams.Contains("keepRDB"))
                            {
                                if (String.Compare((string)FunctionParams["keepRDB"], "Yes", true) == 0)
                                    vcContext.KeepRDB  = true;
                                else
                                    vcContext.KeepRDB  = false;
                            }

                            // Same rule again: only "Yes" in any case sets ExcludeDumpster, and
                            // any other present value clears it.
                            if (FunctionParams.Contains("excludeDumpster"))
                            {
                                if (String.Compare((string)FunctionParams["excludeDumpster"], "Yes", true) == 0)
                                    vcContext.ExcludeDumpster = true;
                                else
                                    vcContext.ExcludeDumpster = false;
                            }

                            // This and the following string options are copied onto the context
                            // without checks, so an empty entry is stored as an empty string.
                            if (FunctionParams.Contains("clientAccessServer"))
                            {
                                vcContext.ClientAccessServer = (string)FunctionParams["clientAccessServer"];
                            }

                            if (FunctionParams.Contains("tempDbrestorePath"))
                            {
                                vcContext.TempDbRestorePath = (string)FunctionParams["tempDbrestorePath"];
                            }

                            if (FunctionParams.Contains("tempLogRestorePath"))
                            {
                                vcContext.TempLogRestorePath = (string)FunctionParams["tempLogRestorePath"];
                            }

                            if (FunctionParams.Contains("tempMailboxAlias"))
                            {
                                vcContext.TempMailboxAlias = (string)FunctionParams["tempMailboxAlias"];
                            }

                            if (FunctionParams.Contains("dagNode"))
                            {
                                vcContext.DAGNode = (string)FunctionParams["dagNode"];
                            }

                            if (FunctionParams.Contains("mountWait"))
                            {
                                vcContext.MountWait = true;
                            }

                            // Built only from the three local strings. An absent key leaves the
                            // matching property empty.
                            IExcRestoreItem restoreItem = new ExcRestoreItem();
                            restoreItem.Server = server;
                            restoreItem.DatabaseName = databaseName;
                            restoreItem.BackupLocation = backupLocation;

                            // backupDateParam defaults to empty, and DateTime.Parse throws on
                            // empty text, so this key is effectively required. Parsing uses the
                            // current culture.
                            DateTime backupDate = DateTime.Parse(backupDateParam);

                            // Every context option and the parsed date are ready before this call.
                            // A bad date therefore throws before any restore starts, and the outer
                            // catch reports it.
                            capManager.restoreMailboxDBintoRDB(vcContext, mailbox, restoreItem, backupDate);

                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                                // Call HandleErrorReporting method from the base class
                            }  

                            break;
                        }

                    // Unlike the other cases, this one writes no trace line first, and it never
                    // touches capManager or vcContext.
                    case "PiPruneLog":
                        {
                            // Log pruning runs with its own context and catches its own errors.
                            HandlePruneLog();
                            break;
                        }

                    case "unloadExchangePowershell":
                        {
                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> unloadExchangePowershell");

                            // Reads no FunctionParams. Any outcome is reported only through
                            // vcContext.Status, which is checked below.
                            capManager.unloadExchangePowershell(vcContext);

                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                                // Call HandleErrorReporting method from the base class
                            }
                          
                            break;
                        }

                    case "keepExchangePowershellSession":
                        {

                            Tm.TraceInformation(Tm.TraceFm, "GetDpExcPrivateInfo Method -> keepExchangePowershellSession");

                            // Defaults to false. For example, "TRUE" keeps the session, while
                            // "yes" does not.
                            Boolean keepSession = false;
                            if (FunctionParams.Contains("keepSession"))
                            {
                                string keepSessionStr = (string)FunctionParams["keepSession"];
                                if (keepSessionStr.Equals("True", StringComparison.OrdinalIgnoreCase))
                                {
                                    keepSession = true;
                                }
                                // Without "keepSession" the call is skipped, yet the status is
                                // still checked below against the context as it was.
                                capManager.keepExchangePowershellSession(keepSession, vcContext);
                            }

                            if (vcContext.Status.RC != 0)
                            {
                                HandleErrorReporting(vcContext, ErrorCategory.InvalidResult);
                                // Call HandleErrorReporting method from the base class
                            }
                            break;
                        }

                    // An unknown Name is reported only as a debug message, so with debug output
                    // off the caller gets nothing.
                    default:
                        base.WriteDebug(String.Format("Function={0}\nDoes not exist", Name));
                        break;
                }
            }
            catch (Exception e)
            {
                // Every failure in a branch, such as a missing key or a bad cast, becomes one
                // non-terminating error with no error id.
                base.WriteError(new ErrorRecord(e, "", ErrorCategory.InvalidResult, null));
            }
        }

        /// <summary>
        /// Prunes the log file named by PiParamLogFile, keeping entries for the number of days
        /// given by PiParamLogRetentionDays.
        /// </summary>
        private void HandlePruneLog()
        {
            // This try covers the whole prune, so no exception thrown here reaches the catch in
            // ProcessRecord.
            try
            {
                // The "as" cast yields null for a missing or non-string value instead of throwing.
                // A null FunctionParams still throws here and is caught below.
                string paramLogFile = FunctionParams["PiParamLogFile"] as string;
                // Both values are read before any manager or context is created. A missing key
                // therefore yields null here, with no exception.
                string paramLogRetentionDays = FunctionParams["PiParamLogRetentionDays"] as string;

                // A separate manager: no TraceMMC callback is set on it, and the context below
                // gets no commonStatusDelegate.
                ICapabilityManagerExc capManager = CapabilityManagerExcFactory.CreatePosh();

                IExcContext context = GetContext();
                // Null when PiParamLogFile is absent or not a string, and it is stored that way.
                context.LogFile = paramLogFile;
                int logRetentionDays = 0;

                // A missing or non-numeric value falls back to 60 days. A value like "0" or "-5"
                // parses successfully and is passed on unchanged.
                if (!int.TryParse(paramLogRetentionDays, out logRetentionDays))
                {
                    // Invalid Log Retention Days parameter passed in, default it to 60 days
                    logRetentionDays = 60;
                }

                context.LogRetentionDays = logRetentionDays;

                // The result is taken from the returned int rather than from the context's status.
                int status = capManager.pruneLogFile(context);
                // Any nonzero return goes to HandleErrorReporting together with this prune
                // context, not with the one ProcessRecord built.
                if (0 != status)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced, so a failure here produces no error record for the
                // caller.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

    }
}
