/*
 * Wraps SQL Server Management Objects (SMO) calls for the local SQL Server installation and its
 * availability groups. It finds the instances and the version, locates the error log, reads and
 * changes group backup preferences and replica backup priorities, and lists replicas and
 * databases. The class has no fields and each method creates its own SMO objects, so calls share
 * no state and need no set order. Each method catches every exception and traces it instead of
 * throwing, so callers see failure only as a default result: false, null, an empty list, the
 * Secondary preference, or an error row. The string-based preference methods convert to and from
 * the SMO enum and then call the enum-based methods.
 */
using System;
using System.Collections.Generic;
using Valmebex.Diagnostics.Tracing;
using System.IO;

namespace Valmebex.Smo
{
    /// <summary>
    /// Provides a number of APIs for management tasks implemented 
    /// with SMO
    /// </summary>
    public class SmoUtils
    {
        /// <summary>
        /// Indicates if SQL Enterprise Server is installed on the machine
        /// and populates version string and the instance names 
        /// </summary>
        /// <param name="version"></param>
        /// <param name="serverInstanceNames"></param>
        /// <returns></returns>
        public bool IsSqlInstalledSmo(ref string version,
            List<string> serverInstanceNames)
        {
            // Stays false unless both the WMI instance enumeration and the version read finish
            // without an exception.
            bool retval = false;

            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // assume target machine is local host until
                // the API signature allows a specific endpoint
                Microsoft.SqlServer.Management.Smo.Wmi.ManagedComputer mc =
                    new Microsoft.SqlServer.Management.Smo.Wmi.ManagedComputer();

                // get the list of instances
                serverInstanceNames.Clear();
                // Instance names come from the WMI view of the local machine. The caller's list
                // was cleared just above, so it holds only this call's results, or a partial list
                // if enumeration throws partway.
                foreach (Microsoft.SqlServer.Management.Smo.Wmi.ServerInstance si
                    in mc.ServerInstances)
                {
                    serverInstanceNames.Add(si.Name);
                }

                // get the rest of the return fields with a connection
                // to the default instance, or to the first named instance when
                // no default instance is listed
                Microsoft.SqlServer.Management.Smo.Server server =
                    (serverInstanceNames.Count == 0 || serverInstanceNames.Contains("MSSQLSERVER"))
                        ? new Microsoft.SqlServer.Management.Smo.Server()
                        : new Microsoft.SqlServer.Management.Smo.Server(Environment.MachineName + "\\" + serverInstanceNames[0]);

                // The version comes from the default local instance when one is listed, otherwise
                // from the first named instance listed above.
                version = server.Version.ToString();

                // Worked cases for the server choice above: instances [SALES, MSSQLSERVER] connect
                // to the default instance. Instances [SALES, HR] connect to MACHINE\SALES, using
                // the local machine name. An empty list still tries the unnamed default Server, so
                // the version read can fail even though the list came back empty.
                retval = true;
            }
            catch (Exception e)
            {
                // On failure the method returns false, the ref version keeps whatever value the
                // caller passed in, and the list may still hold names added before the exception.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return retval;
        }
        /// <summary>
        /// Return the log file name
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <returns></returns>
        public string GetLogFilename(string sqlInstance)
        {
            // Null is the result for an empty instance name, an empty ErrorLogPath or any
            // exception, so callers must check before opening the file.
            string retval = null;

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    string path = server.ErrorLogPath;

                    if (!string.IsNullOrEmpty(path))
                    {
                        // Example: ErrorLogPath "D:\Logs" gives "D:\Logs\ERRORLOG". Path.Combine
                        // supplies the separator, and the file's existence is not checked.
                        retval = Path.Combine(path, "ERRORLOG");
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return retval;
        }

        /// <summary>
        /// Get the availability groups a SQL instance
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <returns></returns>
        public List<string> GetAvailabilityGroups(string sqlInstance)
        {
            // The list is returned even on failure, so an empty result can mean no groups, an
            // empty instance name or a connection error.
            List<string> availibilityGroupList = new List<string>();
               
            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    // Names are added in the order SMO yields them. If enumeration throws, the
                    // names gathered so far stay in the returned list.
                    foreach (Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag in server.AvailabilityGroups)
                    {
                        availibilityGroupList.Add(ag.Name);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return availibilityGroupList;
        }

        /// <summary>
        /// Return the automated backup preference for an availability group.
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <param name="availabilityGroup"></param>
        /// <returns></returns>
        public Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference GetAutomatedBackupPreference(string sqlInstance, string availabilityGroup)
        {
            // Secondary is also the value returned when the instance name is empty or any step
            // throws, so a real Secondary setting looks the same as a failure.
            Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference backupPreference =
                            Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.Secondary;

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    // A group name that matches nothing, or is null, leads to an exception here or
                    // on the next line. That exception is caught and the Secondary default is
                    // kept.
                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];

                    backupPreference = ag.AutomatedBackupPreference;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return backupPreference;
        }

        /// <summary>
        /// Returns the server name of the group's current primary replica. It returns null for an
        /// empty instance name, a group that cannot be found, or any connection error.
        /// </summary>
        public string  GetAvailabilityGroupPrimaryReplica(string sqlInstance, string availabilityGroup)
        {
            string primaryReplica = null;

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];

                    primaryReplica = ag.PrimaryReplicaServerName;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return primaryReplica;
        }

