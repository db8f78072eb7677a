/*
 * Property bag for a computer node: sequence, group name, computer name, account, description,
 * message, a free Tag object and node instance id.
 */
using System;

namespace Valmebex.Ux.Workloads.Common.Objects
{
    public class TvComputerNode
    {
        public int Sequence { set; get; }
        public string GroupName { set; get; }
        public string ComputerName { set; get; }
        public string ComputerAccount { set; get; }
        public string ComputerDescription { set; get; }
        public string Message { set; get; }
        public object Tag { set; get; }
        public Guid NodeInstanceId { set; get; }
    }
}
