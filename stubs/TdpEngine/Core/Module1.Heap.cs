// Stand-in for the native heap of the engines' C++ runtime (operator new/delete), as DpSqlEngine
// and FsEngine call it through Module1.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe void* @new(ulong size)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
    }

    internal static unsafe void delete(void* p, ulong size)
    {
        delete(p);
    }

    internal static unsafe void delete(void* p)
    {
        if (p != null) Marshal.FreeHGlobal((IntPtr)p);
    }
}
