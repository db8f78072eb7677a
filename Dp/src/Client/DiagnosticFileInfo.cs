/*
 * Holds a file's name, full path, Double length and last write time as settable properties.
 */
using System;

namespace Dp.Client 
{
    public class DiagnosticFileInfo 
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public Double Length { get; set; }
        public DateTime LastWriteTime { get; set; }
    }
}
