using System;
using System.Threading.Tasks;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;

namespace Valmebex.Ux.Views
{
	/// <summary>
	///     The FormView for the Traces and Logs node in the left pane.
	/// </summary>
	internal class TracesAndLogsFormView : FormView
	{
		private TracesAndLogsControl tracesAndLogsControl;

		/// <summary>
		///     Constructor
		/// </summary>
		public TracesAndLogsFormView()
		{
		}

		/// <summary>
		///     User initialization method.
		/// </summary>
		/// <param name="status"></param>
		protected override async void OnInitialize(AsyncStatus status)
		{
			base.OnInitialize(status);

			// Control is created by MMC from the FormView's control type, so it is only available
			// after base.OnInitialize has run.
			tracesAndLogsControl = (TracesAndLogsControl)Control;

			// Hack to get the path to the MyComputer node to save the current path
			tracesAndLogsControl.MyComputerScopeNode = ((TracesAndLogsScopeNode)ScopeNode).MyComputerScopeNode;

			((TracesAndLogsScopeNode)ScopeNode).Updated += OnScopeNodeChangeAsync;

			// The handler is subscribed before this first refresh, so a node update arriving
			// meanwhile can start a second, overlapping refresh.
			await RefreshAsync(((TracesAndLogsScopeNode)ScopeNode).TracesAndLogsNodeType);
		}

		/// <summary>
		///     Handles the Shutdown event.
		/// </summary>
		/// <param name="status"></param>
		protected override void OnShutdown(SyncStatus status)
		{
			((TracesAndLogsScopeNode)ScopeNode).Updated -= OnScopeNodeChangeAsync;
		}

		/// <summary>
		///     Event Handler for the Updated event in the ScopeNode
		///     Invokes RefreshAsync to refresh the view
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected async void OnScopeNodeChangeAsync(object sender, TracesAndLogsScopeNode.UpdateEventArgs e)
		{
			// async void lets this match the event signature; exceptions from the refresh are not
			// returned to the raiser.
			await RefreshAsync(e.Message);
		}

		/// <summary>
		///     Refreshes the view.
		/// </summary>
		protected async Task RefreshAsync(string nodeType)
		{
			await tracesAndLogsControl.RefreshListAsync(nodeType);
		}

		/// <summary>
		///     Handles the action taken from the Actions Pane.
		/// </summary>
		/// <param name="action"></param>
		/// <param name="status"></param>
		protected override async void OnSelectionAction(Action action, AsyncStatus status)
		{
			// The Tag carries the action name as a string; every actions pane item passed here
			// must be an ActionsPaneItem with a string Tag, or the casts throw.
			await tracesAndLogsControl.HandleActionAsync(((string)((ActionsPaneItem)action).Tag));
		}
	}
}
