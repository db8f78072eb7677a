// Stand-in for MMC 3.0's Microsoft.ManagementConsole.Advanced Console and MessageBoxParameters:
// only the members the console snap-in uses. Dialogs open modally over the console window.
using System.Windows.Forms;
using Microsoft.ManagementConsole.Host;

namespace Microsoft.ManagementConsole.Advanced
{
    public sealed class Console
    {
        internal Console(ConsoleWindow window)
        {
            Window = window;
        }

        internal ConsoleWindow Window { get; }

        public DialogResult ShowDialog(Form form)
        {
            return Window.OnUiThread(() => form.ShowDialog(Window));
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return Window.OnUiThread(() => dialog.ShowDialog(Window));
        }

        public DialogResult ShowDialog(MessageBoxParameters parameters)
        {
            return Window.OnUiThread(() => MessageBox.Show(Window, parameters.Text, parameters.Caption,
                                                           parameters.Buttons, parameters.Icon, parameters.DefaultButton));
        }

        /// <summary>Shows the form modeless, owned by the console window.</summary>
        public void Show(Form form)
        {
            Window.OnUiThread(() => { form.Show(Window); return DialogResult.None; });
        }
    }

    public sealed class MessageBoxParameters
    {
        public string Caption { get; set; }

        public string Text { get; set; }

        public MessageBoxButtons Buttons { get; set; } = MessageBoxButtons.OK;

        public MessageBoxIcon Icon { get; set; } = MessageBoxIcon.None;

        public MessageBoxDefaultButton DefaultButton { get; set; } = MessageBoxDefaultButton.Button1;
    }
}
