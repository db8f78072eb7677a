/*
 * Shows one workload task's name, state, result, progress, start time, duration and messages
 * through a single binding source bound to a WorkloadTask, with an optional close button. The
 * constructor chooses the task and the close callback, and the Load handler attaches the task to
 * the bindings and then lays out the caption labels.
 */
using System;
using System.Windows.Forms;
using Valmebex.Tasks;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    public partial class UserStatusNormal : UserControl
    {
        /// <summary>
        /// Never null after construction: a missing task is replaced with a new WorkloadTask, so
        /// every designer binding has an object to read.
        /// </summary>
        private WorkloadTask _myItem;
        private CloseButtonAction _myCloseAction;

        public UserStatusNormal(WorkloadTask item, CloseButtonAction closeAction)
        {
            InitializeComponent();

            if (item != null)
            {
                _myItem = item;
            }
            else
            {
                _myItem = new WorkloadTask();
            }

            // Without a callback, the close button is hidden here and also disabled in Load.
            if (closeAction != null)
            {
                _myCloseAction = closeAction;
                buttonClose.Visible = true;
            }
            else
            {
                buttonClose.Visible = false;
            }
        }

        private void UserStatusNormal_Load(object sender, EventArgs e)
        {
            // The designer sets only the type WorkloadTask; assigning the instance here makes the
            // labels, progress bar and message box show its values.
            workloadTaskBindingSource.DataSource = _myItem;

            if (_myCloseAction == null)
            {
                buttonClose.Enabled = false;
            }

            NlsAdjustments();
        }

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Tm.TraceException(Tm.TraceFm, e.Exception);
            e.ThrowException = false;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Checked again because the designer wires this handler whether or not a callback was
            // given.
            if (_myCloseAction != null)
            {
                _myCloseAction();
            }
        }

        /// <summary>
        /// Moves each caption label to x = 10, anchored left with top-left text, which overrides
        /// the resource-loaded layout; the value labels beside them keep their resource positions.
        /// </summary>
        private void NlsAdjustments()
        {
            //labelTask
            labelTask.Location = new System.Drawing.Point(10, labelTask.Location.Y);
            labelTask.Anchor = AnchorStyles.Left;
            labelTask.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelState
            labelState.Location = new System.Drawing.Point(10, labelState.Location.Y);
            labelState.Anchor = AnchorStyles.Left;
            labelState.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelPercent
            labelPercent.Location = new System.Drawing.Point(10, labelPercent.Location.Y);
            labelPercent.Anchor = AnchorStyles.Left;
            labelPercent.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelResult
            labelResult.Location = new System.Drawing.Point(10, labelResult.Location.Y);
            labelResult.Anchor = AnchorStyles.Left;
            labelResult.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelStartTime
            labelStartTime.Location = new System.Drawing.Point(10, labelStartTime.Location.Y);
            labelStartTime.Anchor = AnchorStyles.Left;
            labelStartTime.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelDuration
            labelDuration.Location = new System.Drawing.Point(10, labelDuration.Location.Y);
            labelDuration.Anchor = AnchorStyles.Left;
            labelDuration.TextAlign = System.Drawing.ContentAlignment.TopLeft;

            //labelMessages
            labelMessages.Location = new System.Drawing.Point(10, labelMessages.Location.Y);
            labelMessages.Anchor = AnchorStyles.Left;
            labelMessages.TextAlign = System.Drawing.ContentAlignment.TopLeft;
        }
    }
}
