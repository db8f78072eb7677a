/*
 * Rebuilds the child nodes of a management console scope node, one per data workload of the
 * computer tied to this node. For each workload, RefreshChildNodes refreshes the matching manager
 * and helper, picks a protected or unprotected icon, and adds a DataWorkloadScopeNode. When none
 * of a workload's configuration statuses is complete, getConfigurationIssueList asks
 * mergeConfigurationIssues for a pruned set of failure reasons and turns each one into a warning
 * through getIssueInfo. The resulting list is attached to the child node. PropertiesRefreshed is
 * set to true once a refresh finishes without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.ManagementConsole;

using Valmebex.Common;
using Valmebex.Models;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts.Root;

using Dp.Client;
using static Dp.Client.DpCommon;
using Dp.Common;

using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using FmHelp = Valmebex.Oem.FmHelp;


namespace Valmebex.Ux
{
    /// <summary>Scope node under Smart Recover Node.</summary>
    /// <remarks>
    /// A Custom Child Node class is inherited from <see cref="FmScopeNode"/>. <p/>
    /// </remarks>
    [NodeType("{AD3A6FD8-DEE1-43ba-9BF0-3201BFA14BBF}", Description = "Protect and Recover Data")]
    public class RecoverDataScopeNode : FmScopeNode
    {
        /// <summary>Property refresh completion indicator.</summary>
        /// <remarks>
        /// This indicator is intended for testing.
        /// </remarks>
        public FmObservable<bool> PropertiesRefreshed { get { return _propertiesRefreshed; } }
        /// <summary>
        /// Backing field for PropertiesRefreshed. RefreshChildNodes calls Update(true) on it at the
        /// end of each successful run, and nothing here sets it back to false, so it stays true
        /// after the first completed refresh.
        /// </summary>
        readonly FmObservable<bool> _propertiesRefreshed = new FmObservable<bool>();

        /// <summary>constructor</summary>
        public RecoverDataScopeNode()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // The display name is fixed at construction; the child nodes are not built until
            // RefreshChildNodes is awaited.
            DisplayName = FmString.ProtectAndRecoverData;
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// This method returns corresponding issue and resolution strings.
        /// </summary>
        /// <remarks>
        /// If everything is configured successfully, it just returns null.
        /// </remarks>        
        /// <param name="reason">The ConfigFailureReason object to be processed.</param>
        /// <returns>Corresponding IssueInfo object.</returns>
        IssueInfo getIssueInfo(ConfigFailureReason reason)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Severity and Type are set before the switch, so every reason that has a mapping
            // yields a Configuration warning; only Issue and Resolution differ between cases.
            IssueInfo issueInfo = new IssueInfo();
            issueInfo.Severity = IssueInfo.IssueSeverity.Warning;
            issueInfo.Type = IssueInfo.IssueType.Configuration;

            // Each listed reason maps to an issue text and a resolution text. Any other reason,
            // such as DsmOptForVssIsForLocalServer or DsmOptForVssIsForTsmServer, reaches default
            // and yields null.
            switch (reason)
            {
                case ConfigFailureReason.CadOrAgentIsNotInstalled:
                    issueInfo.Issue = FmString.CadOrAgentIsNotInstalledIssue;
                    issueInfo.Resolution = FmString.CadOrAgentIsNotInstalledResolution;
                    break;

                case ConfigFailureReason.CfgOptNodeNameMismatch:
                    issueInfo.Issue = FmString.CfgOptNodeNameMismatchIssue;
                    issueInfo.Resolution = FmString.CfgOptNodeNameMismatchResolution;
                    break;

                case ConfigFailureReason.DpIsNotInstalled:
                    issueInfo.Issue = FmString.DpIsNotInstalledIssue;
                    issueInfo.Resolution = FmString.DpIsNotInstalledIssueResolution;
                    break;

                case ConfigFailureReason.DsmOptForDpIsMissingNodename:
                    issueInfo.Issue = FmString.DsmOptForDpIsMissingNodenameIssue;
                    issueInfo.Resolution = FmString.DsmOptForDpIsMissingNodenameResolution;
                    break;

                case ConfigFailureReason.DsmOptForVssIsMissingNodename:
                    issueInfo.Issue = FmString.DsmOptForVssIsMissingNodenameIssue;
                    issueInfo.Resolution = FmString.DsmOptForVssIsMissingNodenameResolution;
                    break;

                case ConfigFailureReason.NoCfgFileForDp:
                    issueInfo.Issue = FmString.NoCfgFileForDpIssue;
                    issueInfo.Resolution = FmString.NoCfgFileForDpResolution;
                    break;

                case ConfigFailureReason.NoDsmOptFileForDp:
                    issueInfo.Issue = FmString.NoDsmOptFileForDpIssue;
                    issueInfo.Resolution = FmString.NoDsmOptFileForDpResolution;
                    break;

                case ConfigFailureReason.NoDsmOptFileForVssRequestor:
                    issueInfo.Issue = FmString.NoDsmOptFileForVssRequestorIssue;
                    issueInfo.Resolution = FmString.NoDsmOptFileForVssRequestorResolution;
                    break;

                case ConfigFailureReason.VssRequestorIsNotInstalled:
                    issueInfo.Issue = FmString.VssRequestorIsNotInstalledIssue;
                    // The resolution resource is a format string, and the product name is supplied
                    // as its only format argument.
                    issueInfo.Resolution = string.Format(FmString.VssRequestorIsNotInstalledResolution, "Taltavel Storage Manager");
                    break;

                case ConfigFailureReason.TsmServerTypeMismatchForDpAndVss:
                    // The issue text is a format string here, with "TSM" passed as its only
                    // argument; the resolution is used as is.
                    issueInfo.Issue = string.Format(FmString.TsmServerTypeMismatchForDpAndVssIssue, "TSM");
                    issueInfo.Resolution = FmString.TsmServerTypeMismatchForDpAndVssResolution;
                    break;

                default:
                    // The preset object is dropped and null is returned, which
                    // getConfigurationIssueList treats as "nothing to show".
                    issueInfo = null;
                    break;
            }

            Tm.TraceReturn(Tm.TraceFm);
            return issueInfo;
        }

        /// <summary>
        /// Collects the failure reasons of every unconfigured status into one set, so a reason
        /// reported by several statuses appears once. It may add a derived server-type mismatch
        /// reason, then removes reasons made redundant by a more basic one. statusForLocal and
        /// statusForTsm are dereferenced without checks and must not be null; statusForExchImr may
        /// be null.
        /// </summary>
        HashSet<ConfigFailureReason> mergeConfigurationIssues(
            ConfigurationStatus statusForLocal,
            ConfigurationStatus statusForTsm,
            ConfigurationStatus statusForExchImr = null)
        {
            Tm.TraceEnter(Tm.TraceFm);
            HashSet<ConfigFailureReason> returnSet = new HashSet<ConfigFailureReason>();

            // The mismatch reason is derived only when both the local and TSM statuses are
            // unconfigured.
            if (!statusForLocal.isConfigured && !statusForTsm.isConfigured)
            {
                // XOR is true when a status holds exactly one of the two DsmOptForVss server-type
                // reasons. Example: a local status with only DsmOptForVssIsForLocalServer adds
                // TsmServerTypeMismatchForDpAndVss. A status holding both reasons, or neither,
                // contributes nothing to this test.
                if ((statusForLocal.configFailureReasons.Contains(ConfigFailureReason.DsmOptForVssIsForLocalServer)
                    ^ statusForLocal.configFailureReasons.Contains(ConfigFailureReason.DsmOptForVssIsForTsmServer))
                    ||
                    (statusForTsm.configFailureReasons.Contains(ConfigFailureReason.DsmOptForVssIsForLocalServer)
                    ^ statusForTsm.configFailureReasons.Contains(ConfigFailureReason.DsmOptForVssIsForTsmServer)))
                {
                    returnSet.Add(ConfigFailureReason.TsmServerTypeMismatchForDpAndVss);
                }
            }

            // A configured status contributes no reasons, even if its configFailureReasons list is
            // not empty.
            if (!statusForLocal.isConfigured)
            {
                returnSet.UnionWith(statusForLocal.configFailureReasons);
            }

            if (!statusForTsm.isConfigured)
            {
                returnSet.UnionWith(statusForTsm.configFailureReasons);
            }

            // Only the Exchange path passes this status; the SQL and file system paths leave it
            // null, so this step is skipped for them.
            if (null != statusForExchImr)
            {
                if (!statusForExchImr.isConfigured)
                {
                    returnSet.UnionWith(statusForExchImr.configFailureReasons);
                }
            }            

            // Pruning runs after all unions so that it also sees reasons from every status and the
            // derived mismatch. Example: {NoCfgFileForDp, CfgOptNodeNameMismatch} becomes
            // {NoCfgFileForDp}.
            if (returnSet.Contains(ConfigFailureReason.DsmOptForVssIsMissingNodename) || returnSet.Contains(ConfigFailureReason.NoCfgFileForDp))
            {
                if (returnSet.Contains(ConfigFailureReason.CfgOptNodeNameMismatch))
                {
                    returnSet.Remove(ConfigFailureReason.CfgOptNodeNameMismatch);
                }
            }

            // A missing DP option file supersedes both the DP nodename reason and the derived
            // server-type mismatch. The mismatch added above can therefore be removed again here.
            if(returnSet.Contains(ConfigFailureReason.NoDsmOptFileForDp))
            {
                if (returnSet.Contains(ConfigFailureReason.DsmOptForDpIsMissingNodename))
                {
                    returnSet.Remove(ConfigFailureReason.DsmOptForDpIsMissingNodename);
                }
                if(returnSet.Contains(ConfigFailureReason.TsmServerTypeMismatchForDpAndVss))
                {
                    returnSet.Remove(ConfigFailureReason.TsmServerTypeMismatchForDpAndVss);
                }
            }

            // A missing VSS requestor option file supersedes the node name mismatch, the
            // server-type mismatch and the missing VSS nodename reason. Example:
            // {NoDsmOptFileForVssRequestor, DsmOptForVssIsMissingNodename, CfgOptNodeNameMismatch}
            // leaves only the first reason.
            if (returnSet.Contains(ConfigFailureReason.NoDsmOptFileForVssRequestor))
            {
                if (returnSet.Contains(ConfigFailureReason.CfgOptNodeNameMismatch))
                {
                    returnSet.Remove(ConfigFailureReason.CfgOptNodeNameMismatch);
                }
                if (returnSet.Contains(ConfigFailureReason.TsmServerTypeMismatchForDpAndVss))
                {
                    returnSet.Remove(ConfigFailureReason.TsmServerTypeMismatchForDpAndVss);
                }
                if (returnSet.Contains(ConfigFailureReason.DsmOptForVssIsMissingNodename))
                {
                    returnSet.Remove(ConfigFailureReason.DsmOptForVssIsMissingNodename);
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
            return returnSet;
        }

        /// <summary>
        /// Turns the merged reason set into display issues. The list follows HashSet enumeration
        /// order, which is not guaranteed to match the order in which reasons were added.
        /// </summary>
        List<IssueInfo> getConfigurationIssueList(
            ConfigurationStatus statusForLocal,
            ConfigurationStatus statusForTsm,
            ConfigurationStatus statusForExchImr = null)
        {
            Tm.TraceEnter(Tm.TraceFm);
            List<IssueInfo> issueList = new List<IssueInfo>();
            HashSet<ConfigFailureReason> configFailureReasons = mergeConfigurationIssues(
                statusForLocal, statusForTsm, statusForExchImr);

            foreach (var reason in configFailureReasons)
            {
                // Reasons with no mapping in getIssueInfo are skipped. The list can therefore be
                // empty even when no configuration is complete, for example when only
                // DsmOptForVssIsForTsmServer remains.
                IssueInfo tmp = getIssueInfo(reason);
                if (null != tmp)
                {
                    issueList.Add(tmp);
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
            return issueList;
        }

        /// <summary>Refreshes the properties of this scope node.</summary>
        /// <remarks>
        /// The act of this method can be considered as 'Logging into' MMC or 'Loading' MMC.<br/>
        /// Existing child nodes are cleared and then rebuilt (for simplicity).
        /// </remarks>
        public async Task RefreshChildNodes()
        {   // This method initializes Protect and Recover Data node.
            Tm.TraceEnter(Tm.TraceFm);

            // The computer is looked up by this node's instance id. If none is found, the node
            // ends up with no children, but the refresh flag is still set.
            var computer = ScopeNodeManager.GetScopeNodeIComputer(NodeInstanceId);
            // Children are cleared before the first await. Each node is then added as soon as its
            // workload finishes refreshing, so during a refresh only part of the list is present.
            this.Children.Clear();
            if (null != computer)
            {
                foreach (DataWorkload workload in computer.DataWorkloads)
                {
                    // Per-workload defaults. displayName stays null when the product is not
                    // installed, and that suppresses the child node below.
                    int imageIndex = 0;
                    int selectedImageIndex = 0;
                    string displayName = null;
                    string helpTopic = String.Empty;

                    bool isConfigured = false;
                    ConfigurationStatus statusForLocal = null;
                    ConfigurationStatus statusForTsm = null;
                    ConfigurationStatus statusForExchImr = null;
                    switch (workload.Type)
                    {
                        // The manager is refreshed first only to learn IsInstalled; the helper
                        // with the configuration statuses is created and refreshed only when the
                        // product is installed.
                        case DataWorkLoadType.SqlServer:
                            DpSqlServerManager sqlMan = new DpSqlServerManager(computer);
                            await sqlMan.RefreshAsync();
                            if (sqlMan.IsInstalled)
                            {
                                DpSqlServerManagerHelper sqlHelper = new DpSqlServerManagerHelper(computer);
                                await sqlHelper.RefreshAsync();

                                statusForLocal = sqlHelper.IsFcmConfiguredForLocal;
                                statusForTsm = sqlHelper.IsFcmConfiguredForTsm;

                                // The workload counts as protected if either the local or the TSM
                                // configuration is complete. In that case no issue list is built,
                                // even if the other status has failures.
                                isConfigured = sqlHelper.IsFcmConfiguredForLocal.isConfigured
                                    || sqlHelper.IsFcmConfiguredForTsm.isConfigured;

                                if (isConfigured)
                                {
                                    imageIndex = (int)DpCommon.SmallImageIndex.ProtectedSQLServers;
                                    selectedImageIndex = (int)DpCommon.SmallImageIndex.ProtectedSQLServers;
                                }
                                else
                                {
                                    imageIndex = (int)DpCommon.SmallImageIndex.UnprotectedSQLServers;
                                    selectedImageIndex = (int)DpCommon.SmallImageIndex.UnprotectedSQLServers;
                                }

                                displayName = FmString.SQLServer;
                                // workload.Name must not be null here. A non-empty name is
                                // appended, so a workload named INST1 shows as the SQL Server text
                                // followed by " - INST1".
                                if (workload.Name.Length > 0)
                                    displayName += String.Format(" - {0}", workload.Name);
                                // The help topic is the help file name and the page joined by
                                // "::/". The same form is used in every branch.
                                helpTopic = FmHelp.GetHelpFilename()
                                    + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.sqlParent);
                            }
                            break;
                        // Exchange has a third status, Exchange MR, and any one of the three being
                        // configured marks the workload as protected.
                        case DataWorkLoadType.ExchangeServer:
                            DpExchangeManager exchMan = new DpExchangeManager(computer);
                            await exchMan.RefreshAsync();
                            if (exchMan.IsInstalled)
                            {
                                DpExchangeManagerHelper exchHelper = new DpExchangeManagerHelper(computer);
                                await exchHelper.RefreshAsync();

                                statusForLocal = exchHelper.IsFcmConfiguredForLocal;
                                statusForTsm = exchHelper.IsFcmConfiguredForTsm;
                                statusForExchImr = exchHelper.IsFcmConfiguredForExchangeMR;

                                isConfigured = exchHelper.IsFcmConfiguredForLocal.isConfigured
                                    || exchHelper.IsFcmConfiguredForTsm.isConfigured
                                    || exchHelper.IsFcmConfiguredForExchangeMR.isConfigured;

                                if (isConfigured)
                                {
                                    imageIndex = (int)DpCommon.SmallImageIndex.ProtectedMSExchange;
                                    selectedImageIndex = (int)DpCommon.SmallImageIndex.ProtectedMSExchange;
                                }
                                else
                                {
                                    imageIndex = (int)DpCommon.SmallImageIndex.UnprotectedMSExchange;
                                    selectedImageIndex = (int)DpCommon.SmallImageIndex.UnprotectedMSExchange;
                                }

                                displayName = FmString.ExchangeServer;                                
                                if (workload.Name.Length > 0)
                                    displayName += String.Format(" - {0}", workload.Name);
                                helpTopic = FmHelp.GetHelpFilename()
                                    + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.exchangeParent);
                            }
                            break;
                        // Both the VSS requestor manager and the OEM layer are always refreshed.
                        // The node appears only when the license is installed and the requestor is
                        // installed; otherwise displayName stays null.
                        case DataWorkLoadType.FileSystem:
                            VssRequestorManager vssMan = new VssRequestorManager(computer);
                            await vssMan.RefreshAsync();

                            var oemLayer = new OemLayer(computer);
                            await oemLayer.RefreshAsync();

                            // Vss Writer has a dependency on VSSrequestor and the license
                            if (oemLayer.FcmLicenseInstalled && vssMan.IsInstalled)
                            {
                                DpFsManagerHelper fsHelper = new DpFsManagerHelper(computer);
                                await fsHelper.RefreshAsync();

                                statusForLocal = fsHelper.IsFcmConfiguredForLocal;
                                statusForTsm = fsHelper.IsFcmConfiguredForTsm;

                                // As with SQL, only the local and TSM statuses are checked;
                                // statusForExchImr stays null for file systems.
                                isConfigured = fsHelper.IsFcmConfiguredForLocal.isConfigured
                                   || fsHelper.IsFcmConfiguredForTsm.isConfigured;

                                if (isConfigured)
                                {
                                    imageIndex = (int)DpCommon.SmallImageIndex.ProtectedVolumes;
                                    selectedImageIndex = (int)DpCommon.SmallImageIndex.ProtectedVolumes;
                                }
                                else
                                {
                                    imageIndex = (int)DpCommon.SmallImageIndex.UnprotectedVolumes;
                                    selectedImageIndex = (int)DpCommon.SmallImageIndex.UnprotectedVolumes;
                                }

                                displayName = FmString.FileSystem;                                
                                if (workload.Name.Length > 0)
                                    displayName += String.Format(" - {0}", workload.Name);
                                helpTopic = FmHelp.GetHelpFilename()
                                    + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.fsParent);
                            }
                            break;
                        // Hyper-V and any unlisted type throw, which ends the whole refresh. Nodes
                        // already added stay in Children, later workloads are not processed, and
                        // PropertiesRefreshed is not updated.
                        case DataWorkLoadType.Hyperv:
                        default:
                            {
                                string exceptionString = String.Format(FmString.Exception, "workload.Type");
                                Tm.TraceError(Tm.TraceFm, 0, "Recover - RefreshChildNodes() - Throwing exception, invalid dataworkload");
                                throw new ArgumentException(exceptionString);
                            }
                    }

                    // A node is added only for a workload whose branch set displayName, meaning
                    // its product or its license and requestor were found installed.
                    if (!String.IsNullOrEmpty(displayName))
                    {
                        // Tag keeps the workload object, so the child node can reach the workload
                        // it was built from.
                        var node = new DataWorkloadScopeNode()
                        {
                            DisplayName = displayName,
                            Tag = workload,
                            ImageIndex = imageIndex,
                            SelectedImageIndex = selectedImageIndex,
                            HelpTopic = helpTopic,
                            ConfigIssueList = isConfigured ? null : getConfigurationIssueList(statusForLocal, statusForTsm, statusForExchImr)
                        };

                        this.Children.Add(node);
                    }
                }
            }

            // This is reached after the foreach completes, or directly when no computer was found.
            _propertiesRefreshed.Update(true);  // For Test

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
