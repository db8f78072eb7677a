/*
 * Loads and saves the user's favourite links as one XML-serialized List<FavoriteLink> in
 * FavoriteLinks.xml, handing them to the editor grid as a BindingList. Both methods use the same
 * serializer type, so a file written by SaveFavoriteLinks reads back through GetFavoriteLinks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Common
{
    public class FavoriteLink
    {
        public string Name { get; set; }
        public string Uri { get; set; }
    }

    /// <summary>
    /// The user's favourite links, kept in FavoriteLinks.xml in the snap-in folder.
    /// </summary>
    public class FavoriteLinks
    {
        /// <summary>
        /// Grid columns of the links editor.
        /// </summary>
        public const int NameColumn = 0;
        public const int UriColumn = 1;

        /// <summary>
        /// Rebuilt on each access; Folders creates the snap-in folder when it is asked for, so only
        /// the file itself can be missing.
        /// </summary>
        private static string LinksFile => Files.PathCombine(Folders.FmSnapinFolder, "FavoriteLinks.xml");

        public BindingList<FavoriteLink> GetFavoriteLinks()
        {
            var links = new BindingList<FavoriteLink>();
            try
            {
                if (File.Exists(LinksFile))
                {
                    using (var reader = new StreamReader(LinksFile))
                    {
                        // The whole file is deserialized before any link is added, so a parse
                        // error leaves the list empty rather than partly filled; the exception is
                        // traced, not rethrown.
                        foreach (var link in (List<FavoriteLink>)new XmlSerializer(typeof(List<FavoriteLink>)).Deserialize(reader))
                        {
                            links.Add(link);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return links;
        }

        /// <summary>
        /// Overwrites the whole file; write errors are not caught and reach the caller.
        /// </summary>
        public void SaveFavoriteLinks(BindingList<FavoriteLink> links)
        {
            using (var writer = new StreamWriter(LinksFile))
            {
                new XmlSerializer(typeof(List<FavoriteLink>)).Serialize(writer, new List<FavoriteLink>(links));
            }
        }
    }
}
