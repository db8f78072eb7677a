using System;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// Bits of the console trace setting (Settings.MmcTraceFlags); Diagnostics is the console
    /// trace chosen on the diagnostics page.
    /// </summary>
    [Flags]
    public enum EFmMmcTraceFlag
    {
        None = 0,
        Diagnostics = 1
    }
}
