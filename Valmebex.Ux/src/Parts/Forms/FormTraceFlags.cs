/*
 * Shows one row per trace, laid out in code: a check box and, except on the console row, a box
 * holding that trace's flags. The caller sets WorkloadType, IsLocalNode and the four Selected
 * properties before showing the form. On Load the flag boxes take that workload's saved settings,
 * and SaveChanges writes the boxes and choices back to Settings.Default. The DP and API flags live
 * in a different setting for each workload, reached through DpSetting and ApiSetting, while the
 * agent and console settings are shared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Properties;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// The custom tracing choices of the diagnostics page: which traces to take (console, data
    /// protection, API, agent) and the flags of each. SaveChanges keeps them in the settings of
    /// the page's workload.
    /// </summary>
    public class FormTraceFlags : Form
    {
        /// <summary>
        /// The Selected properties below read and write these check boxes directly, so the form
        /// keeps no separate copy of the choices.
        /// </summary>
        private readonly CheckBox checkBoxMmc = new CheckBox { Text = "MMC", Name = "checkBoxMmc" };
        private readonly CheckBox checkBoxDp = new CheckBox { Text = "DP", Name = "checkBoxDp" };
        private readonly CheckBox checkBoxApi = new CheckBox { Text = "API", Name = "checkBoxApi" };
        private readonly CheckBox checkBoxAgent = new CheckBox { Text = "Agent", Name = "checkBoxAgent" };
        /// <summary>
        /// The flag boxes start with the service defaults, which remain wherever LoadFlags finds no
        /// saved value to replace them.
        /// </summary>
        private readonly TextBox textBoxDp = new TextBox { Name = "textBoxDp", Text = "service" };
        private readonly TextBox textBoxApi = new TextBox { Name = "textBoxApi", Text = "service,api_detail" };
        private readonly TextBox textBoxAgent = new TextBox { Name = "textBoxAgent", Text = "service" };

        public DpCommon.WorkloadType WorkloadType { get; set; }
        public bool IsLocalNode { get; set; }

        public bool MmcTracingSelected { get { return checkBoxMmc.Checked; } set { checkBoxMmc.Checked = value; } }
        public bool DpTracingSelected { get { return checkBoxDp.Checked; } set { checkBoxDp.Checked = value; } }
        public bool ApiTracingSelected { get { return checkBoxApi.Checked; } set { checkBoxApi.Checked = value; } }
        public bool AgentTracingSelected { get { return checkBoxAgent.Checked; } set { checkBoxAgent.Checked = value; } }

        // An unselected trace gives no flags.
        public string DpTraceFlags { get { return DpTracingSelected ? textBoxDp.Text : string.Empty; } }
        public string ApiTraceFlags { get { return ApiTracingSelected ? textBoxApi.Text : string.Empty; } }
        public string AgentTraceFlags { get { return AgentTracingSelected ? textBoxAgent.Text : string.Empty; } }

        public FormTraceFlags()
        {
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "buttonOk" };
            var buttonCancel = new Button { Text = FmString.Cancel, DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            // Rows are 30 pixels apart starting at y 12: the four rows sit at 12, 42, 72 and 102,
            // which leaves y at 132 for the buttons below.
            var y = 12;
            // The console row pairs its check box with no text box, because its setting is stored
            // as a single on or off bit.
            foreach (var row in new[] { Tuple.Create(checkBoxMmc, (TextBox)null), Tuple.Create(checkBoxDp, textBoxDp), Tuple.Create(checkBoxApi, textBoxApi), Tuple.Create(checkBoxAgent, textBoxAgent) })
            {
                row.Item1.SetBounds(12, y, 90, 22);
                Controls.Add(row.Item1);
                if (row.Item2 != null)
                {
                    row.Item2.SetBounds(108, y, 240, 22);
                    Controls.Add(row.Item2);
                }
                y += 30;
            }
            // The buttons sit 10 pixels under the last row and are right-aligned in the 360-wide
            // client area: OK spans 192 to 267 and Cancel 273 to 348.
            buttonOk.SetBounds(192, y + 10, 75, 25);
            buttonCancel.SetBounds(273, y + 10, 75, 25);
            Controls.AddRange(new Control[] { buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The height follows the rows: with y at 132 the client area is 177 high, leaving 10
            // pixels under the 25-pixel buttons.
            ClientSize = new Size(360, y + 45);
            // Flags are read at Load rather than here because WorkloadType and IsLocalNode can
            // only be set after the constructor has run.
            Load += (s, e) => LoadFlags();
        }

        /// <summary>
        /// On a local node the flag boxes start from the workload's saved settings where there
        /// are any; otherwise they keep the service defaults.
        /// </summary>
        private void LoadFlags()
        {
            // A remote node keeps the defaults, because the settings read here belong to this
            // console.
            if (IsLocalNode)
            {
                textBoxDp.Text = Pick(DpSetting, textBoxDp.Text);
                textBoxApi.Text = Pick(ApiSetting, textBoxApi.Text);
                textBoxAgent.Text = Pick(Settings.Default.AgtTraceFlags, textBoxAgent.Text);
            }
        }

        /// <summary>
        /// Null, empty or blank saved values count as unset; for example, Pick(" ", "service")
        /// gives "service".
        /// </summary>
        private static string Pick(string value, string defaultValue)
        {
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }

        private string DpSetting
        {
            get
            {
                // Any workload other than SQL and FileSystem, Exchange included, reads and writes
                // the Exchange settings.
                switch (WorkloadType)
                {
                    case DpCommon.WorkloadType.SQL: return Settings.Default.SqlTraceFlags;
                    case DpCommon.WorkloadType.FileSystem: return Settings.Default.FsTraceFlags;
                    default: return Settings.Default.ExcTraceFlags;
                }
            }
            set
            {
                switch (WorkloadType)
                {
                    case DpCommon.WorkloadType.SQL: Settings.Default.SqlTraceFlags = value; break;
                    case DpCommon.WorkloadType.FileSystem: Settings.Default.FsTraceFlags = value; break;
                    default: Settings.Default.ExcTraceFlags = value; break;
                }
            }
        }

        /// <summary>
        /// This uses the same split by workload as DpSetting, applied to the API flag settings.
        /// </summary>
        private string ApiSetting
        {
            get
            {
                switch (WorkloadType)
                {
                    case DpCommon.WorkloadType.SQL: return Settings.Default.SqlTraceFlagsAPI;
                    case DpCommon.WorkloadType.FileSystem: return Settings.Default.FsTraceFlagsAPI;
                    default: return Settings.Default.ExcTraceFlagsAPI;
                }
            }
            set
            {
                switch (WorkloadType)
                {
                    case DpCommon.WorkloadType.SQL: Settings.Default.SqlTraceFlagsAPI = value; break;
                    case DpCommon.WorkloadType.FileSystem: Settings.Default.FsTraceFlagsAPI = value; break;
                    default: Settings.Default.ExcTraceFlagsAPI = value; break;
                }
            }
        }

        /// <summary>
        /// Keeps the chosen flags in the workload's settings and the console choice as the
        /// Diagnostics bit of MmcTraceFlags.
        /// </summary>
        public void SaveChanges()
        {
            // An unselected trace stores an empty string, so a later LoadFlags on a local node
            // falls back to the default for that trace.
            DpSetting = DpTraceFlags;
            ApiSetting = ApiTraceFlags;
            Settings.Default.AgtTraceFlags = AgentTraceFlags;
            // The console choice is stored as the flag's number in text: "1" when selected, "0"
            // when not.
            Settings.Default.MmcTraceFlags = ((int)(MmcTracingSelected ? EFmMmcTraceFlag.Diagnostics : EFmMmcTraceFlag.None)).ToString();
            // Save persists the user settings; without it, the changes would last only for this
            // session.
            Settings.Default.Save();
        }
    }
}
