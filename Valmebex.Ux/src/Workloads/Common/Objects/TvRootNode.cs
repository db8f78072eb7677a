/*
 * Property bag for a group node: sequence, group name, type, description, node instance id and a
 * list of TvComputerNode entries.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.Ux.Workloads.Common.Objects
{
    public class TvRootNode
    {
        public int Sequence { set; get; }
        public string GroupName { set; get; }
        public string GroupType { set; get; }
        public string GroupDescription { set; get; }
        public List<TvComputerNode> TvComputerNodes { set; get; }
        public Guid NodeInstanceId { set; get; }
    }
}
