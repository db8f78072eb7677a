/*
 * Plain data holder for one file's name, full path, size stored as a Double, and last write time.
 */
using System;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Common;

namespace Valmebex.Ux.Parts.Forms
{
    public class DiagnosticFileInfo
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public Double Length { get; set; }
        public DateTime LastWriteTime { get; set; }
    }
}
