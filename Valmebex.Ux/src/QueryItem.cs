/*
 * Plain data holder for one runnable query: its kind, name, group, file and description.
 */
using System;

namespace Valmebex.Ux
{
    public class QueryItem
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
    }
}
