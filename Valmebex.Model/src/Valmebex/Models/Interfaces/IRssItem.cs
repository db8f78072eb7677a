/*
 * Contract for one feed entry: its title, publish time, summary, a read flag and its list of link
 * URIs.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.Models.Interfaces
{
    /// <summary>
    /// RSS Item
    /// </summary>
    public interface IRssItem
    {
        string Title { get; set; }
        DateTime Published { get; set; }
        string Summary { get; set; }
        bool Read { get; set; }
        List<Uri> Links { get; set; }
    }
}
