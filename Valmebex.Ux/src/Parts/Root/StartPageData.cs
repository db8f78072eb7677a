/*
 * Data types for start page entries: a list type and an item that carries a key, icons, link and
 * help labels, and a workload instance and type.
 */
using System.Collections.Generic;
using System.Drawing;
using Valmebex.Model;

namespace Valmebex.Ux.Parts.Root { 
    /// <summary>
    /// Adds no members to List; it is a named list type.
    /// </summary>
    public class startPageDataList : List<StartPageData>
    {
        public  startPageDataList()
        {
        }
    }

    public class StartPageData
    {
        public StartPageDataKey Key { get; set; }
        public Bitmap GoToIcon { get; set; }
        public string GotoLinkLabel1 { get; set; }
        public string GotoLinkLabel2 { get; set; }
        public Bitmap HelpIcon { get; set; }
        public string HelpLabel { get; set; }
        public string WorkloadInstance { get; set; }
        public string WorkloadInstanceLabel { get; set; }
        public DataWorkLoadType WorkloadType { get; set; }
    }
}
