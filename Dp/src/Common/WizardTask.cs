/*
 * Describes wizard tasks and the issues they report. IssueInfo pairs an issue text with a
 * resolution, a type and a severity. WizardTask carries three task ids, a description, a state,
 * its issue list, an argument and a wait handle. Static helpers turn a state into display text and
 * status counts into a summary line. Two instance methods merge the states of two tasks into one,
 * under different priority rules.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;

using Valmebex.Resources.Messages;

namespace Dp.Common
{
   public class IssueInfo
   {
      /// <summary>
      /// The severity values start at 1, so a zero default would not be a named member; the
      /// constructor sets Information instead.
      /// </summary>
      public IssueInfo()
      {
         this.Severity = IssueSeverity.Information;
      }
      public enum IssueSeverity
      {
         Information = 1,
         Warning = 2,
         Error = 3
      }
      public enum IssueType
      {
         MediaPathPrompt,
         DpSqlLicensePrompt,
         DpExchangeLicensePrompt,
         FcmLicensePrompt,
         Text,
         List,
         Configuration
      }
      public string Issue { get; set; }
      public string Resolution { get; set; }

      public IssueType Type { get; set; }
      public IssueSeverity Severity { get; set; }
   }

   public class WizardTask
   {
      public WizardTask()
      {
         Id = TaskId.None;
         Id2 = TaskId2.None;
         Id3 = TaskId3.None;
      }

      /// <summary>
      /// Created once per task and exposed only through a getter, so callers add issues to this
      /// same list rather than replacing it.
      /// </summary>
      List<IssueInfo> _issues = new List<IssueInfo>();
      public List<IssueInfo> Issues
      {
         get { return _issues; }
      }

      public IssueDisplayType IssueType { get; set; }

      public TaskId Id { get; set; }
      public TaskId2 Id2 { get; set; }
      public TaskId3 Id3 { get; set; }

      public string Description { get; set; }

      public WizardTaskState State { get; set; }

      public string Arg1 { get; set; }
      public ManualResetEvent TimeoutObject { get; set; }

      /// <summary>
      /// Maps each state to its localized label; any state not listed here gets an empty string.
      /// </summary>
      public static string GetTaskMsg(WizardTaskState taskState)
      {
         string message = String.Empty;

         switch (taskState)
         {
            case WizardTaskState.Pending:
               message = FmString.Pending;
               break;
            case WizardTaskState.InProgress:
               message = FmString.InProgress;
               break;
            case WizardTaskState.Passed:
               message = FmString.Passed;
               break;
            case WizardTaskState.Failed:
               message = FmString.Failed;
               break;
            case WizardTaskState.Warnings:
               message = FmString.Warnings;
               break;
            case WizardTaskState.Skipped:
               message = FmString.Skipped;
               break;
            case WizardTaskState.Cancelled:
               message = FmString.Canceled;
               break;
         }

         return message;
      }

      /// <summary>
      /// The seven values fill the format string's placeholders in this order: overall status, then
      /// pending, in progress, passed, failed, warnings and skipped counts, so the resource text
      /// must number its placeholders to match.
      /// </summary>
      public static string GetStatusMessage(WizardTaskStatus status)
      {
         string message = string.Format(FmString.OperationPending,
                          status.operationStatus, status.numPending, status.numInProgress, status.numPassed, status.numFailed, status.numWarnings, status.numSkipped);

         return message;
      }

      // returns the winner
      public WizardTaskState GetTaskState2(WizardTaskState ts1, WizardTaskState ts2)
      {
         // The strictest status wins, in the order Failed, Warnings, Cancelled, InProgress,
         // Pending, Passed, Skipped; for example, Passed and Warnings give Warnings. If neither
         // state is one of these, the method returns this initial Failed.
         WizardTaskState rts = WizardTaskState.Failed;

         // Prioritize the failed ones to the top
         if (ts1 == WizardTaskState.Failed || ts2 == WizardTaskState.Failed)
         {
            rts = WizardTaskState.Failed;
         }
         else if (ts1 == WizardTaskState.Warnings || ts2 == WizardTaskState.Warnings)
         {
            rts = WizardTaskState.Warnings;
         }
         else if (ts1 == WizardTaskState.Cancelled || ts2 == WizardTaskState.Cancelled)
         {
            rts = WizardTaskState.Cancelled;
         }
         else if (ts1 == WizardTaskState.InProgress || ts2 == WizardTaskState.InProgress)
         {
            rts = WizardTaskState.InProgress;
         }
         else if (ts1 == WizardTaskState.Pending || ts2 == WizardTaskState.Pending)
         {
            rts = WizardTaskState.Pending;
         }
         else if (ts1 == WizardTaskState.Passed || ts2 == WizardTaskState.Passed)
         {
            rts = WizardTaskState.Passed;
         }
         else if (ts1 == WizardTaskState.Skipped || ts2 == WizardTaskState.Skipped)
         {
            rts = WizardTaskState.Skipped;
         }
         
         return rts;
      }

      // Given two tasks pick one with more important status
      public WizardTaskState GetTaskState2_2(WizardTaskState ts1, WizardTaskState ts2)
      {
         // A single success is enough here, and failure counts only when both states failed. For
         // example, Failed and Skipped skip both first checks and fall through to Skipped, while
         // Failed and Pending give Pending. Any pair that matches no branch keeps this initial
         // Failed.
         WizardTaskState rts = WizardTaskState.Failed;

         // Show the task as passed if either one succeeded
         if (ts1 == WizardTaskState.Passed || ts2 == WizardTaskState.Passed)
         {
            rts = WizardTaskState.Passed;
         }
         // Or show the task is bad if both failed
         else if (ts1 == WizardTaskState.Failed && ts2 == WizardTaskState.Failed)
         {
            rts = WizardTaskState.Failed;
         }
         // In all other cases show the more important remaining status
         else if (ts1 == WizardTaskState.Warnings || ts2 == WizardTaskState.Warnings)
         {
            rts = WizardTaskState.Warnings;
         }
         else if (ts1 == WizardTaskState.Cancelled || ts2 == WizardTaskState.Cancelled)
         {
            rts = WizardTaskState.Cancelled;
         }
         else if (ts1 == WizardTaskState.InProgress || ts2 == WizardTaskState.InProgress)
         {
            rts = WizardTaskState.InProgress;
         }
         else if (ts1 == WizardTaskState.Pending || ts2 == WizardTaskState.Pending)
         {
            rts = WizardTaskState.Pending;
         }
         else if (ts1 == WizardTaskState.Skipped || ts2 == WizardTaskState.Skipped)
         {
            rts = WizardTaskState.Skipped;
         }

         return rts;
      }
   }

   /// <summary>
   /// A plain list of tasks that adds no members of its own.
   /// </summary>
   public class WizardTaskList : List<WizardTask>
   {
   }
}
