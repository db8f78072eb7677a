using System;

using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.ServiceProcess;
using System.Text;

using Microsoft.Win32;

using System.Linq.Expressions;
using fm.PowerShellSupport;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections;
using System.Management;
using System.Management.Automation;
using Valmebex.Diagnostics.Tracing;

#if !NO_PRAGMA
#pragma warning disable 1591
//StaticAnalysis suppression
#pragma warning disable 1591, IDE1006, CA2227, CA1034, IDE1006, CA1502, CA2227, CA1034, IDE1006, CA1716, CA1721, CS3001, CS3002, CS3003
#endif

namespace Dp
{
    namespace Client 
    {
        public class DpExchangeManagerHelperBase {
            public DpCommon.ConfigurationStatus IsFcmConfiguredForLocal { get; set; }
            public DpCommon.ConfigurationStatus IsFcmConfiguredForTsm { get; set; }
            public DpCommon.ConfigurationStatus IsFcmConfiguredForExchangeMR { get; set; }

            /// <summary>
            /// Default constructor
            /// </summary>
            public DpExchangeManagerHelperBase()
            {
            }

            public void Refresh()
            {
                Tm.TraceEnter(Tm.TraceFm);
                try
                {
                    IsFcmConfiguredForLocal = GetIsFcmConfiguredForLocal();
                    IsFcmConfiguredForTsm = GetIsFcmConfiguredForTsm();
                    IsFcmConfiguredForExchangeMR = GetIsFcmConfiguredForExchangeMR();
                } catch (Exception exc)
                {
                    Tm.TraceException(Tm.TraceFm, exc);
                }
                Tm.TraceReturn(Tm.TraceFm);
            }

            public string IsFcmConfiguredForTsm_serialized { get; set; }
            public string IsFcmConfiguredForLocal_serialized { get; set; }
            public string IsFcmConfiguredForExchangeMR_serialized { get; set; }

