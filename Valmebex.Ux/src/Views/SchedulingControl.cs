/*
 * Shows the scheduled tasks of a computer in an MMC form view and, for the selected tasks, their
 * past runs, with the selected run's log text below them. The constructor builds the columns and a
 * placeholder row. The view framework then calls Initialize, which binds the form view, the
 * computer and the action objects, and Load starts RefreshDisplay. A refresh loads schedules on a
 * worker task, fills the list on the UI thread, and repeats every 5 s while a schedule reports
 * Running. Selecting a schedule reloads its runs and rebuilds the actions pane, and every pane and
 * context-menu command is dispatched through HandleAction by a tag string.
 */
namespace Valmebex.Ux.Views
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Drawing;
  using System.IO;
  using System.Text;
  using System.Threading.Tasks;
  using System.Windows.Forms;

  using Microsoft.ManagementConsole;

  using Valmebex.Model;

  using Valmebex.Resources.Messages;
  using Valmebex.Resources.Images;
  using Valmebex.Ux.BaseClasses;
  using Valmebex.Ux.Parts.Root;

  using Valmebex.Ux.Common;
  using Valmebex.Ux.Parts.Wizards;
  using Valmebex.Ux.Scheduling;

  using Valmebex.Scheduler;

  using Valmebex.ProcessUtils;
  using System.ServiceProcess;

  using Valmebex.Diagnostics.Tracing;
  using Valmebex.Common;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Threading;

  using Valmebex.Ux.TracesAndLogs;

  using Dp.Client;

  /// <summary>
  /// This form allows you to edit the Schedule List
  /// </summary>
  public sealed partial class SchedulingControl : UserControl, IFormViewControl
  {
    /// <summary>
    /// Null until the framework calls Initialize, which assigns it the hosting form view used for
    /// the actions pane, the selection data and the console.
    /// </summary>
    private SchedulingFormView _schedulingFormView;

    /// <summary>
    /// Maps each action kind to one SyncAction instance that is reused on every rebuild of the
    /// actions pane, so an Enabled value set on one rebuild stays until it is set again.
    /// </summary>
    private Dictionary<SchedulesAndActivityActions, SyncAction> _schedulesAndActivityActions;

    /// <summary>
    /// Group for schedule commands; AddActionMenuItems refills its items on each schedules
    /// selection change.
    /// </summary>
    private ActionGroup _schedulesActionGroup;

    /// <summary>
    /// Put into the pane only by AddActionMenuItems; listViewScheduledActivity_SelectedIndexChanged
    /// refreshes it only while it is already present.
    /// </summary>
    private ActionGroup _activityActionGroup;

    /// <summary>
    /// Built in InitializePage; RefreshScheduledActivity adds sub-items in this order, and its
    /// selection restore reads sub-items 3 and 4 as the start date and time.
    /// </summary>
    public List<ColumnHeader> ColumnHeadersScheduledActivity { get; set; }

    /// <summary>
    /// Built in InitializePage; RefreshSchedules adds the sub-items after the task name in this
    /// same order.
    /// </summary>
    public List<ColumnHeader> ColumnHeadersSchedules { get; set; }

    /// <summary>
    /// Casts the form view's scope node: it throws NullReferenceException before Initialize and
    /// InvalidCastException if the node is of another type.
    /// </summary>
    public FmScopeNode MyScopeNode
    {
      get { return (FmScopeNode) this._schedulingFormView.ScopeNode; }
    }

    /// <summary>
    /// Target computer for every ScheduleManager created in this control and for the remote log
    /// load; Initialize sets it from the scope node.
    /// </summary>
    public IComputer Computer { get; set; }

    /// <summary>
    /// Called by the view framework after construction; the cast throws if the view is not a
    /// SchedulingFormView. InitializeActions runs last, so the action objects exist when later
    /// selection handlers rebuild the actions pane.
    /// </summary>
    void IFormViewControl.Initialize(FormView view)
    {
      _schedulingFormView = (SchedulingFormView)view;

      Computer = ScopeNodeManager.GetIComputer(MyScopeNode);

      // HOTFIX: needed for Scheduling NA.
      richTextEditor.IComputer = Computer;
      
      InitializeActions();
    }

    /// <summary>
    /// Defines the current thread as UI thread.
    /// </summary>
    private TaskScheduler _uiThread = TaskScheduler.FromCurrentSynchronizationContext();

    /// <summary>
    /// Holds the most recent refresh chain started by RefreshSchedulesList.
    /// </summary>
    private Task _refreshTask;
    /// <summary>
    /// Guards against overlapping refreshes: a RefreshSchedulesList call made while it is true does
    /// nothing rather than queuing, and the last continuation of the chain clears it.
    /// </summary>
    private bool _refreshInProgress = false;

    #region Constructors

    /// <summary>
    /// Field initializers run before this body, including the capture of the UI task scheduler, so
    /// FromCurrentSynchronizationContext throws InvalidOperationException unless the control is
    /// created on a thread that has a synchronization context. InitializeComponent must come before
    /// InitializePage, which uses the controls it creates.
    /// </summary>
    public SchedulingControl()
    {
      Tm.TraceEnter(Tm.TraceFm);
      InitializeComponent();
      InitializePage();
      Tm.TraceReturn(Tm.TraceFm);
    }

    /// <summary>
    /// Initializes the schedules form.
    /// </summary>
    private void InitializePage()
    {
      this.Dock = DockStyle.Fill;

      panelSchedules.BackgroundImage = FmImage.HeaderBackground;
      // Transparent label backs let the header bitmap set on the panel show through behind the
      // text.
      labelSchedules.BackColor = System.Drawing.Color.Transparent;

      panelScheduledActivity.BackgroundImage = FmImage.HeaderBackground;
      labelScheduledActivity.BackColor = System.Drawing.Color.Transparent;

      //
      // Create images
      //
      LoadImages(imageList);

      //
      // Refresh the scheduled tasks
      //
      ClearUI();

      //
      // Load the SCHEDULED TASKS (schedule)
      //
      string contentData = null;
      int imageIndex = 0;
      int width = 0;

      // The placeholder row follows the local service state. When the service is stopped, the row
      // carries the long not-running message with image 2, and the first column is widened to 850
      // so the message is readable. When it runs, the row shows the in-progress text with image 4
      // at width 175.
      if (!ScheduleServiceIsRunning())
      {
        contentData = FmString.TaskSchedulerServiceIsNotRunning;
        imageIndex = 2;

        width = 850;
      }
      else
      {
        contentData = FmString.InProgress2;
        imageIndex = 4;

        width = 175;
      }

      this.listViewSchedules.View = System.Windows.Forms.View.Details;
      this.ColumnHeadersSchedules = new List<ColumnHeader>();
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.TaskName, Width = width });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.Status, Width = 60 });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.Type, Width = 50 });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.Repeats, Width = 100 });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.NextRunTime, Width = 125 });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.LastRunTime, Width = 125 });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.LastRunResult, Width = 200 });
      this.ColumnHeadersSchedules.Add(new ColumnHeader { Text = FmString.TaskToRun, Width = 250 });

      this.listViewSchedules.Columns.Clear();
      this.listViewSchedules.Columns.AddRange(this.ColumnHeadersSchedules.ToArray());

      var scheduleItem =
        new ListViewItem
        {
          Text = contentData,
          ImageIndex = imageIndex
        };

      // This row has no Tag, so selection handlers that read ScheduleItem tags skip it; Load
      // replaces it when the service is running.
      this.listViewSchedules.Items.Add(scheduleItem);

      //
      // Load the SCHEDULED ACTIVITY
      //
      this.listViewScheduledActivity.View = System.Windows.Forms.View.Details;
      this.ColumnHeadersScheduledActivity = new List<ColumnHeader>();

      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = FmString.Name, Width = 150 });
      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = FmString.Status, Width = 75 });
      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = "RC", Width = 40 });
      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = FmString.StartDate, Width = 75 });
      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = FmString.StartTime, Width = 75 });
      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = FmString.Duration, Width = 75 });
      this.ColumnHeadersScheduledActivity.Add(new ColumnHeader { Text = FmString.Description, Width = 500 });

      this.listViewScheduledActivity.Columns.Clear();
      this.listViewScheduledActivity.Columns.AddRange(this.ColumnHeadersScheduledActivity.ToArray());
    }

    /// <summary>
    /// Clear UI components.
    /// </summary>
    private void ClearUI()
    {
      // The steps run in order inside one try, so an exception at any step, such as a null form
      // view, skips every clear after it and is caught here.
      try
      {
        // Contains is checked first so that Remove is attempted only for groups currently shown in
        // the pane.
        if (_schedulingFormView.ActionsPaneItems.Contains(_schedulesActionGroup))
        {
          _schedulingFormView.ActionsPaneItems.Remove(_schedulesActionGroup);
        }

        if (_schedulingFormView.ActionsPaneItems.Contains(_activityActionGroup))
        {
          _schedulingFormView.ActionsPaneItems.Remove(_activityActionGroup);
        }

        this.listViewSchedules.Items.Clear();
        this.listViewScheduledActivity.Items.Clear();

        //
        // Remove the logEditor text from view 
        //
        this.richTextEditor.FullPath = null;
        this.richTextEditor.Clear();
        }
      catch (System.Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
    }
    }

    /// <summary>
    /// Create the image references for the images we are going to use.
    /// </summary>
    /// <param name="imageList"></param>
    private void LoadImages(ImageList imageList)
    {
      // Clearing first keeps a second call from appending another set. When each strip yields one
      // image, indices 0 to 4 hold complete, warning, error, schedule and info, in that order.
      imageList.Images.Clear();
      imageList.Images.AddStrip(FmImage.CompleteOk.ToBitmap());
      imageList.Images.AddStrip(FmImage.Warning.ToBitmap());
      imageList.Images.AddStrip(FmImage.Error.ToBitmap());
      imageList.Images.AddStrip(FmImage.Schedule.ToBitmap());
      imageList.Images.AddStrip(FmImage.Info.ToBitmap());

      var imageListSub = new List<Image>();
      // Enumeration finishes before AddRange, so the overlay copies are not enumerated themselves.
      // With one image per strip they take indices 5 to 9 in the same order as 0 to 4, and
      // RefreshSchedules uses 5, 6 and 7 from them.
      foreach (Bitmap image in imageList.Images)
      {
        var bitmap = new Bitmap(FmImage.Schedule.ToBitmap());
        using (Graphics graphic = Graphics.FromImage(bitmap))
        {
          float width  = image.Size.Width;
          float height = image.Size.Height;

          // Draws the source image at 60% size into the lower right of a copy of the schedule
          // bitmap; a 16×16 image lands at (6.4, 6.4) with size 9.6×9.6.
          graphic.DrawImage(image, width*0.40f, height*0.40f, width*0.60f, height*0.60f);
        }

        imageListSub.Add(bitmap);
      }

      imageList.Images.AddRange(imageListSub.ToArray());
    }

    /// <summary>
    /// Create the actions defined to manage Schedules
    /// </summary>
    public void InitializeActions()
    {
      // Each tag string must match a case in HandleAction exactly. Dictionary.Add throws
      // ArgumentException on a repeated key, so each kind is registered only once.
      this._schedulesAndActivityActions = new Dictionary<SchedulesAndActivityActions, SyncAction>();

      this._schedulesAndActivityActions.Add(
        SchedulesAndActivityActions.DeleteTheSchedule,
        new SyncAction(
          FmString.DeleteShortcut,
          FmString.DeleteTheSchedule,
          6,
          "DeleteSchedule"
          )
        );

      this._schedulesAndActivityActions.Add(
        SchedulesAndActivityActions.Enable,
        new SyncAction(
          FmString.Enable,
          FmString.Enable,
          8,
          "EnableSchedule"
          )
        );

      this._schedulesAndActivityActions.Add(
        SchedulesAndActivityActions.Disable,
        new SyncAction(
          FmString.Disable,
          FmString.Disable,
          7,
          "DisableSchedule"
          )
        );

      this._schedulesAndActivityActions.Add(
        SchedulesAndActivityActions.ChangeTheSchedule,
        new SyncAction(
          FmString.ChangeShortcut,
          FmString.ChangeTheSchedule,
          30,
          "ChangeSchedule"
          )
        );

      this._schedulesAndActivityActions.Add(
        SchedulesAndActivityActions.RunTheScheduleNow,
        new SyncAction(
          FmString.Run,
          FmString.RunTheScheduleNow,
          28,
          "RunSchedule"
          )
        );

      this._schedulesAndActivityActions.Add(
        SchedulesAndActivityActions.DeleteTheScheduledActivity,
        new SyncAction(
          FmString.DeleteShortcut,
          FmString.DeleteTheEntry,
        6,
          "DeleteScheduledActivity"
          )
        );

      //
      // Create an action group
      //
      this._schedulesActionGroup = new ActionGroup(
        FmString.Schedules,
        FmString.Schedules,
        30
        );

      this._activityActionGroup = new ActionGroup(
        FmString.ScheduledActivity,
        FmString.ScheduledActivity,
        30
        );

      // Both groups start empty; AddActionMenuItems and
      // listViewScheduledActivity_SelectedIndexChanged fill them when the selection changes.
      _schedulesActionGroup.Items.Clear();
      _schedulesActionGroup.RenderAsRegion = true;

      _activityActionGroup.Items.Clear();
      _activityActionGroup.RenderAsRegion = true;
    }

    #endregion

    #region Methods
    
    /// <summary>
    /// With retry 20 the list is loaded at most 21 times, for retry 20 down to 0, with a 5000 ms
    /// wait after each load that finds a Running schedule. Nothing happens while the local service
    /// is stopped, and the rows already shown stay.
    /// </summary>
    public void RefreshDisplay()
    {
      Tm.TraceEnter(Tm.TraceFm);

      int retry = 20;
      int delayBetweenRefreshes = 5000;

      if (ScheduleServiceIsRunning())
      {
        this.RefreshSchedulesList(retry, delayBetweenRefreshes);
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    private void RefreshSchedulesList(int retry, int delayBetweenRefreshes)
    {
      Tm.TraceEnter(Tm.TraceFm);

      // A call with retry below zero ends the polling chain without loading.
      if (retry >= 0)
      {
        bool schedulesAreRunning = false;
        // While a refresh chain is in flight, this call returns without starting another one.
        if (!this._refreshInProgress)
      {
          this._refreshInProgress = true;

          // Loads off the UI thread. Exceptions are caught inside, so on failure the result is
          // null and schedulesAreRunning stays false, which ends the polling.
          this._refreshTask = Task.Factory.StartNew(() =>
          {
            Valmebex.Scheduler.ScheduleManager scheduleManager = null;
            ScheduleItemList listResult = null;

            try
            {
              //
              // Step 1: Load Schedules from agent computer.
              //
              scheduleManager = new ScheduleManager(this.Computer); 
              listResult = scheduleManager.GetSchedules(null);

              //
              // Step 2: Determine if any schedules are running.
              //
              schedulesAreRunning = this.CheckForRunningSchedules(listResult);
            }
            catch (Exception e)
            {
              Tm.TraceException(Tm.TraceFm, e);
            }

            // The result feeds the first continuation, which runs on the UI scheduler captured at
            // construction because RefreshSchedules touches the ListView.
            return listResult;
          })
          .ContinueWith((t) =>
          {
            //
            // Step 3: Refresh schedules.
            //
            this.RefreshSchedules(t.Result);
          }, this._uiThread)
          .ContinueWith((t) =>
          {
            // The flag is cleared before the wait, so another refresh may start during the sleep;
            // the sleep blocks whichever thread runs this continuation.
            this._refreshInProgress = false;

            // schedulesAreRunning is a local captured by the lambdas; the worker task sets it and
            // finishes before this continuation starts.
            if (schedulesAreRunning)
            {
              System.Threading.Thread.Sleep(delayBetweenRefreshes);
              this.RefreshSchedulesList(retry - 1, delayBetweenRefreshes);
            }
          });
        }
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    /// <summary>
    /// Returns true at the first item whose Status equals Running under a current-culture,
    /// case-insensitive comparison; an empty list gives false.
    /// </summary>
    private bool CheckForRunningSchedules(ScheduleItemList list)
    {
      bool runningSchedules = false;
      foreach (ScheduleItem item in list)
      {
        if (item.Status.Equals("Running", StringComparison.CurrentCultureIgnoreCase))
        {
          runningSchedules = true;
          break;
        }
      }

      return runningSchedules;
    }

    /// <summary>
    /// Runs on the UI thread. It rebuilds the schedules list and keeps the previously selected task
    /// selected by name, and its ScheduleManager serves the per-item activity lookups below.
    /// </summary>
    public void RefreshSchedules(ScheduleItemList scheduleItems)
    {
      Tm.TraceEnter(Tm.TraceFm);
      Valmebex.Scheduler.ScheduleManager scheduleManager = new ScheduleManager(this.Computer);

      //
      // Create an instance of Schtasks
      //
      string message = null;
      string status = null;
      string taskName = null;

      try
      {
        //
        // Remove the items
        //
        this.listViewSchedules.BeginUpdate();

        //
        // Keep track of selected object.
        //
        if (this.listViewSchedules.SelectedItems.Count > 0)
        {
          // Only the first selected name is remembered, so after the rebuild a multi-selection
          // comes back as one row at most.
          taskName = this.listViewSchedules.SelectedItems[0].Text;
        }

        this.listViewSchedules.Items.Clear();

        //
        // Load the new list
        //
        foreach (ScheduleItem scheduleItem in scheduleItems)
        {
          //
          // 5 = Good Check Mark
          // 6 = Alarm Clock
          // 7 = Red X
          //
          int imageIndex = 6;

          // LastResult must parse as an Int32; otherwise the exception ends the loop, and the
          // items after it are not added. The status text is the Win32Exception message for the
          // code plus the code in lowercase hex: 1 gives the message and (0x1), and -1 gives
          // (0xffffffff).
          byte[] w32err = BitConverter.GetBytes(Int32.Parse(scheduleItem.LastResult));
          int lastResult = BitConverter.ToInt32(w32err, 0);

          Win32Exception exception = new Win32Exception(lastResult);
          message = exception.Message;
          status = string.Format("{0} (0x{1:x})", message, lastResult);

          {
            // A zero last result first picks image 5, then the newest-listed entry of the task's
            // own activity history overrides both image and status: RC 0 keeps 5 and shows
            // Successful, and any other RC gives 7 and Failed. A non-zero result keeps image 6 and
            // the Win32 text.
            if (lastResult == 0)
            {
              imageIndex = 5;

              List<string> taskNames = new List<string>();
              taskNames.Add(scheduleItem.TaskName);

              List<SchTasksResults> listActivities = scheduleManager.GetListActivitiesForSchedules(taskNames);

              if ((null != listActivities) &&  (listActivities.Count > 0))
              {
                imageIndex = (listActivities.Last().RC == 0) ? 5 : 7;
                status = GetStatus(listActivities.Last().RC);
              }
            }

            //
            // Was the activity run or is it waiting to be run ( sometimes after a reboot )
            //
            DateTime lastActivity;
            // A LastRunTime that does not parse as a date overrides the choice above with the N/A
            // status and image 3.
            if (!DateTime.TryParse(scheduleItem.LastRunTime, out lastActivity))
            {
              status = FmString.NA;
              imageIndex = 3;
            }
          }

          string repeats = null;
          string type = null;

          // Hourly matches as a substring, while the other types must match exactly after trimming
          // and lowering; any other type leaves the Type cell null.
          string type2 = scheduleItem.ScheduleType.Trim().ToLowerInvariant();

          if (type2.Contains("hourly")) { type = FmString.Hourly; }
          if (type2.Equals("daily")) { type = FmString.Daily; }
          if (type2.Equals("weekly")) { type = FmString.Weekly; }
          if (type2.Equals("monthly")) { type = FmString.Monthly; }

          repeats = scheduleManager.GetRepeatValueString(scheduleItem);

          var listViewItem =
          new ListViewItem
          {
            ImageIndex = imageIndex,
            Tag = scheduleItem,
            Text = scheduleItem.TaskName
          };

          listViewItem.SubItems.Add(scheduleItem.Status);
          listViewItem.SubItems.Add(type);
          listViewItem.SubItems.Add(repeats);
          listViewItem.SubItems.Add(scheduleItem.NextRunTime);
          listViewItem.SubItems.Add(scheduleItem.LastRunTime);
          listViewItem.SubItems.Add(status);

          // Only the file name of the command is shown, without its directory.
          listViewItem.SubItems.Add(Path.GetFileName(scheduleItem.TaskToRun));

          this.listViewSchedules.Items.Add(listViewItem);
        }

        // An empty result puts the no-information row into the schedules list, and the action and
        // menu code recognise that row by its text.
        if (this.listViewSchedules.Items.Count == 0)
        {
          ClearActivityList();
        }
      }
      catch (System.Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
      finally
      {
        //
        // Reselect the oject that user was viewing, otherwise go to start of list.
        //
        if (!string.IsNullOrEmpty(taskName))
        {
          // Matching is exact and case-sensitive on the row text. Setting Selected raises
          // ItemSelectionChanged, which reloads the activity list for that task.
          foreach (ListViewItem listViewItem in this.listViewSchedules.Items)
          {
            if (listViewItem.Text.Equals(taskName))
            {
              listViewItem.EnsureVisible();
              listViewItem.Selected = true;
              break;
            }
          }
        }
        else
        {
          // With nothing selected before, the first row in the ascending sort is selected.
          if (this.listViewSchedules.Items.Count > 0)
          {
            this.listViewSchedules.Items[0].Selected = true;
          }
        }

        //
        // Give user back access to the ListView
        //
        this.listViewSchedules.EndUpdate();
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    /// <summary>
    /// Empties the runs list and the log view, then adds the no-information row, with image 4 and
    /// no Tag, to the schedules list, where AddActionMenuItems and the context menus treat it as no
    /// selection.
    /// </summary>
    private void ClearActivityList()
    {
      //
      // Load the SCHEDULED ACTIVITY
      //
      this.listViewScheduledActivity.BeginUpdate();
      this.listViewScheduledActivity.Items.Clear();
      this.listViewScheduledActivity.EndUpdate();

      //
      // Remove the logEditor text from view 
      //
      this.richTextEditor.FullPath = null;
      this.richTextEditor.Clear();

      ListViewItem scheduleItem =
        new ListViewItem
        {
          Text = FmString.NoInformationToDisplay,
          ImageIndex = 4
        };

      this.listViewSchedules.Items.Add(scheduleItem);
    }

    /// <summary>
    /// Refresh the schedule detail ListView.
    /// </summary>
    /// <param name="nameList"></param>
    public void RefreshScheduledActivityList(List<string> nameList)
    {
      // Queries runs for every given name synchronously on the calling thread, which is the UI
      // thread when a selection change reaches here.
      Valmebex.Scheduler.ScheduleManager scheduleManager = new ScheduleManager(this.Computer);
      List<SchTasksResults> listActivities = scheduleManager.GetListActivitiesForSchedules(nameList);

      this.RefreshScheduledActivity(listActivities);
    }

    public void RefreshScheduledActivity(List<SchTasksResults> schedTasks)
    {
      Tm.TraceEnter(Tm.TraceFm);

      // Name, date and time together identify the selected run, since several runs of one task
      // share a name.
      string  taskName = null;
      string  date  = null;
      string  time  = null;

      try
      {
        //
        // Remove the items
        //
        this.listViewScheduledActivity.BeginUpdate();

        if (this.listViewScheduledActivity.SelectedItems.Count > 0)
        {
          taskName = this.listViewScheduledActivity.SelectedItems[0].Text;
          date     = this.listViewScheduledActivity.SelectedItems[0].SubItems[3].Text;
          time     = this.listViewScheduledActivity.SelectedItems[0].SubItems[4].Text;
        }

        this.listViewScheduledActivity.Items.Clear();

        //
        // Setup column headers
        //
        this.listViewScheduledActivity.Columns[0].Width = 150; // Name
        // Widths are reset on every refresh, so the wider layout from an earlier list containing
        // RC -1 does not carry over.
        this.listViewScheduledActivity.Columns[6].Width = 500; // Description

        //
        // Load the new list
        //
        foreach (SchTasksResults entry in schedTasks)
        {
          //
          // Each entry is a Row defined by SUBITEMS
          //
          var listViewItem = 
            new ListViewItem
            {
              ImageIndex = (entry.RC == 0) ? 0 : 2, // 0=Check, 2=Red X
              Tag = entry,
              Text = entry.Name
            };
          
          // Sub-items follow the column order Status, RC, start date, start time, duration and
          // description; the date and time use the current culture's short formats.
          listViewItem.SubItems.Add(GetStatus(entry.RC));
          listViewItem.SubItems.Add(entry.RC.ToString());
          listViewItem.SubItems.Add(entry.TimeStamp.ToShortDateString());
          listViewItem.SubItems.Add(entry.TimeStamp.ToShortTimeString());
          listViewItem.SubItems.Add(this.GetFormattedDuration(entry.ExecutionTime));
          listViewItem.SubItems.Add(entry.Description.ToString());
          
          this.listViewScheduledActivity.Items.Add(listViewItem);

          // Any entry with RC -1 narrows Name and widens Description for the whole list. The
          // literal 075 is decimal 75, since C# has no octal literals.
          if (-1 == entry.RC)
          {
            this.listViewScheduledActivity.Columns[0].Width = 075; // Name
            this.listViewScheduledActivity.Columns[6].Width = 1500; // Description
          }
        }
      }
      catch (System.Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
      finally
      {
        //
        // Reselect the oject that user was viewing, otherwise go to start of list.
        //
        if (!string.IsNullOrEmpty(taskName))
        {
          foreach (ListViewItem item in this.listViewScheduledActivity.Items)
          {
            // All three strings must match exactly for the row to be reselected; otherwise no row
            // is selected after the refresh.
            if (item.Text.Equals(taskName) && item.SubItems[3].Text.Equals(date) && item.SubItems[4].Text.Equals(time))
            {
              item.EnsureVisible();
              item.Selected = true;
              break;
            }
          }
        }
        else
        {
          if (this.listViewScheduledActivity.Items.Count > 0)
          {
            this.listViewScheduledActivity.Items[0].Selected = true;
          }
        }

        //
        // Give user back access to the ListView
        //
        this.listViewScheduledActivity.EndUpdate();

        // An empty list also empties the log view, since no selection change will do it.
        if (listViewScheduledActivity.Items.Count == 0)
        {
          // 
          // Clear logfile details if the list is empty
          //
          this.richTextEditor.Clear();
        }
      }
      
      Tm.TraceReturn(Tm.TraceFm);
    }

    /// <summary>
    /// Formats as days.hours:minutes:seconds: 1 day 2 h 3 min 4 s gives 1.02:03:04, and 45 s gives
    /// 0.00:00:45. Fractions of a second are dropped, and a formatting exception returns the empty
    /// string.
    /// </summary>
    private string GetFormattedDuration(TimeSpan timeSpan)
    {
      string formattedStopwatch = string.Empty;

      try
      {
        // http://msdn.microsoft.com/en-us/library/ms229332.aspx
        formattedStopwatch = string.Format("{0:d\\.hh\\:mm\\:ss}", timeSpan);
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }

      return formattedStopwatch;
    }

    /// <summary>
    /// Create a message for the First column.
    /// </summary>
    /// <param name="rc"></param>
    /// <returns></returns>
    private string GetStatus(int rc)
    {
      // Zero maps to Successful, and every other value, including -1, maps to Failed.
      string status = FmString.Successful;
      if (0 != rc)
      {
        status = string.Format(FmString.Failed);
      }

      return status;
    }

    private void listViewSchedules_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      // Only a selection, not a deselection, triggers a reload. Rows whose Tag is not a
      // ScheduleItem, such as placeholder rows, add no name.
      if (e.IsSelected && listViewSchedules.SelectedItems.Count > 0)
      {
        // Show the activity
        List<string> nameList = new List<string>();
        foreach (ListViewItem item in listViewSchedules.SelectedItems)
        {
          try
          {
            var original = item.Tag as Valmebex.Ux.Scheduling.ScheduleItem;
            if (original != null)
            {
              nameList.Add(original.TaskName);
            }
          }
          catch (Exception ec)
          {
            Tm.TraceException(Tm.TraceFm, ec);
          }
        }

        this.RefreshScheduledActivityList(nameList);
      }
  }

    /// <summary>
    /// An async void handler: the await resumes on the UI thread through the WinForms
    /// synchronization context, so the editor is updated there. Any exception during or after the
    /// load is caught below.
    /// </summary>
    private async void listViewSelectableItems_ItemSelectionChangedAsync(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      try
      {
        // 
        // Show the logfile snapshot details as requested.
        // 
        // Example:
        // 05172016-093513-0006-Distributions(Script).log
        // 05172016 - 09:35:13-0600-0006 - Distributions(Script).log
        //
        if (e.IsSelected && this.listViewScheduledActivity.SelectedItems.Count > 0)
        {
          // Nab the result item
          var item = this.listViewScheduledActivity.SelectedItems[0];
          var result = item.Tag as Valmebex.Scheduler.SchTasksResults;

          DpCommonRemote dpCommon = new DpCommonRemote();
          uint charsToRead = 0;
          string searchString = null;

          Tm.TraceInformation(Tm.TraceFm, string.Format("Load result file ={0} with default CodePage= {1}",
                              result.ResultsFilename,
                              System.Text.Encoding.Default.CodePage));

          // The file is read from the target computer by its name and credential; only the first
          // selected run is loaded.
          string logfileData = await dpCommon.LoadFileContentAsync(result.ResultsFilename,
                                                                   searchString,
                                                                   charsToRead,
                                                                   this.Computer.Name, Computer.Credential);

          var log = logfileData;

          // FullPath is set before the body, so it names the loaded file even when the content is
          // empty and the editor is cleared.
          this.richTextEditor.FullPath = result.ResultsFilename;
          if (string.IsNullOrEmpty(log))
          {
            this.richTextEditor.Clear();
          }
          else
          {
            this.richTextEditor.TextBody = log;
          }
        }
      }
      catch (Exception ec)
      {
        Tm.TraceException(Tm.TraceFm, ec);
      }
    }

    /// <summary>
    /// User selected a ListViewItem
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listViewSchedules_SelectedIndexChanged(object sender, EventArgs e)
    {
      //
      // Support MMC design to show menu choices
      // http://msdn.microsoft.com/en-us/library/192asezt.aspx
      //
      if (this.listViewSchedules.SelectedItems.Count == 0 || !ScheduleServiceIsRunning())
      {
        // With no selection or a stopped local service, the view's selection data is cleared
        // instead of building actions.
        this._schedulingFormView.SelectionData.Clear();
      }
      else
      {
        // Change and Run are left out when more than one row is selected.
        bool multipleSelected = (this.listViewSchedules.SelectedItems.Count > 1);
        AddActionMenuItems(multipleSelected);
      }
    }

    /// <summary>
    /// User selected a ListViewItem
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listViewScheduledActivity_SelectedIndexChanged(object sender, EventArgs e)
    {
      //
      // Support MMC design to show menu choices
      // http://msdn.microsoft.com/en-us/library/192asezt.aspx
      //
      if (this.listViewScheduledActivity.SelectedItems.Count == 0 || !ScheduleServiceIsRunning())
      {
        this._schedulingFormView.SelectionData.Clear();
      }
      else
      {
        // The group is rebuilt only if AddActionMenuItems already put it into the pane; otherwise
        // selecting a run adds no actions. Removing the group and adding it again makes the pane
        // show the re-enabled Delete item.
        if (this._schedulingFormView.ActionsPaneItems.Contains(this._activityActionGroup))
        {
          this._schedulingFormView.ActionsPaneItems.Remove(this._activityActionGroup);

          // http://msdn.microsoft.com/en-us/library/16s3s6za.aspx
          this._activityActionGroup.Items.Clear();
          this._schedulesAndActivityActions[SchedulesAndActivityActions.DeleteTheScheduledActivity].Enabled = true;
          this._activityActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.DeleteTheScheduledActivity]);
          this._schedulingFormView.ActionsPaneItems.Add(this._activityActionGroup);
        }
      }
    }

    /// <summary>
    /// Opens the scheduler wizard with only cmdType set in its context, unlike
    /// HandleChangeSchedule, which fills the context from the selected schedule; the list reloads
    /// only when the dialog returns OK.
    /// </summary>
    private async void listViewSchedules_DoubleClick(object sender, EventArgs e)
    {
      try
      {
        LocalSchedulerWizard wizard = new LocalSchedulerWizard(this.Computer.NodeInstanceId);

        await wizard.RefreshAsync(this.Computer == null ? string.Empty : this.Computer.Name);

        wizard.Form.Context["cmdType"] = @"POSHCmd";

        DialogResult result = this._schedulingFormView.ScopeNode.SnapIn.Console.ShowDialog(wizard.Form);
        if (result == DialogResult.OK)
        {
          this.RefreshDisplay();
        }
      }
      catch (Exception ec)
      {
        Tm.TraceException(Tm.TraceFm, ec);
      }
    }

    /// <summary>
    /// Joins the selected row texts with newlines, and an empty string means nothing is selected.
    /// Callers search the result for the no-information text.
    /// </summary>
    private string GetSelectedItemsSchedules()
    {
      var sb = new StringBuilder();

      foreach(ListViewItem item in listViewSchedules.SelectedItems)
      {
        sb.Append(item.Text + "\n");
      }

      return sb.ToString();
    }

    /// <summary>
    /// Returns the Tag of the first selected row that has one, cast to ScheduleItem. The result is
    /// null if no selected row has a Tag or that Tag is of another type.
    /// </summary>
    private ScheduleItem GetFirstSelectedSchedule()
    {
      ScheduleItem firstSelectedSchedule = null;

      foreach (ListViewItem listViewItem in listViewSchedules.SelectedItems)
      {
        if (listViewItem.Tag != null)
        {
          firstSelectedSchedule = listViewItem.Tag as ScheduleItem;
          break;
        }
      }

      return firstSelectedSchedule;
    }

    /// <summary>
    /// Builds the same newline-joined form as GetSelectedItemsSchedules, but for the runs list.
    /// </summary>
    private string GetSelectedItemsScheduledActivity()
    {
      var sb = new StringBuilder();

      foreach (ListViewItem item in listViewScheduledActivity.SelectedItems)
      {
        sb.Append(item.Text + "\n");
      }

      return sb.ToString();
    }

    /// <summary>
    /// Clears the whole actions pane first, so a selection that includes the no-information row
    /// leaves the pane empty. Otherwise it adds the schedules group, then the activity group, whose
    /// Delete item is enabled only while a run is selected.
    /// </summary>
    private void AddActionMenuItems(bool multipleSelected)
    {
      bool enableMenuItemSet = true;

      this._schedulingFormView.ActionsPaneItems.Clear();

      var selectedItems = GetSelectedItemsSchedules();
      if (!string.IsNullOrEmpty(selectedItems))
      {
        // Matching uses a lowered substring of the joined names, so selecting a task together with
        // the no-information row still withholds all actions.
        string task = selectedItems.Trim().ToLowerInvariant();
        string none = FmString.NoInformationToDisplay.Trim().ToLowerInvariant();
        if (task.Contains(none))
        {
          enableMenuItemSet = false;
        }
      }

      if (enableMenuItemSet)
      {
        this._schedulesActionGroup.Items.Clear();

        _schedulesActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.DeleteTheSchedule]);

        var scheduleItem = GetFirstSelectedSchedule();

        // && binds tighter than ||, so Enable is offered when NextRunTime or Status equals the
        // Disabled text, ignoring case, and Disable is offered otherwise. With no ScheduleItem
        // both sides are false, and Disable is offered.
        if (scheduleItem != null &&
            !string.IsNullOrEmpty(scheduleItem.NextRunTime) &&
             scheduleItem.NextRunTime.Equals(FmString.Disabled, StringComparison.CurrentCultureIgnoreCase) || 
             scheduleItem != null && 
             scheduleItem.Status.Equals(FmString.Disabled, StringComparison.CurrentCultureIgnoreCase))
        {
          _schedulesActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.Enable]);
        }
        else
        {
          _schedulesActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.Disable]);
        }

        if (!multipleSelected)
        {
          // Enable this feature only if using English language. Our .NET code was designed in English with
          // the contents of the .hta file being in English. This is a hack to get the code to work in I18N.
          if (Valmebex.Common.I18N.EnglishLocale())
          {
            _schedulesActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.ChangeTheSchedule]);
          }
          // Run acts on the first selected schedule only, which is why it is offered just for a
          // single selection.
          _schedulesActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.RunTheScheduleNow]);
        }

        _schedulingFormView.ActionsPaneItems.Add(this._schedulesActionGroup);

        // We will always enabled this option
        this._activityActionGroup.Items.Clear();

        this._schedulesAndActivityActions[SchedulesAndActivityActions.DeleteTheScheduledActivity].Enabled = (this.listViewScheduledActivity.SelectedItems.Count > 0);

        this._activityActionGroup.Items.Add(this._schedulesAndActivityActions[SchedulesAndActivityActions.DeleteTheScheduledActivity]);

        _schedulingFormView.ActionsPaneItems.Add(this._activityActionGroup);
      }
    }

    /// <summary>
    /// Dispatches on the tag strings set in InitializeActions and used by the context-menu clicks,
    /// and an unknown string does nothing. When HandleDeleteSchedule has already started a refresh,
    /// the RefreshDisplay call after it does nothing because a refresh is in flight. ChangeSchedule
    /// refreshes itself, and only on OK.
    /// </summary>
    internal async Task HandleAction(string p)
    {
      try
      {
        switch (p)
        {
          case "RunSchedule":
            {
              this.HandleRunSchedule();

              //
              // Update list with new data
              //
              RefreshDisplay();    

              break;
            }
          case "DeleteScheduledActivity":
          {
            this.HandleDeleteScheduledActivity();
              
              //
              // Update list with new data
              //
              RefreshDisplay();

              break;
          }
          case "EnableSchedule":
            {
              this.HandleEnableSchedule();

              //
              // Update list with new data
              //
              RefreshDisplay();

              break;
            }
          case "DisableSchedule":
            {
              this.HandleDisableSchedule();

              //
              // Update list with new data
              //
              RefreshDisplay();

              break;
            }
            case "DeleteSchedule":
              {
                this.HandleDeleteSchedule();

                //
                // Update list with new data
                //
                RefreshDisplay();

                break;
              }
            case "ChangeSchedule":
              await this.HandleChangeSchedule();

              break;
        }
      }
      catch (Exception ec)
      {
        Tm.TraceException(Tm.TraceFm, ec);
      }
    }

    /// <summary>
    /// Asks once for all selected rows, then for each row deletes the task, its files and its
    /// activity entries before removing the row.
    /// </summary>
    private void HandleDeleteSchedule()
    {
      try
      {
        string question = null;
        if (listViewSchedules.SelectedItems.Count > 1)
        {
          question = FmString.DoYouReallyWishToDeleteTheseTasks;
        }
        else if (listViewSchedules.SelectedItems.Count > 0)
        {
          question = FmString.DoYouReallyWishToDeleteThisTask;
        }

        DialogResult result = MessageHandler.DisplayQuestionYesNo(question, null);

        if (DialogResult.Yes == result)
        {
          var scheduleManager = new ScheduleManager(this.Computer);

          Valmebex.Ux.Scheduling.ScheduleItem scheduleItem = null;

          foreach (
            ListViewItem listViewItem in this.listViewSchedules.SelectedItems)
          {
            scheduleItem = listViewItem.Tag as Valmebex.Ux.Scheduling.ScheduleItem;
            if (scheduleItem != null)
            {
              scheduleManager.DeleteSchedule(scheduleItem.TaskName);  
              scheduleManager.DeleteScheduleFiles(scheduleItem.TaskName);
              scheduleManager.DeleteScheduleActivityEntries(scheduleItem.TaskName);
            }

            // The row is removed even when its Tag is not a ScheduleItem.
            this.listViewSchedules.Items.Remove(listViewItem);
          }
          
          // An emptied list gets the no-information row; otherwise a refresh reloads the remaining
          // schedules.
          if (this.listViewSchedules.Items.Count == 0)
          {
            ClearActivityList();
          }
          else
          {
            //
            // Update list with new data
            //
            RefreshDisplay();
          }
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    /// <summary>
    /// Display the scheduler wizard for the selected schedule.
    /// </summary>
    private async Task HandleChangeSchedule()
    {
      // Any exception, such as a command file without the expected markers or a selected row
      // without a ScheduleItem, is caught below, and no wizard is shown.
      try
      {
        if (this.listViewSchedules.SelectedItems.Count > 0)
        {
          var scheduleManager = new ScheduleManager(this.Computer);
          var scheduleItem = this.listViewSchedules.SelectedItems[0].Tag as Valmebex.Ux.Scheduling.ScheduleItem;

          // Schtasks /create /f pipes this to schtasks.exe
          string cmdFilename = scheduleManager.GetCmdFilename(scheduleItem.TaskName);
          string cmdFileContents = scheduleManager.ReadAllText(cmdFilename, Encoding.Default);

          string taskCmdFilename = null;
          string taskPsFilename = null;

          // Get the actual content to manipulate UI
          string taskFileContents = null;

          // Derive item description from cmdFileContents
          string description = null;
          bool isPowerShellPresentation = false;

          taskCmdFilename = scheduleManager.GetTaskCmdFilename(scheduleItem.TaskName);
          taskPsFilename = scheduleManager.GetTaskPsFilename(scheduleItem.TaskName);

          if (!string.IsNullOrEmpty(cmdFileContents))
          {
            // The substring starts four characters after /d=, and its length is the distance from
            // /d= to the next double quote minus two. With /d= at index 10 and that quote at 20,
            // it takes 8 characters from index 14, covering indices 14 to 21, and UnQuote then
            // strips surrounding quotes.
            int start = cmdFileContents.IndexOf("/d=");
            int end = cmdFileContents.IndexOf('"', start + 4);
            int len = (end - start) - 2;

            description = cmdFileContents.Substring(start + 4, len);
            description = Valmebex.Common.StringUtils.UnQuote(description); // Remove leading and trailing quotes

            taskFileContents = scheduleManager.ReadAllText(taskCmdFilename, Encoding.Default);
            if (!string.IsNullOrWhiteSpace(taskFileContents)
              && !string.IsNullOrWhiteSpace(taskPsFilename))
            {
              // The command is treated as PowerShell when the task command file mentions the
              // PowerShell file name, ignoring case. The wizard then gets the PowerShell file's
              // text and cmdType POSHCmd; otherwise it gets the command text and DPCmd.
              isPowerShellPresentation = taskFileContents.ToLowerInvariant().Contains(taskPsFilename.ToLowerInvariant());
              if (isPowerShellPresentation)
              {
                taskFileContents = scheduleManager.ReadAllText(taskPsFilename, Encoding.Default);
              }
            }
          }
          else
          {
            taskFileContents = string.Empty;
            description = string.Empty;
          }

          //
          // Convert from IComputer to FMScopeNode
          // NodeInstanceId is used to determine behavior of Wizard
          //
          Guid nodeInstanceId = Guid.Empty;
          // Without a scope node the wizard is created with Guid.Empty.
          if (MyScopeNode != null)
          {
            nodeInstanceId = MyScopeNode.NodeInstanceId;
          }

          LocalSchedulerWizard wizard = new LocalSchedulerWizard(nodeInstanceId);

          await wizard.RefreshAsync(this.Computer == null ? string.Empty : this.Computer.Name);

          //
          // Pass control from scheduling display to LocalSchedulerWizard
          //
          wizard.Form.Context["taskName"] = scheduleItem.TaskName;
          wizard.Form.Context["taskFilename"] = cmdFilename;
          wizard.Form.Context["description"] = description;
          wizard.Form.Context["startDate"] = scheduleItem.StartDate.ToString();
          wizard.Form.Context["startTime"] = scheduleItem.StartTime.ToString();
          // The endTime key is written only when RepeatUntilDuration is non-null.
          if (scheduleItem.RepeatUntilDuration != null)
          {
            wizard.Form.Context["endTime"] = scheduleItem.RepeatUntilDuration.ToString();
          }

          wizard.Form.Context["commandFileContents"] = taskFileContents;
          wizard.Form.Context["days"] = scheduleItem.Days;
          wizard.Form.Context["months"] = scheduleItem.Months;

          // This maps back to the page that defines the control that will set the 
          // state machine context element 'scheduleType'
          // <meta name="id" content="Local_Period"/>
          // Daily
          wizard.Form.Context["change"] = "true";
          wizard.Form.Context["cmdType"] = isPowerShellPresentation ? "POSHCmd" : "DPCmd";

          string schedType = null;
          string schedType2 = scheduleItem.ScheduleType.Trim().ToLowerInvariant();

          if (schedType2.Contains("hourly")) { schedType = "hourly"; }
          if (schedType2.Equals("daily")) { schedType = "daily"; }
          if (schedType2.Equals("weekly")) { schedType = "weekly"; }
          if (schedType2.Equals("monthly")) { schedType = "monthly"; }

          // An unrecognised type falls back to daily, so the wizard receives one of the four
          // values.
          if (null == schedType)
          {
            Tm.TraceError(Tm.TraceFm, 0, "Incorrect schedule type {0}", schedType2);
            schedType = "daily";
          }

          wizard.Form.Context["scheduleType"] = schedType;
          wizard.Form.Context["repeatEvery"] = scheduleItem.RepeatEvery;

          // The dialog goes through the console of the snap-in cast to ExtensibleComputerSnapIn,
          // and an OK result reloads the schedules.
          DialogResult result = ((ExtensibleComputerSnapIn)_schedulingFormView.ScopeNode.SnapIn).Console.ShowDialog(wizard.Form);

          if (result == DialogResult.OK)
          {
            this.RefreshDisplay();
          }
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    private void HandleRunSchedule()
    {
      try
      {
        // Starts only the first selected schedule that has a ScheduleItem Tag. If no selected row
        // has one, reading TaskName throws, and the catch ends the method.
        if (this.listViewSchedules.SelectedItems.Count > 0)
        {
          var scheduleManager = new ScheduleManager(this.Computer);
          var scheduleItem = this.GetFirstSelectedSchedule();
          scheduleManager.RunSchedule(scheduleItem.TaskName);
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    private void HandleEnableSchedule()
    {
      try
      {
        // Enables each selected schedule in turn and skips rows without a ScheduleItem Tag; a
        // failure stops the ones after it.
        if (this.listViewSchedules.SelectedItems.Count > 0)
        {
          var scheduleManager = new ScheduleManager(this.Computer);

          ScheduleItem scheduleItem = null;

          foreach (
            ListViewItem listViewItem in this.listViewSchedules.SelectedItems)
          {
            scheduleItem = listViewItem.Tag as Valmebex.Ux.Scheduling.ScheduleItem;
            if (scheduleItem != null)
            {
              scheduleManager.EnableSchedule(scheduleItem.TaskName);
            }
          }
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    private void HandleDisableSchedule()
    {
      try
      {
        // Disables each selected schedule in turn and skips rows without a ScheduleItem Tag; a
        // failure stops the ones after it.
        if (this.listViewSchedules.SelectedItems.Count > 0)
        {
          var scheduleManager = new ScheduleManager(this.Computer);

          ScheduleItem scheduleItem = null;

          foreach (
            ListViewItem listViewItem in this.listViewSchedules.SelectedItems)
          {
            scheduleItem = listViewItem.Tag as Valmebex.Ux.Scheduling.ScheduleItem;
            if (scheduleItem != null)
            {
              scheduleManager.DisableSchedule(scheduleItem.TaskName);
            }
          }
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    /// <summary>
    /// Collects the Tags of all selected runs and deletes them in one DeleteScheduleActivity call.
    /// The runs list itself is not edited here.
    /// </summary>
    private void HandleDeleteScheduledActivity()
    {
      try
      {
        string question = null;
        if (listViewScheduledActivity.SelectedItems.Count > 1)
        {
          question = FmString.DoYouReallyWishToDeleteTheseItems;
        }
        else if (listViewScheduledActivity.SelectedItems.Count > 0)
        {
          question = FmString.DoYouReallyWishToDeleteThisItem;
        }

        DialogResult result = MessageHandler.DisplayQuestionYesNo(question, null);

        if (DialogResult.Yes == result)
        {
          Valmebex.Scheduler.ScheduleManager scheduleManager = new ScheduleManager(this.Computer);

          List<SchTasksResults> schedTaskList = new List<SchTasksResults>();

          SchTasksResults schedTaskItem = null;

          foreach (ListViewItem listViewItem in this.listViewScheduledActivity.SelectedItems)
          {
            schedTaskItem = listViewItem.Tag as Valmebex.Scheduler.SchTasksResults;
            schedTaskList.Add(schedTaskItem);
          }

          scheduleManager.DeleteScheduleActivity(schedTaskList);
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    /// <summary>
    /// Check to see if the Schedule service on WinNode is running or not.
    /// </summary>
    private bool ScheduleServiceIsRunning()
    {
      // Queries the service named schedule on the local machine, not on Computer. Any state other
      // than Running, such as StartPending, counts as not running.
      bool running = false;

      ServiceController winSchedule = new ServiceController("schedule");

      if (ServiceControllerStatus.Running == winSchedule.Status)
      {
        running = true;
      }

      return running;
    }

    #endregion

    #region Event Handlers
    private void SchedulingControl_Load(object sender, EventArgs e)
    {
      // The constructor's row says whether the service runs; while it does not, it stays.
      if (!ScheduleServiceIsRunning())
        return;

      //
      // Clear local display
      //
      this.listViewSchedules.Items.Clear();

      // This row replaces the one set up in the constructor until RefreshDisplay fills the list.
      ListViewItem scheduleItem =
        new ListViewItem
        {
          Text = FmString.InProgress2,
          ImageIndex = 4
        };

      this.listViewSchedules.Items.Add(scheduleItem);

      //
      // Fill local display
      //
      RefreshDisplay();
    }

    /// <summary>
    /// Clears the designer's items and builds new ones on every opening, wiring each click to a
    /// HandleAction tag. Opening is cancelled when nothing is selected or the no-information row is
    /// part of the selection.
    /// </summary>
    private void contextMenuStrip_Schedule_Opening(object sender, CancelEventArgs e)
    {
      contextMenuStrip_Schedule.Items.Clear();
      ToolStripMenuItem menu = null;

      bool enableMenuItem = true;

      var selectedItems = GetSelectedItemsSchedules();
      if (string.IsNullOrEmpty(selectedItems))
      {
        enableMenuItem = false;
      }
      else
      {
        string task = selectedItems.Trim().ToLowerInvariant();
        string none = FmString.NoInformationToDisplay.Trim().ToLowerInvariant();
        if (task.Contains(none))
        {
          enableMenuItem = false;
        }
      }

      if (!enableMenuItem)
      {
        e.Cancel = true;
        return;
      }

      menu = new ToolStripMenuItem();
      menu.Name = "toolStripMenuItemDelete";
      menu.Text = FmString.DeleteShortcut;
      menu.Click += new EventHandler(toolStripMenuItemDelete_Click);
      menu.Enabled = true;
      contextMenuStrip_Schedule.Items.Add(menu);
      
      var scheduleItem = GetFirstSelectedSchedule();

      // Unlike the actions pane, this menu offers Enable only when NextRunTime equals the Disabled
      // text; Status is not checked.
      if (scheduleItem != null && 
          !string.IsNullOrEmpty(scheduleItem.NextRunTime) && 
           scheduleItem.NextRunTime.Equals(FmString.Disabled, StringComparison.CurrentCultureIgnoreCase))
      {
        menu = new ToolStripMenuItem();
        menu.Name = "toolStripMenuItemEnable";
        menu.Text = FmString.Enable;
        menu.Click += new EventHandler(toolStripMenuItemEnable_Click);
        menu.Enabled = true;
        contextMenuStrip_Schedule.Items.Add(menu);
      }
      else
      {
        menu = new ToolStripMenuItem();
        menu.Name = "toolStripMenuItemDisable";
        menu.Text = FmString.Disable;
        menu.Click += new EventHandler(toolStripMenuItemDisable_Click);
        menu.Enabled = true;
        contextMenuStrip_Schedule.Items.Add(menu);
      }

      // Change and Run are offered only when a single schedule is selected.
      bool multipleSelected = (listViewSchedules.SelectedItems.Count > 1);
      if (!multipleSelected)
      {
        // Enable this feature only if using English language. Our .NET code was designed in English with
        // the contents of the .hta file being in English. This is a hack to get the code to work in I18N.
        if (Valmebex.Common.I18N.EnglishLocale())
        {
          menu = new ToolStripMenuItem();
          menu.Name = "toolStripMenuItemChange";
          menu.Text = FmString.ChangeShortcut;
          menu.Click += new EventHandler(toolStripMenuItemChange_Click);
          menu.Enabled = true;
          contextMenuStrip_Schedule.Items.Add(menu);
        }

        menu = new ToolStripMenuItem();
        menu.Name = "toolStripMenuItemRun";
        menu.Text = FmString.Run;
        menu.Click += new EventHandler(toolStripMenuItemRun_Click);
        menu.Enabled = true;
        contextMenuStrip_Schedule.Items.Add(menu);
      }
    }

    /// <summary>
    /// These async void handlers await HandleAction, which catches its own exceptions, so none
    /// reach the message loop.
    /// </summary>
    private async void toolStripMenuItemDelete_Click(object sender, EventArgs e)
    {
      await HandleAction("DeleteSchedule");
    }

    private async void toolStripMenuItemEnable_Click(object sender, EventArgs e)
    {
      await HandleAction("EnableSchedule");
    }

    private async void toolStripMenuItemDisable_Click(object sender, EventArgs e)
    {
      await HandleAction("DisableSchedule");
    }

    private async void toolStripMenuItemChange_Click(object sender, EventArgs e)
    {
      await HandleAction("ChangeSchedule");
    }

    private async void toolStripMenuItemRun_Click(object sender, EventArgs e)
    {
      await HandleAction("RunSchedule");
    }

    /// <summary>
    /// Whether this menu opens depends on the schedules list selection, not the runs list. When it
    /// opens, it holds one Delete item that routes to DeleteScheduledActivity.
    /// </summary>
    private void contextMenuStrip_ScheduledActivity_Opening(object sender, CancelEventArgs e)
    {
      contextMenuStrip_ScheduledActivity.Items.Clear();
      ToolStripMenuItem menu = null;

      bool enableMenuItem = true;

      var selectedItems = GetSelectedItemsSchedules();
      if (string.IsNullOrEmpty(selectedItems))
      {
        enableMenuItem = false;
      }
      else
      {
        string task = selectedItems.Trim().ToLowerInvariant();
        string none = FmString.NoInformationToDisplay.Trim().ToLowerInvariant();
        if (task.Contains(none))
        {
          enableMenuItem = false;
        }
      }

      if (!enableMenuItem)
      {
        e.Cancel = true;
        return;
      }

      menu = new ToolStripMenuItem();
      menu.Name = "toolStripMenuItemScheduledActivity";
      menu.Text = FmString.DeleteShortcut;
      menu.Click += new EventHandler(toolStripMenuItemScheduledActivity_Click);
      menu.Enabled = true;
      contextMenuStrip_ScheduledActivity.Items.Add(menu);
    }

    private async void toolStripMenuItemScheduledActivity_Click(object sender, EventArgs e)
    {
      await HandleAction("DeleteScheduledActivity");
    }
    #endregion
  }
}
