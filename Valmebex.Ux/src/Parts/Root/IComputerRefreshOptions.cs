/*
 * Refresh options as bit flags that combine by OR; All sets the low sixteen bits, so it includes
 * both named flags.
 */
namespace Valmebex.Ux.Parts.Root
{
    using System;
    using Microsoft.ManagementConsole;


    [Flags]
    public enum IComputerRefreshOptions : int
    {
        Oem = 0x01,
        PropertySetting = 0x02,

        All = 0xffff
    };
};