        /// <summary>
        /// Return the automated backup preference name for an availability group.
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <param name="availabilityGroup"></param>
        /// <returns></returns>
        public string GetAutomatedBackupPreferenceName(string sqlInstance, string availabilityGroup)
        {
            string retval = null;

            try
            {
                // That method handles its own failures and returns Secondary, so this method also
                // yields "Secondary" when the instance or group cannot be reached.
                Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference backupPreference = GetAutomatedBackupPreference(sqlInstance, availabilityGroup);

                // The names match the enum member names exactly. They are the same strings the
                // string overload of SetAutomatedBackupPreference accepts, so a value read here
                // can be written back unchanged.
                switch (backupPreference)
                {
                    case Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.None:
                        retval = "None";
                        break;

                    case Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.Primary:
                        retval = "Primary";
                        break;

                    case Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.Secondary:
                        retval = "Secondary";
                        break;

                    case Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.SecondaryOnly:
                        retval = "SecondaryOnly";
                        break;

                    // Any value other than the four handled members maps to "Invalid", which the
                    // string-based setter rejects.
                    default:
                        retval = "Invalid";
                        break;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return retval;
        }


        /// <summary>
        /// Changes the backup preference of one group on the server. It returns true only after
        /// Alter completes. An empty instance name or any exception returns false.
        /// </summary>
        public bool SetAutomatedBackupPreference(string sqlInstance, string availabilityGroup, Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference backupPreference)
        {
            bool retval = false;
           
            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];

                    ag.AutomatedBackupPreference = backupPreference;
                    // Alter sends the property change to the server. Without it the new preference
                    // would exist only on this local SMO object.
                    ag.Alter();

                    retval = true;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return retval;
        }

        public bool FailoverToReplica(string sqlInstance, string availabilityGroup, string replica)
        {
            bool retval = false;

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];
                    Microsoft.SqlServer.Management.Smo.AvailabilityReplica arToFailover = ag.AvailabilityReplicas[replica];
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }


            return retval;
        }

        /// <summary>
        /// Accepts one of the four names produced by GetAutomatedBackupPreferenceName and passes
        /// the matching enum value to the enum overload.
        /// </summary>
        public bool SetAutomatedBackupPreference(string sqlInstance, string availabilityGroup, string backupPreference)
        {
            bool retval = false;
            bool validString = true;

            Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference preference =
                Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.Secondary;

            try
            {
                // A C# switch on a string compares exactly, so "secondary" or " Primary" do not
                // match, and a null string falls to the default case.
                switch (backupPreference)
                {
                    case "None":
                        preference = Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.None;
                        break;
                    case "Primary":
                        preference = Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.Primary;
                        break;
                    case "Secondary":
                        preference = Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.Secondary;
                        break;
                    case "SecondaryOnly":
                        preference = Microsoft.SqlServer.Management.Smo.AvailabilityGroupAutomatedBackupPreference.SecondaryOnly;
                        break;
                    // An unknown name makes the method return false without ever connecting to the
                    // server.
                    default:
                        validString = false;
                        break;
                }

                if (validString)
                {
                    // The enum overload does the connecting and the Alter, and its result becomes
                    // this method's result.
                    retval = SetAutomatedBackupPreference(sqlInstance, availabilityGroup, preference);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return retval;
        }

        /// <summary>
        /// Get the replicas for an availability group
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <returns>List of Replica Names
        /// BackupPriority (1-100)
        /// </returns>
        public List<Tuple<string, int, string, string , string , string, string>> GetAvailabilityReplicas
                (string sqlInstance, string availabilityGroup)
        {
            // Each row holds the replica name, backup priority, role, connection state, rollup
            // synchronization state, availability mode and an extra text item. The four state
            // items are enum names from ToString.
            List<Tuple<string, int, string, string, string, string, string>> needABetterReturnType =
                new List<Tuple<string, int, string, string, string, string, string>>();

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];

                    string dummy = string.Empty;

                    foreach (Microsoft.SqlServer.Management.Smo.AvailabilityReplica r in ag.AvailabilityReplicas)
                    {
                        // On success the seventh item is always the empty string. Only the error
                        // row built in the catch block puts text there, so callers can use it to
                        // tell the two kinds of row apart.
                        Tuple<string, int, string, string, string, string, string> replicaTuple =
                                new Tuple<string, int, string, string, string, string, string>
                                (r.Name, r.BackupPriority, r.Role.ToString(), r.ConnectionState.ToString(),
                                r.RollupSynchronizationState.ToString(), r.AvailabilityMode.ToString(), dummy);
                        needABetterReturnType.Add(replicaTuple);
                    }
                }
            }
            catch (Exception e)
            {
                // Joins the outer message with the inner message when the inner one has visible
                // text. Example: "Failed to connect to server X." and "Login failed." give "Failed
                // to connect to server X. - Login failed.".
                string exceptionString = e.Message;
                
                if (null != e.InnerException)
                {
                    if (!string.IsNullOrWhiteSpace(e.InnerException.Message))
                    {
                        exceptionString += " - ";
                        exceptionString += e.InnerException.Message;
                    }
                }
                 
                // The error row holds the instance name, priority 0 and the message in both the
                // third and seventh items, with every other item empty. Rows added before the
                // exception stay ahead of it in the list.
                Tuple<string, int, string, string, string, string, string> replicaTuple =
                                new Tuple<string, int, string, string, string, string, string>
                                (sqlInstance, 0, exceptionString, string.Empty, string.Empty, string.Empty, exceptionString);
                needABetterReturnType.Add(replicaTuple);

                Tm.TraceException(Tm.TraceFm, e);
            }

