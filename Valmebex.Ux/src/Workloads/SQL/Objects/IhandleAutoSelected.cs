/*
 * Contract for auto-selection handlers: sort restore items in place, then derive a selection and
 * return an int status.
 */
namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System.Collections.Generic;
    using Capability.Contracts.Sql;

    public interface IHandleAutoSelected
    {
        void Sort(ref List<ISqlRestoreItem> itemlst);
        int AutoSelected(List<ISqlRestoreItem> itemlst);
    }
}
