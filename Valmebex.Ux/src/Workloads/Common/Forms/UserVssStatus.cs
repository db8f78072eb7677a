/*
 * Displays a running task's progress: task description, duration, message, error text, a progress
 * bar and a per-object grid, all bound to the task and its status through two binding sources. The
 * constructor captures the status and three optional callbacks, showing the Details and Close
 * buttons only when their callback exists. Load attaches the data sources, which pushes values
 * into the bound controls, then sets button states and fixes the label layout. Completion is
 * detected through a hidden label bound to PercentComplete, whose TextChanged handler enables
 * Details and runs the completion callback once the value reads 100.
 */
using System;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Tasks;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class UserVssStatus : System.Windows.Forms.UserControl
    {
        WorkloadTaskStatus _myStatus;
        WorkloadTask _myItem;
        DetailsButtonAction _myDetailsAction;
        CloseButtonAction _myCloseAction;
        OperationCompleteAction _myOperationCompleteAction;
        /// <summary>
        /// Tracks whether details are currently shown; starts false, matching the initial Show
        /// Details caption.
        /// </summary>
        bool _showDetails;
 
        public UserVssStatus(WorkloadTask item, DetailsButtonAction detailsAction,
             CloseButtonAction closeAction, OperationCompleteAction completeAction)
        {
            // Runs first so the buttons exist before their visibility and caption are set below.
            InitializeComponent();
            if (item != null)
            {
                _myItem = item;
                _myStatus = item.ProgressInformationDetails;
                // The task label binds TaskDescription on the status source rather than on the
                // task, so the description is written onto the status here.
                _myStatus.TaskDescription = item.Description;
            }
            else
            {
                // With no task, an empty status keeps Load and the handlers from dereferencing
                // null; the task binding source then receives null in Load.
                _myStatus = new WorkloadTaskStatus();
            }
            // is the details button configured 
            if (detailsAction != null)
            {
                _myDetailsAction = detailsAction;
                buttonDetails.Visible = true;
                buttonDetails.Text = Valmebex.Resources.Messages.FmString.StatusShowDetails;
            }
            else
            {
                buttonDetails.Visible = false;
            }
            // is the close button configured 
            if (closeAction != null)
            {
                _myCloseAction = closeAction;
                buttonClose.Visible = true;
            }
            else
            {
                buttonClose.Visible = false;
            }
            // is there a complete action to be taken
            if (completeAction != null)
            {
                _myOperationCompleteAction = completeAction;
            }
        }

        private void UserVssStatus_Load(object sender, EventArgs e)
        {
            labelHiddenPercent.Visible = false;
            workloadTaskStatusBindingSourceOverallProgress.DataSource = _myStatus;
            workloadTaskBindingSource.DataSource = _myItem;
            // Details starts disabled unless the task is already at 100 with a details callback;
            // otherwise the hidden-label handler enables it later.
            if (_myStatus.PercentComplete == 100 && _myDetailsAction != null)
            {
                buttonDetails.Enabled = true;
            }
            else
            {
                buttonDetails.Enabled = false;
            }
            if (_myCloseAction == null)
            {
                buttonClose.Enabled = false;
            }
            NlsAdjustments();
        }

        #region Button Stuff

        /// <summary>
        /// Fires whenever the bound percentage text changes, including when Load sets the data
        /// source; the completion callback runs on each change whose value is 100, so a task loaded
        /// at 100 can trigger it during Load.
        /// </summary>
        private void labelHiddenPercent_TextChanged(object sender, EventArgs e)
        {
            if (_myStatus.PercentComplete == 100 && _myDetailsAction != null)
            {
                buttonDetails.Enabled = true;
            }
            if (_myStatus.PercentComplete == 100 && _myOperationCompleteAction != null)
            {
                _myOperationCompleteAction();
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (_myCloseAction != null)
            {
                _myCloseAction();
            }
        }


        /// <summary>
        /// Toggles between show and hide: the first click passes true and switches the caption to
        /// Hide Details, the next passes false and restores Show Details.
        /// </summary>
        private void buttonDetails_Click(object sender, EventArgs e)
        {
            if (_myDetailsAction != null)
            {
                if (_showDetails == false)
                {
                    buttonDetails.Text = Valmebex.Resources.Messages.FmString.StatusHideDetails;
                    _showDetails = true;
                    _myDetailsAction(true);
                }
                else
                {
                    buttonDetails.Text = Valmebex.Resources.Messages.FmString.StatusShowDetails;
                    _showDetails = false;
                    _myDetailsAction(false);
                }
            }
        }
        #endregion

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm,e.Exception);
            // Traces the error, then clears ThrowException so the grid does not rethrow it.
            e.ThrowException = false;
        }

        /// <summary>
        /// Replaces raw values only in the TransferRate and TotalBytesTransferred columns, matched
        /// by column Name, passing true for the rate and false for the byte total; a null result or
        /// a FormatException leaves FormattingApplied false, so the grid shows its default
        /// formatting of the raw value.
        /// </summary>
        void AdjustNumberFormat(DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value != null)
            {
                try
                {
                    if (dataGridView1.Columns[e.ColumnIndex].Name == "TransferRate")
                    {
                        var formattedString = I18N.FormatStringBasedNumber(e.Value.ToString(), true);
                        if (formattedString != null)
                        {
                            e.Value = formattedString;
                            e.FormattingApplied = true;
                        }
                    }
                    else if (dataGridView1.Columns[e.ColumnIndex].Name == "TotalBytesTransferred")
                    {
                        var formattedString = I18N.FormatStringBasedNumber(e.Value.ToString(), false);
                        if (formattedString != null)
                        {
                            e.Value = formattedString;
                            e.FormattingApplied = true;
                        }
                    }
                }
                catch (FormatException exception)
                {
                    e.FormattingApplied = false;
                    Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, exception);
                }
            }

        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            AdjustNumberFormat(e);
        }

        /// <summary>
        /// Forces five caption labels to x = 10, left-anchored and top-left aligned, overriding the
        /// positions loaded from resources.
        /// </summary>
        void NlsAdjustments()
        {
            // Anchor and position the labels 
            labelTask.Location = new System.Drawing.Point(10, labelTask.Location.Y);
            labelTask.Anchor = System.Windows.Forms.AnchorStyles.Left;
            labelTask.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            labelDuration.Location = new System.Drawing.Point(10, labelDuration.Location.Y);
            labelDuration.Anchor = System.Windows.Forms.AnchorStyles.Left;
            labelDuration.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            labelOverallProgress.Location = new System.Drawing.Point(10, labelOverallProgress.Location.Y);
            labelOverallProgress.Anchor = System.Windows.Forms.AnchorStyles.Left;
            labelOverallProgress.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            labelStatus.Location = new System.Drawing.Point(10, labelStatus.Location.Y);
            labelStatus.Anchor = System.Windows.Forms.AnchorStyles.Left;
            labelStatus.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            labelError.Location = new System.Drawing.Point(10, labelError.Location.Y);
            labelError.Anchor = System.Windows.Forms.AnchorStyles.Left;
            labelError.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            // place the close button just left of the details button
            int buffer = 6;
            // Example: Details at x 300 and Close 75 wide gives 300 - 75 - 6 = 219, leaving a
            // 6-pixel gap between the two buttons.
            int buttonLocationX = buttonDetails.Location.X - buttonClose.Size.Width - buffer;
            buttonClose.Location = new System.Drawing.Point(buttonLocationX, buttonClose.Location.Y);
        }

    }
}
