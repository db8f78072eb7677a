/*
 * Represents an RSS feed node that has one form view and a Refresh action. The node puts a pair in
 * Tag: an observable that it pushes true into on each Refresh click, and a callback that accepts
 * another observable. Once that callback runs, every bool that observable reports sets the Refresh
 * action's enabled state. This lets whatever reads Tag both request refreshes and control when
 * Refresh can be clicked.
 */
using System;
using System.ComponentModel;
using Microsoft.ManagementConsole;
using Valmebex.Ux.BaseClasses;
using Valmebex.Model;
using System.Windows.Forms;
using Valmebex.Ux.Views;

using Tm = Valmebex.Diagnostics.Tracing.Tm;
using Valmebex.Common;

namespace Valmebex.Ux
{
    [NodeTypeAttribute("{1AD3BBD1-ADB6-4088-A016-D22FF9D49F5C}", Description = "RSS Feed")]
    public class RssScopeNode : FmScopeNode
    {
        #region constructors & fields
        /// <summary>
        /// Exposed through Tag. Item1 receives refresh requests and Item2 starts observing an
        /// in-progress source.
        /// </summary>
        private Tuple<FmObservable<bool>, Action<FmObservable<bool>>> _observablePair;
        /// <summary>
        /// Receives true each time Refresh is clicked.
        /// </summary>
        private FmObservable<bool> _refreshActionObservable = new FmObservable<bool>();
        /// <summary>
        /// Subscribed only through StartObservingInProgress and unsubscribed in the finalizer.
        /// </summary>
        private FmObserver<bool> _refreshInProgressObserver = new FmObserver<bool>();
        
        public RssScopeNode()
            : base(true)
        {
            Tm.TraceEnter(Tm.TraceFm);
            UpdateActionPaneItems();

            // create a FormView, which will be used on the result pane.
            FormViewDescription formView = new FormViewDescription();
            formView.DisplayName = Resources.Messages.FmString.RSSItems;

            // the FormView will load the FormViewControl
            formView.ViewType = typeof(RssItemsFormView);

            // the FormViewControl will be used as the view for the FormView
            formView.ControlType = typeof(RssItemsControl);

            ViewDescriptions.Clear();
            ViewDescriptions.Add(formView);
            ViewDescriptions.DefaultIndex = 0;

            _observablePair = new Tuple<FmObservable<bool>, Action<FmObservable<bool>>>(_refreshActionObservable,StartObservingInProgress);
            Tag = _observablePair;
            Tm.TraceReturn(Tm.TraceFm);
        }
       
        ~RssScopeNode()
        {
            _refreshInProgressObserver.Unsubscribe();
        }
        #endregion

        #region observers
        /// <summary>
        /// The handler is set before subscribing so no reported value is missed. Any failure is
        /// traced and swallowed, and the Refresh state is then left unchanged.
        /// </summary>
        private void StartObservingInProgress(FmObservable<bool> observable)
        {
            try
            {
                _refreshInProgressObserver.OnNextHandler = InProgressHandler;
                _refreshInProgressObserver.Subscribe(observable);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
        
        /// <summary>
        /// Sets the Refresh item's Enabled directly from the reported value: true enables it and
        /// false disables it.
        /// </summary>
        private void InProgressHandler(bool refresh)
        {
            //this is similar to the wait queue, however, it is not link to a specific id
            foreach (var actionPaneItem in ActionsPaneItems)
            {
                var action = actionPaneItem as SyncAction;
                if (action != null)
                {
                    var tag = action.Tag as string;
                    if (!string.IsNullOrEmpty(tag))
                    {
                        switch (tag)
                        {
                            case ("Refresh"):
                                action.Enabled = refresh;
                                break;
                        }

                    }
                }
            }
        }

        #endregion observers

        #region protected functions

        protected override void OnExpand(AsyncStatus status)
        {
            Tm.TrackUx();

            base.OnExpand(status); // required
            status.Complete(Resources.Messages.FmString.ProcessingComplete, true);
        }

        /// <summary>
        /// Only the Refresh tag is handled. It signals the observable rather than refreshing here.
        /// </summary>
        protected override void OnSyncAction(SyncAction action, SyncStatus status)
        {
            Tm.TrackUx((string)action.Tag);
            base.OnSyncAction(action, status);
            switch (((string)action.Tag))
            {
                case "Refresh":
                    _refreshActionObservable.Update(true);
                    break;
            }
        }

        #endregion protected functions

        #region other
        /// <summary>
        /// Clears first so that repeated calls leave exactly one Refresh action.
        /// </summary>
        public void UpdateActionPaneItems()
        {
            this.ActionsPaneItems.Clear();
            // create the refresh button
            this.ActionsPaneItems.Add(new SyncAction(Resources.Messages.FmString.Refresh,
               Resources.Messages.FmString.Refresh,
               35, "Refresh"));

         

        }



        #endregion other
    }
}
