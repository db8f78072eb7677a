/*
 * Shows the server connection details for the property sheet's workload in read-only text boxes,
 * and fetches those details in the background. SetActive starts a fetch through InitializePage
 * when nothing usable is loaded and no fetch is running. InitializePage builds a TsmData with
 * PopulateData and submits a WorkloadTask wired to three callbacks. PopulateDisplayBackgroundWork
 * calls HandleAction, which stores the result in _connectionInfo. PopulateDisplayUpdateUI binds
 * that result to the binding source behind the text boxes. PopulateDisplayBackgroundWorkComplete
 * records the task's result and messages, then clears _refreshIsInProgress so a later activation
 * may fetch again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Parts.Root;
using Valmebex.Ux.Workloads.Common.Objects;
using Capability.Contracts.Exchange;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Sql;
using static Dp.Client.DpCommon;
using Valmebex.Common;
using System.Drawing;
using Capability.Contracts.Common;

namespace Valmebex.Ux.Parts.Forms
{
public partial class UserPropertiesTsmInfo : FcmPropertiesUserControl
   {
      #region member variables

      /// <summary>
      /// Written by HandleAction on the task thread and read by SetActive and
      /// PopulateDisplayUpdateUI. It stays null until a fetch returns a value. A null value, or an
      /// empty ServerName, makes SetActive request another fetch.
      /// </summary>
      private ITsmConnectionInfo _connectionInfo;

      /// <summary>
      /// Set just before a task is submitted and cleared only in the completion callback, so
      /// repeated activations do not queue duplicate fetches.
      /// </summary>
      private bool _refreshIsInProgress = false;

      private System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesTsmInfo));

      #endregion member variables

      #region ctor

      /// <summary>
      /// InitializeComponent must run before NlsAdjustments, because the adjustment reads the size
      /// and location that the designer code assigns.
      /// </summary>
      public UserPropertiesTsmInfo(FormProperties sheet)
         : base(sheet)
      {
         InitializeComponent();
         NlsAdjustments();
      }

      /// <summary>
      /// Passed to each capability manager as TraceMMC. A message that is not a string reaches the
      /// trace as null, because of the as cast.
      /// </summary>
      public void TraceCallback(object message)
      {
         Tm.TraceInformation(Tm.TraceFm, message as string);
      }

      #endregion ctor

      #region Nls Adjustments

      /// <summary>
      /// Only for the UI language "fra": the API version box gets 50 narrower and moves 50 right,
      /// so its right edge stays fixed. For example, X 100 and width 200 become X 150 and width
      /// 150, and the right edge stays at 300.
      /// </summary>
      private void NlsAdjustments()
      {
         string lang = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
         if (lang.Equals("fra"))
         {
            int moveBy = 50;
            this.tsmApiVersionTextBox.Size = new Size(tsmApiVersionTextBox.Size.Width - moveBy, tsmApiVersionTextBox.Size.Height);
            this.tsmApiVersionTextBox.Location = new Point(tsmApiVersionTextBox.Location.X + moveBy, tsmApiVersionTextBox.Location.Y);
         }
      }
      #endregion Nls Adjustments

      #region Overrides

      /// <summary>
      /// The text boxes are read-only, so the Apply button is disabled on every activation, whether
      /// or not a fetch starts.
      /// </summary>
      public override void SetActive()
      {
         if (_connectionInfo == null || string.IsNullOrEmpty(_connectionInfo.ServerName))
         {
            if (!_refreshIsInProgress)
               InitializePage();
         }

         // Turn off Apply Button
         FmPropertySheet.ApplyButtonEnabled = false;
      }

      #endregion Overrides
      #region Helper Methods

      /// <summary>
      /// Creates an empty context object of the matching type for each of the three workloads. Any
      /// other workload type returns null, and InitializePage then submits nothing.
      /// </summary>
      private TsmData PopulateData()
      {
         TsmData tsmData = new TsmData { NodeInstanceId = FmPropertySheet.MyComputerScopeNode.NodeInstanceId };
         tsmData.WorkloadType = FmPropertySheet.WorkloadType;

         IFsContext fsContext;
         IExcContext excContext;
         ISqlContext sqlContext;

         switch (FmPropertySheet.WorkloadType)
         {
            case WorkloadType.FileSystem:
               fsContext = new Capability.Implementations.FileSystem.FsContext();
               tsmData.Context = fsContext;
               break;
            case WorkloadType.Exchange:
               excContext = new Capability.Implementations.Exchange.ExcContext();
               tsmData.Context = excContext;
               break;
            case WorkloadType.SQL:
               sqlContext = new Capability.Implementations.Sql.SqlContext();
               tsmData.Context = sqlContext;
               break;
            default:
               return null;
         }
         return tsmData;
      }

      /// <summary>
      /// Runs on the task thread. Each branch follows the same steps: create the workload's
      /// capability manager, attach tracing, and fill the context's status delegate and password
      /// callback only when they are unset, so existing ones are kept. It then points the context
      /// at a remote computer or at local files, and fetches the connection info. For any other
      /// workload type nothing happens, and _connectionInfo keeps its old value.
      /// </summary>
      private void HandleAction(TsmData tsmData, WorkloadTask task)
      {
         switch (this.FmPropertySheet.WorkloadType)
         {
            case WorkloadType.FileSystem:
               var fsCapMgr = Capability.Manager.FileSystem.CapabilityManagerFileSystemFactory.Create(null);
               fsCapMgr.TraceMMC = TraceCallback;
               var context = tsmData.Context as IFsContext;

               if (context.CommonStatusDelegate == null)
               {
                  context.CommonStatusDelegate =
                     new CommonTaskStatus(task.CallbackFromUnmanaged);
               }

               if (context.TsmPwdCallbackFunc == null)
                  context.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;

               // if the MyComputerScopeNode is not null and it's NOT the local machine, then setup for a remote connection to tsm server
               if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
               {
                  context.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                  context.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
               }
               else
               {
                  context.ConfigFile = Valmebex.Common.Files.DpFileSystemCfgFile;
                  context.TsmOptFile = Valmebex.Common.Files.DpFileSystemOptFile;
               }
               _connectionInfo = fsCapMgr.GetFcmTsmConnectionInformation(context);

               tsmData.Context = context;
               break;
            case WorkloadType.Exchange:
               var excCapMgr = Capability.Manager.Exchange.CapabilityManagerExcFactory.Create(null);
               excCapMgr.TraceMMC = TraceCallback;
               var excContext = tsmData.Context as IExcContext;

               if (excContext.commonStatusDelegate == null)
               {
                  excContext.commonStatusDelegate =
                     new CommonTaskStatus(task.CallbackFromUnmanaged);
               }

               if (excContext.TsmPwdCallbackFunc == null)
                  excContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;

               // if the MyComputerScopeNode is not null and it's NOT the local machine, then setup for a remote connection to tsm server
               if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
               {
                  excContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                  excContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
               }
               else
               {
                  excContext.ConfigFile = Valmebex.Common.Files.DpExchangeCfgFile;
                  excContext.TsmOptFile = Valmebex.Common.Files.DpExchangeOptFile;
               }
               _connectionInfo = excCapMgr.GetFcmTsmConnectionInformation(excContext);

               tsmData.Context = excContext;
               break;
            case WorkloadType.SQL:
               var sqlCapMgr = Capability.Manager.Sql.CapabilityManagerSqlFactory.Create(null);
               sqlCapMgr.TraceMMC = TraceCallback;
               var sqlContext = tsmData.Context as ISqlContext;

               if (sqlContext.commonStatusDelegate == null)
               {
                  sqlContext.commonStatusDelegate =
                     new CommonTaskStatus(task.CallbackFromUnmanaged);
               }

               if (sqlContext.TsmPwdCallbackFunc == null)
                  sqlContext.TsmPwdCallbackFunc = task.CallbackTSMPwdCheck;

               // if the MyComputerScopeNode is not null and it's NOT the local machine, then setup for a remote connection to tsm server
               if (FmPropertySheet.MyComputerScopeNode != null && !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
               {
                  sqlContext.Credential = ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                  sqlContext.ComputerName = ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
               }
               else
               {
                  sqlContext.ConfigFile = Valmebex.Common.Files.DpSqlCfgFile;
                  sqlContext.TsmOptFile = Valmebex.Common.Files.DpSqlOptFile;
               }
               _connectionInfo = sqlCapMgr.GetFcmTsmConnectionInformation(sqlContext);

               tsmData.Context = sqlContext;
               break;
         }
      }

      /// <summary>
      /// Reads RC and messages from the workload's status. RC starts at -1, so a missing context or
      /// status is reported as Failed. Only RC 0 gives Succeeded. An unknown workload type returns
      /// before any result is set. Exceptions are traced and not rethrown.
      /// </summary>
      private void UpdateTaskStatusFields(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);
         try
         {
            TsmData tsmData = task.MyData as TsmData;

            int rc = -1;
            List<string> messages = null;
            switch (FmPropertySheet.WorkloadType)
            {
               case WorkloadType.FileSystem:
                  var context = tsmData.Context as IFsContext;
                  if (context != null && context.Status != null)
                  {
                     var status = context.Status as IFsStatus;
                     rc = status.RC;
                     messages = (List<string>)status.Messages;
                  }
                  break;
               case WorkloadType.Exchange:
                  var excContext = tsmData.Context as IExcContext;
                  if (excContext != null && excContext.Status != null)
                  {
                     var excStatus = excContext.Status as IExcStatus;
                     rc = excStatus.RC;
                     messages = (List<string>)excStatus.Messages;
                  }
                  break;
               case WorkloadType.SQL:
                  var sqlContext = tsmData.Context as ISqlContext;
                  if (sqlContext != null && sqlContext.Status != null)
                  {
                     var sqlStatus = sqlContext.Status as ISqlStatus;
                     rc = sqlStatus.RC;
                     messages = (List<string>)sqlStatus.Messages;
                  }
                  break;
               default:
                  return;
            }

            #region Set Task Results

            switch (rc)
            {
               case 0:
                  task.Result = FmString.Succeeded;
                  break;
               default:
                  task.Result = FmString.Failed;
                  break;
            }

            if (messages == null || messages.Count == 0)
            {
               task.Messages = string.Empty;
            }
            else
            {
               // Messages are joined with commas. Trim removes only outer whitespace, and inner
               // newlines become spaces. For example, "a\n" and "b" become "a\n, b", which ends up
               // as "a , b".
               task.Messages = string.Join(", ", messages.ToArray()).Trim().Replace("\n", " ");
            }
            #endregion Set Task Results
         }
         catch (Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
         Tm.TraceReturn(Tm.TraceFm);
      }

      /// <summary>
      /// The flag is set before submitting, so an activation that happens while the task is queued
      /// does not submit again. IsInitialized is set right after the submit, before the fetch
      /// finishes.
      /// </summary>
      private void InitializePage()
      {
         TsmData tsmData = PopulateData();
         if (tsmData == null)
         {
            return;
         }

         WorkloadTask task = new WorkloadTask
         {
            Name = "GetServerInfo",
            MyData = tsmData,
            Description = FmString.ObtainServerInformation,
            BackgroundWork = PopulateDisplayBackgroundWork,
            UpdateUI = PopulateDisplayUpdateUI,
            BackgroundWorkComplete = PopulateDisplayBackgroundWorkComplete
         };

         _refreshIsInProgress = true;

         FmPropertySheet.SubmitTask(task);
         FmPropertyPage.IsInitialized = true;
      }

      /// <summary>
      ///  This function is called by task thread not by UI thread
      /// </summary>
      public WorkloadTask PopulateDisplayBackgroundWork(WorkloadTask task)
      {
         // Exceptions from HandleAction are traced and swallowed, and the task is still returned.
         // A failed fetch therefore leaves _connectionInfo unchanged, and the task result is
         // decided later from the context status.
         Tm.TraceEnter(Tm.TraceFm);
         try
         {
            #region Handle Actions
            TsmData tsmData = task.MyData as TsmData;
            HandleAction(tsmData, task);
            task.MyData = tsmData;
            #endregion Handle Actions
         }
         catch (Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);
         }
         Tm.TraceReturn(Tm.TraceFm);
         return task;
      }

      /// <summary>
      /// The binding source is replaced only when a value exists, so a failed fetch keeps whatever
      /// was shown before.
      /// </summary>
      public void PopulateDisplayUpdateUI(WorkloadTask task)
      {
         if (_connectionInfo != null)
         {
            tsmConnectionInfoBindingSource.DataSource = _connectionInfo;
         }
      }

      /// <summary>
      /// _refreshIsInProgress is cleared even when updating the status throws. If the info is still
      /// empty afterwards, the next SetActive tries again.
      /// </summary>
      public WorkloadTask PopulateDisplayBackgroundWorkComplete(WorkloadTask task)
      {
         Tm.TraceEnter(Tm.TraceFm);
         try
         {
            UpdateTaskStatusFields(task);
         }
         catch (Exception ex)
         {
            Tm.TraceException(Tm.TraceFm, ex);                  
         }

         _refreshIsInProgress = false;

         Tm.TraceReturn(Tm.TraceFm);
         return task;
      }
      #endregion Helper Methods
   }
}
