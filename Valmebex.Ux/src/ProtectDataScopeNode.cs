/*
 * Builds the children of a scope node in the management console snap-in: one DataWorkloadScopeNode
 * per data workload of the computer kept in the Tag of the snap-in's root node. Only Exchange
 * Server and SQL Server workloads appear, each only when its DP manager reports the agent as
 * installed. The list is cleared and rebuilt on each expand, so it matches the computer's
 * workloads at that moment.
 */
namespace Valmebex.Ux
{
    using System;
    using Dp.Client;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Model;
    using Valmebex.Ux.Common;
    using Valmebex.Ux.Properties;
    using Microsoft.ManagementConsole;
    using Valmebex.Resources.Messages;
    using Valmebex.Ux.BaseClasses;
    
    /// <summary>
    /// The Protect->ProtectData node in FcmMain
    /// Contains ProtectData subchildren.  One for each possible workload.
    /// </summary>
    [NodeType("{36232DCD-5D3B-4ca3-9479-C42F96222F40}", Description = "Protect Data")]
    public class ProtectDataScopeNode : FmScopeNode
    {
       public ProtectDataScopeNode()
        {
            this.DisplayName = FmString.ProtectAndRecoverData;
            // The children are built when the node is first expanded, once it is attached to the snap-in.
            if (this.SnapIn != null)
            {
                this.RefreshChildNodes();
            }
        }

       /// <summary>
       /// Base expand handling runs first, then the children are rebuilt, so every expand, not only
       /// the first, discards and recreates the workload nodes.
       /// </summary>
       protected override void OnExpand(AsyncStatus status)
       {
           base.OnExpand(status);
           this.RefreshChildNodes();
       }

       public void RefreshChildNodes()
       {
           // Clearing first keeps repeated refreshes from stacking duplicate nodes.
           this.Children.Clear();

           // The snap-in must be an ExtensibleComputerSnapIn, and its root node's Tag is expected
           // to hold the IComputer whose workloads are listed.
           ExtensibleComputerSnapIn extensibleComputerSnapIn = (ExtensibleComputerSnapIn)this.SnapIn;
           Node computerNode = extensibleComputerSnapIn.RootNode;
           IComputer computer = computerNode.Tag as IComputer;

           foreach (DataWorkload workload in computer.DataWorkloads)
           {
               int imageIndex = 0;
               int selectedImageIndex= 0;
               string displayName = null;
               bool addNode = false;
               // Each case sets the icon indexes, the display name and addNode; a workload whose
               // agent is not installed leaves addNode false and gets no node.
               switch (workload.Type)
               {
                   case DataWorkLoadType.ExchangeServer:
                       // We are interested in knowing if the DP Exchange Server agent is installed
                       DpExchangeManager dpMgr = new DpExchangeManager();
                       if (dpMgr.IsInstalled)
                       {
                           imageIndex = 23;
                           selectedImageIndex = 23;
                           displayName = FmString.ExchangeServer;
                           // A named workload shows as the resource text plus its name, for
                           // example the SQL Server text followed by " - INST1" for a workload
                           // named INST1; an empty name leaves just the resource text.
                           if (workload.Name.Length > 0)
                           {
                               displayName += string.Format(" - {0}", workload.Name);
                           }
                           addNode = true;
                       }

                       break;

                   case DataWorkLoadType.SqlServer:
                       // We are interested in knowing if the DP SQL Server agent is installed
                       DpSqlServerManager dpSqlMgr = new DpSqlServerManager();
                       if (dpSqlMgr.IsInstalled)
                       {
                           imageIndex = 4;
                           selectedImageIndex = 4;
                           displayName = FmString.SQLServer;
                           if (workload.Name.Length > 0)
                           {
                               displayName += string.Format(" - {0}", workload.Name);
                           }
                           addNode = true;
                       }
                       break;

                   default:
                       // Any other workload type is traced and thrown, which ends the rebuild;
                       // nodes already added for earlier workloads in the loop stay in Children.
                       Tm.TraceError(Tm.TraceFm, 0, "Protect - RefreshChildNodes() - Throwing exception, invalid dataworkload");
                       throw new ArgumentException(string.Format(FmString.Exception, "workload.Type"));
               }

               if (addNode)
               {
                   // The workload itself is kept as the node's Tag, and Rename is the only
                   // standard verb enabled on the node.
                   this.Children.Add(
                       new DataWorkloadScopeNode()
                       {
                           DisplayName = displayName,
                           Tag = workload,
                           ImageIndex = imageIndex,
                           EnabledStandardVerbs = StandardVerbs.Rename,
                           SelectedImageIndex = selectedImageIndex
                       });
               }
           }
       }
    }
}