            public void SerializeConfigurationStatus()
            {
                Tm.TraceEnter(Tm.TraceFm);
                IsFcmConfiguredForTsm_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForTsm);
                IsFcmConfiguredForLocal_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForLocal);
                IsFcmConfiguredForExchangeMR_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForExchangeMR);
                Tm.TraceReturn(Tm.TraceFm);
            }
            public void DeserializeConfigurationStatus()
            {
                Tm.TraceEnter(Tm.TraceFm);
                if (!string.IsNullOrEmpty(IsFcmConfiguredForTsm_serialized))
                {
                    IsFcmConfiguredForTsm = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForTsm_serialized);
                }
                if (!string.IsNullOrEmpty(IsFcmConfiguredForLocal_serialized))
                {
                    IsFcmConfiguredForLocal = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForLocal_serialized);
                }
                if (!string.IsNullOrEmpty(IsFcmConfiguredForExchangeMR_serialized))
                {
                    IsFcmConfiguredForExchangeMR = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForExchangeMR_serialized);
                }
                Tm.TraceReturn(Tm.TraceFm);
            }

            private DpCommon.ConfigurationStatus GetIsFcmConfiguredForLocal()
            {
                DpCommon commSoft = new DpCommon();
                return (commSoft.IsFcmConfiguredForLocal(DpCommon.WorkloadType.Exchange));
            }

            private DpCommon.ConfigurationStatus GetIsFcmConfiguredForTsm()
            {
                DpCommon commSoft = new DpCommon();
                return (commSoft.IsFcmConfiguredForTsm(DpCommon.WorkloadType.Exchange));
            }

            private DpCommon.ConfigurationStatus GetIsFcmConfiguredForExchangeMR()
            {
                DpCommon commSoft = new DpCommon();
                return (commSoft.IsFcmConfiguredForExchangeMR(DpCommon.WorkloadType.Exchange));
            }
        }

        public class DpExchangeManagerHelper : DpExchangeManagerHelperBase
        {

            public List<ErrorRecord> Errors { get; set; }
            public Valmebex.Model.IComputer Computer { get; set; }

            PoSh _ps = new PoSh();

            public DpExchangeManagerHelper()
            {
                Refresh();
            }

            public DpExchangeManagerHelper(Valmebex.Model.IComputer Computer)
            {
                this.Computer = Computer;
            }

            public async Task RefreshAsync()
            {
                Tm.TraceEnter(Tm.TraceFm);
                try
                {
                    if((Computer == null) || Computer.IsLocalComputer)
                    {
                        Refresh();
                    }
                    else
                    {
                        DpExchangeManagerHelper obj = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                        if(obj != null)
                        {
                            IsFcmConfiguredForLocal = obj.IsFcmConfiguredForLocal;
                            IsFcmConfiguredForTsm = obj.IsFcmConfiguredForTsm;
                            IsFcmConfiguredForExchangeMR = obj.IsFcmConfiguredForExchangeMR;
                        }
                    }
                } catch (Exception exc)
                {
                    Tm.TraceException(Tm.TraceFm, exc);
                }
            }

            async Task<DpExchangeManagerHelper> RefreshAsyncHelper(PSCredential credential, string computerName)
            {
                DpExchangeManagerHelper dpem = null;

                try
                {
                    List<string> ComputerNames = new List<string>();
                    ComputerNames.Add(computerName);

                    string scriptText = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDpExchangeManagerHelper");

                    var res = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptText, ComputerNames, credential, null);
                    Errors = res.Item2;
                    List<DpExchangeManagerHelper> dpems = _ps.GetBaseObjectList<DpExchangeManagerHelper>(res.Item1);
                    
                    if(dpems.Count > 0)
                    {
                        dpem = dpems[0];
                    }
                    
                    if(dpem != null)
                    {
                        dpem.DeserializeConfigurationStatus();
                    }

                } catch (Exception exc)
                {
                    Tm.TraceException(Tm.TraceFm, exc);
                }
                return (dpem);
            }
            
        }

    //********************************************************************

        public class DpFileItem : IEquatable<DpFileItem>
        {
            public string Component { get; set; }
            public string Group { get; set; }
            public string Type { get; set; }
            public string Name { get; set; }
            public string Path { get; set; }
            public string Description { get; set; }

            public bool Equals(DpFileItem other)
            {
                bool equals = Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) && Path.Equals(other.Path, StringComparison.OrdinalIgnoreCase);
                return (equals);
            }

            public override bool Equals(Object obj)
            {
                bool equals = false;

                if (obj != null)
                {
                    DpFileItem other = obj as DpFileItem;
                    if (other != null)
                    {
                        equals = Equals(other);
                    }
                }
                return (equals);
            }

            public override int GetHashCode()
            {
                return (Name.ToLower().GetHashCode() ^ Path.ToLower().GetHashCode());
            }
            
        }
        
        public class DpFileSystemActivity : IDpActivity, IComparable<IDpActivity>
        {
            public DateTime TimeStamp { get; set; }

            public DpClientType DpType { get; set; }
            public string DpTypeName { get { return (DpType).ToString(); } }
            public DpOpType DpOperationType { get; set; }
            public string DpOperationTypeName { get { return (DpOperationType).ToString(); } }
            public string Activity { get; set; }
            public DpActivityType ActivityType { get; set; }
            public string Status { get; set; }
            public string Components { get; set; }
            public List<string> Databases { get; set; }

            public UInt64 Bytes { get; set; }
            public double CompressionRatio { get; set; }
            public double DedupRatio { get; set; }
            public string TextBlock { get; set; }
            public DpStatusType StatusType { get; set; }
            public string ComputerName { get; set; }

            public DpFileSystemActivity() : base()
            {
                DpType = DpClientType.FileSystem;
            }

            public int CompareTo(IDpActivity obj)
            {
                //descending sort
                int compareTime = this.TimeStamp.CompareTo(obj.TimeStamp);
                if (compareTime < 0) { compareTime = 1; } else if (compareTime > 0) { compareTime = -1; }
                return (compareTime);
            }
        }
        
        public class DpFileSystemActivityList : List<DpFileSystemActivity>
        {
            public DpFileSystemActivityList(string filename, DateTime startTime, DateTime endTime)
            {
                FileStream file = null;
                try
                {
                    file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    StreamReader reader = new StreamReader(file, Encoding.Default);
                    XDocument xdoc = XDocument.Load(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));

                    IEnumerable<XElement> xactivities = xdoc.Root.Elements();

                    string componentsString = "";

                    if (xdoc.Declaration.Version.Equals("1.0"))
                    {
                        //Build an activity item for each xml element, filtering on dates as necessary.
                        foreach (XElement xactivity in xactivities)
                        {
                            XElement xcomponents = xactivity.Element("components");
                            componentsString = "";
                            foreach (XElement comp in xcomponents.Elements())
                            {
                                if (componentsString.Length == 0)
                                {
                                    componentsString = comp.Value;
                                } else
                                {
                                    componentsString += ", " + comp.Value;
                                }
                            }

                            string timestamp = (xactivity.Attribute("timestamp") != null) ? xactivity.Attribute("timestamp").Value : "-";
                            string actionType = (xactivity.Attribute("actionType") != null) ? xactivity.Attribute("actionType").Value : "-";
                            string bytes = (xactivity.Attribute("bytes") != null) ? xactivity.Attribute("bytes").Value : "0";
                            string status = (xactivity.Attribute("status") != null) ? xactivity.Attribute("status").Value.Trim(new char[] { '\n' }) : "";
                            string dedup = (xactivity.Attribute("deduplication") != null) ? xactivity.Attribute("deduplication").Value : "0";
                            string compressionRatio = (xactivity.Attribute("compression") != null) ? xactivity.Attribute("compression").Value : "0";
                            
                            DpActivityType actionTyp = DpActivityCommon.getType(actionType);
                            switch (actionTyp)
                            {
                                case DpActivityType.BackupVss: actionType = Valmebex.Resources.Messages.FmString.VSSBackup;  break;
                                case DpActivityType.RestoreVss: actionType = Valmebex.Resources.Messages.FmString.VSSRestore; break;
                                default: actionType = Valmebex.Resources.Messages.FmString.None; break;
                            }

                            DpStatusType statusType = DpActivityCommon.getStatus(status);
                            switch (statusType)
                            {
                                case DpStatusType.Errors: status = Valmebex.Resources.Messages.FmString.Errors; break;
                                case DpStatusType.Success: status = Valmebex.Resources.Messages.FmString.Successful; break;
                                case DpStatusType.Warnings: status = Valmebex.Resources.Messages.FmString.Warnings; break;
                                default: status = Valmebex.Resources.Messages.FmString.Failed; break;
                            }

                            //Build the popup block for mmc gui.
                            string textBlock = "\n  " + Valmebex.Resources.Messages.FmString.Type + ": " + DpClientType.FileSystem + "\n";
                            textBlock += "  " + Valmebex.Resources.Messages.FmString.Action + ": " + actionType + "\n";
                            textBlock += "  " + Valmebex.Resources.Messages.FmString.Components + ": " + componentsString + "\n";
                            textBlock += "  " + Valmebex.Resources.Messages.FmString.Status + ": " + status + "\n\n";



                            XElement xTextBlock = xactivity.Element("text");
                            textBlock += (xTextBlock != null) ? xTextBlock.Value.ToString() : "";


                            try
                            {
                                DpFileSystemActivity activity = new DpFileSystemActivity
                                {
                                    TimeStamp = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(long.Parse(timestamp, System.Globalization.CultureInfo.InvariantCulture.NumberFormat)).ToLocalTime(),
                                    DpType = DpClientType.FileSystem,
                                    Activity = actionType,
                                    ActivityType = actionTyp,
                                    Status = status,
                                    StatusType = statusType,
                                    DpOperationType = DpOpType.VSS,
                                    DedupRatio = double.Parse(dedup, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                    CompressionRatio = double.Parse(compressionRatio, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                    Components = componentsString,
                                    Bytes = UInt64.Parse(bytes, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                    TextBlock = textBlock
                                };

                                if (activity.TimeStamp.CompareTo(startTime) >= 0)
                                {
                                    if (activity.TimeStamp.CompareTo(endTime) <= 0)
                                    {
                                        this.Add(activity);
                                    }
                                }
                            } catch (Exception exc)
                            {
                                Tm.TraceException(Tm.TraceFm, exc);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Tm.TraceException(Tm.TraceFm, exc);
                }
                finally
                {
                    if (file != null) { file.Close(); file.Dispose(); }
                }
            }
        }
        
        public class DpFsManagerHelperBase
        {
            public DpCommon.ConfigurationStatus IsFcmConfiguredForLocal { get; set; }
            public DpCommon.ConfigurationStatus IsFcmConfiguredForTsm { get; set; }

            /// <summary>
            /// Default constructor
            /// </summary>
            public DpFsManagerHelperBase()
            {
            }

            public void Refresh()
            {
                Tm.TraceEnter(Tm.TraceFm);
                try
                {
                    IsFcmConfiguredForLocal = GetIsFcmConfiguredForLocal();
                    IsFcmConfiguredForTsm = GetIsFcmConfiguredForTsm();
                } catch (Exception exc)
                {
                    Tm.TraceException(Tm.TraceFm, exc);
                }
                Tm.TraceReturn(Tm.TraceFm);
            }

            public string IsFcmConfiguredForTsm_serialized { get; set; }
            public string IsFcmConfiguredForLocal_serialized { get; set; }

            public void SerializeConfigurationStatus()
            {
                Tm.TraceEnter(Tm.TraceFm);
                IsFcmConfiguredForTsm_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForTsm);
                IsFcmConfiguredForLocal_serialized = DpCommon.SerializeConfigStatus(IsFcmConfiguredForLocal);
                Tm.TraceReturn(Tm.TraceFm);
            }
            public void DeserializeConfigurationStatus()
            {
                Tm.TraceEnter(Tm.TraceFm);
                if (!string.IsNullOrEmpty(IsFcmConfiguredForTsm_serialized))
                {
                    IsFcmConfiguredForTsm = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForTsm_serialized);
                }
                if (!string.IsNullOrEmpty(IsFcmConfiguredForLocal_serialized))
                {
                    IsFcmConfiguredForLocal = DpCommon.DeserializeConfigStatus(IsFcmConfiguredForLocal_serialized);
                }
                Tm.TraceReturn(Tm.TraceFm);
            }

            private DpCommon.ConfigurationStatus GetIsFcmConfiguredForLocal()
            {
                DpCommon commSoft = new DpCommon();
                return (commSoft.IsFcmConfiguredForLocal(DpCommon.WorkloadType.FileSystem));
            }

            private DpCommon.ConfigurationStatus GetIsFcmConfiguredForTsm()
            {
                DpCommon commSoft = new DpCommon();
                return (commSoft.IsFcmConfiguredForTsm(DpCommon.WorkloadType.FileSystem));
            }

        }
    }
}
