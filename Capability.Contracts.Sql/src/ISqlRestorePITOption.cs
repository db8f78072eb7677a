/*
 * Holds a point-in-time restore choice, where PITType picks a date-time, a mark, or a mark after a
 * date-time, read from MarkName and PITDateTime.
 */
using System;

namespace Capability.Contracts.Sql
{
    /// <summary>
    /// Restore Point In Time Option
    /// </summary>
    public interface ISqlRestorePITOption
    {
        SqlRestorePITType PITType { get; set; }

        string MarkName { get; set; }

        DateTime PITDateTime { get; set; }
        
        string PITDateFormat { get; set; }

        string PITTimeFormat { get; set; }

    }
}
