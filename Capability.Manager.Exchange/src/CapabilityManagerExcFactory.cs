/*
 * Picks and builds an Exchange capability manager from a type name, which is either passed in or
 * read from a factory settings file, and returns it as the interface. Create lowercases the chosen
 * name and gives every manager it builds TraceCallback as its TraceMMC hook, so the manager's
 * messages reach the trace log. CreatePosh reads a separate settings file, matches the name as
 * written and sets no hook. Both trace and swallow any exception, then return the manager
 * variable, which is null unless construction had finished.
 */
namespace Capability.Manager.Exchange
{
    using System;    

    using Capability.Contracts.Exchange;

    using Valmebex.Common;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Xml;

    public class CapabilityManagerExcFactory
    {
        /// <summary>
        /// Returns a factory created instance of the manager.  
        /// </summary>
        public static ICapabilityManagerExc Create(string type = null)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ICapabilityManagerExc manager = null;
            string implementationtype = null;
            try
            {
                // An empty string counts as no override, so "" falls through to the settings file.
                if (!String.IsNullOrEmpty(type))
                {
                    implementationtype = type.ToLower();
                    Tm.TraceInformation(Tm.TraceFm, $"Factory Setting Type Override: {implementationtype}");
                }
                else
                {
                    XmlUtils utilityXml = new XmlUtils();
                    FactorySettings settings = utilityXml.GetFactorySettings(Files.FactorySettings);
                    // A null settings object or null ImplementationExchange throws here; the catch
                    // below traces it and Create returns null.
                    implementationtype = settings.ImplementationExchange.ToLower();
                    Tm.TraceInformation(Tm.TraceFm, $"Factory Setting Type read from file: {implementationtype}");
                }

                if (implementationtype != null)
                {

                    // Only "memory" and "powershell" are matched. Any other name, such as "engine"
                    // or a misspelling, falls to the default engine manager.
                    switch (implementationtype)
                    {
                        case "memory":
                            Tm.TraceInformation(Tm.TraceFm, $"CapabilityManager from memory");
                            manager = new CapabilityManagerExc();
                            manager.TraceMMC = TraceCallback;
                            break;
                        case "powershell":
                            Tm.TraceInformation(Tm.TraceFm, $"CapabilityManager from Powershell");
                            manager = new CapabilityManagerExchangePS();
                            manager.TraceMMC = TraceCallback;
                            break;
                        default:
                            Tm.TraceInformation(Tm.TraceFm, $"CapabilityManager from Engine");
                            manager = new DpExcEngine.CapabilityManagerExc();
                            manager.TraceMMC = TraceCallback;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
            return manager;
        }

        public static ICapabilityManagerExc CreatePosh()
        {
            ICapabilityManagerExc manager = null;
            try
            {
                XmlUtils utilityXml = new XmlUtils();
                FactorySettings settings = utilityXml.GetFactorySettings(Files.FactorySettingsPowerShell);
                // When the settings file yields null, no manager is built and null is returned.
                if (settings != null)
                {
                    // The name is not lowercased here, so "Memory" selects the engine manager,
                    // whereas Create would select the memory one.
                    switch (settings.ImplementationExchange)
                    {
                        case "memory":
                            manager = new CapabilityManagerExc();
                            break;
                        default:
                            manager = new DpExcEngine.CapabilityManagerExc();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return manager;
        }

        public static void TraceCallback(object message)
        {
            // A message that is not a string becomes null through the as cast, so the trace call
            // receives null.
            Tm.TraceInformation(Tm.TraceFm, message as string );
        }
    }
}
