/*
 * Plain implementation of IRssItem. Published defaults to DateTime.MinValue and Links to null
 * until a caller sets them.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.Models.Interfaces
{
    /// <summary>
    /// RSS Item
    /// </summary>
    public class RssItem : IRssItem
    {
        public string Title { get; set; }
        public DateTime Published { get; set; }
        public string Summary { get; set; }
        public bool Read { get; set; }
        public List<Uri> Links { get; set; }
    }
}
