/*
 * Reads the saved computer tree by deserializing an XML file whose root element is ManageComputers
 * into a list of TvRootNode. It then makes sure the local machine has a dashboard entry and that
 * each root node has a non-null computer list before returning. A missing or unreadable file
 * therefore yields a list holding only the local dashboard entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Workloads.Common.Objects
{
    /// <summary>
    /// Reads the console's tree of computers from ManageComputers.XML in the snap-in folder: the
    /// dashboard and the groups, each with its computers. The local computer is always on the
    /// dashboard, under its own name.
    /// </summary>
    public class TvNodeUtils
    {
        public const string Dashboard = "Dashboard";

        public static string ManageComputersFile
        {
            get { return Files.PathCombine(Folders.FmSnapinFolder, "ManageComputers.XML"); }
        }

        /// <summary>
        /// Built once and shared by every call. The XmlRootAttribute maps the list to a
        /// ManageComputers root element in place of the default element name for a generic list.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<TvRootNode>), new XmlRootAttribute("ManageComputers"));

        public List<TvRootNode> LoadNodes()
        {
            Tm.TraceEnter(Tm.TraceFm);
            List<TvRootNode> nodes = new List<TvRootNode>();

            try
            {
                // An absent file is not an error: nothing is traced, and the list stays empty.
                if (File.Exists(ManageComputersFile))
                {
                    using (var reader = File.OpenText(ManageComputersFile))
                    {
                        nodes = (List<TvRootNode>)Serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // Open and parse failures are traced and swallowed. Because the assignment never
                // completed, nodes keeps its empty list and the caller still gets the local
                // dashboard node.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            string localName = Environment.MachineName;
            // GroupType must equal "Dashboard" exactly, since string.Equals is ordinal and
            // case-sensitive, while the group name ignores case. A group "myhost" on machine
            // MYHOST matches, but a type of "dashboard" does not, so a second entry is added.
            if (!nodes.Any(n => Dashboard.Equals(n.GroupType) && localName.Equals(n.GroupName, StringComparison.OrdinalIgnoreCase)))
            {
                nodes.Insert(0, new TvRootNode
                {
                    GroupName = localName,
                    GroupType = Dashboard,
                    TvComputerNodes = new List<TvComputerNode>
                    {
                        new TvComputerNode { GroupName = localName, ComputerName = localName, ComputerAccount = Constants.CurrentUser }
                    }
                });
            }
            foreach (TvRootNode node in nodes)
            {
                // A node read from the file may carry a null computer list; replacing it lets
                // callers iterate without null checks.
                node.TvComputerNodes = node.TvComputerNodes ?? new List<TvComputerNode>();
            }

            Tm.TraceReturn(Tm.TraceFm);
            return nodes;
        }
    }
}
