/*
 * A numeric RC and text messages, the same shape as IExcStatus.
 */
using System.Collections.Generic;

namespace Capability.Contracts.FileSystem
{
    public interface IFsStatus
    {
        int RC { get; set; }
        List<string> Messages { get; set; }
    }
}
