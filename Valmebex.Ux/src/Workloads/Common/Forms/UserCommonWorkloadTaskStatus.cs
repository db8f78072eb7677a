/*
 * Displays one workload task's status in a scrolling host panel, with a summary control on top and
 * a details control beneath it that can be shown or hidden. A toolbar offers a summary/details
 * switch, an error-details dialog, and a track/navigate mode with previous and next buttons.
 * InitializeTaskStatus is the entry point: a task builds both panels and records their heights,
 * and null shows a "no task" label. Navigation works only when the host has set all three
 * delegates, and the Mode button's text records whether tracking is on. The summary control calls
 * NotifyOperationComplete back so that the toolbar can be re-evaluated once its content is in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dp.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Ux.Wizards;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    #region Class UserCommonWorkloadTaskStatus

    /// <summary>
    /// 'UserCommonWorkloadTaskStatus' class represents the user control used to display task results.
    /// </summary>
    public class UserCommonWorkloadTaskStatus : UserControl
    {
        #region Fields

        //Sth useful for part and workload
        private WorkloadTask _myItem;
        private UserCommonWorkloadTaskStatusTop _top; //Summary
        private UserCommonWorkloadTaskStatusBottom _bottom; //Details

        //Height
        private int _topHeight;
        private int _bottomHeight;
        /// <summary>
        /// The collapsed height is the top height plus 25, and the expanded height is the top plus
        /// bottom heights plus 25. Both are set only in SetupPanels and are read by
        /// UpdateBottomPanelVisibility.
        /// </summary>
        private int _hiddenHeight;
        private int _visibleHeight;
        /// <summary>
        /// The wider of the two panels plus 4 pixels, applied as this control's width.
        /// </summary>
        private int _width;

        /// <summary>
        /// The action used to notify user the navigator 
        /// </summary>
        public Action<int> Navigator;
        /// <summary>
        /// The function used to clarify user's navigation limits
        /// </summary>
        public Func<WorkloadItemIndex> NavigatorLimit;
        /// <summary>
        /// The action used for user to execute track(true) or navigate(false) mode
        /// </summary>
        public Action<bool> NavigateToCurrent;

        #endregion

        #region UI Definition

        private IContainer components = null;
        private ToolStrip toolStrip1;
        private Panel panelControlHost;
        private ToolStripLabel toolStripLabelView;
        private ToolStripDropDownButton toolStripDropDownButtonView;
        private ToolStripMenuItem summaryToolStripMenuItem;
        private ToolStripMenuItem detailedToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonErrorDetails;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel toolStripLabelIndex;
        private ToolStripLabel toolStripLabelMode;
        private ToolStripDropDownButton toolStripDropDownButtonMode;
        private ToolStripMenuItem toolStripMenuItemTrack;
        private ToolStripMenuItem toolStripMenuItemNavigate;
        private ToolStripButton toolStripButtonPrev;
        private ToolStripButton toolStripButtonNext;

        #endregion

        #region Designer
        /// <summary>
        /// This only builds the toolbar and the empty host panel; content appears after
        /// InitializeTaskStatus.
        /// </summary>
        public UserCommonWorkloadTaskStatus()
        {
            InitializeComponent();
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both drop-downs wire DropDownItemClicked to copy the chosen item's text and tag, while
        /// each menu item's own Click performs the action. One selection therefore runs two
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof (UserCommonWorkloadTaskStatus));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelMode = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDropDownButtonMode = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItemTrack = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNavigate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButtonPrev = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelIndex = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelView = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDropDownButtonView = new System.Windows.Forms.ToolStripDropDownButton();
            this.summaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detailedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonErrorDetails = new System.Windows.Forms.ToolStripButton();
            this.panelControlHost = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripLabelMode,
                this.toolStripDropDownButtonMode,
                this.toolStripButtonPrev,
                this.toolStripButtonNext,
                this.toolStripLabelIndex,
                this.toolStripSeparator2,
                this.toolStripLabelView,
                this.toolStripDropDownButtonView,
                this.toolStripSeparator1,
                this.toolStripButtonErrorDetails});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripLabelMode
            // 
            this.toolStripLabelMode.Name = "toolStripLabelMode";
            resources.ApplyResources(this.toolStripLabelMode, "toolStripLabelMode");
            // 
            // toolStripDropDownButtonMode
            // 
            this.toolStripDropDownButtonMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripMenuItemTrack,
                this.toolStripMenuItemNavigate});
            resources.ApplyResources(this.toolStripDropDownButtonMode, "toolStripDropDownButtonMode");
            this.toolStripDropDownButtonMode.Name = "toolStripDropDownButtonMode";
            this.toolStripDropDownButtonMode.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButtonMode_DropDownItemClicked);
            // 
            // toolStripMenuItemTrack
            // 
            this.toolStripMenuItemTrack.Name = "toolStripMenuItemTrack";
            resources.ApplyResources(this.toolStripMenuItemTrack, "toolStripMenuItemTrack");
            this.toolStripMenuItemTrack.Click += new System.EventHandler(this.toolStripMenuItemTrack_Click);
            // 
            // toolStripMenuItemNavigate
            // 
            this.toolStripMenuItemNavigate.Name = "toolStripMenuItemNavigate";
            resources.ApplyResources(this.toolStripMenuItemNavigate, "toolStripMenuItemNavigate");
            this.toolStripMenuItemNavigate.Click += new System.EventHandler(this.toolStripMenuItemNavigate_Click);
            // 
            // toolStripButtonPrev
            // 
            this.toolStripButtonPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPrev, "toolStripButtonPrev");
            this.toolStripButtonPrev.Name = "toolStripButtonPrev";
            this.toolStripButtonPrev.Click += new System.EventHandler(this.toolStripButtonPrev_Click);
            // 
            // toolStripButtonNext
            // 
            this.toolStripButtonNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonNext, "toolStripButtonNext");
            this.toolStripButtonNext.Name = "toolStripButtonNext";
            this.toolStripButtonNext.Click += new System.EventHandler(this.toolStripButtonNext_Click);
            // 
            // toolStripLabelIndex
            // 
            this.toolStripLabelIndex.Name = "toolStripLabelIndex";
            resources.ApplyResources(this.toolStripLabelIndex, "toolStripLabelIndex");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripLabelView
            // 
            this.toolStripLabelView.Name = "toolStripLabelView";
            resources.ApplyResources(this.toolStripLabelView, "toolStripLabelView");
            // 
            // toolStripDropDownButtonView
            // 
            this.toolStripDropDownButtonView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.summaryToolStripMenuItem,
                this.detailedToolStripMenuItem});
            resources.ApplyResources(this.toolStripDropDownButtonView, "toolStripDropDownButtonView");
            this.toolStripDropDownButtonView.Name = "toolStripDropDownButtonView";
            this.toolStripDropDownButtonView.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButtonView_DropDownItemClicked);
            // 
            // summaryToolStripMenuItem
            // 
            this.summaryToolStripMenuItem.Name = "summaryToolStripMenuItem";
            resources.ApplyResources(this.summaryToolStripMenuItem, "summaryToolStripMenuItem");
            this.summaryToolStripMenuItem.Click += new System.EventHandler(this.summaryToolStripMenuItem_Click);
            // 
            // detailedToolStripMenuItem
            // 
            this.detailedToolStripMenuItem.Name = "detailedToolStripMenuItem";
            resources.ApplyResources(this.detailedToolStripMenuItem, "detailedToolStripMenuItem");
            this.detailedToolStripMenuItem.Click += new System.EventHandler(this.detailedToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonErrorDetails
            // 
            resources.ApplyResources(this.toolStripButtonErrorDetails, "toolStripButtonErrorDetails");
            this.toolStripButtonErrorDetails.Name = "toolStripButtonErrorDetails";
            this.toolStripButtonErrorDetails.Click += new System.EventHandler(this.toolStripButtonErrorDetails_Click);
            // 
            // panelControlHost
            // 
            this.panelControlHost.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.panelControlHost, "panelControlHost");
            this.panelControlHost.Name = "panelControlHost";
            // 
            // UserCommonWorkloadTaskStatus
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panelControlHost);
            this.Controls.Add(this.toolStrip1);
            this.Name = "UserCommonWorkloadTaskStatus";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Properties
        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize to create the user control.
        /// 'UserCommonWorkloadTaskStatus' class is the entry of common task status user control.
        /// </summary>
        /// <param name="item">The task item reference.</param>
        public void InitializeTaskStatus(WorkloadTask item)
        {
            try
            {
                // Assign
                _myItem = item;

                // A null task takes the empty-panel path, so callers can pass null to clear the
                // display.
                if (_myItem != null)
                {
                    // Create
                    SetupPanels();
                }
                else
                {
                    // "no task" page while initializing
                    SetupEmptyPanel();
                }
            }
            catch (Exception ex)
            {
                // Failures are traced and swallowed, so the panel can be left partly built.
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        //Setup navigation buttons
        public void SetupNavigation()
        {
            // Enable "track|navigate" and "prev|next report" if needed
            if (CheckNavigatorAvailability())
            {
                // In tracking mode the previous and next buttons and the index label are hidden,
                // because the host follows the current item.
                if (IsInTrackingMode())
                {
                    SetupNavigationButtons(null);
                    SetupIndexLabel(null);
                }
                else
                {
                    // The host reports the current position. SetupNavigationButtons then sets
                    // Enabled again and also sets Visible, hiding both buttons when the index is
                    // negative or the total is below 1.
                    WorkloadItemIndex itemIndex = NavigatorLimit();
                    toolStripButtonPrev.Enabled = itemIndex.bPrevMore;
                    toolStripButtonNext.Enabled = itemIndex.bNextMore;
                    SetupNavigationButtons(itemIndex);
                    SetupIndexLabel(itemIndex);
                }
            }
            else
            {
                // Without all three delegates the Mode button shows the tracking text but is
                // disabled. IsInTrackingMode still returns false, because it also requires the
                // delegates.
                toolStripDropDownButtonMode.Text = FmString.StatusModeTrack;
                toolStripDropDownButtonMode.Enabled = false;
                SetupNavigationButtons(null);
                SetupIndexLabel(null);
            }
        }

        //Setup summary panel
        public void SetupPanels()
        {
            try
            {
                // Clears existing controls
                panelControlHost.Controls.Clear();
                panelControlHost.AutoScroll = true;

                // Add top panel with content
                _top = new UserCommonWorkloadTaskStatusTop(_myItem, null, null,
                    new OperationCompleteAction(NotifyOperationComplete));
                // The top control is built with null for two arguments and NotifyOperationComplete
                // as its completion callback; its Height is read right after construction.
                _topHeight = _top.Height;

                //Setup height
                _hiddenHeight = _topHeight + 25;

                // Add bottom panel with content
                _bottom = new UserCommonWorkloadTaskStatusBottom(_myItem);
                _bottomHeight = _bottom.Height;

                // Add to current height and width
                _visibleHeight = _topHeight + _bottomHeight + 25;
                // Example: with a top of 120 and a bottom of 300, the collapsed height is 145, the
                // expanded height is 445, and the details start at y = 121, one pixel below the
                // summary.
                _bottom.Location = new Point(0, _topHeight + 1);

                // Example: with widths of 400 and 380 the control becomes 404 wide.
                _width = ((_top.Width >= _bottom.Width) ? _top.Width : _bottom.Width) + 4;

                // Add controls to panel
                panelControlHost.Controls.Add(_top);
                panelControlHost.Controls.Add(_bottom);

                // Re-size
                this.Width = _width;
                this.Height = _hiddenHeight;
                // The control always starts collapsed; the View button's state below decides
                // whether it expands.
                _bottom.Visible = false;

                //Navigation
                SetupNavigation();
                // Availability is judged before the summary's content finishes;
                // NotifyOperationComplete repeats the check later.
                toolStripButtonErrorDetails.Enabled = CheckErrorDetailsAvailability();

                // Summary/details
                // Enable "summary/details" only when status of current item is "complete", and the summary/details to display content.
                Boolean state = CheckBottomPanelAvailability();
                toolStripLabelView.Enabled = state;
                toolStripDropDownButtonView.Enabled = state;
                // When details cannot be shown, the view is forced back to Summary so that the
                // button text matches the collapsed panel.
                if (!state)
                {
                    toolStripDropDownButtonView.Text = FmString.Summary;
                    UpdateBottomPanelVisibility(false);
                }
                else
                {
                    // The choice is read from the button text, so a Details choice carries over
                    // when SetupPanels runs again for another task.
                    if (toolStripDropDownButtonView.Text.Equals(FmString.Summary))
                    {
                        UpdateBottomPanelVisibility(false);
                    }
                    else
                    {
                        UpdateBottomPanelVisibility(true);
                    }
                }
                panelControlHost.Refresh();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        //No task status
        public void SetupEmptyPanel()
        {
            try
            {
                //Setup
                panelControlHost.Controls.Clear();
                panelControlHost.AutoScroll = true;

                //Navigation
                toolStripButtonPrev.Enabled = false;
                toolStripButtonNext.Enabled = false;
                toolStripButtonErrorDetails.Enabled = false;

                // Summary/details
                toolStripLabelView.Enabled = false;
                toolStripDropDownButtonView.Text = FmString.Summary;
                toolStripDropDownButtonView.Enabled = false;

                //Setup
                SetupIndexLabel(null); //Setup index label
                // Passing null hides both arrow buttons and the index label.
                SetupNavigationButtons(null);

                //Create a label
                Label label = new Label();
                label.Text = FmString.NoAvailableTaskToDisplay;
                label.AutoSize = true;
                label.AutoEllipsis = true;
                // The message label sits at 20,20 in the host and auto-sizes to its text.
                label.Location = new Point(20, 20);
                label.Visible = true;
                panelControlHost.Controls.Add(label);
                panelControlHost.Refresh();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        //Show or hide the details panel
        public void UpdateBottomPanelVisibility(bool visibility)
        {
            // Before SetupPanels has run there is no details control, and a zero height means
            // there is nothing to show, so the control is not resized.
            if (_bottom == null || _bottom.Height <= 0)
            {
                return;
            }

            // Resizing this control is what reveals or hides the area below the summary; Visible
            // alone would leave the blank height behind.
            this.Height = visibility ? _visibleHeight : _hiddenHeight;
            _bottom.Visible = visibility;
        }

        #endregion

        #region Private Methods

        #region Functions for UI setup

        //Check if summary/details can be activated
        private bool CheckBottomPanelAvailability()
        {
            // Returns true only when there is a task, the details height is nonzero, the operation
            // is not None, VssBackupLocal or VssBackupDelete, and either percentage is exactly
            // 100. For example, 99 on both percentages gives false.
            bool result = false;

            if (null == _myItem)
            {
                result = false;
            }
            else if (0 == _bottomHeight) //show nothing trigger this
            {
                result = false;
            }
            else if(WorkloadTaskStatusOperation.None == _myItem.ProgressInformationDetails.OperationType ||
                    WorkloadTaskStatusOperation.VssBackupLocal == _myItem.ProgressInformationDetails.OperationType ||
                    WorkloadTaskStatusOperation.VssBackupDelete == _myItem.ProgressInformationDetails.OperationType)
            {
                result = false;
            }
            else if (100 == _myItem.PercentComplete || 100 == _myItem.ProgressInformationDetails.PercentComplete)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        //Check if navigator is available
        private bool CheckNavigatorAvailability()
        {
            // All three delegates must be set. A host that sets only some of them gets no
            // navigation at all.
            if (null != Navigator &&
                null != NavigatorLimit &&
                null != NavigateToCurrent)
            {
                return true;
            }
            return false;
        }

        //Check if error details can be activated
        private bool CheckErrorDetailsAvailability()
        {
            // Any task whose operation type is not None enables the button, even when it has no
            // error list; DisplayErrorDetails then opens nothing.
            bool bAvailability = false;

            if (null == _myItem)
            {
                bAvailability = false;
            }
            else if (WorkloadTaskStatusOperation.None == _myItem.ProgressInformationDetails.OperationType)
            {
                bAvailability = false;
            }
            else
            {
                bAvailability = true;
            }

            return bAvailability;
        }

        //Setup previous and next buttons
        private void SetupNavigationButtons(WorkloadItemIndex itemIndex)
        {
            // Enable "track|navigate" and "prev|next report" if needed
            if (null == itemIndex || itemIndex.index < 0 || itemIndex.total < 1)
            {
                // Example: index 0 and total 3 show both buttons, with each enabled from the
                // host's flags. An index of -1 or a total of 0 hides them.
                toolStripButtonNext.Enabled = false;
                toolStripButtonNext.Visible = false;
                toolStripButtonPrev.Enabled = false;
                toolStripButtonPrev.Visible = false;
            }
            else
            {
                toolStripButtonNext.Enabled = itemIndex.bNextMore;
                toolStripButtonNext.Visible = true;
                toolStripButtonPrev.Enabled = itemIndex.bPrevMore;
                toolStripButtonPrev.Visible = true;
            }
        }

        //Setup current index
        private void SetupIndexLabel(WorkloadItemIndex itemIndex)
        {
            if (null == itemIndex || itemIndex.index < 0 || itemIndex.total < 1)
            {
                toolStripLabelIndex.Text = string.Empty;
                toolStripLabelIndex.Visible = false;
            }
            else
            {
                //Setup
                toolStripLabelIndex.Text = string.Format(FmString.StatusIndexOfTotal, itemIndex.index + 1, itemIndex.total);
                // The index is zero-based and shown one-based: an index of 2 with a total of 5
                // passes 3 and 5 to the StatusIndexOfTotal format.
                toolStripLabelIndex.Visible = true;
            }
            return;
        }

        //To check if the user is using tracking mode
        public bool IsInTrackingMode()
        {
            bool bTracking = false;
            // Tracking is detected by comparing the Mode button's text with the localized resource
            // string that the Track item is expected to carry.
            if (FmString.StatusModeTrack == toolStripDropDownButtonMode.Text
                && CheckNavigatorAvailability())
            {
                bTracking = true;
            }
            return bTracking;
        }

        #endregion

        #region Call back for completing adding summary and details content

        //While the data input is done, the tool button like "summary|details" will be available to choose
        //Plus,"Error details", a button depends the availability of error details
        private void NotifyOperationComplete()
        {
            //Set availability
            Boolean state = CheckBottomPanelAvailability();
            // This repeats the availability checks from SetupPanels but neither resizes the
            // control nor toggles the details panel. It only resets the View text when details are
            // unavailable.
            toolStripLabelView.Enabled = state;
            toolStripDropDownButtonView.Enabled = state;
            toolStripButtonErrorDetails.Enabled = CheckErrorDetailsAvailability();

            //View
            if (!state)
            {
                toolStripDropDownButtonView.Text = FmString.Summary;
            }
        }

        #endregion

        #region Actions for tool buttons

        //Click tool button to show up a window help displaying error details for each operation
        private void DisplayErrorDetails()
        {
            // Nothing opens when there is no task, no progress details or no error list.
            if (_myItem != null && _myItem.ProgressInformationDetails != null)
            {
                List<string> errDetailList = _myItem.ProgressInformationDetails.ErrStringList;
                if (errDetailList != null)
                {
                    //Create the form used to display the error details
                    IssueResolverForm issueResolverForm = new IssueResolverForm();
                    issueResolverForm.DisplayType = IssueDisplayType.ListWithoutResolution;
                    issueResolverForm.MinimizeBox = false;
                    issueResolverForm.MaximizeBox = false;

                    List<IssueInfo> issueInfoList = new List<IssueInfo>();
                    // Each error string becomes an Error-severity issue with an empty resolution,
                    // matching the dialog's list-without-resolution display.
                    foreach (string item in errDetailList)
                    {
                        IssueInfo infoItem = new IssueInfo();
                        infoItem.Issue = item;
                        infoItem.Severity = IssueInfo.IssueSeverity.Error;
                        infoItem.Resolution = String.Empty;
                        issueInfoList.Add(infoItem);
                    }

                    //Refresh Data in IssueResolverForm
                    issueResolverForm.RefreshData(issueInfoList);
                    // The dialog is modal and blocks until the user closes it.
                    issueResolverForm.ShowDialog();
                }
            }
        }

        #endregion

        #region Event handling functions

        //Modify view button display text
        private void toolStripDropDownButtonView_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ((ToolStripDropDownButton)sender).Text = e.ClickedItem.Text;
            // The button text changes here; the menu item's Click handler then shows or hides the
            // details.
            toolStripDropDownButtonView.Tag = e.ClickedItem.Tag;
        }

        //Switch to summary mode
        private void summaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The View button's text is updated separately by the DropDownItemClicked handler.
            UpdateBottomPanelVisibility(false);
        }

        //Switch to detailed mode
        private void detailedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateBottomPanelVisibility(true);
        }

        //Button error details was clicked on status win
        private void toolStripButtonErrorDetails_Click(object sender, EventArgs e)
        {
            DisplayErrorDetails();
        }

        //Display previous result
        private void toolStripButtonPrev_Click(object sender, EventArgs e)
        {
            if (CheckNavigatorAvailability())
            {
                // The host moves first, and the limits are read afterwards so that the buttons and
                // label reflect the new position.
                Navigator(-1);
                WorkloadItemIndex itemIndex = NavigatorLimit();
                toolStripButtonPrev.Enabled = itemIndex.bPrevMore;
                toolStripButtonNext.Enabled = itemIndex.bNextMore;
                SetupIndexLabel(itemIndex);
            }
        }

        //Display next result
        private void toolStripButtonNext_Click(object sender, EventArgs e)
        {
            if (CheckNavigatorAvailability())
            {
                // The step is +1, the mirror of the previous button; the same refresh of the
                // buttons and index label follows.
                Navigator(1);
                WorkloadItemIndex itemIndex = NavigatorLimit();
                toolStripButtonPrev.Enabled = itemIndex.bPrevMore;
                toolStripButtonNext.Enabled = itemIndex.bNextMore;
                SetupIndexLabel(itemIndex);
            }
        }

        //Tracking
        private void toolStripMenuItemTrack_Click(object sender, EventArgs e)
        {
            if (CheckNavigatorAvailability())
            {
                // The host is told to follow the current item on every Track selection, with no
                // check of the previous mode.
                NavigateToCurrent(true);
                SetupNavigationButtons(null);
                SetupIndexLabel(null);
            }
        }

        // Navigating
        private string _previousMode = FmString.StatusModeTrack;
        /// <summary>
        /// The host is notified only when _previousMode does not already read Navigate, so repeated
        /// Navigate selections do not call NavigateToCurrent(false) again.
        /// </summary>
        private void toolStripMenuItemNavigate_Click(object sender, EventArgs e)
        {
            if (CheckNavigatorAvailability() && _previousMode != FmString.StatusModeNavigate)
            {
                //Setup navigate mode
                NavigateToCurrent(false);
            }
        }

        //Setup mode drop down button display test and tag
        private void toolStripDropDownButtonMode_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The text is saved before it is overwritten, which gives the Navigate handler the
            // mode that was in effect before this selection.
            _previousMode = ((ToolStripDropDownButton) sender).Text;
            ((ToolStripDropDownButton)sender).Text = e.ClickedItem.Text;
            toolStripDropDownButtonMode.Tag = e.ClickedItem.Tag;
        }
        #endregion
        #endregion
    }
    #endregion
}
