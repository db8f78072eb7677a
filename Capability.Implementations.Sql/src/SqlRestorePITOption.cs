/*
 * Carries the point-in-time choice for a SQL restore. It holds the PIT type, a mark name, a target
 * DateTime, and the date and time format strings.
 */
using System;
using Capability.Contracts.Sql;

namespace Capability.Implementations.Sql
{
    public class SqlRestorePITOption : ISqlRestorePITOption
    {
        public SqlRestorePITType PITType { get; set; }

        public string MarkName { get; set; }

        public DateTime PITDateTime { get; set; }

        public string PITDateFormat { get; set; }

        public string PITTimeFormat { get; set; }
    }
}
