/*
 * Picks and builds a file-system capability manager implementation from either a caller-supplied
 * type string or factory settings read from XML. Create prefers a non-empty type argument,
 * otherwise reads the general factory settings file, then maps "memory" and "powershell" to their
 * implementations and sends every other value to the FsEngine one. CreatePosh reads a separate
 * PowerShell settings file and chooses only between memory and engine. Both trace and swallow
 * exceptions, so callers receive null on failure.
 */
namespace Capability.Manager.FileSystem
{
    using System;
    using Contracts.FileSystem;
    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Xml;
    using FsEngine;

    public class CapabilityManagerFileSystemFactory
    {
        /// <summary>
        /// A null or empty type falls back to the settings file, so the argument only overrides.
        /// </summary>
        public static ICapabilityManagerFileSystem Create(string type = null)
        {
            Tm.TraceEnter(Tm.TraceFm);

            ICapabilityManagerFileSystem capabilityManagerFileSystem = null;
            string factorySetting = null;           

            try
            {
                if (!string.IsNullOrEmpty(type))
                {                    
                    // Lowercasing makes the match case-insensitive, e.g. "Memory" or "MEMORY" both
                    // select the memory implementation.
                    factorySetting = type.ToLower();
                    Tm.TraceInformation(Tm.TraceFm, string.Format("Factory Setting Type Override: {0}", factorySetting));
                }
                else
                {
                    XmlUtils xmlUtils = new XmlUtils();
                    FactorySettings factorySettings = xmlUtils.GetFactorySettings(Files.FactorySettings);
                    // If the settings object or its ImplementationFileSystem value is null, this
                    // throws, and the catch below makes Create return null.
                    factorySetting = factorySettings.ImplementationFileSystem.ToLower();

                    Tm.TraceInformation(Tm.TraceFm, string.Format("Factory Setting Type read from file: {0}", factorySetting));
                }
                

                if (factorySetting != null)
                {
                    switch (factorySetting)
                    {
                        case "memory":
                            Tm.TraceInformation(Tm.TraceFm, "CapabilityManager from memory");
                            capabilityManagerFileSystem = new CapabilityManagerFileSystem();
                            break;

                        case "powershell":                            
                            Tm.TraceInformation(Tm.TraceFm, "CapabilityManager from powershell");
                            capabilityManagerFileSystem = new CapabilityManagerFileSystemPS();
                            break;

                        // Any unrecognised value, including an empty string from the settings
                        // file, selects the engine implementation.
                        default:
                            Tm.TraceInformation(Tm.TraceFm, "CapabilityManager from engine");
                            capabilityManagerFileSystem = new FsEngine.CapabilityManagerFileSystem();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only traced; the method still returns, with
                // capabilityManagerFileSystem left null.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return capabilityManagerFileSystem;
        }


        public static ICapabilityManagerFileSystem CreatePosh()
        {
            ICapabilityManagerFileSystem capabilityManagerFileSystem = null;            

            try
            {
                XmlUtils xmlUtils = new XmlUtils();
                FactorySettings factorySettings = xmlUtils.GetFactorySettings(Files.FactorySettingsPowerShell);
                // Null settings skip construction, so null is returned without any exception being
                // traced.
                if (factorySettings != null)
                {                    
                    // Unlike Create, the value is not lowercased, so "Memory" falls through to the
                    // engine implementation.
                    switch (factorySettings.ImplementationFileSystem)
                    {
                        case "memory":
                            capabilityManagerFileSystem = new CapabilityManagerFileSystem();
                            break;

                        default:
                            capabilityManagerFileSystem = new FsEngine.CapabilityManagerFileSystem();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return capabilityManagerFileSystem;
        }

    }
}
