/*
 * Holds a file's name, length as a long and last access time as public fields.
 */
using System;

namespace Dp.Client 
{
    public class DpFileInfo
    {
        public string Name;
        public long Length;
        public DateTime LastAccessTime;
    }
}
