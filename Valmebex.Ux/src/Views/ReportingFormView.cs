/*
 * Connects a reporting control hosted in this console form view to its scope node, so that the
 * node's refresh-period updates and the Refresh action each await a method on that control. The
 * control reference is cached during initialization, and both handlers depend on it.
 */
using Valmebex.Diagnostics.Tracing;
using Valmebex.Models;
using Valmebex.Ux.BaseClasses;
using Valmebex.Wmi;
using Microsoft.ManagementConsole;
using System;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace Valmebex.Ux.Views
{
    internal class ReportingFormView : FmFormView
    {
        #region Constructors
        public ReportingFormView()
        {
           
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Subscribing here and unsubscribing in OnShutdown keeps the node from calling into this
        /// view after it shuts down.
        /// </summary>
        protected override void OnInitialize(AsyncStatus status)
        {
            Tm.TraceEnter(Tm.TraceFm);
            // Region scopeNode change notification
            _reportingControl = (ReportingControl)Control;
            ((ReportingScopeNode)ScopeNode).Updated += OnScopeNodeChange;
            base.OnInitialize(status);
            Tm.TraceReturn(Tm.TraceFm);
        }

        protected override void OnShutdown(SyncStatus status)
        {
            // Detach scopeNode change notification event
            ((ReportingScopeNode)ScopeNode).Updated -= OnScopeNodeChange;
        }
        #endregion

        #region Events
        /// <summary>
        /// Only the exact message "refreshperiodupdate" triggers work, and other messages are
        /// ignored; being async void, exceptions from the awaited call never reach the event
        /// raiser.
        /// </summary>
        protected async void OnScopeNodeChange(object sender, ReportingScopeNode.UpdateEventArgs e)
        {
            if(e.Message.CompareTo("refreshperiodupdate") == 0)
            {
                await _reportingControl.HandleRefreshPeriodUpdate();
            }
           
        }

        /// <summary>
        /// A non-string tag yields null and falls through, so only the "Refresh" action acts.
        /// </summary>
        protected override async void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            if (action.Tag as string == "Refresh")
            {
                // Refresh data from the Storage System
                await _reportingControl.RefreshReport(false);
            }
        }

        #endregion

        #region Data
        #region Private Data
        /// <summary>
        /// Assigned from Control in OnInitialize and null before that.
        /// </summary>
        private ReportingControl _reportingControl;
        #endregion
        #endregion
    }
}
