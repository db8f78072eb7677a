/*
 * Holds a return code and the messages from an operation.
 */
using Capability.Contracts.FileSystem;
using System.Collections.Generic;

namespace Capability.Implementations.FileSystem
{
    public class FsStatus : IFsStatus
    {
        public FsStatus()
        {
            // The message list starts empty so callers can add to it right away, and RC starts at
            // 0.
            Messages = new List<string>();
        }

        public int RC { get; set; }
        public List<string> Messages { get; set; }
    }
}
