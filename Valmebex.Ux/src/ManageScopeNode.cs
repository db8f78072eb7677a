/*
 * Builds the Manage node's children in the console tree: configuration, diagnostics and
 * scheduling, plus reporting when the target is not a Windows client, and learning and
 * favorite-links nodes when this is the local computer node. The client flag is fixed by the
 * constructor and read on each refresh, while IsLocalComputerNode is read from this node and
 * copied onto every child so they follow the same local-versus-remote rules. All children are
 * created first and then added in one AddRange call, so the order of each array sets the display
 * order. Expanding does nothing beyond the base class.
 */
using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Parts;
using Dp.Client;
using FmHelp = Valmebex.Oem.FmHelp;

namespace Valmebex.Ux
{
    [NodeType("{541DD9C2-2E0C-44e4-BEE7-72D24105CF3E}",Description = "Manage")]
    public class ManageScopeNode : FmScopeNode
    {
        /// <summary>
        /// True when the target computer runs a Windows client OS; set once in the constructor and
        /// used to decide whether a reporting node is offered.
        /// </summary>
        private bool _onWindowsClient;

        /// <summary>
        /// The caller supplies the client flag because this node does not look it up itself; a
        /// wrong value shows or hides reporting to match.
        /// </summary>
        public ManageScopeNode(bool onWindowsClient)
        {
            _onWindowsClient = onWindowsClient;
            // Set the display name
            DisplayName = FmString.Manage;
        }

        /// <summary>
        /// Raised when this node is expanded
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            // Make the base call, this will allow the base to perform it's actions first
            base.OnExpand(status);
        }

        /// <summary>
        /// Raised when some-one wants the child nodes of this node updated
        /// </summary>
        public override void RefreshChildNodes()
        {
            // Paired with TraceReturn at the end, which sits after the catch block, so the exit
            // trace is written whether or not building the children fails.
            Tm.TraceEnter(Tm.TraceFm);

            // If creating any child throws, the exception is traced and not rethrown, and the
            // AddRange calls below are never reached.
            try
            {
                // Uses the flag captured at construction; the target's OS is not queried again on
                // refresh.
                bool onWindowsClient = _onWindowsClient;

                // The configuration node also gets the client flag so it can tailor its own
                // children; each help topic is the help file name, "::/", then a page, the HTML
                // Help form for a page inside a compiled help file.
                ConfigurationMainScopeNode configurationMainScopeNode = new ConfigurationMainScopeNode(onWindowsClient)
                                                                        {
                                                                            DisplayName = FmString.Configuration,
                                                                            ImageIndex = 30,
                                                                            SelectedImageIndex = 30,
                                                                            HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.configurationParent),
                                                                            IsLocalComputerNode = IsLocalComputerNode
                                                                        };


                // Copying IsLocalComputerNode matters here: the diagnostics node adds its
                // online-support child only when this flag is true.
                DiagnosticsScopeNode diagnosticsScopeNode = new DiagnosticsScopeNode()
                                                            {
                                                                DisplayName = FmString.Diagnostics,
                                                                ImageIndex = 29,
                                                                SelectedImageIndex = 29,
                                                                HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.diagnosticParent),
                                                                IsLocalComputerNode = IsLocalComputerNode
                                                            };

                // Reporting is not available for Windows Client
                ReportingScopeNode reportingScopeNode = null;
                // Reporting stays null on client systems, and neither client branch below puts it
                // in an array, so a null child is never added.
                if (!onWindowsClient)
                {
                    reportingScopeNode = new ReportingScopeNode()
                                         {
                                             DisplayName = FmString.Reporting,
                                             ImageIndex = 26,
                                             SelectedImageIndex = 26,
                                             HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.reporting),
                                             IsLocalComputerNode = IsLocalComputerNode
                                         };
                }

                // Among these children, only scheduling enables the Properties standard verb.
                SchedulingScopeNode schedulingScopeNode = new SchedulingScopeNode()
                                                          {
                                                              DisplayName = FmString.Scheduling,
                                                              ImageIndex = 1,
                                                              SelectedImageIndex = 1,
                                                              EnabledStandardVerbs = StandardVerbs.Properties,
                                                              HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.scheduling),
                                                              IsLocalComputerNode = IsLocalComputerNode
                                                          };

                // Remote example: a server target gives four children, Configuration, Diagnostics,
                // Reporting, Scheduling; a client target gives three, the same without Reporting.
                if (!IsLocalComputerNode)
                {
                    if (!onWindowsClient)
                    {
                        Children.AddRange(new FmScopeNode[]
                                      {
                                          configurationMainScopeNode, diagnosticsScopeNode, reportingScopeNode, schedulingScopeNode
                                      });
                    }
                    else
                    {
                        // Don't show reporting for client - not supported on client
                        Children.AddRange(new FmScopeNode[]
                                      {
                                          configurationMainScopeNode, diagnosticsScopeNode, schedulingScopeNode
                                      });
                    }
                }
                else
                {
                    // Learning and favorite-links nodes are built only for the local computer
                    // node.
                    LearningScopeNode learningScopeNode = new LearningScopeNode()
                                                          {
                                                              DisplayName = FmString.Learning,
                                                              ImageIndex = 0,
                                                              SelectedImageIndex = 0,
                                                              HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.learning),
                                                              IsLocalComputerNode = IsLocalComputerNode
                                                          };
                    FavoriteLinksScopeNode favoriteLinksScopeNode = new FavoriteLinksScopeNode()
                                                                    {
                                                                        DisplayName = FmString.FavoriteLinks,
                                                                        ImageIndex = 32,
                                                                        SelectedImageIndex = 32,
                                                                        HelpTopic = FmHelp.GetHelpFilename() + "::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.favories),
                                                                        IsLocalComputerNode = IsLocalComputerNode
                                                                    };
                    // Local example: a server gives six children, with Learning right after
                    // Diagnostics and Favorite Links last; a client gives five, the same order
                    // minus Reporting.
                    if (!onWindowsClient)
                    {
                        Children.AddRange(new FmScopeNode[]
                                      {
                                          configurationMainScopeNode, diagnosticsScopeNode, learningScopeNode, reportingScopeNode, schedulingScopeNode, favoriteLinksScopeNode
                                      });
                    }
                    else
                    {
                        Children.AddRange(new FmScopeNode[]
                                      {
                                          configurationMainScopeNode, diagnosticsScopeNode, learningScopeNode, schedulingScopeNode, favoriteLinksScopeNode
                                      });
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is recorded only in the trace output; callers of RefreshChildNodes
                // see a normal return.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
