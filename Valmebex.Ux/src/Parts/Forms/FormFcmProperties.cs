using System.Windows.Forms;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// Console-wide properties opened from a computer, group, Reporting or Favorite links node:
    /// dashboard (activity and capacity history kept), reporting period, backup-server
    /// administrator and favorite links. A group (GroupView) gets the dashboard page alone; the
    /// favorite links are kept on this computer, so a remote node does not show them.
    /// </summary>
    public class FormFcmProperties : FormProperties
    {
        public bool GroupView { get; set; }

        public FormFcmProperties()
        {
            Text = FmString.Properties;
        }

        private void Add(string key, string text, FcmPropertiesUserControl page)
        {
            AddPage(key, page);
            listView1.Items.Add(new ListViewItem { Text = text, Tag = key, ImageIndex = GetImageIndex(key), ToolTipText = text });
        }

        protected override void OnFormPropertiesLoad()
        {
            listView1.Items.Clear();
            Add("DASHBOARD", FmString.Dashboard, new UserLogSettings(this));
            if (!GroupView)
            {
                Add("REPORTING", FmString.Reporting, new UserReportingSettings(this));
                Add("TSMSETTINGS", FmString.ServerInformation, new UserTsmSettings(this));
                if (MyComputerScopeNode == null || MyComputerScopeNode.IsLocalComputerNode)
                    Add("FAVORITELINKS", FmString.FavoriteLinks, new UserFavoriteLinks(this));
            }
            SetInitialPage();
            base.OnFormPropertiesLoad();
        }
    }
}
