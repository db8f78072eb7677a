/*
 * Shows a computer's drives and folders in a tree filled by PowerShell commands run through PoSh
 * against Computer with Credential, or locally when Computer is empty. OnLoad lists the
 * file-system drive roots. Each folder node then carries a placeholder child until BeforeExpand
 * fills it through FillAsync, and every command passes through RunAsync, which turns errors into
 * trace entries and an empty result. Each node's Tag holds its full path, which selection copies
 * into the path box behind SelectedPath. FormPSFileBrowser reuses the tree and adds the files its
 * extension filter keeps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management.Automation;
using System.Windows.Forms;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Folder browser for a remote computer: the folders (and, for the file browser, the files)
    /// are listed with PowerShell on that computer as the node's account, one level at a time.
    /// </summary>
    public class FormPSFolderBrowser : Form
    {
        protected readonly TreeView treeViewFolders = new TreeView { Dock = DockStyle.Fill, Name = "treeViewFolders", HideSelection = false };
        protected readonly TextBox textBoxPath = new TextBox { Dock = DockStyle.Bottom, Name = "textBoxPath" };
        private readonly Button buttonNewFolder = new Button { Text = FmString.NewFolder, AutoSize = true, Name = "buttonNewFolder" };
        private readonly PoSh _ps = new PoSh();

        public string Computer { get; set; }

        public PSCredential Credential { get; set; }

        public bool ShowNewFolderButton { get; set; }

        public string SelectedPath
        {
            get { return textBoxPath.Text; }
            set { textBoxPath.Text = value; }
        }

        /// <summary>The file browser lists files under the folders as well.</summary>
        protected virtual bool ListFiles
        {
            get { return false; }
        }

        public FormPSFolderBrowser()
        {
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "buttonOk" };
            var buttonCancel = new Button { Text = FmString.Cancel, DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOk, buttonNewFolder });
            Controls.Add(treeViewFolders);
            Controls.Add(textBoxPath);
            Controls.Add(buttons);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 460);

            // The handlers are async lambdas, so the node expands at once showing the placeholder,
            // and the real children replace it when the command returns.
            treeViewFolders.BeforeExpand += async (sender, e) => await FillAsync(e.Node);
            // A node counts as a folder when it has any child node, including the placeholder.
            treeViewFolders.AfterSelect += (sender, e) => OnItemSelected((string)e.Node.Tag, e.Node.Nodes.Count > 0);
            buttonNewFolder.Click += async (sender, e) => await NewFolderAsync();
        }

        protected virtual void OnItemSelected(string path, bool isFolder)
        {
            SelectedPath = path;
        }

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            buttonNewFolder.Visible = ShowNewFolderButton;
            // Each drive root, such as "C:\", serves as both the node's text and its path.
            foreach (PSObject drive in await RunAsync("Get-PSDrive -PSProvider FileSystem | Select-Object -ExpandProperty Root"))
                treeViewFolders.Nodes.Add(NewNode(drive.ToString(), drive.ToString(), true));
        }

        private static TreeNode NewNode(string text, string path, bool isFolder)
        {
            // The empty, Tag-less child gives the node an expand glyph and tells FillAsync that it
            // has not been listed yet.
            var node = new TreeNode(text) { Tag = path };
            if (isFolder)
                node.Nodes.Add(new TreeNode());
            return node;
        }

        /// <summary>A path inside a single-quoted PowerShell string.</summary>
        protected static string Quote(string path)
        {
            // Embedded quotes are doubled, so O'Brien becomes 'O''Brien' and null becomes ''. The
            // path is therefore taken literally, with no variable expansion.
            return "'" + (path ?? string.Empty).Replace("'", "''") + "'";
        }

        private async System.Threading.Tasks.Task<List<PSObject>> RunAsync(string script)
        {
            try
            {
                // An empty Computer passes a null target list.
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, false, script,
                                                                  string.IsNullOrEmpty(Computer) ? null : new List<string> { Computer }, Credential);
                // Callers receive an empty list both when the result is null and when an exception
                // occurs, so they add no nodes. Error records are traced, not shown.
                if (results == null)
                    return new List<PSObject>();
                foreach (ErrorRecord error in results.Item2)
                    Tm.TraceInformation(Tm.TraceFm, "{0}", error);
                return results.Item1;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                return new List<PSObject>();
            }
        }

        /// <summary>Lists the folder's children the first time it is opened.</summary>
        private async System.Threading.Tasks.Task FillAsync(TreeNode node)
        {
            // Only a node whose sole child is the Tag-less placeholder gets listed, so expanding
            // it again does not rerun the command.
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;
            node.Nodes.Clear();
            // -Force includes hidden items, and -Directory leaves files out unless ListFiles is
            // true.
            string script = "Get-ChildItem -Force -LiteralPath " + Quote((string)node.Tag) + (ListFiles ? string.Empty : " -Directory");
            foreach (PSObject item in await RunAsync(script))
            {
                string name = Convert.ToString(item.Properties["Name"]?.Value);
                string fullName = Convert.ToString(item.Properties["FullName"]?.Value);
                // An item with no PSIsContainer value is treated as a folder.
                bool isFolder = Convert.ToBoolean(item.Properties["PSIsContainer"]?.Value ?? true);
                if (isFolder || IncludeFile(name))
                    node.Nodes.Add(NewNode(name, fullName, isFolder));
            }
        }

        protected virtual bool IncludeFile(string name)
        {
            return false;
        }

        private async System.Threading.Tasks.Task NewFolderAsync()
        {
            var parent = treeViewFolders.SelectedNode;
            if (parent == null)
                return;
            string path = (string)parent.Tag;
            // After the folder is created, the node is reset to a placeholder and then collapsed
            // and expanded, so BeforeExpand lists it again with the new folder.
            await RunAsync("New-Item -ItemType Directory -Path " + Quote(path) + " -Name " + Quote(FmString.NewFolder));
            parent.Nodes.Clear();
            parent.Nodes.Add(new TreeNode());
            parent.Collapse();
            parent.Expand();
        }
    }

    /// <summary>
    /// File browser for a remote computer. Filter pairs a text with an extension (".log") or ALL,
    /// and FilterIndex picks the pair applied.
    /// </summary>
    public class FormPSFileBrowser : FormPSFolderBrowser
    {
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public string FileName
        {
            get { return SelectedPath; }
            set { SelectedPath = value; }
        }

        protected override bool ListFiles
        {
            get { return true; }
        }

        protected override bool IncludeFile(string name)
        {
            // Filter alternates text and extension, and FilterIndex counts pairs from zero. With
            // "Logs|.log|All|ALL", index 0 reads part 1 (".log") and index 1 reads part 3 ("ALL").
            // A null Filter, a negative index (taken as 0) or an index past the end falls back to
            // ALL, and endings are compared ignoring case.
            string[] parts = (Filter ?? "ALL").Split('|');
            int index = Math.Max(0, FilterIndex) * 2 + 1;
            string extension = index < parts.Length ? parts[index] : "ALL";
            return extension == "ALL" || name.EndsWith(extension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
