using System.Windows.Forms;

namespace Valmebex.Ux.Base.Dialog
{
    /// <summary>
    /// The icon a console message box shows.
    /// </summary>
    public enum DialogBoxIcon
    {
        Error
    }

    /// <summary>
    /// A console message box: its owner, text, caption, buttons, default button and icon are
    /// fixed when it is made, and Show displays it and returns the button pressed.
    /// </summary>
    public class FmDialog
    {
        private readonly IWin32Window _owner;
        private readonly string _message;
        private readonly string _caption;
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxDefaultButton _defaultButton;
        private readonly DialogBoxIcon? _icon;

        public FmDialog(IWin32Window owner, string message, string caption, MessageBoxButtons buttons,
            MessageBoxDefaultButton defaultButton, DialogBoxIcon? icon)
        {
            _owner = owner;
            _message = message;
            _caption = caption;
            _buttons = buttons;
            _defaultButton = defaultButton;
            _icon = icon;
        }

        public DialogResult Show()
        {
            MessageBoxIcon icon = (_icon == DialogBoxIcon.Error) ? MessageBoxIcon.Error : MessageBoxIcon.None;
            return MessageBox.Show(_owner, _message, _caption, _buttons, icon, _defaultButton);
        }
    }
}
