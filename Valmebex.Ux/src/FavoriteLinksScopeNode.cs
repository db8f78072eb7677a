/*
 * Shows the saved favorite links as child web page nodes under this scope node in a management
 * console snap-in. The first expand creates an observer, subscribes it to the computer node's
 * PropertiesRefreshed stream when that node is found, and builds the child list; later expands
 * only run the base handler. RefreshDisplay rebuilds every child from a fresh read of the links.
 * It runs again on each refresh notification and after the Properties dialog closes. The finalizer
 * drops the subscription.
 */
using Dp.Client;

namespace Valmebex.Ux 
{
    using System;
    using System.ComponentModel;

    using Microsoft.ManagementConsole;

    using Valmebex.Model;
    using Valmebex.Common;
    using Valmebex.Ux.Parts.Forms;
    using Valmebex.Ux.BaseClasses;
    using Valmebex.Ux.Parts.Root;

    using Valmebex.Resources.Messages;

    using Valmebex.Diagnostics.Tracing;
    using FmHelp = Valmebex.Oem.FmHelp;

    [NodeType("{7949B2C1-74A7-4BD9-BD13-F776637C3CD4}", Description = "FavoriteLinks")]
    public class FavoriteLinksScopeNode : FmScopeNode
    {
        // Subscription for refresh observer
        private FmObserver<bool> _refreshObserver;

        /// <summary>
        /// Default constructor
        /// </summary>
        public FavoriteLinksScopeNode()
            : base(true)
        {
            Tm.TraceEnter(Tm.TraceFm);

            // The tag "Properties" is the value OnSyncAction switches on, so both strings must
            // stay identical or the menu item does nothing.
            ActionsPaneItems.Add(new SyncAction(FmString.PropertiesShortcut, FmString.ViewAndUpdateProperties, 0, "Properties"));

            Tm.TraceReturn(Tm.TraceFm);
        }

        // Destructor
        ~FavoriteLinksScopeNode()
        {
            // The observer exists only if the node was expanded at least once, hence the null
            // check.
            if (_refreshObserver != null)
            {
                _refreshObserver.Unsubscribe();
            }
        }

        /// <summary>
        /// Overridden to subscribe to property refreshes and populate the node list.
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            base.OnExpand(status);

            try
            {
                // Create a subscription to the refresh observer
                if (_refreshObserver == null)
                {
                    // The observer is assigned before the lookup and subscription, so this block
                    // runs at most once per node even if a later step throws.
                    _refreshObserver = new FmObserver<bool>();

                    var snapin = SnapIn;

                    // When no computer node is found, no subscription is made and the list is
                    // built just this once here and after the dialog.
                    var myComputer = ScopeNodeManager.GetComputerScopeNode(ScopeNodeManager.RootNode.NodeInstanceId);
                    if (myComputer != null)
                    {
                        // The bool overload ignores its argument, so every notification triggers a
                        // full rebuild.
                        _refreshObserver.OnNextHandler = RefreshDisplay;
                        _refreshObserver.Subscribe(myComputer.PropertiesRefreshed);
                    }

                    RefreshDisplay();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

         /// <summary>
         /// Adapter that matches the observer's bool handler signature; the value is not used.
         /// </summary>
         private void RefreshDisplay(bool refresh)
        {
            Tm.TraceEnter(Tm.TraceFm);

            RefreshDisplay();

            Tm.TraceReturn(Tm.TraceFm);
        }

        // Get the favorite links and display them on the scope pane
        public void RefreshDisplay()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // A new FavoriteLinks is created on each call, so the list always reflects what is
                // stored now rather than a cached copy.
                var favoriteLinks = new FavoriteLinks();

                BindingList<FavoriteLink> flist = favoriteLinks.GetFavoriteLinks();

                Tm.TraceInformation(Tm.TraceFm, string.Format("{0} favorite links were found", flist.Count));

                WebPageScopeNode newNode = null;

                // Clearing before adding makes a refresh replace the children rather than append.
                // If reading the links throws, this line is never reached and the old children
                // stay; a throw inside the loop leaves a partial list.
                Children.Clear();
                foreach (FavoriteLink f in flist)
                {
                    Tm.TraceInformation(Tm.TraceFm, string.Format("Processing favorite link - {0} -- {1}", f.Name, f.Uri));

                    // Each link uses image 34 for both normal and selected state. The help topic
                    // is the help file name, then "::/", then the favorites page.
                    newNode = new WebPageScopeNode(f.Name, f.Uri)
                    {
                        DisplayName = f.Name, 
                        ImageIndex = 34,
                        SelectedImageIndex = 34,
                        HelpTopic = FmHelp.GetHelpFilename() + @"::/" + FmHelp.GetHelpFilePage(FmHelp.HelpPage.favories)
                    };

                    Children.Add(newNode);
                }

                Tm.TraceInformation(Tm.TraceFm, string.Format("{0} favorite link scope nodes are available", Children.Count));
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
       }

        /// <summary>
        /// Event handler that receives notification when the user selects an entry in the action.
        /// </summary>
        /// <param name="action">The action selected by the user.</param>
        /// <param name="status">An object used to report status.</param>
        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            Tm.TraceEnter(Tm.TraceFm);

            Tm.TrackUx((string)action.Tag);
            base.OnSyncAction(action, status);

            // Now figure out which sub-menu item we selected
            switch ((string)(action.Tag))
            {
                case "Properties":
                {
                    // Opens the shared properties form directly on its favorite links page,
                    // passing this node as MyComputerScopeNode.
                    var prop = new FormFcmProperties { InitialPage = "FAVORITELINKS", MyComputerScopeNode = this }; 

                    // The two branches differ only in the trace text; the display is rebuilt
                    // whatever button closed the dialog.
                    if (SnapIn.Console.ShowDialog(prop) != System.Windows.Forms.DialogResult.OK)
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Favorite links property sheet exited via Close. Refreshing...");
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, "Favorite links property sheet exited via OK. Refreshing...");
                    }

                    RefreshDisplay();
                }

                    break;
                default:
                    break;
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
