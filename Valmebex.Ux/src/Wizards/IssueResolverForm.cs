/*
 * Shows a set of issues either in a list view (issue and resolution columns, or issue only) or as
 * rich text, chosen by DisplayType. DisplayType must be set before the form loads, because Load
 * builds the columns from it and picks which panel to show. RefreshData then fills the content,
 * and each overload also switches the visible panel itself. Resolution texts containing "http:" or
 * "ftp:" are drawn as links, show a hand cursor on hover and are passed to Process.Start on click.
 * The copy button turns the content back into plain text on the clipboard.
 */
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Valmebex.Ux.Wizards
{
    public partial class IssueResolverForm : Form
    {
        #region Constructors ...
        public IssueResolverForm()
        {
            // Set before InitializeComponent so List is the default; callers can change it after
            // construction, but only until Load runs.
            DisplayType = Dp.Common.IssueDisplayType.List;
            InitializeComponent();
            NlsAdjustments();
        }

        private void NlsAdjustments()
        {
            // Runs after InitializeComponent so the localized widths from resources are used.
            // Example: close button at X=400 and copy width 90 gives 400-90-6 = 304; Y is kept.
            const int space = 6;

            // Position the copy button
            int x = buttonClose.Location.X - buttonCopy.Size.Width - space;
            buttonCopy.Location = new Point(x, buttonCopy.Location.Y);
        }
        #endregion

        #region Properties ...
        public Dp.Common.IssueDisplayType DisplayType { get; set; }

        public Font TextFont
        {
            // Sets the font of the rich-text panel, not of the box, so child controls pick it up
            // only where their own font is not set.
            get { return this.panelRichText.Font; }
            set { this.panelRichText.Font = value; }
        }
        #endregion

        #region Form Events ...

        private void IssueResolverForm_Load(object sender, EventArgs e)
        {
            InitializePage();

            // Both list kinds show the list; Text and any other value show the rich text.
            if (DisplayType == Dp.Common.IssueDisplayType.List || DisplayType == Dp.Common.IssueDisplayType.ListWithoutResolution)
            {
                ShowListBox();
            }
            else
            {
                ShowText();
            }
        }
        #endregion
        #region Control Events ...
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void listView_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Matching is case-insensitive and applies to any column, and the whole cell text
                // goes to Process.Start; failures are traced and swallowed so a bad cell cannot
                // end the form.
                var hit = listView.HitTest(e.X, e.Y);
                var item = hit.Item;
                var subItem = hit.SubItem;
                if (subItem != null)
                {
                    var text = subItem.Text;
                    if (text.ToLowerInvariant().Contains("http:") || text.ToLowerInvariant().Contains("ftp:"))
                    {
                        Process.Start(text);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        private void listView_MouseMove(object sender, MouseEventArgs e)
        {
            var hit = listView.HitTest(e.X, e.Y);
            var item = hit.Item;
            var subItem = hit.SubItem;
            if (subItem != null)
            {
                var text = subItem.Text;
                // Same test as the click handler, so the hand cursor appears only over cells that
                // a click would open.
                if (text.ToLowerInvariant().Contains("http:") || text.ToLowerInvariant().Contains("ftp:"))
                {
                    Cursor.Current = Cursors.Hand;
                }
            }

        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                var sb = new StringBuilder();

                // The format follows DisplayType, not whichever panel RefreshData last made
                // visible.
                if (DisplayType == Dp.Common.IssueDisplayType.Text)
                {
                    var txt = richTextBoxMessage.Text;

                    // Bare LF becomes CRLF so line breaks survive pasting into Windows programs.
                    sb.AppendLine(txt.Replace("\n", "\r\n"));
                }
                else
                {
                    sb.AppendLine();
                    if (DisplayType != Dp.Common.IssueDisplayType.ListWithoutResolution)
                    {
                        // The issue is padded to 40 characters: "Disk full" (9) is followed by 31
                        // spaces, then the resolution; longer issues run straight into it.
                        sb.Append(FmString.Issue.PadRight(40));
                        sb.AppendLine(FmString.Resolution);
                    }
                    else
                    {
                        sb.AppendLine(FmString.Issue);
                    }
                    sb.AppendLine("-------------------------------------------------------------------------------------");

                    foreach (ListViewItem lvi in listView.Items)
                    {
                        // Rows matching neither subitem count add only an empty line.
                        if (DisplayType == Dp.Common.IssueDisplayType.ListWithoutResolution && lvi.SubItems.Count == 1)
                        {
                            sb.Append(lvi.SubItems[0].Text);
                        }
                        else if (lvi.SubItems.Count == 2)
                        {
                            sb.Append(lvi.SubItems[0].Text.PadRight(40));
                            sb.Append(lvi.SubItems[1].Text);
                        }

                        sb.AppendLine();
                    }
                    sb.AppendLine();
                }
                // Errors such as a busy clipboard are traced and swallowed, so the trace return
                // below still runs.
                Clipboard.SetText(sb.ToString());
            } 
            catch( Exception ex) 
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }
        #endregion

        /// <summary>
        /// Columns are added on each Load; the widths are 700 for the single column, or 300 and
        /// 1000.
        /// </summary>
        private void InitializePage()
        {
            listView.View = View.Details;

            ColumnHeader columnHeader1 = null;
            ColumnHeader columnHeader2 = null;

            if (DisplayType == Dp.Common.IssueDisplayType.ListWithoutResolution)
            {
                // Only the issue-only layout changes the window title.
                Text = FmString.IssueList;
                columnHeader1 = new ColumnHeader { Text = FmString.Issue, Width = 700 };
                this.listView.Columns.AddRange(new[] { columnHeader1 });
            }
            else
            {
                columnHeader1 = new ColumnHeader { Text = FmString.Issue, Width = 300 };
                columnHeader2 = new ColumnHeader { Text = FmString.ToResolve, Width = 1000 };
                this.listView.Columns.AddRange(new[] { columnHeader1, columnHeader2 });
            }
        }

        private void ShowListBox()
        {
            panelListBox.Visible = true;
            panelRichText.Visible = false;
        }

        private void ShowText()
        {
            panelListBox.Visible = false;
            panelRichText.Visible = true;
        }
         

        public void RefreshData(string text)
        {
            ShowText();
            this.richTextBoxMessage.Text = text;
        }

        public void RefreshData(List<Dp.Common.IssueInfo> issues)
        {
            ShowListBox();

            // Clearing first makes each call replace the earlier list instead of appending to it.
            this.listView.Items.Clear();

            foreach (var issue in issues)
            {
                var item = new ListViewItem();

                item.Tag = issue;
                item.Text = issue.Issue;
                // Without this the subitem's own font and color below would be ignored.
                item.UseItemStyleForSubItems = false;

                // The severity's numeric value selects the icon by its position in imageList1.
                item.ImageIndex = (int)issue.Severity;

                // The resolution cell is added only when a second column exists, which keeps rows
                // matched to the columns built in InitializePage.
                if (DisplayType != Dp.Common.IssueDisplayType.ListWithoutResolution)
                {
                    var subItem = item.SubItems.Add(issue.Resolution);
                    if (subItem.Text.ToLowerInvariant().Contains("http:") || subItem.Text.ToLowerInvariant().Contains("ftp:"))
                    {
                        subItem.Font = new Font(item.Font, item.Font.Style | FontStyle.Underline);
                        subItem.ForeColor = SystemColors.HotTrack;
                    }
                }
                this.listView.Items.Add(item);
            }
        }
    }
}
