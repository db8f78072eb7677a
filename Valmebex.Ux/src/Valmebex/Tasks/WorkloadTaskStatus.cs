/*
 * Keeps a task's latest engine figures, both for the whole task and, in Components, one entry per
 * named object, and tells bound forms when they change. Update copies every report into this
 * object and, when the report names an object, into that object's entry, creating the entry the
 * first time the name appears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Capability.Contracts.Common;

namespace Valmebex.Tasks
{
    /// <summary>
    /// A task's progress as the engine reports it (the counts of ICommonTaskStatusDetails under
    /// the same names), overall and per object in Components; the status forms bind to it.
    /// </summary>
    public class WorkloadTaskStatus : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string TaskDescription { get; set; }
        public WorkloadTaskStatusType StatusType { get; set; }
        public WorkloadTaskStatusOperation OperationType { get; set; }
        public BindingList<WorkloadTaskStatus> Components { get; } = new BindingList<WorkloadTaskStatus>();

        public string ObjectName { get; set; }
        public int PercentComplete { get; set; }
        public string MsgString { get; set; }
        public string ErrMsgString { get; set; }
        public List<string> ErrStringList { get; set; } = new List<string>();
        public uint Inspected { get; set; }
        public uint Attempted { get; set; }
        public uint Completed { get; set; }
        public uint Failed { get; set; }
        public uint Excluded { get; set; }
        public uint Skipped { get; set; }
        public uint Expired { get; set; }
        public uint Inactivated { get; set; }
        public double TransferRate { get; set; }
        public ulong TotalLFBytes { get; set; }
        public ulong TotalBytesTransferred { get; set; }
        public ulong TotalLogicalObjectsDeduplicated { get; set; }
        public uint TotalMailboxesRequested { get; set; }
        public uint TotalMailboxesRestored { get; set; }

        /// <summary>
        /// Takes the values the engine sent (empty texts and lists leave the last ones), for the
        /// whole task and for the object the report names.
        /// </summary>
        public void Update(ICommonTaskStatusDetails details)
        {
            CopyFrom(details);
            if (!string.IsNullOrEmpty(details.ObjectName))
            {
                // Entries are matched by exact ObjectName, so a report with a new name adds an
                // entry and later reports with that name update the same entry.
                var component = Components.FirstOrDefault(c => c.ObjectName == details.ObjectName);
                if (component == null)
                {
                    // A new entry takes the parent's StatusType and OperationType as they stand at
                    // that moment.
                    component = new WorkloadTaskStatus { StatusType = StatusType, OperationType = OperationType };
                    Components.Add(component);
                }
                component.CopyFrom(details);
                // ResetItem tells anything bound to Components that this entry changed.
                Components.ResetItem(Components.IndexOf(component));
            }
        }

        private void CopyFrom(ICommonTaskStatusDetails details)
        {
            // Copies by matching names: each writable property takes the interface property of the
            // same name, but only when both types are exactly equal; the get-only Components is
            // never touched.
            foreach (var property in typeof(WorkloadTaskStatus).GetProperties().Where(p => p.CanWrite))
            {
                var source = typeof(ICommonTaskStatusDetails).GetProperty(property.Name);
                var value = source != null && source.PropertyType == property.PropertyType ? source.GetValue(details) : null;
                // Null values, empty strings and empty lists are skipped, but value types always
                // copy, so a count of 0 does overwrite an earlier count.
                if (value != null && !"".Equals(value) && !(value is List<string> list && list.Count == 0))
                    property.SetValue(this, value);
            }
            // An empty property name tells bindings that every property may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