            return needABetterReturnType;
        }

        /// <summary>
        /// Gives each replica the priority from the first list entry whose name matches it,
        /// ignoring case under the current culture. Each matched replica is altered separately.
        /// Replicas not in the list are left unchanged, and list entries that name no replica are
        /// ignored.
        /// </summary>
        public bool SetReplicaBackupPriorities(string sqlInstance, string availabilityGroup, List<Tuple<string, int>> replicaList)
        {
            bool retval = false;

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];

                    foreach (Microsoft.SqlServer.Management.Smo.AvailabilityReplica r in ag.AvailabilityReplicas)
                    {
                        foreach (Tuple<string, int> t in replicaList)
                        {
                            if (t.Item1.Equals(r.Name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                r.BackupPriority = t.Item2;
                                r.Alter();
                                // True means at least one replica was altered. If a later Alter
                                // throws, the earlier changes stay on the server and the method
                                // still returns true, so true does not mean every entry was
                                // applied.
                                retval = true;
                                // Stops at the first matching entry, so if a name appears twice in
                                // the list only its first priority is used.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }


            return retval;
        }

        /// <summary>
        /// Get the databases for an availability group.
        /// </summary>
        /// <param name="sqlInstance"></param>
        /// <returns>List of Database Names
        /// Primary Replica
        /// Synchronization Status
        /// </returns>
        public List<Tuple<string,string,string,string>> GetAvailabilityDatabases(string sqlInstance, string availabilityGroup)
        {
            // Each row holds the database name, the group's primary replica server name, the
            // synchronization state name and an empty fourth item. The primary replica value is
            // read from the group, so it is the same on every row.
            List<Tuple<string, string, string, string>> needABetterReturnType =
                new List<Tuple<string, string, string, string>>();

            try
            {
                if (!string.IsNullOrEmpty(sqlInstance))
                {
                    Microsoft.SqlServer.Management.Smo.Server server =
                        new Microsoft.SqlServer.Management.Smo.Server(sqlInstance);

                    Microsoft.SqlServer.Management.Smo.AvailabilityGroup ag = server.AvailabilityGroups[availabilityGroup];

                    GetAvailabilityReplicas(sqlInstance, availabilityGroup);
                    string dummy = string.Empty;
                    // get the databases in the AG
                    foreach (Microsoft.SqlServer.Management.Smo.AvailabilityDatabase db in ag.AvailabilityDatabases)
                    {
                        // The rows follow the group's database collection order. If the
                        // enumeration throws, the rows gathered so far are returned and the error
                        // is traced.
                        Tuple<string, string, string, string> databaseTuple =
                                new Tuple<string, string, string, string>
                                (db.Name, ag.PrimaryReplicaServerName,
                                db.SynchronizationState.ToString(), dummy);
                        needABetterReturnType.Add(databaseTuple);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return needABetterReturnType;
        }
    }
}
