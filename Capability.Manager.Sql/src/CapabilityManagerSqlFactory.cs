/*
 * Builds an ICapabilityManagerSql implementation chosen by a type string, which is either passed
 * in or read from an XML factory settings file. Create chooses among an in-memory manager, a
 * PowerShell manager and a DpSqlEngine manager. CreatePosh reads a separate PowerShell settings
 * file and chooses only between in-memory and engine. Both methods trace any exception and then
 * return null. Engine managers send their trace output through TraceCallback.
 */
using System;
using Capability.Implementations.Sql;
using Capability.Contracts.Sql;
using Valmebex.Xml;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Common;
using Valmebex.Resources.Messages;

namespace Capability.Manager.Sql
{
    public class CapabilityManagerSqlFactory 
    {
        /// <summary>
        /// create
        /// </summary>
        /// <param name="type">Supported implementation types: memory, powershell, engine</param>
        /// <returns></returns>
        public static ICapabilityManagerSql Create(string type = null)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ICapabilityManagerSql capabilityManager = null;
            string capabilityType = null;
            try
            {
                // A null or empty argument falls back to the settings file, so an empty string
                // behaves like no override.
                if (!string.IsNullOrEmpty(type))
                {
                    // Lowercasing makes the override case-insensitive, so "Memory" and "MEMORY"
                    // both match "memory" below.
                    capabilityType = type.ToLower();
                    Tm.TraceInformation(
                        Tm.TraceFm,
                        $"Factory Setting Type Override: {capabilityType}");
                }
                else
                {
                    XmlUtils xmlUtils = new XmlUtils();
                    FactorySettings factorySettings =
                        xmlUtils.GetFactorySettings(Files.FactorySettings);
                    capabilityType = factorySettings.ImplementationSql.ToLower();
                    Tm.TraceInformation(
                        Tm.TraceFm,
                        $"Factory Setting Type read from file: {capabilityType}");
                }
                // Only "memory" and "powershell" are matched exactly. Any other value, including a
                // typo, falls through to the engine implementation.
                if (capabilityType == "memory") 
                {
                    Tm.TraceInformation(Tm.TraceFm, $"CapabilityManager from memory");
                    capabilityManager = new CapabilityManagerSql();
                }
                else if (capabilityType == "powershell") 
                {
                    Tm.TraceInformation(Tm.TraceFm, $"CapabilityManager from powershell");
                    capabilityManager = new CapabilityManagerSqlPS();
                }
                else 
                {
                    Tm.TraceInformation(Tm.TraceFm, $"CapabilityManager from engine");
                    capabilityManager = new DpSqlEngine.CapabilityManagerSql();
                    // Only the engine manager gets TraceMMC here, so its messages are written
                    // through TraceCallback.
                    capabilityManager.TraceMMC = TraceCallback;
                }
            }
            catch (Exception ex)
            {
                // The exception is traced but not rethrown, so callers must check the result for
                // null.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return capabilityManager;
        }

        public static ICapabilityManagerSql CreatePosh()
        {
            ICapabilityManagerSql capabilityManager = null;
            try
            {
                XmlUtils xmlUtils = new XmlUtils();
                FactorySettings factorySettings =
                    xmlUtils.GetFactorySettings(Files.FactorySettingsPowerShell); 
                // If no settings are returned, the manager stays null and is returned as null.
                if (factorySettings != null)
                {
                    // Unlike Create, this value is not lowercased, so "Memory" or "powershell"
                    // both go to the default engine branch.
                    switch (factorySettings.ImplementationSql)
                    {
                        case "memory":
                            capabilityManager = new CapabilityManagerSql();
                            break;
                        default:
                            capabilityManager = new DpSqlEngine.CapabilityManagerSql();
                            capabilityManager.TraceMMC = TraceCallback;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return capabilityManager;
        }

        /// <summary>
        /// The message is cast with as, so a non-string message is traced as null.
        /// </summary>
        public static void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }
    }
}
