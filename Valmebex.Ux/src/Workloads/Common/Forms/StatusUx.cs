/*
 * Shows a workload task's progress as a status panel: overall progress, task description, status
 * and error text come from one WorkloadTaskStatus, and a grid lists its Components. The
 * constructor stores the task, its status and up to three optional callbacks, and sets which
 * buttons are visible. The Load handler then attaches the status, its components and the task to
 * the designer's binding sources. A hidden label bound to PercentComplete raises TextChanged when
 * that text changes, and this is how the control reacts to reaching 100: it enables the details
 * button and calls the completion callback.
 */
using System;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Resources.Messages;
using Valmebex.Tasks;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class UserVssStatusList : UserControl
    {
        /// <summary>
        /// Status read by the overall-progress bindings and, through its Components, by the grid.
        /// It is never null once the constructor returns.
        /// </summary>
        private WorkloadTaskStatus _myStatus;
        private WorkloadTask _myItem;
        private DetailsButtonAction _myDetailsAction;
        private CloseButtonAction _myCloseAction;
        private OperationCompleteAction _myOperationsCompleteAction;
        /// <summary>
        /// Starts false, so the first details click sends true to the details callback; later
        /// clicks alternate.
        /// </summary>
        private bool _showDetails;

        public UserVssStatusList(WorkloadTask item,
                                 DetailsButtonAction detailsAction,
                                 CloseButtonAction closeAction,
                                 OperationCompleteAction completeAction
            )
        {
            InitializeComponent();

            if (item != null)
            {
                _myItem = item;
                _myStatus = item.ProgressInformationDetails;
                // Copies the description onto the status so the task label, which is bound to
                // TaskDescription on the overall-progress source, shows it.
                _myStatus.TaskDescription = item.Description;
            }
            else
            {
                // Without a task, an empty status keeps the status bindings working, but _myItem
                // stays null, so Load gives the task binding source null.
                _myStatus = new WorkloadTaskStatus();
            }

            if (detailsAction != null)
            {
                // The button starts in its show state; buttonDetails_Click swaps the text on each
                // click.
                buttonDetails.Text = FmString.StatusShowDetails;
                _myDetailsAction = detailsAction;
                buttonDetails.Visible = true;
            }
            else
            {
                buttonDetails.Visible = false;
            }

            if (closeAction != null)
            {
                _myCloseAction = closeAction;
                buttonClose.Visible = true;
            }
            else
            {
                buttonClose.Visible = false;
            }

            if (completeAction != null)
            {
                _myOperationsCompleteAction = completeAction;
            }
        }

        private void UserVssStatusList_Load(object sender, EventArgs e)
        {
            labelHiddenPercent.Visible = false;
            // The overall-progress source feeds the progress bar and the task, status, error and
            // hidden-percent controls; the grid's source lists the Components.
            workloadTaskStatusBindingSourceOverallProgress.DataSource = _myStatus;
            workloadTaskStatusBindingSource.DataSource = _myStatus.Components;
            workloadTaskBindingSource.DataSource = _myItem;

            // Covers a status that is already at 100 when the control loads; changes after that
            // are handled in labelHiddenPercent_TextChanged.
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

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceException(Tm.TraceFm, e.Exception);
            // Traces the exception and sets ThrowException to false so the grid does not throw it.
            e.ThrowException = false;
        }

        private void labelHiddenPercent_TextChanged(object sender, EventArgs e)
        {
            // Runs whenever the hidden label's text, bound to PercentComplete, changes. Details
            // are only enabled here and never disabled, and the completion callback runs on each
            // change that finds the value at 100.
            if (_myStatus.PercentComplete == 100 && _myDetailsAction != null)
            {
                buttonDetails.Enabled = true;
            }
            if (_myStatus.PercentComplete == 100 && _myOperationsCompleteAction != null)
            {
                _myOperationsCompleteAction();
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (_myCloseAction != null)
            {
                _myCloseAction();
            }
        }

        private void buttonDetails_Click(object sender, EventArgs e)
        {
            if (_myDetailsAction != null)
            {
                // Flips the flag and the button text together, then passes the new state to the
                // callback.
                if (!_showDetails)
                {
                    buttonDetails.Text = FmString.StatusHideDetails;
                    _showDetails = true;
                    _myDetailsAction(true);
                }
                else
                {
                    buttonDetails.Text = FmString.StatusShowDetails;
                    _showDetails = false;
                    _myDetailsAction(false);
                }
            }
        }

        private void AdjustNumberFormat(DataGridViewCellFormattingEventArgs e)
        {
            // Null cell values are left to the grid's default formatting.
            if (e.Value != null)
            {
                try
                {
                    // Only the TransferRate and TotalBytesTransferred columns, matched by column
                    // name, are reformatted; the flag passed to I18N.FormatStringBasedNumber
                    // differs between them.
                    if (dataGridView1.Columns[e.ColumnIndex].Name == "TransferRate")
                    {
                        string value = I18N.FormatStringBasedNumber(e.Value.ToString(), true);
                        // A null result leaves e.Value and FormattingApplied unchanged, so the
                        // grid formats the raw value.
                        if (value != null)
                        {
                            e.Value = value;
                            e.FormattingApplied = true;
                        }
                    }
                    else if (dataGridView1.Columns[e.ColumnIndex].Name == "TotalBytesTransferred")
                    {
                        string value = I18N.FormatStringBasedNumber(e.Value.ToString(), false);
                        if (value != null)
                        {
                            e.Value = value;
                            e.FormattingApplied = true;
                        }
                    }
                }
                catch (FormatException exc)
                {
                    // Only FormatException is caught, which keeps the raw value and traces the
                    // failure; other exceptions propagate out of the CellFormatting handler.
                    e.FormattingApplied = false;
                    Tm.TraceException(Tm.TraceFm, exc);
                }
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            AdjustNumberFormat(e);
        }

        /// <summary>
        /// Pins the caption labels to x = 10, anchored left with top-left text, which overrides the
        /// positions and alignment loaded from resources. It then places the close button to the
        /// left of the details button.
        /// </summary>
        private void NlsAdjustments()
        {
            //labelTask
            labelTask.Location = new System.Drawing.Point(10, labelTask.Location.Y);
            labelTask.Anchor = AnchorStyles.Left;
            labelTask.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelDuration
            labelDuration.Location = new System.Drawing.Point(10, labelDuration.Location.Y);
            labelDuration.Anchor = AnchorStyles.Left;
            labelDuration.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelOverallProgress
            labelOverallProgress.Location = new System.Drawing.Point(10, labelOverallProgress.Location.Y);
            labelOverallProgress.Anchor = AnchorStyles.Left;
            labelOverallProgress.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelStatus
            labelStatus.Location = new System.Drawing.Point(10, labelStatus.Location.Y);
            labelStatus.Anchor = AnchorStyles.Left;
            labelStatus.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelError
            labelError.Location = new System.Drawing.Point(10, labelError.Location.Y);
            labelError.Anchor = AnchorStyles.Left;
            labelError.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            // Buttons
            int _commonPadding = 6;
            int xPosition;
            // Example: a details button at X = 300 and a close button 75 wide give 300 - 75 - 6 =
            // 219, which leaves a 6-pixel gap between them.
            xPosition = buttonDetails.Location.X - buttonClose.Size.Width - _commonPadding;
            buttonClose.Location = new System.Drawing.Point(xPosition, buttonClose.Location.Y);
        }
    }
}
