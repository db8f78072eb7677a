/*
 * Supplies computer descriptions through two IComputerManager implementations. ComputerManager
 * answers every query with LocalComputer.Instance, builds a fixed sample machine in memory, and
 * writes a Model.Computer to an XML file. ComputerManagerSimulator goes the other way: each query
 * scans models\computers under Folders.FmSnapinFolder, parses the matching files in the layout
 * SaveToXml writes, and attaches capability providers parsed from models\DpCapabilityProviders.
 * Neither class keeps state between calls, so no call order is needed. The simulator rereads the
 * SourceData setting and the files on every call, so a file saved by SaveToXml into
 * models\computers is picked up by the next query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Valmebex.Model;
using System.Xml.Linq;
using Valmebex.Common;
using Valmebex.Resources.Messages;

namespace Valmebex.Manager.Computer
{
    /// <summary>
    /// Describes only the local machine: every lookup resolves to the single LocalComputer instance
    /// rather than reading model files.
    /// </summary>
    public class ComputerManager : IComputerManager
    {
        #region ctor
        /// <summary>
        /// No fields are set. Each member either returns LocalComputer.Instance or builds new
        /// objects, so separate ComputerManager instances behave alike.
        /// </summary>
        public ComputerManager()
        {
        }
        #endregion

        #region IComputerManager Members

        /// <summary>
        /// The getter builds a new one-element list on each read, so changes to the returned list
        /// are not kept; assigning throws NotImplementedException.
        /// </summary>
        public List<IComputer> Computers
        {
            get
            {
                return GetComputers();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public IComputer LocalHost
        {
            get
            {
                // This is the same expression GetComputers puts in its list, so LocalHost,
                // Computers[0] and GetComputer with any name all come from LocalComputer.Instance.
                return LocalComputer.Instance;
            }
        }
        #region IComputerManager Members


        /// <summary>
        /// The name is ignored: whatever is passed, the result is the local computer, because
        /// GetComputers always yields exactly that one entry. The null branch is unreachable here.
        /// </summary>
        public IComputer GetComputer(string name)
        {
            IComputer foundComputer = null;
            List<IComputer> computers = GetComputers();
            if(computers.Count > 0) foundComputer = computers[0];
            return foundComputer;
        }

        /// <summary>
        /// Builds a fixed in-memory machine (x86, 4 cores, 8 GB, one 32 GB disk, a DVD volume D and
        /// system volume C, a SQL Server role). Workload names come from FmString resources, so
        /// they follow the UI language, unlike the literal names in the simulator's copy.
        /// </summary>
        public IComputer CreateSampleComputer()
        {
            // Hardware values and sizes are strings, not numbers: "32" for the disk, but "3106 MB"
            // and "32 GB" with units for volumes, so readers must not assume one format.
            IComputer computer = new global::Valmebex.Model.Computer { Name = "SQL2008X86",
                                   OsInfo = new OsInfo { Type = "W2008", Platform = "x86", ServicePack = "SP1" },
                                   Hardware = new HwInfo { Platform="x86", NumberOfCores = "4", MemoryInGB = "8", 
                                        Disks = new List<IDisk> { new Disk { Name ="Disk 0", Type="Fixed", Size="32", Free="0"}}},
                                   Volumes = new List<IVolume> { new Volume { Name="Volume 0", Ltr="D", Label="SQLFULL_ENU", Fs="CDFS",
                                                                               Type = "DVD-ROM", Size="3106 MB", Status="Healthy", Info=""},
                                                                 new Volume { Name="Volume 1", Ltr="C", Label="", Fs="NTFS",
                                                                               Type = "Partition", Size="32 GB", Status="Healthy", Info="System"}},
                                   Roles = new List<IRole> { new Role { Name="SQL Server"}},
                                   DataWorkloads = new List<IDataWorkload> { new DataWorkload { Type=DataWorkLoadType.SystemState, Name=FmString.SystemState, Filename="SystemState.xml"},
                                                                          new DataWorkload { Type=DataWorkLoadType.Volumes, Name=FmString.Volumes,Filename="VolumeList1.xml"},
                                                                          new DataWorkload { Type=DataWorkLoadType.SqlServer, Name=FmString.SQLServer,Filename="SqlServer2008.xml"}},
                                   Applications = new List<IApplication> { 
                                       new Application {Name="TSM BA Client", ModelFilename="TsmBaClient_5520.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM DP SQL" , ModelFilename="TsmDpSql_5520.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM API", ModelFilename="TsmApi_5220.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM CS HW", ModelFilename="TsmCsHw_5220.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM CS VSS SQL", ModelFilename="TsmCsVssSql_5220.xml", Version="5.5.2.0"}} };
            // Each call builds a new object graph, so a caller can edit the sample without
            // affecting later samples. Disk Status is left unset here, and it is the one field
            // SaveToXml's ?? covers.
            return computer;
        }

        /// <summary>
        /// Writes computer, OS, hardware, volumes, roles, workloads and applications as attributes
        /// named as ComputerManagerSimulator reads them, so a saved file loads back there. Every
        /// referenced property and collection but a disk's Status must be non-null or this throws.
        /// </summary>
        public void SaveToXml(IComputer computer, string fileName)
        {
            bool SaveEnabled = true;
            if (SaveEnabled)
            {
                // The queries inside run while the XElement is constructed, so a null collection
                // or property throws here before any file is written. Some names differ from the
                // properties: Disk.Size becomes SizeGb, DataWorkloads become DataElements and
                // DataElement, and ModelFilename becomes Filename. Enum and bool values are
                // written as text, for example DataWorkLoadType.Volumes as "Volumes" and true as
                // "true", which is what Enum.Parse and Convert.ToBoolean in the simulator read
                // back. The Roles cast needs computer to be a Model.Computer; any other IComputer
                // implementation throws InvalidCastException. An empty collection gives an empty
                // element, such as an empty Roles element.
                XElement xml =
                       new XElement("Computer",
                           new XAttribute("Name", computer.Name),
                               new XElement("OsInfo",
                                   new XAttribute("Type", computer.OsInfo.Type),
                                   new XAttribute("Platform", computer.OsInfo.Platform),
                                   new XAttribute("ServicePack", computer.OsInfo.ServicePack)),
                               new XElement("HwInfo",
                                   new XAttribute("Platform", computer.Hardware.Platform),
                                   new XAttribute("NumberOfCores", computer.Hardware.NumberOfCores),
                                   new XAttribute("MemoryInGB", computer.Hardware.MemoryInGB),
                                   new XElement("Disks", (from disk in computer.Hardware.Disks
                                                          select new XElement("Disk",
                                                                      new XAttribute("SizeGb", disk.Size),
                                                                      new XAttribute("Type", disk.Type),
                                                                      new XAttribute("Name", disk.Name),
                                                                      new XAttribute("Status", disk.Status ?? ""),
                                                                      new XAttribute("Free", disk.Free),
                                                                      new XAttribute("Dyn", disk.Dyn),
                                                                      new XAttribute("Gpt", disk.Gpt))))),
                               new XElement("Volumes", (from vol in computer.Volumes
                                                        select new XElement("Volume",
                                                                   new XAttribute("Name", vol.Name),
                                                                   new XAttribute("Ltr", vol.Ltr),
                                                                   new XAttribute("Fs", vol.Fs),
                                                                   new XAttribute("Label", vol.Label),
                                                                   new XAttribute("Type", vol.Type),
                                                                   new XAttribute("Size", vol.Size),
                                                                   new XAttribute("Status", vol.Status),
                                                                   new XAttribute("Info", vol.Info)))),
                               new XElement("Roles", (from role in ((global::Valmebex.Model.Computer)computer).Roles
                                                      select new XElement("Role", new XAttribute("Name", role.Name)))),
                               new XElement("DataElements", (from dwl in computer.DataWorkloads
                                                             select new XElement("DataElement",
                                                                        new XAttribute("Type", dwl.Type),
                                                                        new XAttribute("Name", dwl.Name),
                                                                        new XAttribute("Filename", dwl.Filename),
                                                                        new XAttribute("SupportIsDesired", dwl.SupportIsDesired)))),
                               new XElement("Applications", (from app in computer.Applications
                                                             select new XElement("Application",
                                                                        new XAttribute("Name",app.Name),
                                                                        new XAttribute("Version", app.Version),
                                                                        new XAttribute("Filename", app.ModelFilename),
                                                                        new XAttribute("Installed", app.IsInstalled))))
                           );

                // Overwrites an existing file of that name without warning.
                xml.Save(fileName);
            }
        }
        #endregion
        #endregion

        #region helpers
        /// <summary>
        /// Always exactly one entry, the local machine, so callers indexing [0] cannot fail.
        /// </summary>
        private static List<IComputer> GetComputers()
        {
            // A new list is built on each call, so a caller that adds to or removes from it
            // changes nothing for later callers.
            List<IComputer> computers = new List<IComputer> { LocalComputer.Instance };
            return computers;
        }

        private static List<IDpCapabilityProvider> GetDpCapabilityProviders()
        {
            List<IDpCapabilityProvider> capabilityProviders = new List<IDpCapabilityProvider>();
            return capabilityProviders;
        }
        #endregion

    }

    /// <summary>
    /// Builds computers from XML model files under the snap-in folder's models\computers, one
    /// computer per file. Every returned computer gets freshly parsed capability providers from
    /// models\DpCapabilityProviders.
    /// </summary>
    public class ComputerManagerSimulator : IComputerManager
    {
        #region ctor
        /// <summary>
        /// No fields are set. The SourceData setting and the model folders are read inside each
        /// call, so edits to the model files show on the next query.
        /// </summary>
        public ComputerManagerSimulator()
        {
        }
        #endregion

        #region properties

        public bool UseSimulator { get; set; }

        #endregion

        #region IComputerManager Members

        /// <summary>
        /// Rescans the folder and reparses every file on each read; cache the result if it is read
        /// in a loop.
        /// </summary>
        public List<IComputer> Computers
        {
            get
            {
                // "*.xml" matches every model file, localhost.xml included, so the local computer
                // also appears in this list.
                string filePattern = "*.xml";
                return GetComputers(filePattern);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Reads models\computers\localhost.xml. Returns null when that file is missing or
        /// SourceData is not "xml".
        /// </summary>
        public IComputer LocalHost
        {
            get
            {
                IComputer foundComputer = null;
                // The computer's Name comes from the Name attribute inside localhost.xml, not from
                // the file name, so LocalHost.Name need not be "localhost".
                string filePattern = "localhost.xml";
                List<IComputer> computers = GetComputers(filePattern);
                if (computers.Count > 0) foundComputer = computers[0];
                return foundComputer;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The name becomes a file pattern, so "SQL2008X86" reads SQL2008X86.xml. Wildcards in the
        /// name are passed to GetFiles, and only the first match is returned; null comes back when
        /// none match.
        /// </summary>
        public IComputer GetComputer(string name)
        {
            // Matching is by file name only, and the Name attribute inside is never compared.
            // GetComputer("A") therefore returns a computer named whatever A.xml declares.
            string filePattern = String.Format(@"{0}.xml", name);
            IComputer foundComputer = null;
            List<IComputer> computers = GetComputers(filePattern);
            if (computers.Count > 0) foundComputer = computers[0];
            return foundComputer;
        }

        /// <summary>
        /// Same sample machine as ComputerManager.CreateSampleComputer, but with literal workload
        /// names instead of FmString resources.
        /// </summary>
        public IComputer CreateSampleComputer()
        {
            IComputer computer = new global::Valmebex.Model.Computer { Name = "SQL2008X86",
                                   OsInfo = new OsInfo { Type = "W2008", Platform = "x86", ServicePack = "SP1" },
                                   Hardware = new HwInfo { Platform="x86", NumberOfCores = "4", MemoryInGB = "8", 
                                        Disks = new List<IDisk> { new Disk { Name ="Disk 0", Type="Fixed", Size="32", Free="0"}}},
                                   Volumes = new List<IVolume> { new Volume { Name="Volume 0", Ltr="D", Label="SQLFULL_ENU", Fs="CDFS",
                                                                               Type = "DVD-ROM", Size="3106 MB", Status="Healthy", Info=""},
                                                                 new Volume { Name="Volume 1", Ltr="C", Label="", Fs="NTFS",
                                                                               Type = "Partition", Size="32 GB", Status="Healthy", Info="System"}},
                                   Roles = new List<IRole> { new Role { Name="SQL Server"}},
                                   DataWorkloads = new List<IDataWorkload> { new DataWorkload { Type=DataWorkLoadType.SystemState, Name="System State", Filename="SystemState.xml"},
                                                                          new DataWorkload { Type=DataWorkLoadType.Volumes, Name="Volumes",Filename="VolumeList1.xml"},
                                                                          new DataWorkload { Type=DataWorkLoadType.SqlServer, Name="SQL Server",Filename="SqlServer2008.xml"}},
                                   Applications = new List<IApplication> { 
                                       new Application {Name="TSM BA Client", ModelFilename="TsmBaClient_5520.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM DP SQL" , ModelFilename="TsmDpSql_5520.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM API", ModelFilename="TsmApi_5220.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM CS HW", ModelFilename="TsmCsHw_5220.xml", Version="5.5.2.0"},
                                       new Application {Name="TSM CS VSS SQL", ModelFilename="TsmCsVssSql_5220.xml", Version="5.5.2.0"}} };
            // As with ComputerManager's sample, each call returns a new object graph that the
            // caller may change freely.
            return computer;
        }

        #endregion

        #region helpers
        /// <summary>
        /// Returns an empty list for any SourceData value other than "xml" (case-insensitive). Any
        /// missing element or attribute throws NullReferenceException on .Value, and a bad boolean
        /// or enum text throws FormatException or ArgumentException, aborting the whole scan rather
        /// than skipping the file.
        /// </summary>
        private static List<IComputer> GetComputers(string filePattern)
        {
            // The list stays empty when no file matches or the source is not "xml"; the callers
            // here test Count before indexing.
            List<IComputer> computers = new List<IComputer>();
            string folderName = Files.PathCombine(Folders.FmSnapinFolder, @"models\computers");
            // Lower-cased so that "XML" or "Xml" in settings also select the file store.
            string sourceData = global::Valmebex.Manager.Computer.Properties.Settings.Default.SourceData.ToLower();
            switch (sourceData)
            {
                case @"xml": // use xml data stores
                    DirectoryInfo di = new DirectoryInfo(folderName);
                    // GetFiles throws DirectoryNotFoundException when models\computers is absent,
                    // so a missing folder is an error, not an empty result. The order of the
                    // returned files is not guaranteed, and that order decides which match
                    // GetComputer returns for a wildcard name.
                    FileInfo[] fis = di.GetFiles(filePattern);
                    foreach (FileInfo fi in fis)
                    {
                        // The whole file is loaded. The root element's name is not checked; only
                        // its Name attribute and the named child elements are read.
                        XElement xml = XElement.Load(fi.FullName);
                        string name = xml.Attribute("Name").Value;
                        // Element returns only the first OsInfo child, so any repeated OsInfo is
                        // ignored. The three attributes are copied as text.
                        OsInfo osInfo = new OsInfo{ Type = xml.Element("OsInfo").Attribute("Type").Value
                                                   ,Platform = xml.Element("OsInfo").Attribute("Platform").Value
                                                   ,ServicePack = xml.Element("OsInfo").Attribute("ServicePack").Value};
                        // The values stay strings with no check, so "8" and "8 GB" both pass
                        // through. Disks are not set yet; they are filled from the query below.
                        HwInfo hwInfo = new HwInfo { MemoryInGB = xml.Element("HwInfo").Attribute("MemoryInGB").Value
                                                    ,NumberOfCores = xml.Element("HwInfo").Attribute("NumberOfCores").Value
                                                    ,Platform = xml.Element("HwInfo").Attribute("Platform").Value};
                        // Descendants finds Disk elements at any depth below HwInfo. Dyn and Gpt
                        // must be "true" or "false" as Convert.ToBoolean accepts them. Disk Size
                        // is not read.
                        var query = from el in xml.Element("HwInfo").Descendants("Disk")
                                    select new Disk
                                    { 
                                        // Status is required here, while SaveToXml writes a null
                                        // Status as "". A saved and reloaded disk therefore has
                                        // Status "" rather than null.
                                        Name = el.Attribute("Name").Value
                                       ,Type = el.Attribute("Type").Value
                                       ,Status = el.Attribute("Status").Value
                                       ,Free = el.Attribute("Free").Value
                                       ,Dyn = Convert.ToBoolean(el.Attribute("Dyn").Value)
                                       ,Gpt = Convert.ToBoolean(el.Attribute("Gpt").Value)
                                    };
                        hwInfo.Disks = new List<IDisk>();
                        // The query is deferred. Its attribute reads and Convert.ToBoolean run
                        // only as this loop enumerates it, so a bad Dyn value throws here, not
                        // where the query is declared.
                        foreach (var item in query)
                        {   
                            hwInfo.Disks.Add(item);
                        }
                        // This reads Volume elements at any depth under the first Volumes element.
                        // All eight attributes are required even when empty, as Info is for the
                        // sample's Volume 0.
                        var queryVolume = from el in xml.Element("Volumes").Descendants("Volume")
                                    select new Volume
                                    { 
                                        Name = el.Attribute("Name").Value
                                       ,Ltr = el.Attribute("Ltr").Value
                                       ,Fs = el.Attribute("Fs").Value
                                       ,Label = el.Attribute("Label").Value
                                       ,Type = el.Attribute("Type").Value
                                       ,Size = el.Attribute("Size").Value
                                       ,Status = el.Attribute("Status").Value
                                       ,Info = el.Attribute("Info").Value
                                    };
                        List<IVolume> volumes = new List<IVolume>();
                        foreach (var item in queryVolume)
                        {
                            volumes.Add(item);
                        }
                        // Only Name is read for each Role. An empty Roles element gives an empty
                        // list, but a missing one throws.
                        var queryRole = from el in xml.Element("Roles").Descendants("Role")
                                          select new Role
                                          {
                                              Name = el.Attribute("Name").Value
                                          };
                        List<IRole> roles = new List<IRole>();
                        foreach (var item in queryRole)
                        {
                            roles.Add(item);
                        }
                        // SaveToXml writes Type as the enum's member name, so files it wrote parse
                        // back. Enum.Parse also accepts a numeric string such as "1", even one
                        // that matches no member.
                        var queryDW = from el in xml.Element("DataElements").Descendants("DataElement")
                                        select new DataWorkload
                                        {
                                            // Case-sensitive parse: the Type text must match a
                                            // DataWorkLoadType member exactly.
                                            Type = (DataWorkLoadType) Enum.Parse(typeof(DataWorkLoadType), el.Attribute("Type").Value,false),
                                            Name = el.Attribute("Name").Value,
                                            Filename = el.Attribute("Filename").Value,
                                            SupportIsDesired = Convert.ToBoolean(el.Attribute("SupportIsDesired").Value)
                                        };
                        List<IDataWorkload> dws = new List<IDataWorkload>();
                        foreach (var item in queryDW)
                        {
                            dws.Add(item);
                        }
                        // The Filename attribute fills ModelFilename and Installed fills
                        // IsInstalled, mirroring the names SaveToXml writes.
                        var queryApp = from el in xml.Element("Applications").Descendants("Application")
                                        select new Application
                                        {
                                            Name = el.Attribute("Name").Value,
                                            Version = el.Attribute("Version").Value,
                                            ModelFilename = el.Attribute("Filename").Value,
                                            IsInstalled = Convert.ToBoolean(el.Attribute("Installed").Value)
                                        };
                        List<IApplication> applications = new List<IApplication>();
                        foreach (var item in queryApp)
                        {
                            applications.Add(item);
                        }
                        // The provider list is rebuilt inside the per-computer loop, so every
                        // provider file is parsed again for each computer file and each computer
                        // owns separate copies.
                        List<IDpCapabilityProvider> capabilityProviders = new List<IDpCapabilityProvider>();
                        string folderNameCapabilityProviders = Files.PathCombine(Folders.FmSnapinFolder, @"models\DpCapabilityProviders");
                        DirectoryInfo dp = new DirectoryInfo(folderNameCapabilityProviders);
                        // Every .xml file here is taken as a provider. If the folder is missing,
                        // GetFiles throws DirectoryNotFoundException, and the whole scan fails
                        // even after the computer file itself parsed.
                        FileInfo[] files = dp.GetFiles("*.xml");
                        foreach (FileInfo file in files)
                        {
                            // A provider file needs Id and DisplayName attributes on its root, a
                            // Files element with seven text child elements, and Services,
                            // PossiblePeers, Capabilities and ActionTypes elements; any missing
                            // one throws.
                            XElement root = XElement.Load(file.FullName);
                            // Only the Name attributes are kept. These two queries stay deferred
                            // until ToList runs in the provider initializer below.
                            var serviceNames = from el in root.Element("Services").Descendants("Service")
                                               select el.Attribute("Name").Value;
                            var peerNames = from el in root.Element("PossiblePeers").Descendants("PossiblePeer")
                                        select el.Attribute("Name").Value;
                            // Prerequisite ids come from lower-case "prerequisites" elements. XML
                            // names are case-sensitive, so "Prerequisites" elements would be
                            // skipped silently and give an empty list. The inner ToList runs once
                            // per capability as the loop below enumerates.
                            var capabilities = from el in root.Element("Capabilities").Descendants("Capability")
                                            select new Capability
                                            {
                                                Type = el.Attribute("Type").Value,
                                                Prerequisites = (from p in el.Descendants("prerequisites")
                                                                 select p.Attribute("Id").Value).ToList<string>()
                                            };
                            List<ICapability> capabilityList = new List<ICapability>();
                            foreach (var item in capabilities)
                            {
                                capabilityList.Add(item);
                            }
                            // Each Action is cast to IAction so that ToList yields a list of
                            // IAction. IconIndex goes through Convert.ToInt32, so "3" becomes 3,
                            // non-numeric text throws FormatException, and a value beyond the
                            // Int32 range throws OverflowException.
                            var actionTypes = from el in root.Element("ActionTypes").Descendants("ActionType")
                                          select new global::Valmebex.Model.ActionType
                                          {
                                              Type = el.Attribute("Type").Value,
                                              Actions = (from a in el.Descendants("Action")
                                                         select (global::Valmebex.Model.IAction)new global::Valmebex.Model.Action
                                                         {
                                                             DisplayName = a.Attribute("DisplayName").Value,
                                                             Description = a.Attribute("Description").Value,
                                                             IconIndex = Convert.ToInt32(a.Attribute("IconIndex").Value),
                                                             Key = a.Attribute("Key").Value
                                                         }).ToList()
                                          };
                            List<global::Valmebex.Model.IActionType> actionTypeList = new List<global::Valmebex.Model.IActionType>();
                            foreach (var item in actionTypes)
                            {
                                actionTypeList.Add(item);
                            }
                            global::Valmebex.Model.DpCapabilityProvider dpCapabilityProvider = new global::Valmebex.Model.DpCapabilityProvider
                            {
                                // The Files entries are element text, not attributes. Value joins
                                // the element's text, so an empty element gives "" while a missing
                                // one throws NullReferenceException.
                                Id = root.Attribute("Id").Value,
                                DisplayName = root.Attribute("DisplayName").Value,
                                ConfigFile = root.Element("Files").Element("ConfigFile").Value,
                                LogFile = root.Element("Files").Element("LogFile").Value,
                                TraceFile = root.Element("Files").Element("TraceFile").Value,
                                ErrorFile = root.Element("Files").Element("ErrorFile").Value,
                                SetupX86 = root.Element("Files").Element("SetupX86").Value,
                                SetupX64 = root.Element("Files").Element("SetupX64").Value,
                                SetupIA64 = root.Element("Files").Element("SetupIA64").Value,
                                Services = serviceNames.ToList<string>(),
                                PossiblePeers = peerNames.ToList<string>(),
                                Capabilities = capabilityList,
                                ActionTypes = actionTypeList
                            };
                            // One provider is added per file, in GetFiles order.
                            capabilityProviders.Add(dpCapabilityProvider);
                        }
                        global::Valmebex.Model.Computer computer = new global::Valmebex.Model.Computer
                        {
                            Name = name
                           ,OsInfo = osInfo
                           ,Hardware = hwInfo
                           ,Volumes = volumes
                           ,Roles = roles
                           ,DataWorkloads = dws
                           ,Applications = applications
                           ,DpCapabilityProviders = capabilityProviders
                        };
                        // One computer is added per matched file. If a later file throws, the
                        // exception leaves before the return, and the computers already built are
                        // lost.
                        computers.Add(computer);
                    }
                    break;
            }
            // Callers receive a new list each time, and nothing is cached between calls.
            return computers;
        }

        #endregion
    }

}
