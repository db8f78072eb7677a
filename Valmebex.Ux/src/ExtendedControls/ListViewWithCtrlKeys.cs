using System.Windows.Forms;

namespace Valmebex.Ux.ExtendedControls
{
    /// <summary>
    /// A ListView that selects every item when Ctrl+A is pressed.
    /// </summary>
    class ListViewWithCtrlKeys : ListView
    {
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // keyData includes modifier bits, so only Ctrl+A (no other modifier) matches.
            if ((keyData == (Keys.Control | Keys.A)) && (0 < Items.Count))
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
