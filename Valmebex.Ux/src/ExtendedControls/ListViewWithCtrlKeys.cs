using System.Windows.Forms;

namespace Valmebex.Ux.ExtendedControls
{
    /// <summary>
    /// A ListView that selects every item when Q is pressed with no modifiers.
    /// </summary>
    class ListViewWithCtrlKeys : ListView
    {
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // keyData includes modifier bits, so Ctrl+Q does not match Keys.Q.
            if ((keyData == Keys.Q) && (0 < Items.Count))
            {
                // Make sure the ListView is the focused control
                Focus();

                // Walk the list setting each item to the selected state
                foreach (ListViewItem item in Items)
                {
                    item.Selected = true;
                }
            }

            // The base handler still runs, so the key is not swallowed here.
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
