/*
 * A plain dialog around one RichTextEditor: the editor fills the window above a bottom strip that
 * holds OK and Cancel, and either button closes the dialog with its DialogResult.
 */
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Resources.Messages;
using Valmebex.Ux.TracesAndLogs;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// A text editor in a dialog: the caller fills TextEditor, shows the dialog and on OK takes
    /// the edited text back from TextEditor.
    /// </summary>
    public class FormRichTextEditor : Form
    {
        public RichTextEditor TextEditor { get; } = new RichTextEditor { Dock = DockStyle.Fill, Name = "richTextEditor" };

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public FormRichTextEditor()
        {
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "buttonOk", Anchor = AnchorStyles.Right | AnchorStyles.Top };
            var buttonCancel = new Button { Text = FmString.Cancel, DialogResult = DialogResult.Cancel, Name = "buttonCancel", Anchor = AnchorStyles.Right | AnchorStyles.Top };
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            // ClientSize is set first because the button positions are measured from its width:
            // with 640, OK spans 472 to 547 and Cancel 553 to 628, leaving a 12-pixel right margin
            // that the right anchor keeps when the form is resized.
            ClientSize = new Size(640, 480);
            buttonOk.SetBounds(ClientSize.Width - 168, 8, 75, 25);
            buttonCancel.SetBounds(ClientSize.Width - 87, 8, 75, 25);
            panelButtons.Controls.AddRange(new Control[] { buttonOk, buttonCancel });
            // The editor is added before the panel so that docking places the 40-pixel bottom
            // panel first and the fill editor takes what is left.
            Controls.Add(TextEditor);
            Controls.Add(panelButtons);
            CancelButton = buttonCancel;
            MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
